/*
 * Lists pending duel invites and handles accepting or rejecting them. Listeners are added in
 * OnEnable and removed in OnDisable, so messages are handled only while the panel is active. A
 * refresh is a round trip. TriggerRefresh sends CheckForNewInvites, and its handler asks SSService
 * for invites. A successful load then rebuilds the list through RefreshContent.
 */
using System.Collections.Generic;
using com.ootii.Messages;
using Facebook.Unity;
using UnityEngine;

public class GameInvitesPanel : MonoBehaviour
{
	public UIButton     closeButton;
	public UIButton     refreshButton;
	public UIScrollView scrollView;
	public UIWrapContent wrapContent;
	public UILabel infoLabel;

	void Start()
	{
		scrollView.gameObject.Hide();
		EventDelegate.Set( closeButton.onClick, Close );
		EventDelegate.Set( refreshButton.onClick, TriggerRefresh );
	}

	void OnEnable()
	{
		MessageDispatcher.AddListener( "CheckForNewInvites", OnMSCheckInvites );
		MessageDispatcher.AddListener( "AcceptInvite", OnMSAcceptInvite );
		MessageDispatcher.AddListener( "RejectInvite", OnMSRejectInvite );
		
		TriggerRefresh();
	}
	
	void OnDisable()
	{
		MessageDispatcher.RemoveListener( "CheckForNewInvites", OnMSCheckInvites );
		MessageDispatcher.RemoveListener( "AcceptInvite", OnMSAcceptInvite );
		MessageDispatcher.RemoveListener( "RejectInvite", OnMSRejectInvite );
	}

	void OnMSCheckInvites( IMessage message )
	{
		SSService.CheckInvites( OnLoadedInvites );
	}

	void OnMSAcceptInvite( IMessage message )
	{
		var invite = (InvitationEntity)message.Data;

		SSService.AcceptInvite( invite );
		// The room name is read before the invite is removed from the list.
		var roomName = invite.game_id;

		SSService.gameInvites.Remove( invite );

		RefreshContent();

		Close();
		SceneSingleton< MenuSceneController >.Instance.OpenBattleMenu();
		// JoinFriendRoom runs after OpenBattleMenu. If the battle panel's OnEnable ran after this
		// call instead, it would clear the DuelRoomId set here.
		SceneSingleton< MenuSceneController >.Instance.battlePanel.JoinFriendRoom( roomName );
	}
	
	void OnMSRejectInvite( IMessage message )
	{
		var invite = (InvitationEntity)message.Data;
		
		SSService.RejectInvite( invite );
		SSService.gameInvites.Remove( invite );

		RefreshContent();
	}

	void OnLoadedInvites( SSResult result )
	{
		if (result.code == ErrorCode.None)
		{
			RefreshContent();
		}
	}

	public void Open()
	{
		UIPanelTransitions.ZoomInChildPanel( gameObject, 2 );
	}

	public void Close()
	{
		SceneSingleton< MenuSceneController >.Instance.OpenMainMenu();
	}

	void TriggerRefresh()
	{
		MessageDispatcher.SendMessage( this, "CheckForNewInvites", null, -1f );
	}

	public void RefreshContent()
	{
		var numInvites = SSService.gameInvites.Count;
		wrapContent.maxIndex = 0;
		// The negative index range matches the rows' use of real indexes from 0 downward. With 3
		// invites, rows 0, -1 and -2 show invites 0 to 2.
		wrapContent.minIndex = -numInvites;
		wrapContent.UpdateAllItems();
		
		scrollView.currentMomentum = new Vector3( 0, 0, 0 );
		// Stops any scrolling and returns the list to its start after the contents change.
		scrollView.ResetPosition();
		scrollView.gameObject.SetActive( numInvites > 0 );

		if (numInvites == 0) {
			infoLabel.text = "No pending duel invites.";
		} else {
			infoLabel.text = string.Empty;
		}
	}
}
