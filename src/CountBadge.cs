/*
 * Shows a given count and hides the badge object when the count is zero or below.
 */
using UnityEngine;

public class CountBadge : MonoBehaviour
{
	public GameObject    countObj;
	public UILabel       countLabel;

	public void SetValue( int value )
	{
		countLabel.text = value.ToString();
		countObj.SetActive( value > 0 );
	}
}
