/// <summary>
/// Whether a room is a bot match or a live versus match.
/// </summary>
public enum MSRoomType {
    Bot,
    LiveVS
}
