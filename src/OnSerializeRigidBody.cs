/// <summary>Options to define how Rigidbodies are serialized by PhotonRigidbodyView.</summary>
public enum OnSerializeRigidBody
{
    OnlyVelocity,
    OnlyAngularVelocity,
    All
}
