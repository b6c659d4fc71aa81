/*
 * Broadcasts a booster category pick on press-down, passing the button itself as data so listeners
 * can read its filter.
 */
using UnityEngine;
using UnityEngine.UI;
using com.ootii.Messages;

public class BoosterCategoryButton : MonoBehaviour
{
	public CategoryFilter filter;

	void OnPress( bool isDown )
	{
		if (isDown)
			MessageDispatcher.SendMessage( this, "SelectBoosterCategoryFilter", this, -1f );
	}
}
