/// <summary>
/// One friend entry: an id, a display name and an installed flag.
/// </summary>
public class FBFriend {
	public string id;
	public string name;
	public bool installed;
}
