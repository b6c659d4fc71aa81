/*
 * Turns single-finger swipes of length 50 or more into comic page turns: left for next, right for
 * previous.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class ComicSwipeSensor : MonoBehaviour
{
	public void OnSwipe( Gesture gesture )
	{
		if (gesture.touchCount > 1)
			return;

		if (Mathf.Abs( gesture.swipeLength ) < 50)
			return;

		if (gesture.swipe == EasyTouch.SwipeDirection.Left)
			SceneSingleton< ComicPanel >.Instance.NextPage();

		if (gesture.swipe == EasyTouch.SwipeDirection.Right)
			SceneSingleton< ComicPanel >.Instance.PrevPage();
	}
}
