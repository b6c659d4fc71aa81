/*
 * Places this object's UIPanel one depth below another object's child "Panel" and fades it in;
 * hiding kills any running fade uncompleted, so it cannot push alpha back up.
 */
using UnityEngine;
using DG.Tweening;

public class OverlayRect : MonoBehaviour {

	Tweener tween;

	public void SetDepth(int depth){
		GetComponent<UIPanel>().depth = depth;
	}

	public void Hide(){
		UIPanel panel = GetComponent<UIPanel>();
		if(tween != null){
			tween.Kill (false);
		}
		panel.alpha = 0f;
	}

	public void SetDepthUnderPanel(GameObject obj){
		UIPanel otherPanel = obj.transform.FindChild("Panel").GetComponent<UIPanel>();
		
		UIPanel panel = GetComponent<UIPanel>();
		// Example: a depth of 5 gives 4, drawing this overlay beneath that panel.
		panel.depth = otherPanel.depth - 1;

		if(tween != null){
			tween.Kill (false);
		}
		panel.alpha = 0f;
		tween = DOTween.To(()=> panel.alpha, x=> panel.alpha = x, 1, 0.5f).SetEase(Ease.Linear);
	}
}
