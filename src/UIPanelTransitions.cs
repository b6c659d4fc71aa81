/*
 * Animates panels with DOTween: a zoom from 80% scale, or a horizontal slide across one UI-root
 * width. Each transition first kills tweens already on the transform, so a new one replaces an
 * unfinished one. A slide-out deactivates its panel only when its tween completes.
 */
using DG.Tweening;
using UnityEngine;

public static class UIPanelTransitions {
	public static void ZoomInChildPanel(GameObject panel, int depth = 1) {
		UIPanel uiPanel = panel.GetComponent<UIPanel>();
		// The depth is set only when the panel carries a UIPanel.
		if (uiPanel != null) uiPanel.depth = depth;
		panel.SetActive(true);
		panel.transform.DOKill();
		panel.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		panel.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
	}

	public static void SlideInFromLeft(GameObject panel) {
		SlideIn(panel, -UIDisplaySize.width);
	}

	public static void SlideInFromRight(GameObject panel) {
		SlideIn(panel, UIDisplaySize.width);
	}

	public static void SlideOutLeft(GameObject panel) {
		SlideOut(panel, -UIDisplaySize.width);
	}

	public static void SlideOutRight(GameObject panel) {
		SlideOut(panel, UIDisplaySize.width);
	}

	static void SlideIn(GameObject panel, float fromX) {
		panel.SetActive(true);
		panel.transform.DOKill();
		panel.transform.localPosition = new Vector3(fromX, 0, 0);
		panel.transform.DOLocalMoveX(0, 0.3f).SetEase(Ease.OutQuad);
	}

	static void SlideOut(GameObject panel, float toX) {
		panel.transform.DOKill();
		panel.transform.DOLocalMoveX(toX, 0.3f).SetEase(Ease.InQuad).OnComplete(() => panel.SetActive(false));
	}
}
