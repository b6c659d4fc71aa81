using UnityEngine;
using HedgehogTeam.EasyTouch;

public class TutorialSwipeSensor : MonoBehaviour {

	public void OnSwipe(Gesture gesture) {
		// Check if two fingers haven't been used
		if (gesture.touchCount > 1) return;

		// Check if the swipe distance is valid
		if (Mathf.Abs (gesture.swipeLength) < 50) return;

		// Check swipe direction
		if (gesture.swipe == EasyTouch.SwipeDirection.Left) {
			SceneSingleton<TutorialPanel>.Instance.NextPage();
		} else if (gesture.swipe == EasyTouch.SwipeDirection.Right) {
			SceneSingleton<TutorialPanel>.Instance.PrevPage();
		}
	}
}
