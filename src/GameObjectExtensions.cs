/*
 * Show and Hide extension methods that set a GameObject's active flag.
 */
using UnityEngine;

public static class GameObjectExtensions {
	public static void Show(this GameObject go) {
		go.SetActive(true);
	}

	public static void Hide(this GameObject go) {
		go.SetActive(false);
	}
}
