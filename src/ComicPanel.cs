/*
 * Shows a chapter's comic pages one at a time, with a slide animation and a row of page dots. Init
 * must run first: it sets the chapter, resets to page 1, sets maxPages, rebuilds the dots and
 * loads the first page. NextPage and PrevPage slide incomingTexture in while currentTexture slides
 * out. When the tween ends the two fields are swapped, so currentTexture names the visible page
 * after each turn. _inPageTransition blocks further turns until that swap.
 */
using System.Collections.Generic;
using DG.Tweening;
using com.ootii.Messages;
using UnityEngine;

public class ComicPanel : SceneSingleton< ComicPanel >
{
	public UIButton       closeButton;
	public UISprite       instructions;
	public UIGrid        pageDotGrid;
	public int            maxPages = 5;
	public List< UISprite > pageDots;
	public UITexture      currentTexture;
	public UITexture      incomingTexture;
	public int chapter = 1;
	public int page = 1;

	Tweener               _instructionTween;
	bool  _inPageTransition;

	void Start()
	{
		EventDelegate.Set( closeButton.onClick, Close );
	}

	public void Open()
	{
		UIPanelTransitions.ZoomInChildPanel( gameObject, 3 );
	}

	public void Close()
	{
		SceneSingleton< MenuSceneController >.Instance.OpenQuestPanel();
	}

	public void Init( int chapter )
	{
		Open();
		FlashInstructions();

		this.chapter = chapter;
		page = 1;

		// Chapters other than 1 to 4 keep whatever maxPages value was left from before.
		if (chapter == 1)
		{
			maxPages = 5;
		}
		else if (chapter == 2)
		{
			maxPages = 5;
		}
		else if (chapter == 3)
		{
			maxPages = 5;
		}
		else if (chapter == 4)
		{
			maxPages = 7;
		}

		// Dots must be rebuilt before SetPageDots, which indexes pageDots from 0 up to maxPages.
		CreatePageDots();
		ShowFirstPage();
		SetPageDots();
	}

	void FlashInstructions()
	{
		if (_instructionTween != null)
			_instructionTween.Kill();

		instructions.alpha = 1;
		_instructionTween = DOTween.To( () => instructions.alpha, x => instructions.alpha = x, 0, 1 ).SetDelay( 1 );
	}

	void CreatePageDots()
	{
		var count = pageDots.Count;
		// Destroys the old dot objects from the last index down before the list is replaced.
		while (count-- > 0)
			Destroy( pageDots[count].gameObject );

		pageDots = new List< UISprite >();
		for (var i = 0; i < maxPages; i++)
		{
			var dot = NGUITools.AddChild( pageDotGrid.gameObject, (GameObject)Resources.Load( "PageDot" ) );
			var sprite = dot.GetComponent< UISprite >();
			pageDots.Add( sprite );
		}

		pageDotGrid.enabled = true;
		pageDotGrid.Reposition();
		pageDotGrid.transform.localPosition = new Vector3( 0, 20, 0 );
	}

	void SetPageDots()
	{
		for (var i = 0; i < maxPages; i++)
		{
			// page is 1-based and the dots are 0-based, so page 3 highlights pageDots[2].
			if (i == page - 1)
			{
				pageDots[i].transform.DOKill();
				pageDots[i].transform.localScale = new Vector3( 1.2f, 1.2f, 1.2f );
				pageDots[i].transform.DOScale( Vector3.one, 0.6f ).SetEase( Ease.OutElastic );
				pageDots[i].alpha = 1;
			}
			else
			{
				pageDots[i].transform.localScale = Vector3.one;
				pageDots[i].alpha = 0.3f;
			}
		}
	}

	public void NextPage()
	{
		if (_inPageTransition)
			return;

		// On the last page a short punch to the left shows there is nothing further, and the page
		// does not change.
		if (page == maxPages)
		{
			currentTexture.transform.DOKill( true );
			currentTexture.transform.localScale = Vector3.one;
			currentTexture.transform.localPosition = new Vector3( 0, 20, 0 );
			currentTexture.transform.DOPunchPosition( new Vector3( -20, 0, 0 ), 0.5f, 1, 1, false );
			return;
		}

		++page;
		SetPageDots();
		_inPageTransition = true;

		incomingTexture.SetDimensions(1136, 640);
		incomingTexture.mainTexture = GameResources.LoadComic( chapter, page );
		incomingTexture.transform.localPosition = new Vector3( +1200, 20, 0 );
		// The incoming page starts 1200 units to the right and slides to the centre over 0.2 s
		// while the current one leaves to the left. The handler runs when the incoming tween ends.
		incomingTexture.transform.DOLocalMoveX( 0, 0.2f, false ).OnComplete( PageTransitionCompleteHandler );
		currentTexture.transform.DOLocalMoveX( -1200, 0.2f, false );
	}

	public void PrevPage()
	{
		if (_inPageTransition)
			return;

		if (page == 1)
		{
			currentTexture.transform.DOKill( true );
			currentTexture.transform.localScale = Vector3.one;
			currentTexture.transform.localPosition = new Vector3( 0, 20, 0 );
			currentTexture.transform.DOPunchPosition( new Vector3( 20, 0, 0 ), 0.5f, 1, 1, false );
			return;
		}

		--page;
		SetPageDots();
		_inPageTransition = true;

		incomingTexture.SetDimensions(1136, 640);
		incomingTexture.mainTexture = GameResources.LoadComic( chapter, page );
		incomingTexture.transform.localPosition = new Vector3( -1200, 20, 0 );
		incomingTexture.transform.DOLocalMoveX( 0, 0.2f, false ).OnComplete( PageTransitionCompleteHandler );
		currentTexture.transform.DOLocalMoveX( +1200, 0.2f, false );
	}

	void PageTransitionCompleteHandler()
	{
		_inPageTransition = false;
		// Drops the outgoing page's texture, then swaps the fields so the next turn reuses this
		// texture object as the incoming one.
		currentTexture.mainTexture = null;

		var swap = currentTexture;
		currentTexture = incomingTexture;
		incomingTexture = swap;
	}

	void ShowFirstPage()
	{
		currentTexture.SetDimensions(1136, 640);
		currentTexture.mainTexture = GameResources.LoadComic( chapter, page );
	}
}
