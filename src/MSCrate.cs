/// <summary>
/// Crate kinds in three normal and three premium variants.
/// </summary>
public enum MSCrate {
	Normal1,
	Normal2,
	Normal3,
	Premium1,
	Premium2,
	Premium3
}
