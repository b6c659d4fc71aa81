/*
 * Shows a paged tutorial with one dot per page and alternates two UITextures to slide pages in and
 * out. Each enable resets to page 1, rebuilds the dots, shows the first image and fades the
 * instruction hint. NextPage and PrevPage refuse during a slide and shake the image at either end.
 * Otherwise they load the new page into the incoming texture and slide both, and the completion
 * handler swaps the two references.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TutorialPanel : SceneSingleton<TutorialPanel> {
	public UIButton closeButton;
	public UISprite instructions;
	public UIGrid pageDotGrid;
	public List<UISprite> pageDots;
	public UITexture currentTexture;
	public UITexture incomingTexture;
	/// <summary>
	/// OnEnable overwrites this with 6, so any other assigned value lasts only until the panel is
	/// enabled.
	/// </summary>
	public int maxPages = 6;
	public int page = 1;

	Tweener _instructionTween;
	bool _inPageTransition;

	void Start() {
		EventDelegate.Set (closeButton.onClick, Close);
	}

	public void Open() {
		UIPanelTransitions.ZoomInChildPanel (gameObject);
	}

	public void Close() {
		SceneSingleton<MenuSceneController>.Instance.OpenMainMenu ();
	}

	public void OnEnable() {
		FlashInstructions ();
		page = 1;

		maxPages = 6;
		CreatePageDots ();
		ShowFirstPage ();
		SetPageDots ();
	}

	void FlashInstructions() {
		if (_instructionTween != null) {
			_instructionTween.Kill();
		}
		instructions.alpha = 1.0f;
		// Holds alpha at 1 for one second, then fades it to 0 over one second. Killing the
		// previous tween first makes each enable restart the fade.
		_instructionTween = DOTween.To(() => instructions.alpha, x=> instructions.alpha = x, 0.0f, 1.0f).SetDelay(1f);
	}

	void CreatePageDots() {
		// Destroys every existing dot, counting down, before building maxPages new ones from the
		// PageDot resource.
		for (int i = pageDots.Count; i-->0; ) {
			Destroy(pageDots[i].gameObject);
		}
		pageDots = new List<UISprite>();
		for (int i = 0; i < maxPages; i++) {
			GameObject go = NGUITools.AddChild (pageDotGrid.gameObject, (GameObject)Resources.Load ("PageDot"));
			UISprite sprite = go.GetComponent<UISprite>();
			pageDots.Add (sprite);
		}
		pageDotGrid.enabled = true;
		pageDotGrid.Reposition ();
		pageDotGrid.transform.localPosition = new Vector3(0, 20, 0);
	}

	void SetPageDots() {
		for (int i = 0; i < maxPages; i++) {
			// page is 1-based and dots are 0-based, so page 3 highlights pageDots[2].
			if (i == page-1) {
				// Stops any running scale tween on this dot so a quick page change restarts the
				// pop.
				DOTween.Kill(pageDots[i].transform);
				pageDots[i].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
				pageDots[i].transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutElastic);
				pageDots[i].alpha = 1;
			}
			else {
				pageDots[i].transform.localScale = Vector3.one;
				pageDots[i].alpha = 0.3f;
			}
		}
	}

	public void NextPage() {
		if (_inPageTransition) return;

		if (page == maxPages) {
			// At the last page the image only shakes; the earlier tween is completed and the
			// position reset first.
			DOTween.Kill(currentTexture.transform, true);
			currentTexture.transform.localScale = Vector3.one;
			currentTexture.transform.localPosition = new Vector3(0, 20, 0);
			currentTexture.transform.DOPunchPosition(new Vector3(-20, 0, 0), 0.5f);
			return;
		}

		page++;
		SetPageDots();
		_inPageTransition = true;
		incomingTexture.SetDimensions (1136, 640);
		incomingTexture.mainTexture = GameResources.LoadTutorial (page);
		// The incoming page starts 1200 units right and slides to 0 while the current one slides
		// off to the left, both in 0.2 s.
		incomingTexture.transform.localPosition = new Vector3 (1200, 20, 0);
		incomingTexture.transform.DOLocalMoveX(0, 0.2f).OnComplete(PageTransitionCompleteHandler);
		currentTexture.transform.DOLocalMoveX(-1200, 0.2f);
	}

	public void PrevPage() {
		if (_inPageTransition) return;

		if (page == 1) {
			DOTween.Kill(currentTexture.transform, true);
			currentTexture.transform.localScale = Vector3.one;
			currentTexture.transform.localPosition = new Vector3(0, 20, 0);
			currentTexture.transform.DOPunchPosition(new Vector3(20, 0, 0), 0.5f);
			return;
		}

		page--;
		SetPageDots();
		_inPageTransition = true;
		incomingTexture.SetDimensions (1136, 640);
		incomingTexture.mainTexture = GameResources.LoadTutorial (page);
		incomingTexture.transform.localPosition = new Vector3 (-1200, 20, 0);
		incomingTexture.transform.DOLocalMoveX(0, 0.2f).OnComplete(PageTransitionCompleteHandler);
		currentTexture.transform.DOLocalMoveX(1200, 0.2f);
	}

	void PageTransitionCompleteHandler() {
		_inPageTransition = false;
		// Clears the outgoing image and swaps the references, so the page that just arrived
		// becomes currentTexture for the next turn.
		currentTexture.mainTexture = null;
		UITexture temp = currentTexture;
		currentTexture = incomingTexture;
		incomingTexture = temp;
	}

	void ShowFirstPage() {
		currentTexture.SetDimensions (1136, 640);
		currentTexture.mainTexture = GameResources.LoadTutorial (page);
	}
}
