/*
 * One row of the invites list, showing a single pending invite's sender, picture and age. Its
 * accept and reject buttons broadcast AcceptInvite or RejectInvite carrying the invite, which
 * GameInvitesPanel handles.
 */
using System;
using System.Linq;
using BestHTTP;
using UnityEngine;

public class GameInvitationCell : UIWrapContentEntry
{
	public GameObject   buttonGO;
	public UITexture    image;
	public UILabel      nameLabel;
	public UILabel      timeLeftLabel;
	public BubbleButton actionButton;
	public BubbleButton cancelButton;

	public int baseIndex;

	InvitationEntity _entity;

	public override void OnInitializeItem( GameObject go, int wrapIndex, int realIndex )
	{
		if (go == gameObject)
		{
			// Real indexes run from 0 downward, so index -2 shows SSService.gameInvites[2].
			// Positive indexes, or ones past the end of the list, hide the row.
			baseIndex = Mathf.Abs( realIndex );
			if (realIndex <= 0 && baseIndex < SSService.gameInvites.Count)
			{
				Init( SSService.gameInvites[baseIndex] );
			}
			else
			{
				Hide();
			}
		}
	}

	public void Init( InvitationEntity entity )
	{
		buttonGO.Show();
		_entity = entity;

		nameLabel.text = entity.sender_name;
		// Shows the time elapsed since the invite was created, not the time remaining.
		timeLeftLabel.text = PrettyTimestamp.PrettifyHMS( DateTime.UtcNow - entity.date_created ) + " ago";

		EventDelegate.Set( actionButton.button.onClick, OnAccept );
		EventDelegate.Set( cancelButton.button.onClick, OnCancel );

		RetrieveUserPicture();
	}

	void OnAccept()
	{
		com.ootii.Messages.MessageDispatcher.SendMessage( this, "AcceptInvite", _entity, -1f );
	}

	void OnCancel()
	{
		com.ootii.Messages.MessageDispatcher.SendMessage( this, "RejectInvite", _entity, -1f );
	}
	
	void RetrieveUserPicture()
	{
		string profilePictureUrl = "https://graph.facebook.com/" + _entity.sender_fbid + "/picture?width=80&height=80";
		
		HTTPRequest request = new HTTPRequest( new Uri( profilePictureUrl ), HTTPMethods.Get, OnRetrieveUserPicture );
		request.Send();
	}
	
	void OnRetrieveUserPicture( HTTPRequest request, HTTPResponse response )
	{
		// A null response leaves the image unchanged.
		if (response == null)
			return;
		Texture2D userPicture = new Texture2D (0, 0);
		userPicture.LoadImage( response.Data );
		
		image.mainTexture = userPicture;
	}

	void Hide()
	{
		// Only the button object is hidden; Init shows it again when the row is reused.
		buttonGO.SetActive( false );
	}
}
