/*
 * Shows one phase marker. Reset returns it to 0.8 scale in cyan. Win, Lose, Clash and Neutral tint
 * it green, dark red, amber or grey and tween the sprite to 1.05 scale. CurrentPhase springs the
 * sprite to full size.
 */
using UnityEngine;
using DG.Tweening;

public class PhaseIndicator : MonoBehaviour {

	public UISprite sprite;

	void Start () {
		Reset();
	}	

	public void Reset() {
		transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		sprite.color = new Color32(82, 255, 255, 255);
	}

	public void Win() {
        pulse();
		sprite.color = new Color32(0, 229, 77, 255);
	}

	public void Lose() {
        pulse();
        sprite.color = new Color32(124, 0, 0, 255);
	}

	public void Clash() {
        pulse();
        sprite.color = new Color32(221, 177, 0, 255);
	}

	public void Neutral() {
        pulse();
        sprite.color = new Color32(45, 45, 45, 255);
	}
	
	public void CurrentPhase() {		
		sprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
	}

    private void pulse()
    {
        sprite.transform.DOScale(new Vector3(1.05f,1.05f,1.05f), 0.4f);
    }
}
