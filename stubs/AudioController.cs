// Stand-in for ClockStone's AudioController: plays nothing, writes one "[audio]" log line per call and keeps the music and category volumes.
using System.Collections.Generic;
using UnityEngine;

public static class AudioController {
	public static string music;
	public static Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

	static AudioController() {
		Engine.WorldReset += () => { music = null; categoryVolumes.Clear(); };
	}

	public static void Play(string audioID) { Debug.Log("[audio] Play " + audioID); }

	public static void Stop(string audioID) { Debug.Log("[audio] Stop " + audioID); }

	public static void PlayMusic(string audioID) {
		music = audioID;
		Debug.Log("[audio] PlayMusic " + audioID);
	}

	public static void StopMusic() {
		Debug.Log("[audio] StopMusic " + music);
		music = null;
	}

	public static void SetCategoryVolume(string name, float volume) {
		categoryVolumes[name] = volume;
		Debug.Log("[audio] SetCategoryVolume " + name + " " + volume);
	}
}
