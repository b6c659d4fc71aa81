/*
 * Shows a damage total on a label, refreshed every frame, and records the highest total dealt to
 * the opponent.
 */
using UnityEngine;

public class DamageCounter : MonoBehaviour
{
	public UILabel dmgLabel;
	
	private int _value;

	public void Init(int startValue, int endValue)
	{
		_value = endValue;

		if (PhaseController.Instance.defender == PhaseController.Instance.opponent)
		{
			if (_value > UserData.HighestDPS)
				UserData.HighestDPS = _value;
		}
	}

	void Update()
	{
		dmgLabel.text = _value.ToString();
	}
}
