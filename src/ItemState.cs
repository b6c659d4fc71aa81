/// <summary>
/// State of an item during combat.
/// </summary>
public enum ItemState
{
    /// <summary>
    /// The item is currently within the player's possession and has not been contended by an opponent.
    /// </summary>
    Default,

    /// <summary>
    /// The item is temporarily in the possession of an opponent who has won the combat session and is in the selection phase.
    /// If temporarily lost, this item cannot be used in the current match.
    /// </summary>
    TemporarilyYours,

    /// <summary>
    /// The item has been stolen from a player by an opponent, who has won the combat phase.
    /// The stolen item has been selected by the victim to unlock the crate contents.
    /// </summary>
    Stolen
}
