/*
 * One row of the avatar panel's wrapped item grid, showing AvatarPanel.filteredItems in as many
 * slots as the row has.
 */
using System;
using System.Linq;
using UnityEngine;

public class InventoryRow : UIWrapContentEntry
{
	public int baseIndex;
	public InventorySlot[] slots;
	
	public void Init()
	{
		for (int i = 0; i < slots.Length; i++)
		{
			int itemIndex = baseIndex + i;
			if (itemIndex < SceneSingleton< AvatarPanel >.Instance.filteredItems.Count)
			{
				slots[i].gameObject.Show();
				slots[i].Display( SceneSingleton< AvatarPanel >.Instance.filteredItems[itemIndex] );
			}
			else
			{
				slots[i].gameObject.Hide();
			}
		}
	}

	public override void OnInitializeItem( GameObject go, int wrapIndex, int realIndex )
	{
		if (go == gameObject)
		{
			// Each row covers slots.Length items starting at baseIndex. With 4 slots, row -2
			// starts at item 8, and slots past the end of the list are hidden.
			baseIndex = Mathf.Abs( realIndex ) * slots.Length;
			if ( realIndex <= 0 && baseIndex < SceneSingleton< AvatarPanel >.Instance.filteredItems.Count)
			{
				Init();
			}
			else
			{
				Hide();
			}
		}
	}
	
	public void Hide()
	{
		for (int i = 0; i < slots.Length; i++) {
			slots[i].gameObject.Hide();
		}
	}
}
