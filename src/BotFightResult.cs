/// <summary>
/// Outcome of a bot fight; the default zero value is Unfought.
/// </summary>
public enum BotFightResult {
    Unfought, Won, Lost
}
