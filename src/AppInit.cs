using UnityEngine;

public class AppInit : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 60;
		// Keeps the game updating when the window loses focus.
		Application.runInBackground = true;
	}
}
