/// <summary>
/// Integer result codes; None is zero, the code a byte-array SSResult carries.
/// </summary>
public static class ErrorCode {
	public const int None = 0;
	public const int Conflict = 3;
}
