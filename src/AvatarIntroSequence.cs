/*
 * Hides the three labels on start. After half a second the centre label shows "FIGHT!", then after
 * another half second it grows slightly while fading out.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class AvatarIntroSequence : MonoBehaviour 
{
	public UILabel playerNameLabel;
	public UILabel opponentNameLabel;
	public UILabel vsLabel;

	void Start () 
	{
		playerNameLabel.alpha = 0;
		opponentNameLabel.alpha = 0;
		vsLabel.alpha = 0;
		StartCoroutine(nameSequence());
	}

	IEnumerator nameSequence()
	{
		yield return new WaitForSeconds(0.5f);
		vsLabel.alpha = 1;
		vsLabel.text = "FIGHT!";
		vsLabel.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.5f).SetEase(Ease.Linear).SetDelay(0.5f);
		DOTween.To(()=> vsLabel.alpha, x=> vsLabel.alpha = x, 0, 0.5f).SetEase(Ease.Linear).SetDelay(0.5f);
	}
}
