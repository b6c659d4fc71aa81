/// <summary>Options to define how Transforms are serialized by PhotonTransformView.</summary>
public enum OnSerializeTransform
{
    OnlyPosition,
    OnlyRotation,
    OnlyScale,
    PositionAndRotation,
    All,
}
