public class BotEntity : AvatarEntity
{
	/// <summary>
	/// Stays Unfought until a fight result is assigned.
	/// </summary>
	public BotFightResult result = BotFightResult.Unfought;
}
