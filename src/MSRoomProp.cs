/// <summary>
/// Keys for the room's custom properties that hold the chosen map and a seed.
/// </summary>
public static class MSRoomProp {
    public const string Map = "map";
    public const string Seed = "seed";
}
