/*
 * Public Transform slots for an avatar's hands, arms, head, hip and feet, with no logic of its
 * own.
 */
using UnityEngine;

public class MountPoints : MonoBehaviour {
	public Transform leftHand;
	public Transform rightHand;
	public Transform leftArm;
	public Transform rightArm;
	public Transform head;
	public Transform hip;
	public Transform leftFeet;
	public Transform rightFeet;
}
