/*
 * Shows the daily reward strip centred on today and grants today's reward on collect. It then
 * advances UserData.DailyRewardIndex through a cycle of 0 to 6.
 */
using System;
using com.ootii.Messages;
using DG.Tweening;
using UnityEngine;

public class DailyRewardPanel : SceneSingleton< DailyRewardPanel >
{
	public DailyRewardCell[]  cells;
	public BubbleButton       collectButton;
	public UILabel            infoLabel;

	public void Open()
	{
		UIPanelTransitions.ZoomInChildPanel( gameObject, 5 );
	}

	public void Close()
	{
		SceneSingleton< MenuSceneController >.Instance.OpenMainMenu();
	}

	void Start()
	{
		EventDelegate.Set( collectButton.button.onClick, OnCollect );
	}

	public void OnEnable()
	{
		var todayId = UserData.DailyRewardIndex;
		// cells is indexed 0 to 4, with today in the middle at index 2. The two cells on each side
		// show neighbouring days, or are hidden past the cycle's ends.
		cells[2].SetDay( todayId, true );

		// Example: with todayId 1, cells[1] shows day 0 and cells[0] is hidden, since day -1 does
		// not exist.
		for (var i = 1; i <= 2; i++)
		{
			var k = todayId - i;
			if (k >= 0)
			{
				cells[2 - i].gameObject.Show();
				cells[2 - i].SetDay( k, false );
			}
			else
			{
				cells[2 - i].gameObject.Hide();
			}
		}

		for (var i = 1; i <= 2; i++)
		{
			var k = todayId + i;
			if (k <= 6)
			{
				cells[2 + i].gameObject.Show();
				cells[2 + i].SetDay( k, false );
			}
			else
			{
				cells[2 + i].gameObject.Hide();
			}
		}

		infoLabel.text = "Day " + ( todayId + 1 ) + " of 7 - the cycle refreshes every 7 days";
	}

	void OnCollect()
	{
		AudioController.Play( "daily_reward" );

		switch (UserData.DailyRewardIndex)
		{
		case 0:
			UserData.AddCurrency( MSCurrency.Credits, 150 );
			break;
		case 1:
			UserData.AddCurrency( MSCurrency.Credits, 300 );
			break;
		case 2:
			UserData.AddCurrency( MSCurrency.Gems, 1 );
			break;
		case 3:
			UserData.AddCurrency( MSCurrency.Credits, 750 );
			break;
		case 4:
			UserData.AddCurrency( MSCurrency.Credits, 1250 );
			break;
		case 5:
			UserData.AddCurrency( MSCurrency.Gems, 3 );
			break;
		case 6:
			UserData.AddCurrency( MSCurrency.Credits, 2000 );
			break;
		}

		MessageDispatcher.SendMessage( "UpdateCurrency" );

		//
		// Advance day
		//

		++UserData.DailyRewardIndex;
		// Records when today's reward was collected.
		UserData.LastDailyRewardRefresh = DateTime.UtcNow;

		// Wraps past index 6 back to 0, so collecting the seventh day restarts the cycle.
		if (UserData.DailyRewardIndex > 6)
			UserData.DailyRewardIndex = 0;

		Close();
	}
}
