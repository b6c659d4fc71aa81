/// <summary>
/// Photon Network properties that bounded a Player object.
/// </summary>
public static class MSPlayerProp {
    public const string PlayerId = "playerId";
    public const string Name = "name";
    public const string Avatar = "avatar";
    /// <summary>
    /// Equipment keys are numbered item0 to item3 in the order Helmet, Gauntlet, Belt, Backpack,
    /// which differs from EquipmentType's order.
    /// </summary>
    public const string Helmet = "item0";
    public const string Gauntlet = "item1";
    public const string Belt = "item2";
    public const string Backpack = "item3";
    public const string Ready = "ready";
    public const string Submitted = "submitted";
    public const string Actions = "actions";
}
