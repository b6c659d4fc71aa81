/*
 * Shows one Facebook friend with their name and an 80 by 80 profile picture fetched over HTTP.
 * Clicking the invite button broadcasts an InviteFriend message carrying that friend.
 */
using System;
using BestHTTP;
using com.ootii.Messages;
using UnityEngine;

public class FriendButton : MonoBehaviour
{
	public UITexture    image;
	public UILabel      realNameLabel;
	public UILabel      playerNameLabel;
	public UIButton     inviteButton;

	FBFriend            _friend;

	public void Init( FBFriend friend )
	{
		_friend = friend;
		realNameLabel.text = friend.name;

		EventDelegate.Set( inviteButton.onClick, Invite );

		RetrieveUserPicture();
	}

	void RetrieveUserPicture()
	{
		string profilePictureUrl = "https://graph.facebook.com/" + _friend.id + "/picture?width=80&height=80";

		HTTPRequest request = new HTTPRequest( new Uri( profilePictureUrl ), HTTPMethods.Get, onRetrieveUserPicture );
		request.Send();
	}

	void onRetrieveUserPicture( HTTPRequest request, HTTPResponse response )
	{
		// A null response leaves the previous picture in place. LoadImage resizes the empty
		// texture to fit the downloaded image.
		if (response == null)
			return;
		Texture2D userPicture = new Texture2D (0, 0);
		userPicture.LoadImage( response.Data );

		image.mainTexture = userPicture;
	}

	public void Invite()
	{
		MessageDispatcher.SendMessage( this, "InviteFriend", _friend, -1f );
	}
}
