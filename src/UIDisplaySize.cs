// The UI root's size, in UI units.
public static class UIDisplaySize {
	public const float width = 1136f;
}
