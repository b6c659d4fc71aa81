/*
 * Shows one loot crate that pulses on its own delay and reports its reward index when clicked.
 */
using UnityEngine;
using DG.Tweening;
using com.ootii.Messages;

public class LootButton : MonoBehaviour
{
	public int rewardIndex;
	public UISprite crateSprite;

	public void OnClick()
	{
		MessageDispatcher.SendMessage(this, "SelectLootCrate", rewardIndex, 0);
	}

	public void Init(int rewardIndex)
	{
		this.rewardIndex = rewardIndex;

		// Staggers the pulses: index 2 starts after 1 s, so the crates don't pulse in step.
		float delay = rewardIndex * 0.5f;

		crateSprite.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1f).SetDelay(delay).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	void OnDisable()
	{
		// Stops the endless yoyo loop once the button is hidden.
		DOTween.Kill(crateSprite.transform);
	}
}
