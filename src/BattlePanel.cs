/*
 * Runs the live-duel lobby. Each match button stores a room type and visibility in UserData, shows
 * a cancellable popup and connects to Photon. Photon's callbacks then read that state to choose
 * matchmaking, a new private room or a friend's room. UserData.RoomVisibility and
 * UserData.DuelRoomId carry the choice from the button to OnConnectedToMaster, so they must be set
 * before ConnectToPhotonServer. Creating or joining a room closes this panel and opens the room
 * panel. Failures show an error popup.
 */
using System;
using DG.Tweening;
using com.ootii.Messages;
using Facebook.Unity;
using UnityEngine;

public class BattlePanel : SceneSingleton< BattlePanel >
{
	public UIButton    closeButton;

	void Start()
	{
		EventDelegate.Set( closeButton.onClick, Close );
	}

	public void Open()
	{
		UIPanelTransitions.ZoomInChildPanel( gameObject, 2 );
	}

	public void Close()
	{
		SceneSingleton< MenuSceneController >.Instance.OpenMainMenu();
	}

	void OnEnable()
	{
		// Clears any friend room id left from an earlier join, so a later buddy match creates a
		// private room instead of trying the old one.
		UserData.DuelRoomId = string.Empty;
		Singleton< PhotonService >.Instance.SetupPlayerData();
		Singleton< PhotonService >.Instance.SetPlayerName();
	}

	public void BotArena()
	{
		SceneSingleton< MenuSceneController >.Instance.OpenBotsPanel();
	}

	public void RandomMatch()
	{
		UserData.RoomType = MSRoomType.LiveVS;
		UserData.RoomVisibility = MSRoomVisibility.Public;

		// The Cancel button calls OnCancelSearch, which disconnects from Photon.
		Singleton< PopupController >.Instance.Notify( "Random Match", "Connecting to server ...", OnCancelSearch, "Cancel" );
		ConnectToPhotonServer( true );
		return;
	}

	public void BuddyMatch()
	{
		UserData.RoomType = MSRoomType.LiveVS;
		UserData.RoomVisibility = MSRoomVisibility.FriendsOnly;

		// Buddy matches need a Facebook login; without one only a notice is shown and no
		// connection is made.
		if (!FacebookService.IsLoggedIn())
		{
			Singleton< PopupController >.Instance.Notify( "Notification", "Options > Facebook Connect is required to start buddy matches.", null, "Ok" );
			return;
		}
		
		Singleton< PopupController >.Instance.Notify( "Buddy Match", "Connecting to server ...", OnCancelSearch, "Cancel" );
		ConnectToPhotonServer( true );
	}

	public void JoinFriendRoom( string gameId )
	{
		UserData.RoomType = MSRoomType.LiveVS;
		UserData.RoomVisibility = MSRoomVisibility.FriendsOnly;
		// A non-empty DuelRoomId makes OnConnectedToMaster join this room instead of creating one.
		UserData.DuelRoomId = gameId;

		Singleton< PopupController >.Instance.Notify( "Random Match", "Joining duel room ...", OnCancelSearch, "Cancel" );
		ConnectToPhotonServer( true );
	}

	void OnCancelSearch()
	{
		PhotonNetwork.Disconnect();
	}

	void ConnectToPhotonServer( bool result )
	{
		if (result)
			PhotonNetwork.ConnectUsingSettings( "1.0" );
		else
			Singleton< PopupController >.Instance.Notify( "Error", "Couldn't retrieve friends list from Facebook. Try again later!", null, "Ok" );
	}

	//--------------------
	// PHOTON
	//--------------------

	void OnConnectedToMaster()
	{
		// Public goes to matchmaking. FriendsOnly creates a private room when DuelRoomId is empty
		// (BuddyMatch) and joins that id otherwise (JoinFriendRoom).
		if (UserData.RoomVisibility == MSRoomVisibility.Public)
		{
			Singleton< PhotonService >.Instance.JoinMatchmaking();
		}
		else if (UserData.RoomVisibility == MSRoomVisibility.FriendsOnly && UserData.DuelRoomId == string.Empty)
		{
			Singleton< PhotonService >.Instance.CreatePrivateRoom();
		}
		else if (UserData.RoomVisibility == MSRoomVisibility.FriendsOnly)
		{
			Singleton< PhotonService >.Instance.JoinFriendRoom( UserData.DuelRoomId );
		}
	}

	/// <summary>
	/// No room could be joined at random, so a new public room is created instead.
	/// </summary>
	void OnPhotonRandomJoinFailed()
	{
		Singleton< PhotonService >.Instance.CreatePublicRoom();
	}
	
	void OnCreatedRoom()
	{
		UserData.RoomName = PhotonNetwork.room.name;

		Close();
		SceneSingleton< MenuSceneController >.Instance.OpenRoomPanel();
		Singleton< PopupController >.Instance.Clear();
	}
	
	void OnJoinedRoom()
	{
		Close();
		SceneSingleton< MenuSceneController >.Instance.OpenRoomPanel();
		Singleton< PopupController >.Instance.Clear();
	}
	
	void OnPhotonJoinRoomFailed( object[] codeAndMsg ) // codeAndMsg[0] is short ErrorCode. codeAndMsg[1] is string debug msg
	{
		Debug.Log( codeAndMsg[1] );
		// The invitation failed, so its id is dropped before returning to the invites list and
		// disconnecting.
		UserData.DuelRoomId = string.Empty;

		Singleton< PopupController >.Instance.Notify( "Error", "Invitation is no longer valid!", null, "Ok" );
		SceneSingleton< MenuSceneController >.Instance.OpenGameInvitesPanel();
		PhotonNetwork.Disconnect();
	}

	void OnFailedToConnectToPhoton()
	{
		Singleton< PopupController >.Instance.Notify( "Error", "Couldn't connect to game servers. Try again later!", null, "Ok" );
	}
}
