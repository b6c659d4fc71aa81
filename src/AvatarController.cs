/*
 * Drives one fighter avatar in a turn-based bout. Init places the avatar, derives its stats and
 * fills hp and stamina; Recover and GetActionCost read those stats, so Init must run first. The
 * attack and leap methods store callbacks, fire animator triggers and tween the body forward with
 * DOTween. Update watches animator transitions to tween the avatar back to its start and to fire
 * the stored turn-end callback once the animator heads to Idle. Life and stamina changes are
 * clamped and announced through MessageDispatcher so the bars can redraw.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using PigeonCoopToolkit.Effects.Trails;
using PigeonCoopToolkit.Utillities;
using com.ootii.Messages;

public class AvatarAnimation {
	public const string Idle = "Idle";
	public const string Attack = "Attack";
	public const string StrongAttack = "StrongAttack";
	public const string FastAttack = "FastAttack";
	public const string Flinch = "Flinch";
	public const string Block = "Block";
	public const string Hop = "Hop";
	public const string Die = "Die";
	public const string SlideBack = "SlideBack";
}

public class PlayerController : MonoBehaviour {
	public string playerName;
	public PhotonPlayer player;
	public AvatarEntity entity;
	public AvatarStats stats;
	/// <summary>
	/// The position passed to Init; Update tweens the avatar back here after an attack or a
	/// slide-back.
	/// </summary>
	Vector3 originPos;
	public bool isAlive;
	public int hp;
	public int maxHp;
	public float stamina;
	public float maxStamina;
	public Animator animator;
	/// <summary>
	/// Stored by StrongAttack and FastAttack and invoked by OnAttackConnect with a particle id. It
	/// is not cleared after it runs, so a later connect calls the last stored callback again.
	/// </summary>
	public System.Action<string> attackConnectAction;
	/// <summary>
	/// OnEndTurn nulls this after calling it, so one attack ends its turn at most once.
	/// </summary>
	public System.Action turnEndAction;
	public SmoothTrail leftHandTrail;
	public SmoothTrail rightHandTrail;

	public void Init(Vector3 v, Quaternion rot) {
		isAlive = true;
		transform.position = v;
		transform.rotation = rot;
		originPos = v;

		// Stats must exist before hp and stamina are set, because both start at their derived
		// maximums.
		stats = AvatarSpawner.CalculateDerivedStats (this);
		maxHp = stats.hp;
		hp = maxHp;

		maxStamina = stats.stamina;
		stamina = maxStamina;
	}

	/// <summary>
	/// Adds value, which is negative for damage, then clamps: zero or below calls Die, which pins
	/// hp to 0, and anything above maxHp is capped. The message sends the raw value, not the
	/// clamped change: hp 95 of 100 healed by 10 ends at 100 but still sends 10.
	/// </summary>
	public void ModifyLife(int value) {
		hp += value;
		if (hp <= 0) {
			Die ();
		}
		else if (hp > maxHp) hp = maxHp;
		Hashtable ht = new Hashtable ();
		ht [0] = this;
		ht [1] = value;
		MessageDispatcher.SendMessage (this, "UpdateLifeBar" , ht, 0);
	}

	/// <summary>
	/// Costs are negative and recovery is positive, so the check passes when the stamina left would
	/// be zero or more. Stamina 3 with a cost of -5 gives -2 and returns false.
	/// </summary>
	public bool HasEnoughStamina(MSAction action) {
		float value = GetActionCost(action);
		if (stamina + value < 0) return false;
		return true;
	}

	/// <summary>
	/// This change always applies and is clamped into 0..maxStamina, unlike the MSAction overload,
	/// which refuses when too little stamina is left.
	/// </summary>
	public void ModifyStamina(float value) {
		stamina += value;
		if (stamina > maxStamina) {
			stamina = maxStamina;
		}
		else if (stamina < 0) {
			stamina = 0;
		}
		MessageDispatcher.SendMessage (this, "UpdateStaminaBar" , this, 0);
	}

	/// <summary>
	/// Applies the action's cost only if stamina would not drop below zero, so it doubles as the
	/// stamina gate. On refusal it returns false and leaves stamina and the bar untouched. No lower
	/// clamp is needed because the check already keeps the result non-negative.
	/// </summary>
	public bool ModifyStamina(MSAction action) {
		float value = GetActionCost (action);
		if (stamina + value >= 0) {
			stamina += value;
			if (stamina > maxStamina) {
				stamina = maxStamina;
			}
			MessageDispatcher.SendMessage (this, "UpdateStaminaBar" , this, 0);
			return true;
		}
		return false;
	}

	public void Idle() {
	}

	public void Flinch() {
		animator.SetTrigger (AvatarAnimation.Flinch);
	}

	public void Block() {
		animator.SetTrigger (AvatarAnimation.Block);
	}

	public void SetFistTrailEmit(bool emit) {
		if (leftHandTrail != null && rightHandTrail != null) {
			leftHandTrail.Emit = emit;
			rightHandTrail.Emit = emit;
		}
	}

	/// <summary>
	/// Moves offset units along the avatar's facing. On completion SlideBack sets the animator
	/// bool, and Update then sees the transition into the SlideBack state and eases the avatar
	/// home.
	/// </summary>
	public void LeapToClash (float offset = 1.25f) {
		Vector3 pos = transform.position + (transform.forward * offset);
		pos.x = 0;
		animator.SetTrigger (AvatarAnimation.Hop);
		SceneSingleton<EffectSpawner>.Instance.SpawnDashLine (gameObject);
		// Waits 0.15 s, then makes a 0.3 s linear move.
		transform.DOMove (pos, 0.3f).SetDelay(0.15f).SetEase(Ease.Linear).OnComplete(SlideBack);
	}

	public void Recover() {
		// A dead avatar (hp 0) gains neither life nor stamina.
		if (hp == 0) return;
		AudioController.Play ("recover");
		float maxRec = stats.recovery;
		// Heals a random float between 75% and 100% of recovery, floored. With recovery 20 the
		// heal is 15 to 20.
		float minRec = stats.recovery * 0.75f;
		float recAmt = Random.Range (minRec, maxRec);
		ModifyLife(Mathf.FloorToInt(recAmt));
		ModifyStamina (stats.stamina_recovery);
		SceneSingleton<EffectSpawner>.Instance.SpawnRecoverPS (gameObject);
	}

	public void Die() {
		isAlive = false;
		hp = 0;
		animator.SetTrigger (AvatarAnimation.Die);
	}

	void SlideBack() {
		animator.SetBool (AvatarAnimation.SlideBack, true);
	}

	public void StrongAttack(PlayerController target, System.Action<string> onHitCallback, System.Action onTurnEndCallback) {
		// The destination is one unit in front of the target along the target's facing, with x
		// forced to 0. Update handles the trip back, not an OnComplete.
		Vector3 pos = target.transform.position + (target.transform.forward * 1);
		pos.x = 0;
		animator.SetBool (AvatarAnimation.Attack, true);
		// Integer Random.Range excludes its max, so AttackId is 0 or 1; FastAttack always uses 2.
		animator.SetInteger ("AttackId", Random.Range (0, 2));
		attackConnectAction = onHitCallback;
		turnEndAction = onTurnEndCallback;
		animator.SetTrigger (AvatarAnimation.Hop);
		SceneSingleton<EffectSpawner>.Instance.SpawnDashLine (gameObject);
		transform.DOMove (pos, 0.3f).SetDelay(0.15f).SetEase(Ease.Linear);
	}

	public void FastAttack(PlayerController target, System.Action<string> onHitCallback, System.Action onTurnEndCallback) {
		Vector3 pos = target.transform.position + (target.transform.forward * 1);
		pos.x = 0;
		animator.SetBool (AvatarAnimation.Attack, true);
		animator.SetInteger ("AttackId", 2);
		attackConnectAction = onHitCallback;
		turnEndAction = onTurnEndCallback;
		animator.SetTrigger (AvatarAnimation.Hop);
		SceneSingleton<EffectSpawner>.Instance.SpawnDashLine (gameObject);
		transform.DOMove (pos, 0.3f).SetDelay(0.15f).SetEase(Ease.Linear);
	}

	/// <summary>
	/// Acts only while layer 0 is mid-transition. Leaving an attack state clears the Attack bool
	/// and tweens home, entering SlideBack kills the leap and eases home, and entering Idle ends
	/// the turn.
	/// </summary>
	void Update() {
		if (animator.IsInTransition (0)) {
			if (animator.GetCurrentAnimatorStateInfo(0).IsName(AvatarAnimation.FastAttack) ||
				animator.GetCurrentAnimatorStateInfo(0).IsName(AvatarAnimation.StrongAttack) ||
				animator.GetCurrentAnimatorStateInfo(0).IsName("StrongAttack2")) {
				animator.SetBool (AvatarAnimation.Attack, false);
				transform.DOMove (originPos, 0.2f).SetDelay(0.1f).SetEase(Ease.Linear);
			}
			else if (animator.GetNextAnimatorStateInfo(0).IsName(AvatarAnimation.SlideBack)) {
				// Stops the running move on this transform so the slide home does not compete with
				// it.
				transform.DOKill ();
				transform.DOMove (originPos, 0.5f).SetEase (Ease.OutQuad);
			}
			else if (animator.GetNextAnimatorStateInfo(0).IsName(AvatarAnimation.Idle)) {
				// OnEndTurn nulls the callback after its first call, so later frames of the same
				// transition do not end the turn again.
				OnEndTurn ();
			}
		}
	}

	/// <summary>
	/// Returns a signed stamina delta: attacks and Defend are negative costs, while Recover and any
	/// unlisted action return stamina_recovery as a gain.
	/// </summary>
	public float GetActionCost(MSAction action) {
		switch (action) {
		case MSAction.FastAttack: 			return -stats.fastAttackCost;
		case MSAction.StrongAttack: 		return -stats.strongAttackCost;
		case MSAction.Defend: 				return -stats.defendCost;
		case MSAction.Recover: default: 	return stats.stamina_recovery;
		}
	}

	/// <summary>
	/// Uses the same mapping for display: costs appear unsigned and recovery gets a plus sign, such
	/// as "+10".
	/// </summary>
	public string GetActionCostAsString(MSAction action) {
		switch (action) {
		case MSAction.FastAttack: 			return string.Format("{0}", stats.fastAttackCost);
		case MSAction.StrongAttack: 		return string.Format("{0}", stats.strongAttackCost);
		case MSAction.Defend: 				return string.Format("{0}", stats.defendCost);
		case MSAction.Recover: default: 	return string.Format("+{0}", stats.stamina_recovery);
		}
	}

	/// <summary>
	/// Does nothing if no attack has stored a hit callback.
	/// </summary>
	void OnAttackConnect(string particleId) {
		if (attackConnectAction != null) {
			attackConnectAction.Invoke (particleId);
		}
	}

	void OnEndTurn() {
		if (turnEndAction != null) {
			turnEndAction.Invoke ();
		}
		turnEndAction = null;
	}
}
