/*
 * Central string names for messages sent through the event manager, so senders and listeners match
 * on one shared constant instead of typing their own literals. Most values equal their constant's
 * name, but not every one, so code that listens by literal text must use the value shown here.
 */
using UnityEngine;

/// <summary>
/// MSEvents are events used to dispatch messages throughout various scripts
/// using the Event Manager.
/// </summary>
public static class MSEvent {
    public const string BeginIntro = "BeginIntro";
    public const string PlayerActionsLockedIn = "PlayerActionsLockedIn";
	public const string StartPhase = "StartPhase";
    public const string PhaseWon = "PhaseWon";
    public const string PhaseLost = "PhaseLost";
	public const string PhaseNeutral = "PhaseNeutral";
	public const string PhaseClash = "PhaseClash";
	public const string UpdateLifeBar = "UpdateLifeBar";
	public const string UpdateStaminaBar = "UpdateStaminaBar";
	public const string SelectPhaseAction = "SelectPhaseAction";
    public const string SetPhaseAction = "SetPhaseAction";
    /// <summary>
    /// The value is NewTurn, not BeginNewTurn, so a listener written with the literal must use
    /// NewTurn.
    /// </summary>
    public const string BeginNewTurn = "NewTurn";
	public const string TimeOut = "TimeOut";
	public const string BattleEnded = "BattleEnded";
	public const string LootTimeOut = "LootTimeOut";
    public const string UpdateCurrency = "UpdateCurrency";
    public const string SelectItem = "SelectItem";
    public const string SelectLootCrate = "SelectLootCrate";
    public const string SelectLock = "SelectLock";
    public const string RefreshContendedItems = "RefreshContendedItems";
    public const string RefreshFriends = "RefreshFriends";
    public const string InviteFriend = "InviteFriend";
    /// <summary>
    /// The value is SelectCategoryFilter, and the next constant's value is
    /// SelectBoosterCategoryFilter, each longer than its constant name.
    /// </summary>
    public const string SelectCategory = "SelectCategoryFilter";
    public const string SelectBoosterCategory = "SelectBoosterCategoryFilter";
    public const string SelectAvatar = "SelectAvatar";

    public const string CheckForNewInvites = "CheckForNewInvites";
    public const string AcceptInvite = "AcceptInvite";
    public const string RejectInvite = "RejectInvite";
}
