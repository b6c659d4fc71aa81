/*
 * Shows one fighter's name, badge, HP and stamina, and updates them from global messages. Observe
 * must run first to set the watched controller, and the handlers ignore updates for any other
 * controller. Listeners exist only while the component is enabled, and a battle-end message
 * disables it. Damage draws a fading broken section at the bar's remaining edge, spawns a shatter
 * effect and shakes the panel. Healing and stamina changes tween their bars over 0.3 seconds.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using com.ootii.Messages;

public class AvatarLifeBar : MonoBehaviour
{
	public UILabel nameLabel;
	public UISprite faceSprite;
	public UILabel hpLabel;
	public UIProgressBar hpBar;
	public UILabel staminaLabel;
	public UIProgressBar staminaBar;
	[HideInInspector]
	public PlayerController target;

	/// <summary>
	/// Last HP value the bar displayed, starting at maxHp. Once it reaches 0, BreakHp stops drawing
	/// damage.
	/// </summary>
	int _tempHp;
	Tweener _punchTween = null;

	void OnEnable() 
	{
		MessageDispatcher.AddListener("UpdateLifeBar", OnMSUpdateLife);
		MessageDispatcher.AddListener("UpdateStaminaBar", OnMSUpdateStamina);
		MessageDispatcher.AddListener("BattleEnded", OnMSBattleEnded);
	}

	void OnDisable() 
	{
		MessageDispatcher.RemoveListener("UpdateLifeBar", OnMSUpdateLife);
		MessageDispatcher.RemoveListener("UpdateStaminaBar", OnMSUpdateStamina);
		MessageDispatcher.RemoveListener("BattleEnded", OnMSBattleEnded);
	}

	void OnMSUpdateLife(IMessage message)
	{
		// Data is a Hashtable keyed 0 for the controller and 1 for the signed HP change.
		Hashtable ht = (Hashtable)message.Data;
		PlayerController pc = (PlayerController)ht[0];
		int dmg = (int)ht[1];
		if (pc == target)
		{
			// Negative values are damage; zero or positive values just refresh the bar as healing.
			if (dmg < 0) BreakHp(dmg);
			else AddLife();
		}
	}

	void OnMSUpdateStamina(IMessage message)
	{
		PlayerController pc = (PlayerController)message.Data;
		if (pc == target)
		{
			UpdateStamina();
		}
	}
	
	void OnMSBattleEnded(IMessage message)
	{
		gameObject.SetActive(false);
	}

	public void Observe(PlayerController avatar)
	{
		target = avatar;
		_tempHp = avatar.maxHp;
		hpLabel.text = target.hp.ToString();
		nameLabel.text = avatar.entity.name;
		UpdateStamina();

		//Avatar Image
		faceSprite.spriteName = string.Format("Badge{0}", avatar.entity.avatar);
	}

	public void UpdateStamina()
	{
		staminaLabel.text = string.Format("{0:F1}", target.stamina);
		float value = target.stamina/target.maxStamina;
		DOTween.To(()=> staminaBar.value, x=> staminaBar.value = x, value, 0.3f);
	}

	public void AddLife()
	{
		hpLabel.text = target.hp.ToString();
		float value = (float)target.hp/(float)target.maxHp;
		DOTween.To(()=> hpBar.value, x=> hpBar.value = x, value, 0.3f);
	}

	public void BreakHp(int damage)
	{
		if (_tempHp <= 0) return;

		// Damage bar effect
		int dmg = damage;
		// Caps the broken section at the HP still shown, e.g. 20 shown and -30 damage gives 20.
		if (_tempHp+damage < 0) dmg = _tempHp;
		dmg = Mathf.Abs(dmg);
		GameObject obj = NGUITools.AddChild(gameObject, (GameObject)Resources.Load("BrokenSection"));
		UISprite broken = obj.GetComponent<UISprite>();
		broken.pivot = target == BattleSceneController.Instance.player ? UIWidget.Pivot.Left : UIWidget.Pivot.Right;
		// Section width is the lost share of the bar, e.g. 20 of 100 HP on a 200-pixel bar gives
		// 40 pixels.
		broken.SetDimensions((int)((float)dmg/(float)target.maxHp * hpBar.foregroundWidget.width), 20);
		_tempHp = target.hp;
		hpBar.value = (float)_tempHp/(float)target.maxHp;

		if (_tempHp < 0) _tempHp = 0;
		hpLabel.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		hpLabel.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.Linear);
		hpLabel.text = _tempHp.ToString();
		Vector3 pos = Vector3.zero;
		if (target == BattleSceneController.Instance.player)
		{
			// The player's bar fills from the left, so its remaining edge is at plus width times
			// fill.
			pos = hpBar.transform.localPosition + new Vector3(hpBar.foregroundWidget.width * hpBar.value, 0);
		}
		else if (target == BattleSceneController.Instance.opponent)
		{
			// The opponent's bar is mirrored, so the edge is offset to the left.
			pos = hpBar.transform.localPosition - new Vector3(hpBar.foregroundWidget.width * hpBar.value, 0);
		}
		obj.transform.localPosition = pos;
		DOTween.To(()=> broken.alpha, x=> broken.alpha = x, 0, 0.2f).SetDelay(0.1f).SetEase(Ease.Linear);
		broken.transform.DOLocalMoveY(0, 0.3f).SetEase(Ease.Linear).OnComplete(()=> Destroy(obj));
		// shatter...
		SceneSingleton<EffectSpawner>.Instance.SpawnHealthBarShatter(pos, hpBar.foregroundWidget);
		// Completing the running punch first returns the panel to rest, so repeated hits don't
		// stack offsets.
		if (_punchTween != null) _punchTween.Kill(true);
		_punchTween = transform.DOPunchPosition(new Vector3(0, -10, 0), 0.2f, 10, 1);
	}
}
