/*
 * Drives the game through its account flows and checks the results in UserData, SSService and the
 * server's stored accounts: guest sign-up, a name already taken, a returning player, an
 * unreachable server, Facebook sign-up and restore, and linking a guest to Facebook. A second Game
 * given first.Server sees the same accounts. One also given first.SaveDir starts from the same
 * local save, like the same device starting again; without it, it starts like a new device. The
 * fbUser strings are an id, a colon and a name. As these tests use them, level 1 holds the account
 * panels and level 2 the menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AccountTests {
	[Fact]
	public void GuestRegistersAndReachesTheMenu() {
		using (var game = new Game()) {
			game.Until(() => Application.loadedLevel == 1);
			game.Do("call ChooseAccountPanel.PlayAsGuest");
			game.Do("type SetUsernamePanel.usernameLabel Al");
			// A two-letter name gets a reply containing "disabled" from the accept button; the
			// five-letter name on the next lines goes through.
			Assert.Contains("disabled", game.Do("click SetUsernamePanel.acceptButton"));
			game.Do("type SetUsernamePanel.usernameLabel Alice");
			game.Do("click SetUsernamePanel.acceptButton");
			game.Until(() => Application.loadedLevel == 2);
			Assert.Equal("Alice", UserData.Username);
			Assert.Equal(MSAccountType.Guest, UserData.AccountType);
			// A positive id is the only sign checked that the server created the account.
			Assert.True(UserData.AccountId > 0);
		}
	}

	[Fact]
	public void ATakenNameIsRefused() {
		using (var first = new Game()) {
			first.RegisterGuest("Alice");
			// This Game shares the first one's server but not its save, so it starts unregistered
			// and "Alice" is already in use.
			using (var second = new Game(server: first.Server)) {
				second.Until(() => Application.loadedLevel == 1);
				second.Do("call ChooseAccountPanel.PlayAsGuest");
				second.Do("type SetUsernamePanel.usernameLabel Alice");
				second.Do("click SetUsernamePanel.acceptButton");
				// PopupMessage is null until a popup opens, so it is checked for null before
				// Contains is called.
				second.Until(() => second.PopupMessage() != null && second.PopupMessage().Contains("taken"));
				Assert.Equal(1, Application.loadedLevel);
				// After the refusal the player is still on level 1 and still Unregistered.
				Assert.Equal(MSAccountType.Unregistered, UserData.AccountType);
			}
		}
	}

	[Fact]
	public void AReturningPlayerSkipsThePanels() {
		using (var first = new Game()) {
			first.RegisterGuest("Bob");
			int id = UserData.AccountId;
			// Same server and same save: the saved account is used without the panels.
			using (var again = new Game(server: first.Server, saveDir: first.SaveDir)) {
				again.Until(() => Application.loadedLevel == 1);
				// This check runs as soon as level 1 loads, before the game moves on to level 2.
				Assert.False(((ChooseAccountPanel) again.Get("LoginSceneController.chooseAccountPanel")).gameObject.activeSelf);
				again.Until(() => Application.loadedLevel == 2);
				Assert.Equal("Bob", UserData.Username);
				Assert.Equal(id, UserData.AccountId);
				Assert.NotEmpty(SSService.AccessToken);
			}
		}
	}

	[Fact]
	public void WithTheServerUnreachableTheLoginSaysSo() {
		using (var first = new Game(fbUser: "100:Ann Lee")) {
			first.RegisterGuest("Bob");
			string token = SSService.AccessToken;
			// Wait blocks until the server has stopped, so the next Game starts with nothing to
			// contact.
			first.Server.StopAsync().Wait();
			using (var again = new Game(fbUser: "100:Ann Lee", server: first.Server, saveDir: first.SaveDir)) {
				again.Until(() => again.PopupMessage() == "Error contacting login server.");
				// The failed login leaves the saved access token as it was.
				Assert.Equal(token, SSService.AccessToken);
				Assert.True(((ChooseAccountPanel) again.Get("LoginSceneController.chooseAccountPanel")).gameObject.activeSelf);
				// After the popup is closed, a Facebook login fails with the same message and the
				// game stays on level 1.
				again.Do("click PopupController.yesButton");
				again.Do("call ChooseAccountPanel.FacebookConnect");
				again.Until(() => again.PopupMessage() == "Error contacting login server.");
				Assert.Equal(1, Application.loadedLevel);
			}
		}
	}

	[Fact]
	public void FacebookRegistersThenRestoresTheAccountOnAnotherDevice() {
		using (var first = new Game(fbUser: "100:Ann Lee")) {
			first.RegisterWithFacebook("Annie");
			Assert.Equal(MSAccountType.Facebook, UserData.AccountType);
			// The chained assignment sets UserData.Coins to 4321 and keeps 4321 in coins. The
			// upload on the next line sends this state to the server before the second device
			// starts.
			int id = UserData.AccountId, coins = UserData.Coins = 4321, items = UserData.Items.Count;
			first.Do("call MenuSceneController.OpenDeveloperPanel");
			first.Do("call DeveloperPanel.Upload");
			using (var second = new Game(fbUser: "100:Ann Lee", server: first.Server)) {
				second.Until(() => Application.loadedLevel == 1);
				// The new device starts with its own coins, not 4321, so the equal coins asserted
				// later can only have come from the server.
				Assert.NotEqual(coins, UserData.Coins);
				second.Do("call ChooseAccountPanel.FacebookConnect");
				second.Until(() => Application.loadedLevel == 2);
				Assert.Equal("Annie", UserData.Username);
				Assert.Equal(id, UserData.AccountId);
				Assert.Equal(coins, UserData.Coins);
				Assert.Equal(items, UserData.Items.Count);
			}
		}
	}

	[Fact]
	public void WithoutAFacebookUserTheLoginIsCancelled() {
		using (var game = new Game()) {
			game.Until(() => Application.loadedLevel == 1);
			game.Do("call ChooseAccountPanel.FacebookConnect");
			// With no fbUser there is no Facebook user to log in. One second later the account
			// panel is still shown and FacebookService reports no login.
			game.Do("wait 1");
			Assert.True(((ChooseAccountPanel) game.Get("LoginSceneController.chooseAccountPanel")).gameObject.activeSelf);
			Assert.False(FacebookService.IsLoggedIn());
		}
	}

	[Fact]
	public void AGuestLinksToFacebookFromTheOptions() {
		using (var game = new Game(fbUser: "200:Cy Moe")) {
			game.RegisterGuest("Cyrus");
			int id = UserData.AccountId;
			game.Do("call MenuSceneController.OpenDeveloperPanel");
			game.Do("call DeveloperPanel.FacebookConnect");
			// Linking keeps the guest's account id and sets FacebookService.UserId to "200", the
			// part of fbUser before the colon.
			game.Until(() => game.PopupMessage() == "Your save data will now be synced across devices.");
			Assert.Equal(2, Application.loadedLevel);
			Assert.Equal(id, UserData.AccountId);
			Assert.Equal("200", FacebookService.UserId);
		}
	}

	[Fact]
	public void AGuestLinkingAnAlreadyLinkedFacebookIdLoadsThatAccount() {
		using (var owner = new Game(fbUser: "300:Di Ray")) {
			owner.RegisterWithFacebook("Dianne");
			int ownerId = UserData.AccountId;
			using (var guest = new Game(fbUser: "300:Di Ray", server: owner.Server)) {
				guest.RegisterGuest("Guesty");
				guest.Do("call MenuSceneController.OpenDeveloperPanel");
				guest.Do("call DeveloperPanel.FacebookConnect");
				// The Facebook id already belongs to the owner's account, so linking switches the
				// guest to ownerId and the name "Dianne".
				guest.Until(() => UserData.AccountId == ownerId && guest.PopupMessage() == "Your save data will now be synced across devices.");
				Assert.Equal("Dianne", UserData.Username);
			}
		}
	}

	[Fact]
	public void LinkingToAnAccountWhoseCloudSaveIsCorruptSaysTheSyncFailed() {
		using (var owner = new Game(fbUser: "300:Di Ray")) {
			owner.RegisterWithFacebook("Dianne");
			// Reflection writes three bytes into the Save field of the one stored account, so the
			// owner's cloud save cannot be loaded. Linking then shows the sync error and the guest
			// keeps the name "Guesty".
			object account = owner.Stored("accounts").Single();
			account.GetType().GetField("Save").SetValue(account, new byte[] { 1, 2, 3 });
			using (var guest = new Game(fbUser: "300:Di Ray", server: owner.Server)) {
				guest.RegisterGuest("Guesty");
				guest.Do("call MenuSceneController.OpenDeveloperPanel");
				guest.Do("call DeveloperPanel.FacebookConnect");
				guest.Until(() => guest.PopupMessage() == "Error syncing account data.");
				Assert.Equal("Guesty", UserData.Username);
			}
		}
	}
}
