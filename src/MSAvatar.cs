/// <summary>
/// Selectable avatar body types; AllRounder is the default zero value.
/// </summary>
public enum MSAvatar {
	AllRounder,
	Small,
	Muscular,
	Tanker,
}
