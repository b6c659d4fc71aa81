/*
 * Drives two copies of the game through one live random match: the in-process copy runs its frames
 * directly, while the other copy advances only when it is sent text commands over its process
 * pipes. StartMatch takes both from guest registration to the first running turn timer, and
 * FightToBobsWin plays two turns that end in Alice's loss. Each test then checks one aftermath:
 * Bob stealing and locking an item, a security charge blocking the steal, or Bob leaving
 * mid-battle. Any wait that needs both sides to progress must go through Both, since neither copy
 * moves on its own.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Two copies of the game in a live match: the test's own (Alice, the room's master) and a second host process (Bob),
// each with its own save folder, against one server stand-in. Alice is the one who loses.
public class LiveMatchTests {
	// Runs both copies half a second at a time until the condition holds.
	static void Both(OtherCopy bob, Func<bool> condition, float seconds = 30) {
		// t counts in half seconds, so the default 30 allows 60 passes.
		for (float t = 0; !condition(); t += 0.5f) {
			Assert.True(t < seconds, "timed out");
			// The wait is sent before Alice's frames and its answer is read only after them, so
			// both copies work through the same half second side by side; reading the answer on
			// every pass keeps Bob's output in step, so later Do calls don't pick up a stale line.
			bob.Send("wait 0.5");
			for (int i = 0; i < 15; i++) Engine.Frame();
			bob.Read();
		}
	}

	/// <summary>
	/// Which is "player" or "opponent", as seen from Alice's copy.
	/// </summary>
	static PlayerController Avatar(Game alice, string which) { return (PlayerController) alice.Get("BattleSceneController." + which); }

	// Alice, wearing a helmet (with that many security charges), and Bob match at random, get ready and reach their first turn.
	static OtherCopy StartMatch(Game alice, out MSItem helmet, float security = 0) {
		alice.RegisterGuest("Alice");
		alice.Do("click DailyRewardPanel.collectButton.button");
		// The helmet is a level-1 item for Alice's current avatar, and the tests later follow it
		// by its uid across both copies and the server.
		helmet = LootGenerator.CreateItem(1, UserData.CurrentAvatar, EquipmentType.Helmet);
		if (security > 0) helmet.boosts.Add(new KeyValuePair<string, float>("security", security));
		AvatarSpawner.SetGearForAvatar(UserData.CurrentAvatar, EquipmentType.Helmet, helmet);
		// Bob has no Until of his own on the login scene, so a fixed two-second wait precedes his
		// account choice.
		var bob = new OtherCopy();
		bob.Do("wait 2");
		bob.Do("call ChooseAccountPanel.PlayAsGuest");
		bob.Do("type SetUsernamePanel.usernameLabel Bob");
		bob.Do("click SetUsernamePanel.acceptButton");
		// Values read from Bob come back as strings, so level 2 is compared as "2".
		Both(bob, () => bob.Get("Application.loadedLevel") == "2");
		alice.Do("call MenuSceneController.OpenBattleMenu");
		alice.Do("call BattlePanel.RandomMatch");
		// Alice searches first and waits for her own room, so Bob's random match lands in it; the
		// master-client assert below confirms this.
		alice.Until(() => PhotonNetwork.room != null);
		bob.Do("call MenuSceneController.OpenBattleMenu");
		bob.Do("call BattlePanel.RandomMatch");
		var room = (RoomPanel) alice.Get("RoomPanel");
		Both(bob, () => room.opponentNameLabel.text == "Bob" && bob.Get("RoomPanel.opponentNameLabel.text") == "Alice");
		Assert.True(PhotonNetwork.isMasterClient);
		int loads = 0;
		// Counts events with code 0 that Alice receives from here on; the assert at the end
		// expects exactly one while both sides load the battle.
		PhotonNetwork.OnEventCall += (code, content, sender) => { if (code == 0) loads++; };
		alice.Do("click RoomPanel.readyButton");
		bob.Do("click RoomPanel.readyButton");
		// The scene change comes first, then both turn timers running, which marks the first turn.
		Both(bob, () => Application.loadedLevel == 3 && bob.Get("Application.loadedLevel") == "3");
		Both(bob, () => ((TimeCounter) alice.Get("TimeCounter")).isRunning && bob.Get("TimeCounter.isRunning") == "True");
		Assert.Equal(1, loads);
		return bob;
	}

	// Each side picks its actions as a player would (none picked: Recover) and submits.
	static void Pick(Func<string, string> run, string action) {
		// A null action skips the loop, so only the battle button is clicked; otherwise the same
		// action goes into each of the three slots.
		for (int i = 0; action != null && i < 3; i++) {
			run("click ActionBar.actionButtons." + i);
			run("click ActionSelector.buttonGrid.#" + action);
		}
		run("click ActionBar.battleButton");
	}

	// One turn where Alice attacks and Bob defends; then Alice, down to 1 life, recovers while Bob attacks and wins.
	static void FightToBobsWin(Game alice, OtherCopy bob) {
		Pick(alice.Do, "FastAttack");
		Pick(bob.Do, "Defend");
		var timer = (TimeCounter) alice.Get("TimeCounter");
		// The timers stopping on both sides means the turn is being resolved; their restart,
		// allowed up to 60 seconds, means the next turn has begun.
		Both(bob, () => !timer.isRunning && bob.Get("TimeCounter.isRunning") == "False");
		Both(bob, () => timer.isRunning && bob.Get("TimeCounter.isRunning") == "True", 60);
		PlayerController me = Avatar(alice, "player"), him = Avatar(alice, "opponent");
		Assert.True(me.hp < me.maxHp);
		// Each copy sees the pair from its own side, so Alice's "player/opponent" must equal Bob's
		// "opponent/player", e.g. "7/10" on both.
		Assert.Equal(me.hp + "/" + him.hp, bob.Get("BattleSceneController.opponent.hp") + "/" + bob.Get("BattleSceneController.player.hp"));
		// Adding 1 - hp leaves exactly 1 life, e.g. hp 7 gives ModifyLife(-6); it is applied in
		// both copies so they stay in agreement.
		bob.Do("call BattleSceneController.opponent.ModifyLife " + (1 - me.hp));
		me.ModifyLife(1 - me.hp);
		Pick(alice.Do, null);
		Pick(bob.Do, "FastAttack");
		var victory = (VictoryPanel) alice.Get("VictoryPanel");
		Both(bob, () => victory.gameObject.activeSelf && bob.Get("VictoryPanel.isVictory") == "True", 60);
		Assert.False(victory.isVictory);
		Assert.Equal("Hold on while Bob selects one of your items ...", victory.infoLabel.text);
	}

	[Fact]
	public void ARandomMatchIsFoughtLiveAndTheWinnerStealsAnItemBehindALock() {
		using (var alice = new Game()) {
			MSItem helmet;
			using (OtherCopy bob = StartMatch(alice, out helmet)) {
				Assert.Equal(1, UserData.NumRandomMatchesPlayed);
				FightToBobsWin(alice, bob);
				Assert.Equal("1", bob.Get("UserData.NumWins"));
				bob.Do("click VictoryPanel.lootButtons.0");
				var victory = (VictoryPanel) alice.Get("VictoryPanel");
				// Alice's second item card and Bob's lock panel both have to show the stolen
				// helmet before locking starts.
				Both(bob, () => victory.itemCards[1].item != null && bob.Get("LockPanel.stolenItem.uid") == helmet.uid);
				Assert.Equal(helmet.uid, victory.itemCards[1].item.uid);
				object account = alice.Stored("accounts").Single(a => Game.Field(a, "Username") == "Bob");
				var token = account.GetType().GetField("Token");
				string bobsToken = (string) token.GetValue(account);
				token.SetValue(account, "expired");
				bob.Do("click LockPanel.lockButtons.2");
				Both(bob, () => bob.Get("PopupController.messageLabel.text") == "Error contacting item server.");
				Assert.Equal("False", bob.Get("LockPanel.acceptButton.gameObject.activeSelf"));
				token.SetValue(account, bobsToken);
				bob.Do("click PopupController.yesButton");
				Both(bob, () => victory.infoLabel.text.Contains("taken and locked") && bob.Get("LockPanel.acceptButton.gameObject.activeSelf") == "True");
				Assert.True(victory.acceptButton.gameObject.activeSelf);
				SSResult stolen = null;
				// The server's stolen-item record, fetched from Alice's side, must hold a single
				// row that names her as the victim and Bob as the stealer.
				SSService.GetStolenItems(r => stolen = r);
				alice.Until(() => stolen != null);
				var row = stolen.data["items"].Single();
				Assert.Equal(helmet.uid, ItemUtils.Deserialize((string) row["item"]).uid);
				Assert.True((bool) row["is_victim"]);
				Assert.Equal("Bob", (string) row["stealer_name"]);
				bob.Do("click LockPanel.acceptButton");
				// Read right after the accept click, with no wait, so Bob is already back in the
				// menu by the time that command answers.
				Assert.Equal("2", bob.Get("Application.loadedLevel"));
			}
		}
	}

	[Fact]
	public void AProtectedItemIsBlockedAndItsLastSecurityChargeIsUsedUp() {
		using (var alice = new Game()) {
			MSItem helmet;
			using (OtherCopy bob = StartMatch(alice, out helmet, 1)) {
				FightToBobsWin(alice, bob);
				// The single charge is already spent once the battle ends, before Bob picks any
				// loot.
				Assert.False(helmet.IsProtected());
				bob.Do("click VictoryPanel.lootButtons.0");
				var victory = (VictoryPanel) alice.Get("VictoryPanel");
				Both(bob, () => victory.acceptButton.gameObject.activeSelf && bob.Get("VictoryPanel.acceptButton.gameObject.activeSelf") == "True");
				Assert.Equal("Bob picked this item but was thwarted by your security booster!", victory.infoLabel.text);
				Assert.Equal(helmet.uid, victory.itemCards[1].item.uid);
				Assert.Equal(helmet.uid, bob.Get("VictoryPanel.itemCards.1.item.uid"));
				Assert.Equal("False", bob.Get("LockPanel.gameObject.activeSelf"));
				alice.Do("click VictoryPanel.acceptButton");
				alice.Until(() => Application.loadedLevel == 2);
				alice.Do("wait 1");
				// The helmet is still the same object in Alice's first gear slot, so the blocked
				// steal took nothing.
				Assert.Same(helmet, AvatarSpawner.GetGearForAvatar(UserData.CurrentAvatar)[0]);
				Assert.Contains("expended their security boosters", alice.PopupMessage());
			}
		}
	}

	[Fact]
	public void AnOpponentLeavingMidBattleSendsThePlayerBackToTheMenu() {
		using (var alice = new Game()) {
			MSItem helmet;
			using (OtherCopy bob = StartMatch(alice, out helmet)) {
				// Escape on Bob's side leaves the match; Alice is expected to drop out of the room
				// and return to the menu.
				bob.Do("key Escape");
				Both(bob, () => Application.loadedLevel == 2);
				Assert.Null(PhotonNetwork.room);
				Assert.Equal("Other player has left the game.", alice.PopupMessage());
				Assert.Equal("2", bob.Get("Application.loadedLevel"));
			}
		}
	}
}
