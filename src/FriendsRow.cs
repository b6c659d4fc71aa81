/*
 * One row of a wrapped scroll list, showing two friends from FacebookService.Friends per row.
 */
using System;
using System.Linq;
using UnityEngine;

public class FriendsRow : UIWrapContentEntry
{
	const int FRIEND_SLOTS = 2;

	public int baseIndex;
	public FriendButton[] slots;

	public void Init()
	{
		for (int i = 0; i < FRIEND_SLOTS; i++) {
			int itemIndex = baseIndex + i;
			if (itemIndex < FacebookService.Friends.Count) {
				slots[i].gameObject.Show();
				slots[i].Init( FacebookService.Friends[itemIndex] );
			} else {
				slots[i].gameObject.Hide();
			}
		}
	}

	public override void OnInitializeItem( GameObject go, int wrapIndex, int realIndex )
	{
		if (go == gameObject)
		{
			// Rows use real indexes of 0 and below. Row -3 covers friends 6 and 7, and with only 7
			// friends Init hides the second slot.
			baseIndex = Mathf.Abs( realIndex ) * FRIEND_SLOTS;
			if ( realIndex <= 0 && baseIndex < FacebookService.Friends.Count)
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
		for (int i = 0; i < FRIEND_SLOTS; i++) {
			slots[i].gameObject.Hide();
		}
	}
}
