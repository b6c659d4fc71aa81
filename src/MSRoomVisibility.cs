/// <summary>
/// Who may see a room: everyone, or only friends.
/// </summary>
public enum MSRoomVisibility {
    Public,
    FriendsOnly
}
