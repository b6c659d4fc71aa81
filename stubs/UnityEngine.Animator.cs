// Stand-in for the avatars' animator controller (a renderer asset): its parameters drive the states that
// AvatarAnimation names over engine time, and an attack state sends OnAttackConnect(<state name>) at the hit.
using System.Collections.Generic;

namespace UnityEngine {
	public struct AnimatorStateInfo {
		internal string state;
		public float normalizedTime;
		/// <summary>
		/// Matches the bare state name only; Unity's IsName also accepts the layer-qualified path
		/// of the state.
		/// </summary>
		public bool IsName(string name) { return state == name; }
	}

	public class Animator : Behaviour {
		const float blend = 0.1f;
		// clip lengths in seconds; Idle loops and Die holds
		static readonly Dictionary<string, float> clips = new Dictionary<string, float> {
			{ "Hop", 0.45f }, { "FastAttack", 0.8f }, { "StrongAttack", 1f }, { "StrongAttack2", 1f },
			{ "Flinch", 0.4f }, { "Block", 0.5f }, { "SlideBack", 0.3f } };
		static readonly string[] attacks = { "StrongAttack", "StrongAttack2", "FastAttack" };

		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, int> ints = new Dictionary<string, int>();
		HashSet<string> triggers = new HashSet<string>();
		string current = "Idle", next;
		float time, blendTime;
		bool hit;

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }

		/// <summary>
		/// The layer index is ignored here, so one state machine answers for every layer.
		/// </summary>
		public bool IsInTransition(int layer) { return next != null; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) {
			float length;
			// Idle and Die have no listed length, so they report seconds here, not Unity's
			// fraction of the clip played.
			return new AnimatorStateInfo { state = current, normalizedTime = clips.TryGetValue(current, out length) ? time / length : time };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = next }; }

		bool Trigger(string name) { return triggers.Remove(name); }

		void Update() {
			time += Time.deltaTime;
			if (next != null) {
				if ((blendTime += Time.deltaTime) < blend) return;
				current = next; next = null; time = 0; hit = false;
				if (current == "SlideBack") bools["SlideBack"] = false;
				return;
			}
			float length;
			bool ended = clips.TryGetValue(current, out length) && time >= length;
			if (System.Array.IndexOf(attacks, current) >= 0 && !hit && time >= length / 2) {
				hit = true;
				gameObject.SendMessage("OnAttackConnect", current, SendMessageOptions.DontRequireReceiver);
			}
			if (current != "Die" && Trigger("Die")) Go("Die");
			else if (current == "Idle" && Trigger("Hop")) {
				int id;
				ints.TryGetValue("AttackId", out id);
				Go(GetBool("Attack") ? attacks[Mathf.Clamp(id, 0, 2)] : "Hop");
			}
			else if (current == "Idle" && Trigger("Flinch")) Go("Flinch");
			else if (current == "Idle" && Trigger("Block")) Go("Block");
			else if ((current == "Idle" || current == "Hop") && GetBool("SlideBack")) Go("SlideBack");
			else if (ended) Go(System.Array.IndexOf(attacks, current) >= 0 ? "SlideBack" : "Idle");
		}

		void Go(string state) {
			next = state;
			blendTime = 0;
		}
	}
}
