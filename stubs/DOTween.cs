// Stand-in for DOTween: tweens run frame by frame over engine time, with delay, ease, loops, kill and completion.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	/// <summary>
	/// Only eight of DOTween's eases are here; the library has many more, such as sine, cubic and
	/// expo, and its SetEase overloads also take an overshoot or an amplitude and period, which
	/// cannot be set in this stub.
	/// </summary>
	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InBack, OutBack, OutElastic, OutBounce }
	public enum LoopType { Restart, Yoyo }
	public delegate void TweenCallback();

	public class Tweener {
		internal object target;
		internal float duration, delay, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool unscaled, killed;
		internal TweenCallback onComplete;
		// Reads the start values when the tween starts (after its delay) and gives what applies an eased position.
		internal Func<Action<float>> start;
		Action<float> apply;

		public Tweener SetDelay(float delay) { this.delay = delay; return this; }
		public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
		public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart) {
			this.loops = loops == 0 ? 1 : loops;
			this.loopType = loopType;
			return this;
		}
		public Tweener SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }
		public Tweener SetTarget(object target) { this.target = target; return this; }
		public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

		// Stops it; with complete, it first jumps to its end and calls OnComplete.
		public void Kill(bool complete = false) {
			if (killed) return;
			if (complete) Finish();
			else Remove();
		}

		internal void Step() {
			if (target is UnityEngine.Object && (UnityEngine.Object) target == null) { Remove(); return; }
			float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			if (delay > 0) {
				delay -= dt;
				if (delay > 0) return;
				dt = -delay;
				delay = 0;
			}
			if (apply == null) apply = start();
			elapsed += dt;
			if (duration <= 0 || loops > 0 && elapsed >= duration * loops) { Finish(); return; }
			int loop = (int) (elapsed / duration);
			float p = elapsed / duration - loop;
			apply(Evaluate(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - p : p));
		}

		void Finish() {
			if (apply == null) apply = start();
			apply(Evaluate(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1));
			Remove();
			if (onComplete != null) onComplete();
		}

		void Remove() {
			killed = true;
			DOTween.tweens.Remove(this);
		}

		float Evaluate(float t) {
			const float s = 1.70158f;
			switch (ease) {
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
				case Ease.InBack: return t * t * ((s + 1) * t - s);
				case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
				case Ease.OutElastic:
					return t <= 0 || t >= 1 ? t : Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * 2 * Mathf.PI / 3) + 1;
				case Ease.OutBounce:
					if (t < 1 / 2.75f) return 7.5625f * t * t;
					if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
				default: return t * (2 - t);
			}
		}
	}

	public static class DOTween {
		internal static List<Tweener> tweens = new List<Tweener>();

		static DOTween() {
			Engine.Tick += () => { foreach (var t in tweens.ToArray()) if (!t.killed) t.Step(); };
			Engine.WorldReset += () => tweens.Clear();
		}

		internal static Tweener Add(object target, float duration, Func<Action<float>> start) {
			var t = new Tweener { target = target, duration = duration, start = start };
			tweens.Add(t);
			return t;
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) {
			return Add(null, duration, () => { float from = getter(); return p => setter(from + (endValue - from) * p); });
		}

		// Kills the tweens whose target is the one given; with complete, they end first.
		public static int Kill(object targetOrId, bool complete = false) {
			// Tweens are matched by target only; DOTween also matches an id given with SetId,
			// which this stub does not have.
			var hit = tweens.FindAll(t => targetOrId != null && ReferenceEquals(t.target, targetOrId));
			foreach (var t in hit) t.Kill(complete);
			return hit.Count;
		}
	}

	public static class ShortcutExtensions {
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) {
			return DOTween.Add(t, duration, () => { var from = t.position; return p => t.position = Snap(Vector3.Lerp(from, endValue, p), snapping); });
		}
		public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) {
			return DOTween.Add(t, duration, () => { var from = t.localPosition; return p => t.localPosition = Snap(Vector3.Lerp(from, endValue, p), snapping); });
		}
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) {
			return DOTween.Add(t, duration, () => {
				float from = t.localPosition.x;
				return p => { var v = t.localPosition; v.x = from + (endValue - from) * p; t.localPosition = Snap(v, snapping); };
			});
		}
		public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) {
			return DOTween.Add(t, duration, () => {
				float from = t.localPosition.y;
				return p => { var v = t.localPosition; v.y = from + (endValue - from) * p; t.localPosition = Snap(v, snapping); };
			});
		}
		public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) {
			return DOTween.Add(t, duration, () => { var from = t.localScale; return p => t.localScale = Vector3.Lerp(from, endValue, p); });
		}
		public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(Vector3.one * endValue, duration); }
		public static Tweener DOScaleY(this Transform t, float endValue, float duration) {
			return DOTween.Add(t, duration, () => {
				float from = t.localScale.y;
				return p => { var v = t.localScale; v.y = from + (endValue - from) * p; t.localScale = v; };
			});
		}
		// Turns each axis the short way round.
		public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) {
			return DOTween.Add(t, duration, () => {
				var from = t.localEulerAngles;
				var turn = new Vector3(Delta(from.x, endValue.x), Delta(from.y, endValue.y), Delta(from.z, endValue.z));
				return p => t.localRotation = p >= 1 ? Quaternion.Euler(endValue) : Quaternion.Euler(from + turn * p);
			});
		}
		// Shakes the local position along punch, vibrato times, dying out and back at the start; elasticity scales the swings back.
		public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) {
			return DOTween.Add(t, duration, () => {
				var from = t.localPosition;
				return p => {
					float wave = Mathf.Sin(p * Mathf.PI * (vibrato + 0.5f));
					if (wave < 0) wave *= Mathf.Clamp01(elasticity);
					t.localPosition = Snap(from + punch * (wave * (1 - p)), snapping);
				};
			}).SetEase(Ease.Linear);
		}

		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

		static float Delta(float from, float to) {
			float d = (to - from) % 360;
			if (d > 180) d -= 360;
			if (d < -180) d += 360;
			return d;
		}
		static Vector3 Snap(Vector3 v, bool snapping) {
			return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
		}
	}
}
