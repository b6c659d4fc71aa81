/*
 * Moves the item camera to one of four viewpoints: facing the avatar from the front, or looking at
 * the arm, the waist or the back. Positions are tuned for each body type, read from
 * UserData.CurrentAvatar. Each method tweens local position and rotation together over 0.3
 * seconds, and an avatar not in its switch leaves the camera where it is.
 */
using UnityEngine;
using DG.Tweening;

public class ItemCamera : MonoBehaviour {

	public void HeadOn() {
		// Every body type gets the same -180 degree turn about y; only height and distance change,
		// for example y 0.48 for Small versus 0.66 for Tanker.
		switch(UserData.CurrentAvatar) {
			case MSAvatar.AllRounder:
			transform.DOLocalMove(new Vector3(0, 0.6f, 2f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, -180f, 0f), 0.3f);
			break;
			case MSAvatar.Small:
			transform.DOLocalMove(new Vector3(0, 0.48f, 2f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, -180f, 0f), 0.3f);
			break;
			case MSAvatar.Muscular:
			transform.DOLocalMove(new Vector3(0.15f, 0.56f, 2.33f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, -180f, 0f), 0.3f);
			break;
			case MSAvatar.Tanker:
			transform.DOLocalMove(new Vector3(0.15f, 0.66f, 2.33f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, -180f, 0f), 0.3f);
			break;
		}
	}
	
	public void Arm() {
		// Muscular and Tanker share one pose, pitched 16.5 degrees, while the other two look level
		// along y 90.
		switch(UserData.CurrentAvatar) {
			case MSAvatar.AllRounder:
			transform.DOLocalMove(new Vector3(-1.81f, 0.63f, 0.21f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, 90f, 0f), 0.3f);
			break;
			case MSAvatar.Small:
			transform.DOLocalMove(new Vector3(-1.81f, 0.47f, 0.21f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, 90f, 0f), 0.3f);
			break;
			case MSAvatar.Muscular:
			transform.DOLocalMove(new Vector3(-1.63f, 1.08f, 0.52f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(16.5f, 90f, 0f), 0.3f);
			break;
			case MSAvatar.Tanker:
			transform.DOLocalMove(new Vector3(-1.63f, 1.08f, 0.52f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(16.5f, 90f, 0f), 0.3f);
			break;
		}
	}
	
	public void Waist() {
		// Only the camera height differs between body types here; x, z and the -120 degree turn
		// are shared.
		switch(UserData.CurrentAvatar) {
			case MSAvatar.AllRounder:
			transform.DOLocalMove(new Vector3(1.46f, 0.36f, 0.884f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, -120f, 0f), 0.3f);
			break;
			case MSAvatar.Small:
			transform.DOLocalMove(new Vector3(1.46f, 0.28f, 0.884f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, -120f, 0f), 0.3f);
			break;
			case MSAvatar.Muscular:
			transform.DOLocalMove(new Vector3(1.46f, 0.40f, 0.884f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, -120f, 0f), 0.3f);
			break;
			case MSAvatar.Tanker:
			transform.DOLocalMove(new Vector3(1.46f, 0.29f, 0.884f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(0f, -120f, 0f), 0.3f);
			break;
		}
	}
	
	public void Back() {
		// All types share the 25/33 degree angle from behind; Muscular and Tanker sit slightly
		// further right on x, and each type has its own height.
		switch(UserData.CurrentAvatar) {
			case MSAvatar.AllRounder:
			transform.DOLocalMove(new Vector3(-1.03f, 1.42f, -1.6f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(25f, 33f, 0f), 0.3f);
			break;
			case MSAvatar.Small:
			transform.DOLocalMove(new Vector3(-1.03f, 1.27f, -1.6f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(25f, 33f, 0f), 0.3f);
			break;
			case MSAvatar.Muscular:
			transform.DOLocalMove(new Vector3(-1f, 1.44f, -1.6f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(25f, 33f, 0f), 0.3f);
			break;
			case MSAvatar.Tanker:
			transform.DOLocalMove(new Vector3(-1f, 1.58f, -1.6f), 0.3f, false);
			transform.DOLocalRotate(new Vector3(25f, 33f, 0f), 0.3f);
			break;
		}
	}
}
