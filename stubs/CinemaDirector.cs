// Stand-in for CinemaDirector: a cutscene shows nothing; once played it raises CutsceneFinished after its Duration of engine time.
using System;
using UnityEngine;

namespace CinemaDirector {
	public class CutsceneEventArgs : EventArgs { }
	public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

	public class Cutscene : MonoBehaviour {
		public float Duration = 3;
		public float RunningTime;
		public bool isPlaying;
		public event CutsceneHandler CutsceneFinished;

		public void Play() { isPlaying = true; }

		public void Pause() { isPlaying = false; }

		public void SetRunningTime(float time) { RunningTime = time; }

		void Update() {
			if (!isPlaying) return;
			RunningTime += Time.deltaTime;
			if (RunningTime < Duration) return;
			RunningTime = Duration;
			isPlaying = false;
			if (CutsceneFinished != null) CutsceneFinished(this, new CutsceneEventArgs());
		}
	}
}
