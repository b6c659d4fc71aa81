/*
 * The tests stage a theft through a GameServer started for each test. A second Game copy registers
 * the other player in its own directory and is disposed. The live copy then registers its player,
 * and steal_item is posted once per lock colour. Tokens, the victim's id and the victim's items
 * are captured at registration, so a test can act as either player by posting to the server
 * directly. The window passed to the server sets how long a stolen item stays contended: 3 seconds
 * lets Expire outlast it, while 86400 keeps it open for the whole test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class StashTests : IDisposable {
	WebApplication server;
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets two fresh temporary
	/// directories, and Dispose removes both.
	/// </summary>
	readonly string otherDir = Dir(), ownDir = Dir();
	string winnerToken, victimToken;
	int victimId;
	List<MSItem> victimItems;

	static string Dir() {
		return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"))).FullName;
	}

	public void Dispose() {
		// The server must be stopped before the directories are deleted.
		server.StopAsync().Wait();
		Directory.Delete(otherDir, true);
		Directory.Delete(ownDir, true);
	}

	/// <summary>
	/// Fields alternate name and value, so Post("x", "token", "a") sends {token: a}; an odd count
	/// throws at fields[i + 1]. The reply is parsed as JSON.
	/// </summary>
	JObject Post(string endpoint, params string[] fields) {
		var form = new Dictionary<string, string>();
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		using (var http = new HttpClient())
			return JObject.Parse(http.PostAsync(server.Urls.First() + "/api/" + endpoint, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
	}

	void Register(Game game, bool victim) {
		game.RegisterGuest(victim ? "Victim" : "Winner");
		// The victim's items are copied at registration, before anything is stolen, so later
		// checks can follow them by uid.
		if (victim) { victimToken = SSService.AccessToken; victimId = UserData.AccountId; victimItems = UserData.Items.ToList(); }
		else winnerToken = SSService.AccessToken;
	}

	// The other player registers first; this one's copy is live, in the menu, once the winner has stolen
	// the victim's first items, one per lock colour, as the winner's copy would at the end of a live match.
	Game Steal(bool asVictim, double window, params MSLockColor[] colors) {
		server = GameServer.Start(0, window);
		// The other copy is disposed before the live copy starts; the two share only the server.
		using (var other = new Game(server: server, saveDir: otherDir)) Register(other, !asVictim);
		var game = new Game(server: server, saveDir: ownDir);
		Register(game, asVictim);
		// Colour i steals victimItems[i], so a test cannot name more colours than the victim has
		// items.
		for (int i = 0; i < colors.Length; i++)
			Post("steal_item", "token", winnerToken, "victim_id", victimId.ToString(), "item", ItemUtils.Serialize(victimItems[i]), "lock_color", colors[i].ToString());
		game.Do("call MenuSceneController.OpenStashPanel");
		// This waits until every theft is listed and the panel has moved past its loading text,
		// then waits 0.2 more.
		game.Until(() => UserData.ContendedItems.Count == colors.Length && ((StashPanel) game.Get("StashPanel")).infoLabel.text != "Retrieving stash ...");
		game.Do("wait 0.2");
		return game;
	}

	static ContendedItemEntry Row(Game game, int i) {
		return ((GameObject) game.Get("StashPanel.wrapContent.#Row" + i)).GetComponent<ContendedItemEntry>();
	}

	/// <summary>
	/// This switches to the lost tab and opens the unlock panel for the first row, after half a
	/// second of frames.
	/// </summary>
	static UnlockPanel OpenLost(Game game) {
		game.Do("click StashPanel.lostButton");
		game.Do("click StashPanel.wrapContent.#Row0.#actionButton.#button");
		game.Do("wait 0.5");
		return (UnlockPanel) game.Get("UnlockPanel");
	}

	// Picks the lock of that colour and confirms its cost.
	static void Try(Game game, MSLockColor color) {
		var unlock = (UnlockPanel) game.Get("UnlockPanel");
		// The button index is looked up by colour. A colour with no button yields index -1 and a
		// path ending in ".-1".
		game.Do("click UnlockPanel.lockButtons." + unlock.lockButtons.FindIndex(b => b.lockColor == color));
		game.Do("click PopupController.yesButton");
		// The attempt is decided once the popup leaves its in-progress text.
		game.Until(() => game.PopupMessage() != "Attempting to unlock ...");
	}

	// Runs frames until the server's clock has passed the stolen item's window.
	static void Expire(Game game) {
		// The deadline is one second past the first contended item's expiry.
		DateTime end = UserData.ContendedItems[0].expiryTimestamp.AddSeconds(1);
		game.Until(() => DateTime.UtcNow > end, 100000);
	}

	[Fact]
	public void TheWinnerClaimsAfterTheWindowButNotWhatTheVictimTookBack() {
		using (var winner = Steal(false, 3, MSLockColor.Red, MSLockColor.Blue)) {
			var stash = (StashPanel) winner.Get("StashPanel");
			// Red and Blue were stolen, so both badges count 2. Before expiry the row shows a
			// timer of under ten seconds and no action button.
			Assert.Equal("2", stash.takenBadge.countLabel.text);
			Assert.Equal("2", ((ContendedItemsBadge) winner.Get("ContendedItemsBadge")).countLabel.text);
			Assert.Equal("Stolen from : Victim", Row(winner, 0).contenderNameLabel.text);
			Assert.StartsWith("Yours in\n0:00:0", Row(winner, 0).timeLeftLabel.text);
			Assert.False(Row(winner, 0).actionButton.gameObject.activeSelf);
			// Posting as the victim with the right colour for item 1 returns code 0, taking that
			// item back behind the winner's copy.
			Assert.Equal(0, Post("attempt_unlock", "token", victimToken, "item_id", UserData.ContendedItems[1].transactionId, "lock_color", "Blue")["code"]);
			Expire(winner);
			winner.Do("wait 1");
			// After expiry, row 1 offers Claim, but the claim is refused because that item was
			// taken back.
			Assert.Equal("Claim", Row(winner, 1).actionButton.label.text);
			winner.Do("click StashPanel.wrapContent.#Row1.#actionButton.#button");
			winner.Until(() => winner.PopupMessage() == "That item was stolen back by Victim.");
			winner.Do("click PopupController.yesButton");
			int items = UserData.Items.Count;
			// Claiming row 0 adds the victim's first item to the winner's items and counts one
			// stolen item. The taken-back item then moves to row 0, marked for acknowledgement.
			winner.Do("click StashPanel.wrapContent.#Row0.#actionButton.#button");
			winner.Until(() => UserData.ContendedItems.Count == 1 && stash.stashItems.Count == 1);
			Assert.Equal(items + 1, UserData.Items.Count);
			Assert.Equal(victimItems[0].uid, UserData.Items.Last().uid);
			Assert.Equal(1, UserData.NumEquipStolen);
			Assert.Equal("Victim\ntook it back", Row(winner, 0).timeLeftLabel.text);
			Assert.Equal("Acknowledge", Row(winner, 0).actionButton.label.text);
			winner.Do("click StashPanel.wrapContent.#Row0.#actionButton.#button");
			winner.Until(() => UserData.ContendedItems.Count == 0 && stash.stashItems.Count == 0);
			Assert.Equal("No items currently being contended.", stash.infoLabel.text);
		}
	}

	[Fact]
	public void TheVictimLosesAChanceOnAWrongColourThenTakesTheItemBack() {
		// The item stolen under Green is gone from the victim's items until it is recovered.
		using (var victim = Steal(true, 86400, MSLockColor.Green)) {
			Assert.DoesNotContain(UserData.Items, i => i.uid == victimItems[0].uid);
			var unlock = OpenLost(victim);
			Assert.Equal("Stolen by : Winner", Row(victim, 0).contenderNameLabel.text);
			Assert.True(unlock.gameObject.activeSelf);
			Assert.Equal("3 chances left", unlock.infoLabel.text);
			// Credits are set to 1500 so the costs can be traced. The first wrong guess is free
			// and disables the Red button. The second attempt quotes 1000 credits, which is
			// declined here.
			int coins = UserData.Coins = 1500;
			Try(victim, MSLockColor.Red);
			Assert.Equal("Wrong lock color! You have 2 chances left", unlock.infoLabel.text);
			Assert.Contains("disabled", victim.Do("click UnlockPanel.lockButtons." + unlock.lockButtons.FindIndex(b => b.lockColor == MSLockColor.Red)));
			Assert.Equal(coins, UserData.Coins);
			victim.Do("click UnlockPanel.lockButtons." + unlock.lockButtons.FindIndex(b => b.lockColor == MSLockColor.Green));
			Assert.Equal("This is your second unlock attempt. It will cost 1000 credits.", victim.PopupMessage());
			victim.Do("click PopupController.noButton");
			victim.Do("click UnlockPanel.closeButton");
			victim.Do("wait 0.5");
			victim.Do("click StashPanel.lostButton");
			// Clicking the row's slot opens an item popup instead of the unlock panel; closing it
			// spends nothing.
			victim.Do("click StashPanel.wrapContent.#Row0.#slot");
			Assert.Equal("Item", ((UILabel) victim.Get("PopupController.titleLabel")).text);
			victim.Do("click PopupController.yesButton");
			victim.Do("wait 1");
			Assert.Equal(coins, UserData.Coins);
			OpenLost(victim);
			// The used chance and the disabled Red button persist after reopening. The paid
			// correct guess then leaves 1500 - 1000 = 500 credits.
			Assert.Equal("2 chances left", unlock.infoLabel.text);
			Assert.False(unlock.lockButtons.Find(b => b.lockColor == MSLockColor.Red).button.isEnabled);
			Try(victim, MSLockColor.Green);
			Assert.Equal("Success! Item recovered.", unlock.infoLabel.text);
			Assert.Equal("500", ((ResourcesCounter) victim.Get("ResourcesCounter")).coinLabel.text);
			Assert.Contains(UserData.Items, i => i.uid == victimItems[0].uid);
		}
	}

	[Fact]
	public void ShortOfCreditsTheStoreLeadsToTheRealMoneyTab() {
		using (var victim = Steal(true, 86400, MSLockColor.Green)) {
			OpenLost(victim);
			Try(victim, MSLockColor.Red);
			// 999 is one short of the 1000-credit second attempt. The attempt is refused before a
			// chance is used, so chancesLeft stays 2.
			UserData.Coins = 999;
			Try(victim, MSLockColor.Blue);
			Assert.Equal("You don't have enough credits to complete that action.", victim.PopupMessage());
			Assert.Equal(2, UserData.ContendedItems[0].chancesLeft);
			// The popup's no button opens the shop on the real-money grid.
			victim.Do("click PopupController.noButton");
			victim.Do("wait 0.5");
			var shop = (ShopPanel) victim.Get("ShopPanel");
			Assert.True(shop.gameObject.activeSelf && shop.iapGrid.gameObject.activeSelf && !shop.crateGrid.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AnUnlockAfterTheWindowIsRefused() {
		using (var victim = Steal(true, 3, MSLockColor.Green)) {
			OpenLost(victim);
			// The wrong first guess makes the next attempt paid. After expiry even the right
			// colour is refused, credits are untouched, and the row only offers Acknowledge.
			Try(victim, MSLockColor.Red);
			int coins = UserData.Coins = 1500;
			Expire(victim);
			Try(victim, MSLockColor.Green);
			Assert.Equal("Stealback period has expired.", victim.PopupMessage());
			Assert.Equal(coins, UserData.Coins);
			victim.Do("wait 0.5");
			victim.Do("click StashPanel.lostButton");
			Assert.DoesNotContain(UserData.Items, i => i.uid == victimItems[0].uid);
			Assert.Equal("Acknowledge", Row(victim, 0).actionButton.label.text);
		}
	}
}
