/*
 * Combines the sound and music toggles with test cheats, save management and Facebook account
 * linking. The toggles keep AudioController category volumes and UserData in step, and the button
 * labels are read back from UserData. Facebook linking is a chain of callbacks. FacebookConnect
 * logs in, then OnConnectedToFacebook checks whether the account exists on the server.
 * OnCheckFbExists records the answer in isNewFbAccount and links the account.
 * OnAccountConnectedToFacebook then uploads or downloads the save, and OnGetCloudSave reloads the
 * menu scene.
 */
using System;
using com.ootii.Messages;
using DG.Tweening;
using UnityEngine;

public class DeveloperPanel : SceneSingleton< DeveloperPanel >
{
	public UIButton     fbConnectButton;
	public BubbleButton soundBtn;
	public BubbleButton musicBtn;

	bool	isNewFbAccount;

	public void Open()
	{
		UIPanelTransitions.ZoomInChildPanel( gameObject, 2 );

		UpdateSoundBtn();
		UpdateMusicBtn();
	}

	public void Close()
	{
		SceneSingleton< MenuSceneController >.Instance.OpenMainMenu();
	}

	void UpdateSoundBtn()
	{
		// Any volume above zero counts as enabled.
		if (UserData.SoundVolume > 0.0f) {
			soundBtn.SetLabel( "Sound FX Enabled" );
		} else {
			soundBtn.SetLabel( "Sound FX Disabled" );
		}
	}

	void UpdateMusicBtn()
	{
		if (UserData.MusicVolume > 0.0f) {
			musicBtn.SetLabel( "Music Enabled" );
		} else {
			musicBtn.SetLabel( "Music Disabled" );
		}
	}

	/// <summary>
	/// Sound is either fully off or fully on; toggling from any non-zero volume sets it to zero.
	/// </summary>
	public void ToggleSoundFX()
	{
		if (UserData.SoundVolume > 0.0f) {
			AudioController.SetCategoryVolume("SFX", 0.0f);
			UserData.SoundVolume = 0.0f;
		} else {
			AudioController.SetCategoryVolume("SFX", 1.0f);
			UserData.SoundVolume = 1.0f;
		}
		UpdateSoundBtn();
	}

	public void ToggleMusic()
	{
		if (UserData.MusicVolume > 0.0f) {
			AudioController.SetCategoryVolume("Music", 0);
			UserData.MusicVolume = 0.0f;
		} else {
			AudioController.SetCategoryVolume("Music", 1.0f);
			UserData.MusicVolume = 1.0f;
		}
		UpdateMusicBtn();
	}

	//
	// Cheats
	//

	void OnEnable()
	{
		SetButtonStates();
	}

	void SetButtonStates()
	{
		fbConnectButton.isEnabled = !FacebookService.IsLoggedIn();
	}

	public void AddToInventory()
	{
		for (var i = 0; i < 10; i++)
			UserData.AddItem( LootGenerator.CreateItem() );
	}

	public void ClearInventory()
	{
		// Destroy all items you don't have equipped
		var num = UserData.Items.Count;
		// Walks backwards so RemoveAt does not shift items not yet checked. Equipped items are
		// kept.
		while (num-- > 0)
		{
			if (UserData.Items[num].isEquipped == false)
				UserData.Items.RemoveAt( num );
		}
	}

	public void AddGoldAndGems()
	{
		UserData.AddCurrency( MSCurrency.Credits, 100 );
		UserData.AddCurrency( MSCurrency.Gems, 5 ) ;
		MessageDispatcher.SendMessage( "UpdateCurrency" );
	}

	public void RemoveGoldAndGems()
	{
		UserData.Gems = -5;
		UserData.Coins = -5;
		MessageDispatcher.SendMessage( "UpdateCurrency" );
	}

	public void ResetFreeRefresh()
	{
		// Moves the last bot refresh back 24 hours, so it looks one day older.
		UserData.LastBotRefresh = UserData.LastBotRefresh - new TimeSpan( 24, 0, 0 );
	}

	// -----------------------------
	// QUESTS
	// -----------------------------

	public void ResetQuests()
	{
		UserData.QuestsUnlocked = 0;
	}

	public void UnlockNextQuest()
	{
		UserData.QuestsUnlocked++;
	}
	
	// -----------------------------
	// SYNC
	// -----------------------------

	public void DeleteSave()
	{
		// Logs out of Facebook before deleting the ES2 default save folder. The popup asks for a
		// restart to see the change.
		FacebookService.Logout();
		ES2.DeleteDefaultFolder();
		Singleton< PopupController >.Instance.Notify( "Notification", "Save data deleted - restart app to see changes.", null, "Ok" );
	}
	
	public void Upload()
	{
		SSService.CloudSave();
	}

	/// <summary>
	/// Keyboard shortcuts: C runs AddGoldAndGems and D runs RemoveGoldAndGems.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown( KeyCode.C ))
			AddGoldAndGems();
		
		if (Input.GetKeyDown( KeyCode.D ))
			RemoveGoldAndGems();
	}
	
	//--------------------
	// FACEBOOK
	//--------------------

	public void FacebookConnect()
	{
		Singleton< PopupController >.Instance.Wait( "Notification", "Connecting to Facebook ..." );
		FacebookService.Login( OnConnectedToFacebook );
	}

	void OnConnectedToFacebook( bool result )
	{
		Singleton< PopupController >.Instance.Clear();
		if (result) {
			SSService.CheckFbExists( OnCheckFbExists );
		}
	}

	void OnCheckFbExists( SSResult result )
	{
		Singleton< PopupController >.Instance.Clear();
		// A None result is treated as a new account and Conflict as an existing one. Both then
		// link the account; any other code does nothing further.
		if (result.code == ErrorCode.None) {

			isNewFbAccount = true;
			SSService.ConnectAccountToFacebook( OnAccountConnectedToFacebook );
		}
		else if (result.code == ErrorCode.Conflict)
		{
			isNewFbAccount = false;
			SSService.ConnectAccountToFacebook( OnAccountConnectedToFacebook );
		}
	}

	void OnAccountConnectedToFacebook( SSResult result )
	{
		if (result.code == ErrorCode.None)
		{
			// isNewFbAccount, set in OnCheckFbExists, decides the direction: a new account uploads
			// this device's save, and an existing one downloads its cloud save.
			if (isNewFbAccount) {
				Debug.Log( "Creating first cloud save for Fb account " + FacebookService.UserId );
				SSService.CloudSave( OnGetCloudSave );
				Singleton< PopupController >.Instance.Wait( "Notification", "Syncing account data ..." );
			}
			else
			{
				Debug.Log( "Retrieving cloud save for Fb account " + FacebookService.UserId );
				SSService.GetCloudSave( OnGetCloudSave );
				Singleton< PopupController >.Instance.Wait( "Notification", "Importing account data ..." );
			}
		}
	}

	void OnGetCloudSave( SSResult result )
	{
		if (result.code == ErrorCode.None)
		{
			// On success the temporary account id becomes the account id and the menu scene is
			// reloaded.
			UserData.AccountId = SSService.TemporaryAccountId;
			Application.LoadLevel((int) MSScene.Menu);

			Singleton< PopupController >.Instance.Notify( "Notification", "Your save data will now be synced across devices.", null, "Ok" );
		}
		else
		{
			Singleton< PopupController >.Instance.Notify( "Notification", "Error syncing account data.", null, "Ok" );
		}
	}
}
