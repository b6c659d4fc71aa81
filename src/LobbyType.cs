/// <summary>Types of lobbies a room can be listed in.</summary>
public enum LobbyType : byte
{
    /// <summary>This lobby is used unless another is defined by game or JoinLobby.</summary>
    Default = 0,

    SqlLobby = 2,

    AsyncRandomLobby = 3,
}
