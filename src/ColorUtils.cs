/*
 * Parses an eight-digit hex string into a Color, two digits per channel in red, green, blue, alpha
 * order.
 */
using System.Globalization;
using UnityEngine;

public static class ColorUtils {
	// "RRGGBBAA"
	public static Color HexToColor(string hex) {
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
		// e.g. "FF000080" gives 255, 0, 0, 128, which Color32 turns into 0-to-1 floats.
		return new Color32(r, g, b, a);
	}
}
