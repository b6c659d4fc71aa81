/// <summary>
/// How ownership of a networked object may change: not at all, by takeover, or on request.
/// </summary>
public enum OwnershipOption
{
    Fixed,

    Takeover,

    Request
}
