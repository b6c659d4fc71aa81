/*
 * Displays an integer power rating on a label, or hides the icon.
 */
using UnityEngine;

public class PowerRatingIcon : MonoBehaviour {
	public UILabel powerLabel;
	
	public void SetValue (int pr) {
		// Undoes any earlier Hide so the new value shows.
		gameObject.SetActive (true);
		powerLabel.text = pr.ToString ();
	}
	
	public void Hide () {
		gameObject.SetActive (false);
	}
}
