/// <summary>
/// Internal marker interface for singletons in Unity... need a spot to mark special objects, that should not be destroyed
/// by PhotonNetwork.Destroy calls.
/// </summary>
internal interface ISingletonMonoBehaviour
{
    /// <summary>Internally used to recognize a component as singleton object and then not destroy it.</summary>
    bool isSingletonObject { get; }
}
