public enum PhotonEvent {
    LoadBattle = 0,    // cues scene change to Battle from Menu
    BeginPhases,	// all players are ready to begin turns
    SubmitActions,  // this player submits their phase actions to the winner
    StartPhase,     // sends a player a new phase to begin
	BeginNewTurn,
	ActionOverride, // override a player's action choice (used for forfeits, losses, etc)
    WonBattle,      // tells the losing player they have lost
    LostBattle,     // tells the winning player they have won
    WinnerPickedItem,   // winner has chosen item
    WinnerPickedProtectedItem, // winner has chosen protected item
    WinnerPickedLockColor, // winner has chosen lock color
    WinnerPickedNothing
}
