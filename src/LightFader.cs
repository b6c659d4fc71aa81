/*
 * Fades the attached Light's intensity linearly to zero over 0.4 seconds after a 0.1 second delay.
 */
using UnityEngine;
using DG.Tweening;

public class LightFader : MonoBehaviour {

	Light _light;

	protected void Awake() {
		_light = GetComponent<Light>();
	}

	protected void Start() {
		DOTween.To(()=> _light.intensity, x=> _light.intensity = x, 0f, .4f)
			.SetDelay(.1f)
			.SetEase(Ease.Linear);
	}
}
