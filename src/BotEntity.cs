public class BotEntity : AvatarEntity
{
	/// <summary>
	/// Stays null until a fight result is assigned.
	/// </summary>
	public BotFightResult result = null;
}
