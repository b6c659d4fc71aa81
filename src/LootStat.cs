/// <summary>
/// Contains different loot stats.
/// </summary>
public class LootStat {

	/// <summary>
	/// Short lowercase string keys that name each stat; being const, their values are compiled into
	/// every caller.
	/// </summary>
	public const string Attack   = "atk";
	public const string CritChance = "cc";
	public const string CritDamage = "cdmg";
	public const string Hp       = "hp";
	public const string Defense  = "def";
	public const string Recovery = "hpregen";

	public const string Security = "security";

	/// <summary>
	/// These keys sit in their own group, apart from the base stats above.
	/// </summary>
	public const string Clarity = "clarity";
	public const string Flurry = "flurry";
	public const string Bash = "bash";
	public const string Guardian = "guardian";
	public const string Battery = "battery";
}
