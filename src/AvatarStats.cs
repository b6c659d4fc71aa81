/// <summary>
/// An avatar's combat numbers as public fields: integer health and attack, the rest floats.
/// </summary>
public class AvatarStats {
	public int hp;
	public int atk;
	public float def;
	public float recovery;
	public float cc;
	public float cd;
	public float stamina;
	public float fastAttackCost;
	public float strongAttackCost;
	public float defendCost;
	public float stamina_recovery;
	public float bash;
}
