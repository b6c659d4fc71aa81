/*
 * Controls the main menu's bottom bar and avatar header. On start it reports items whose security
 * boosters ran out and checks the daily reward. It also replaces the scheduled local reminders and
 * asks the service to refresh the push token and invites. Open and Close slide the bar in or out
 * and show or hide the stats panel. DisplayCurrentAvatar updates the labels and pedestal from
 * UserData.CurrentAvatar.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using VoxelBusters.NativePlugins;
using System.Collections.Generic;

public class MenuPanel : SceneSingleton<MenuPanel> {

	public Transform bottomBar;
	public UIButton[] buttons;
	public UILabel nameLabel;
	public UILabel subtitleLabel;
	public StatsPanel statsPanel;
	
	public bool isClosed = true;

	void Start() {
		DisplayUsedUpItems();
		bottomBar.transform.localPosition = Vector3.zero;
		SSService.UpdateUserRemoteNotificationToken();

		CheckDailyReward();
		ScheduleLocalNotifications();

		SSService.CheckInvites();
	}

	void CheckDailyReward() {
		TimeSpan interval = DateTime.UtcNow - UserData.LastDailyRewardRefresh;
		// The reward opens once 23 or more hours have passed since the last refresh, measured in
		// UTC: 22.5 hours gives nothing, 23.0 opens the panel.
		if (interval.TotalHours >= 23) {
			DisplayDailyReward();
		}
	}

	void DisplayDailyReward() {
		Singleton<PopupController>.Instance.Clear();
		SceneSingleton<MenuSceneController>.Instance.OpenDailyRewardPanel();
	}

	void DisplayUsedUpItems() {
		// Builds one line per name. The list is cleared even when empty, so each name is reported
		// once.
		if (UserData.itemsWithUsedUpSecurityBoosters.Count > 0) {
			string names = "\n";
			foreach (string name in UserData.itemsWithUsedUpSecurityBoosters) {
				names += name + "\n";
			}
			Singleton<PopupController>.Instance.Notify("Notification", "The following items have expended their security boosters.\n" + names, null, "Ok");
		}
		UserData.itemsWithUsedUpSecurityBoosters.Clear();
	}

	public void NextAvatar() {
		UserData.ShiftAvatarIndex(1);
		DisplayCurrentAvatar();
	}

	public void PrevAvatar() {
		UserData.ShiftAvatarIndex(-1);
		DisplayCurrentAvatar();
	}

	public void DisplayCurrentAvatar() {
		JObject avatar = GameResources.GetAvatarObj(UserData.CurrentAvatar);
		nameLabel.text = avatar.Value<string>("name").ToUpper();
		subtitleLabel.text = avatar.Value<string>("subtitle");
		SceneSingleton<PedastalView>.Instance.UpdatePlayerAvatar();

		if (SceneSingleton<MenuSceneController>.Instance.avatarPanel.gameObject.activeSelf) {
			return;			// dont refresh stats if this is triggered from avatar panel since it will do its own refresh
		}
		statsPanel.RefreshForCurrentAvatar();
	}

	/// <summary>
	/// Builds a one-shot notification that carries the data string under the "data" key; its fire
	/// date is local time now plus fireAfterSec.
	/// </summary>
	CrossPlatformNotification CreateLocalNotification(string msg, string data, long fireAfterSec) {
		IDictionary customData = new Dictionary<string, string> {
			{"data", data}
		};

		CrossPlatformNotification.iOSSpecificProperties iOSSpecific = new CrossPlatformNotification.iOSSpecificProperties();
		iOSSpecific.HasAction 			= false;

		CrossPlatformNotification.AndroidSpecificProperties androidSpecific = new CrossPlatformNotification.AndroidSpecificProperties();
		androidSpecific.ContentTitle	= msg;
		
		CrossPlatformNotification notification = new CrossPlatformNotification() { 
			AlertBody 			= msg,
			FireDate 			= System.DateTime.Now.AddSeconds(fireAfterSec),
			RepeatInterval 		= eNotificationRepeatInterval.NONE,
			UserInfo 			= customData,
			iOSProperties 		= iOSSpecific,
			AndroidProperties 	= androidSpecific
		};

		return notification;
	}

	void ScheduleLocalNotifications() {
		// Cancelling first means each Start replaces both reminders instead of adding more, so the
		// delays count from the latest start.
		NPBinding.NotificationService.CancelAllLocalNotification();

		NPBinding.NotificationService.ScheduleLocalNotification(CreateLocalNotification("Time to stretch some muscles against the stronger fighters.", "inactivity", 259200));		// 3 days of inactivity
		NPBinding.NotificationService.ScheduleLocalNotification(CreateLocalNotification("Your monkeys are planning to return to the circus.", "inactivity", 604800));			// 7 days of inactivity
	}

	public void Open() {
		gameObject.SetActive(true);

		statsPanel.Show();

		// Killing tweens on the bar's transform first stops an unfinished slide from fighting the
		// new one.
		DOTween.Kill(bottomBar.transform);
		bottomBar.DOLocalMoveY(0, .2f);

		DisplayCurrentAvatar();
	}

	public void Close() {
		statsPanel.Hide();

		DOTween.Kill(bottomBar.transform);
		// Slides the bar 200 units below its open position of 0, a little slower than opening.
		bottomBar.DOLocalMoveY(-200, .3f);
		
		CancelInvoke();
	}
}
