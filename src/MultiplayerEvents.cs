/// <summary>
/// Four explicitly numbered multiplayer event codes, 8 through 11.
/// </summary>
public enum MultiplayerEvents {
	LiveDefeatWinnerPickedItem = 8,
	LiveDefeatWinnerPickedProtectedItem = 9,
	LiveDefeatWinnerPickedLockColor = 10,
	LiveDefeatWinnerPickedNothing = 11
}
