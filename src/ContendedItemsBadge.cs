/*
 * Polls the contended item count every physics step, showing the count and hiding the badge when
 * it is zero.
 */
using UnityEngine;

public class ContendedItemsBadge : MonoBehaviour
{
	public GameObject   countObj;
	public UILabel       countLabel;

	void FixedUpdate()
	{
		var count = UserData.ContendedItems.Count;
		countLabel.text = count.ToString();
		countObj.SetActive( count > 0 );
	}
}
