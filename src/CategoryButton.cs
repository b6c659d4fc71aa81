/*
 * Pressing down broadcasts SelectCategoryFilter with this button as payload, so listeners can read
 * its filter.
 */
using UnityEngine;
using com.ootii.Messages;

public class CategoryButton : MonoBehaviour {

	public CategoryFilter filter;

	public void OnPress(bool isDown)
	{
		if (isDown == true)
		{
			MessageDispatcher.SendMessage(this, "SelectCategoryFilter", this, -1);
		}
	}
}
