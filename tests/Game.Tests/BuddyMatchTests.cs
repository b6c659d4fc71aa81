/*
 * Tests buddy matches between Facebook friends: sending an invite from the friends list and the
 * record it leaves on the server, accepting and rejecting invites, staying signed in after a
 * restart, and sending the push token and scheduling reminders on the menu. Game runs the game in
 * this process. OtherCopy runs another copy with its own process; its Until and Get take paths and
 * values as strings. Game.Stored and Game.Field read the server's records, so the tests can check
 * invites and accounts on the server as well as in the client.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class BuddyMatchTests {
	/// <summary>
	/// Each constant is a Facebook id, a colon and a display name, as fbUser and fbFriends take
	/// them.
	/// </summary>
	const string Ann = "100:Ann Lee", Bo = "200:Bo Kim";

	[Fact]
	public void TheHostInvitesAFriendFromTheFriendsList() {
		using (var game = new Game(fbUser: Ann, fbFriends: "200:Bo Kim,300:Cy Moe,400:Di Ray")) {
			game.RegisterWithFacebook("Annie");
			RoomPanel room = StartBuddyMatch(game);
			Assert.Equal(PhotonNetwork.room.name, UserData.RoomName);
			game.Do("call RoomPanel.OpenInvites");
			var invites = (InvitePanel) game.Get("InvitePanel");
			game.Until(() => invites.scrollView.gameObject.activeSelf);
			// Friends are shown two to a row: Row0 holds Bo Kim and Cy Moe, and Row1 holds Di Ray
			// with its second slot hidden.
			Assert.Equal(new[] { "Bo Kim", "Cy Moe", "Di Ray" }, new[] { "#Row0.#0", "#Row0.#1", "#Row1.#0" }.Select(p => Friend(game, p).realNameLabel.text));
			Assert.False(Friend(game, "#Row1.#1").gameObject.activeSelf);
			// Slot 0 of Row1 is Di Ray. After the invite, the room waits for that name and hides
			// its invite button.
			game.Do("click InvitePanel.wrapContent.#Row1.#slots 0.#inviteButton");
			game.Until(() => game.PopupMessage() == "Invite sent! The invite will be remain valid until you leave this room.");
			Assert.False(invites.gameObject.activeSelf);
			Assert.True(room.hasInvited);
			Assert.False(room.inviteButton.activeSelf);
			Assert.Equal("Waiting for\nDi Ray...", room.queueTimeLabel.text);
			// The one stored invite holds Di Ray's id "400", the room name, and the sender's
			// Facebook name and id, not the username "Annie".
			object invite = game.Stored("invites").Single();
			Assert.Equal(new[] { "400", UserData.RoomName, "Ann Lee", "100" },
				new[] { "ReceiverFbId", "GameId", "SenderName", "SenderFbId" }.Select(f => Game.Field(invite, f)));
		}
	}

	[Fact]
	public void WithoutFacebookThereIsNoBuddyMatchAndWithoutFriendsNoOneToInvite() {
		using (var game = new Game(fbUser: "500:Ed Fox")) {
			game.RegisterGuest("Eddie");
			game.Do("call MenuSceneController.OpenBattleMenu");
			game.Do("call BattlePanel.BuddyMatch");
			// A guest is refused with this message, and no Photon room is made.
			Assert.Equal("Options > Facebook Connect is required to start buddy matches.", game.PopupMessage());
			game.Do("wait 1");
			Assert.Null(PhotonNetwork.room);
			game.Do("call MenuSceneController.OpenDeveloperPanel");
			game.Do("call DeveloperPanel.FacebookConnect");
			game.Until(() => game.PopupMessage() == "Your save data will now be synced across devices.");
			game.Do("wait 1");
			StartBuddyMatch(game);
			game.Do("call RoomPanel.OpenInvites");
			var invites = (InvitePanel) game.Get("InvitePanel");
			// After linking, this user has no fbFriends, so the invite panel reports that no
			// friends are playing and hides its list.
			game.Until(() => invites.infoLabel.text.StartsWith("No friends playing"));
			Assert.False(invites.scrollView.gameObject.activeSelf);
		}
	}

	// The restarts run as the host in its own process, as a player would start it again.
	[Fact]
	public void AFacebookPlayerStaysSignedInAfterARestart() {
		using (var first = new Game(fbUser: "500:Fi Ona", fbFriends: "600:Gus")) {
			first.RegisterWithFacebook("Fiona");
			// The restart reuses first's save directory, reaches the menu with the Facebook name
			// restored, and can open a buddy room.
			using (var again = new OtherCopy("500:Fi Ona", "600:Gus", first.SaveDir)) {
				again.Until("Application.loadedLevel", "2");
				again.Until("UserData.FBName", "Fi Ona");
				again.Do("call MenuSceneController.OpenBattleMenu");
				again.Do("call BattlePanel.BuddyMatch");
				again.Until("RoomPanel.gameObject.activeSelf", "True");
			}
			// Started from the same save with no Facebook user, the copy still reaches the menu
			// but reports no Facebook login.
			using (var signedOut = new OtherCopy(null, null, first.SaveDir)) {
				signedOut.Until("Application.loadedLevel", "2");
				Assert.Equal("False", signedOut.Get("FB.IsLoggedIn"));
			}
		}
	}

	// The host runs in another process, so that its room lives while the friend joins it.
	[Fact]
	public void TheFriendAcceptsTheInviteAndJoinsTheHostsRoom() {
		using (var game = new Game(fbUser: Bo, fbFriends: Ann))
		using (var host = new OtherCopy(Ann, Bo)) {
			host.Until("Application.loadedLevel", "1");
			host.Do("call ChooseAccountPanel.FacebookConnect");
			// The host has no account yet, so the Facebook login goes on to the username panel.
			host.Until("SetUsernamePanel.gameObject.activeSelf", "True");
			host.Do("type SetUsernamePanel.usernameLabel Annie");
			host.Do("click SetUsernamePanel.acceptButton");
			host.Until("Application.loadedLevel", "2");
			host.Do("call MenuSceneController.OpenBattleMenu");
			host.Do("call BattlePanel.BuddyMatch");
			host.Until("RoomPanel.gameObject.activeSelf", "True");
			host.Do("call RoomPanel.OpenInvites");
			host.Until("InvitePanel.wrapContent.#Row0.#0.activeSelf", "True");
			host.Do("click InvitePanel.wrapContent.#Row0.#slots 0.#inviteButton");
			host.Until("RoomPanel.hasInvited", "True");
			// The room name is kept so the test can check that Bo joined this same room.
			string roomName = host.Get("UserData.RoomName");

			game.RegisterWithFacebook("Bobby");
			var badge = (InviteCountBadge) game.Get("InviteCountBadge");
			// The badge shows one pending invite once Bo's menu has loaded.
			game.Until(() => badge.countObj.activeSelf);
			Assert.Equal("1", badge.countLabel.text);
			game.Do("call MenuSceneController.OpenGameInvitesPanel");
			game.Until(() => ((GameInvitesPanel) game.Get("GameInvitesPanel")).scrollView.gameObject.activeSelf);
			var cell = Cell(game, 0);
			Assert.Equal("Ann Lee", cell.nameLabel.text);
			Assert.EndsWith(" ago", cell.timeLeftLabel.text);
			// The time label of the single invite ends in " ago", and the empty second row hides
			// its button.
			Assert.False(Cell(game, 1).buttonGO.activeSelf);
			game.Do("click GameInvitesPanel.wrapContent.#Row0.#actionButton.#button");
			var room = (RoomPanel) game.Get("MenuSceneController.roomPanel");
			// Accepting puts two players in the host's room and removes the invite both from the
			// client list and from the server.
			game.Until(() => room.gameObject.activeSelf && PhotonNetwork.room.playerCount == 2);
			Assert.Equal(roomName, PhotonNetwork.room.name);
			Assert.Empty(SSService.gameInvites);
			Assert.Empty(game.Stored("invites"));
			Assert.Equal("Annie", room.opponentNameLabel.text);
			host.Until("PhotonNetwork.room.playerCount", "2");
			host.Until("RoomPanel.opponentNameLabel.text", "Bobby");
		}
	}

	[Fact]
	public void ARejectedInviteLeavesTheListAndAnInviteToAGoneRoomIsNoLongerValid() {
		using (var host = new Game(fbUser: Ann, fbFriends: Bo)) {
			host.RegisterWithFacebook("Annie");
			// Each pass opens a room, invites Bo and closes the room again, so two invites remain
			// for rooms that are now closed.
			for (int i = 0; i < 2; i++) {
				StartBuddyMatch(host);
				host.Do("call RoomPanel.OpenInvites");
				host.Until(() => ((InvitePanel) host.Get("InvitePanel")).scrollView.gameObject.activeSelf);
				host.Do("click InvitePanel.wrapContent.#Row0.#slots 0.#inviteButton");
				host.Until(() => host.PopupMessage() != null && host.PopupMessage().StartsWith("Invite sent!"));
				host.Do("call RoomPanel.Close");
			}
			using (var game = new Game(fbUser: Bo, fbFriends: Ann, server: host.Server)) {
				game.RegisterWithFacebook("Bobby");
				game.Do("call MenuSceneController.OpenGameInvitesPanel");
				var invites = (GameInvitesPanel) game.Get("GameInvitesPanel");
				game.Until(() => invites.scrollView.gameObject.activeSelf);
				Assert.Equal(2, SSService.gameInvites.Count);
				// Rejecting the first row leaves one invite, and a refresh from the server still
				// shows one.
				game.Do("click GameInvitesPanel.wrapContent.#Row0.#cancelButton.#button");
				game.Do("wait 0.5");
				Assert.Single(SSService.gameInvites);
				Assert.False(Cell(game, 1).buttonGO.activeSelf);
				game.Do("click GameInvitesPanel.refreshButton");
				game.Do("wait 0.5");
				Assert.Single(SSService.gameInvites);
				game.Do("click GameInvitesPanel.wrapContent.#Row0.#actionButton.#button");
				// The remaining invite points to a closed room. Accepting it gives this message,
				// empties the list, joins no room and removes the invite from the server.
				game.Until(() => game.PopupMessage() == "Invitation is no longer valid!");
				game.Until(() => invites.infoLabel.text == "No pending duel invites.");
				Assert.True(invites.gameObject.activeSelf);
				Assert.Null(PhotonNetwork.room);
				Assert.Empty(game.Stored("invites"));
			}
		}
	}

	[Fact]
	public void TheMenuSendsThePushTokenAndSchedulesTheInactivityReminders() {
		using (var game = new Game()) {
			game.RegisterGuest("Alice");
			// After sign-up the push token is set and is the DeviceToken of the one stored
			// account.
			Assert.NotEmpty(SSService.RemoteNotificationToken);
			Assert.Equal(SSService.RemoteNotificationToken, Game.Field(game.Stored("accounts").Single(), "DeviceToken"));
			Application.LoadLevel(2);
			game.Do("wait 1");
			var reminders = NPBinding.NotificationService.localNotifications.Select(n => n.Value).ToList();
			// Loading the menu schedules two reminders, 3 and 7 days ahead after rounding to whole
			// days, both tagged "inactivity" in UserInfo.
			Assert.Equal(new[] { 3, 7 }, reminders.Select(n => (int) Math.Round((n.FireDate - DateTime.Now).TotalDays)));
			Assert.All(reminders, n => Assert.Equal("inactivity", n.UserInfo["data"]));
		}
	}

	/// <summary>
	/// Opens the battle menu, asks for a buddy match and waits for the room panel. The panel is
	/// returned so callers can check it.
	/// </summary>
	static RoomPanel StartBuddyMatch(Game game) {
		game.Do("call MenuSceneController.OpenBattleMenu");
		game.Do("call BattlePanel.BuddyMatch");
		var room = (RoomPanel) game.Get("MenuSceneController.roomPanel");
		game.Until(() => room.gameObject.activeSelf);
		return room;
	}

	static FriendButton Friend(Game game, string path) {
		// Gets the FriendButton on the object at the given path under the invite list.
		return ((GameObject) game.Get("InvitePanel.wrapContent." + path)).GetComponent<FriendButton>();
	}

	static GameInvitationCell Cell(Game game, int row) {
		// Gets the invite cell of the given row of the invites list.
		return ((GameObject) game.Get("GameInvitesPanel.wrapContent.#Row" + row)).GetComponent<GameInvitationCell>();
	}
}
