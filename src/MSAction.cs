/// <summary>
/// Combat actions a player can pick; None is explicitly zero and so is the default.
/// </summary>
public enum MSAction {
	None = 0,
	FastAttack,
    Defend,
    StrongAttack,
    Recover
}
