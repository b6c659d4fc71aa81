/*
 * Plays bot battles through the battle scene (level 3) and checks the results, then tests the bot
 * list refresh and the inventory limit. StartBotBattle signs up a guest, seeds Unity's Random with
 * 1 and starts a fight against the first bot. PlayTurn fills all three action slots with one
 * action and submits them. Some tests steer the fight by setting hp, maxHp and gear directly on
 * the objects. Changing the order of those steps changes what the test proves.
 */
using System.Linq;
using com.ootii.Messages;
using UnityEngine;
using Xunit;

public class BotBattleTests {
	// A guest in a bot battle against the first bot of the list.
	static Game StartBotBattle() {
		var game = new Game();
		// Six hex digits of a new Guid give each started battle its own guest name.
		game.RegisterGuest("Fighter" + System.Guid.NewGuid().ToString("N").Substring(0, 6));
		// Random is seeded after the guest is registered, so the draws from this point on follow a
		// fixed sequence for each run.
		UnityEngine.Random.seed = 1;
		game.Do("call MenuSceneController.OpenBattleMenu");
		game.Do("call BattlePanel.BotArena");
		game.Do("click SelectBotPanel.opponentButtons.0.fightButton");
		game.Until(() => Application.loadedLevel == 3);
		game.Do("wait 1");
		return game;
	}

	// Waits for the turn, picks the action for each phase as a player would, and submits.
	static void PlayTurn(Game game, MSAction action) {
		// Waits at most 60 for the turn timer to run or the game to end. Returning on game over
		// lets the callers loop without checking again.
		game.Until(() => ((TimeCounter) game.Get("TimeCounter")).isRunning || PhaseController.Instance.isGameOver, 60);
		if (PhaseController.Instance.isGameOver) return;
		// The three action buttons are numbered 0 to 2. The grid button is found by the enum
		// value's name after "#".
		for (int i = 0; i < 3; i++) {
			game.Do("click ActionBar.actionButtons." + i);
			game.Do("click ActionSelector.buttonGrid.#" + action);
		}
		game.Do("click ActionBar.battleButton");
	}

	[Fact]
	public void ABotBattleIsFoughtToTheEndAndTheWinnerPicksThreeRewards() {
		using (var game = StartBotBattle()) {
			Assert.Equal(1, UserData.NumBotMatchesPlayed);
			var opponent = (PlayerController) game.Get("BattleSceneController.opponent");
			// With the opponent at 1 hp any hit ends the battle. The loop still stops after 20
			// turns.
			opponent.hp = 1;
			for (int turn = 0; turn < 20 && !PhaseController.Instance.isGameOver; turn++) PlayTurn(game, MSAction.FastAttack);
			var victory = (VictoryPanel) game.Get("VictoryPanel");
			game.Until(() => victory.gameObject.activeSelf);
			Assert.True(victory.isVictory);
			Assert.Equal("Victory", victory.titleLabel.text);
			Assert.Equal(1, UserData.NumWins);
			Assert.Equal(1, UserData.NumWinsNyke);
			// The bot is found in BotList by the opponent's name, and its result must be Won.
			Assert.Equal(BotFightResult.Won, UserData.BotList.First(b => b.name == UserData.OpponentBotEntity.name).result);
			int items = UserData.Items.Count, coins = UserData.Coins, gems = UserData.Gems;
			for (int i = 0; i < 3; i++) game.Do("click VictoryPanel.lootButtons." + i);
			game.Do("wait 1");
			// Only cards that received an item count. If fewer than three did, coins or gems must
			// have gone up instead, so every click gave something.
			int picked = Enumerable.Range(0, 3).Count(i => victory.itemCards[i].item != null);
			Assert.Equal(picked, UserData.Items.Count - items);
			Assert.True(picked == 3 || UserData.Coins > coins || UserData.Gems > gems);
			Assert.All(victory.lootButtons, b => Assert.False(b.gameObject.activeSelf));
			game.Do("click VictoryPanel.acceptButton");
			game.Until(() => Application.loadedLevel == 2);
		}
	}

	[Fact]
	public void APlayerShortOfStaminaIsForcedToRecover() {
		using (var game = StartBotBattle()) {
			var player = (PlayerController) game.Get("BattleSceneController.player");
			// After three strong attacks, once the phase index reaches 3 the third button has
			// become Recover. UserData.Actions still holds the three StrongAttacks that were
			// submitted, and stamina is below its maximum.
			PlayTurn(game, MSAction.StrongAttack);
			game.Until(() => PhaseController.Instance.currentPhaseIndex == 3);
			Assert.Equal(MSAction.Recover, ((ActionButton) game.Get("ActionBar.actionButtons.2")).action);
			Assert.Equal(new[] { MSAction.StrongAttack, MSAction.StrongAttack, MSAction.StrongAttack }, UserData.Actions);
			Assert.True(player.stamina < player.maxStamina);
			game.Do("key Escape");
			game.Until(() => Application.loadedLevel == 2);
		}
	}

	[Fact]
	public void WhenBothPickTheSameAttackTheyClashAndBothAreHit() {
		using (var game = StartBotBattle()) {
			var player = (PlayerController) game.Get("BattleSceneController.player");
			var opponent = (PlayerController) game.Get("BattleSceneController.opponent");
			int clashes = 0, playerHp = 0, opponentHp = 0;
			// The listener stores the count and both hp values at the moment of the clash message.
			// Setting hp to 100000 keeps either side from dying before a clash happens.
			MessageDispatcher.AddListener("PhaseClash", m => { clashes++; playerHp = player.hp; opponentHp = opponent.hp; });
			player.maxHp = player.hp = opponent.maxHp = opponent.hp = 100000;
			for (int turn = 0; turn < 10 && clashes == 0; turn++) {
				PlayTurn(game, MSAction.FastAttack);
				// Each turn waits for a clash or for phase index 4, at most 60, so up to 10 turns
				// are tried.
				game.Until(() => clashes > 0 || PhaseController.Instance.currentPhaseIndex == 4, 60);
			}
			Assert.True(clashes > 0);
			game.Do("wait 2");
			// Both hp values have dropped below the ones stored at the clash, so both sides took
			// damage after it.
			Assert.True(player.hp < playerHp && opponent.hp < opponentHp);
		}
	}

	/// <summary>
	/// Joins the bot names with commas into one string, so two rolls of the list can be compared.
	/// </summary>
	static string Names() { return string.Join(",", UserData.BotList.Select(b => b.name)); }

	[Fact]
	public void TheBotListIsRolledFromTheAverageGearTierFreeOnceTheCountdownEndsThenForGems() {
		using (var game = new Game()) {
			game.RegisterGuest("Refresher");
			// A tier 1 helmet and a tier 5 gauntlet are equipped. The best item tier among the
			// rolled bots is then expected to be 4.
			AvatarSpawner.SetGearForAvatar(UserData.CurrentAvatar, EquipmentType.Helmet, LootGenerator.CreateItem(1, UserData.CurrentAvatar, EquipmentType.Helmet));
			AvatarSpawner.SetGearForAvatar(UserData.CurrentAvatar, EquipmentType.Gauntlet, LootGenerator.CreateItem(5, UserData.CurrentAvatar, EquipmentType.Gauntlet));
			// UtcNow + 1.5 − FreeRefreshDelay means the free refresh becomes due 1.5 seconds from
			// now. For example, with a delay of 3600 the last refresh is set 3598.5 seconds in the
			// past.
			UserData.LastBotRefresh = System.DateTime.UtcNow.AddSeconds(1.5 - SelectBotPanel.FreeRefreshDelay);
			game.Do("call MenuSceneController.OpenBattleMenu");
			game.Do("call BattlePanel.BotArena");
			var bots = (SelectBotPanel) game.Get("SelectBotPanel");
			game.Until(() => bots.refreshTimeLabel.text == "Free Refresh available", 1000);
			game.Do("call SelectBotPanel.Refresh");
			Assert.Equal(4, UserData.BotList.SelectMany(b => b.items).Where(i => i != null).Max(i => i.tier));
			string names = Names();
			// With 15 gems a paid refresh goes through, leaving 5 and a new list. A second paid
			// refresh is refused and changes neither the list nor the gems.
			UserData.Gems = 15;
			game.Do("call SelectBotPanel.Refresh");
			game.Do("click PopupController.yesButton");
			Assert.NotEqual(names, Names());
			Assert.Equal(5, UserData.Gems);
			Assert.Equal("5", ((ResourcesCounter) game.Get("ResourcesCounter")).gemLabel.text);
			names = Names();
			game.Do("call SelectBotPanel.Refresh");
			game.Do("click PopupController.yesButton");
			Assert.Equal("You don't have enough gems to complete that action.", game.PopupMessage());
			Assert.Equal(names, Names());
			Assert.Equal(5, UserData.Gems);
		}
	}

	[Fact]
	public void AFullInventoryRefusesABattle() {
		using (var game = new Game()) {
			game.RegisterGuest("Hoarder");
			while (UserData.Items.Count < 50) UserData.Items.Add(LootGenerator.CreateItem());
			game.Do("call MenuSceneController.OpenBattleMenu");
			Assert.Contains("inventory is full", game.PopupMessage());
			Assert.False(((BattlePanel) game.Get("BattlePanel")).gameObject.activeSelf);
		}
	}
}
