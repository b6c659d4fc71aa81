/*
 * Formats durations as clock text; hours are not capped at 24.
 */
using System;

public static class PrettyTimestamp {
	// "1:02:03"
	public static string PrettifyHMS(TimeSpan ts) {
		return string.Format("{0}:{1:D2}:{2:D2}", (int) ts.TotalHours, ts.Minutes, ts.Seconds);
	}

	// "2:05"
	public static string PrettifySeconds(float seconds) {
		int s = (int) seconds;
		// Fractions are dropped, e.g. 125.9 becomes 125, that is 2 minutes and 5 seconds.
		return string.Format("{0}:{1:D2}", s / 60, s % 60);
	}
}
