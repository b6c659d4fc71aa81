/// <summary>
/// Account kinds; Unregistered is explicitly zero and so is the default.
/// </summary>
public enum MSAccountType {
	Unregistered = 0,
	Guest,
	Facebook
}
