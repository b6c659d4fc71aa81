/*
 * Turns horizontal drags into a world-Y spin of the pedestal that slows to a stop.
 */
using UnityEngine;

public class SwipeToRotate : MonoBehaviour {

	public Transform
		pedastalTransform;

	private float
		_h;
	private float
		_hSpeed = 0.2f;

	void OnDrag(Vector2 delta) {
		_h = _hSpeed * delta.x;
	}

	void Update() {
		_h = Mathf.Lerp(_h, 0, Time.deltaTime * 5);

		pedastalTransform.Rotate(0, -_h, 0, Space.World);
	}
}
