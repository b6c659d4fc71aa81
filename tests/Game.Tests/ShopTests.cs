/*
 * The tests drive a running Game through text commands such as "click", "call" and "wait". They
 * check the shop, purchase and daily-reward flows against UserData, the UI labels and the server's
 * copy of the save. Each test builds its own Game inside a using block, registers a guest and
 * reads balances right after acting. Balances are snapshotted before each action, so assertions
 * are relative to the account's starting values rather than fixed amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class ShopTests {
	/// <summary>
	/// Do answers "clicked " plus the path when the click lands; any other reply fails the test at
	/// this click rather than at a later assertion.
	/// </summary>
	static void Click(Game game, string path) {
		Assert.Equal("clicked " + path, game.Do("click " + path));
	}

	/// <summary>
	/// Registration runs first so UserData holds the new account before callers snapshot its
	/// balances; the panel is then opened through the scene controller and returned for label
	/// checks.
	/// </summary>
	static ShopPanel Shop(Game game, string name) {
		game.RegisterGuest(name);
		game.Do("call MenuSceneController.OpenShopPanel");
		return (ShopPanel) game.Get("MenuSceneController.shopPanel");
	}

	// The save file the server holds for this account.
	static byte[] CloudSave(Game game) {
		// The account's access token is sent as the form field "token", and both awaits are
		// blocked on with Result.
		var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "token", SSService.AccessToken } });
		using (var http = new HttpClient()) return http.PostAsync(SSService.BaseUrl + "get_data", form).Result.Content.ReadAsByteArrayAsync().Result;
	}

	[Fact]
	public void BuyingACrateWithCreditsSpendsItsCostAndAddsItsLoot() {
		using (var game = new Game()) {
			var shop = Shop(game, "Shopper");
			int coins = UserData.Coins, items = UserData.Items.Count;
			// Crate 0 is the Bronze Crate: two tier 1 items for 2500 credits, so the balance must
			// drop by exactly 2500 after the popup's yes.
			Click(game, "ShopPanel.crateButtons.0");
			Assert.Equal("Bronze Crate", shop.titleLabel.text);
			Assert.StartsWith("Contains 2 tier 1 items", shop.descLabel.text);
			Assert.EndsWith("2500 Credits", shop.costLabel.text);
			Click(game, "ShopPanel.#unlockButton");
			Assert.Equal("Confirm purchase of Bronze Crate for 2500 Credits?", game.PopupMessage());
			Click(game, "PopupController.yesButton");
			Assert.Equal(coins - 2500, UserData.Coins);
			Assert.Equal(UserData.Coins.ToString(), ((UILabel) game.Get("ResourcesCounter.coinLabel")).text);
			var reward = (RewardPanel) game.Get("MenuSceneController.rewardPanel");
			// Loot cards appear over frames, so this polls until both cards promised by the
			// description exist.
			game.Until(() => reward.itemCards.Count == 2);
			Assert.Equal(items + 2, UserData.Items.Count);
			Assert.All(reward.lootEntities, loot => Assert.Contains(loot.item, UserData.Items));
			// Each card shows its loot item's name in upper case, in the same order as
			// lootEntities.
			Assert.Equal(reward.lootEntities.Select(l => l.item.name.ToUpper()), reward.itemCards.Select(c => c.GetComponent<ItemCard>().nameLabel.text));
			game.Until(() => reward.acceptButton.gameObject.activeInHierarchy);
			Click(game, "RewardPanel.acceptButton.button");
			Assert.False(reward.gameObject.activeSelf);
			// The upload to the server is not finished when the panel closes, so this polls until
			// the server's bytes match the local "Save" entry exactly.
			game.Until(() => CloudSave(game).SequenceEqual(ES2.LoadRaw("Save")));
		}
	}

	[Fact]
	public void APurchaseIsRefusedWhenShortOfGemsOrCreditsOrWithAFullInventory() {
		using (var game = new Game()) {
			var shop = Shop(game, "Pauper");
			int coins = UserData.Coins, gems = UserData.Gems;
			// Crate 3 costs gems. Refusing with the "Store" button switches the shop to the
			// real-money grid with "Bag of Credits" selected.
			Click(game, "ShopPanel.crateButtons.3");
			Click(game, "ShopPanel.#unlockButton");
			Assert.Equal("You don't have enough gems to complete that action.", game.PopupMessage());
			Assert.Equal("Store", PopupController.Instance.noButton.GetComponentInChildren<UILabel>().text);
			Click(game, "PopupController.noButton");
			Assert.True(shop.iapGrid.gameObject.activeInHierarchy);
			Assert.False(shop.crateGrid.gameObject.activeInHierarchy);
			Assert.Equal("Bag of Credits", shop.titleLabel.text);

			Click(game, "ShopPanel.viewCrateButton");
			Click(game, "ShopPanel.crateButtons.2");
			Click(game, "ShopPanel.#unlockButton");
			Assert.Equal("You don't have enough credits to complete that action.", game.PopupMessage());
			// For a credits shortfall the yes button returns to the crate grid instead.
			Click(game, "PopupController.yesButton");
			Assert.True(shop.crateGrid.gameObject.activeInHierarchy);

			while (UserData.Items.Count < UserData.MaxInventorySize) UserData.Items.Add(LootGenerator.CreateBooster());
			Click(game, "ShopPanel.crateButtons.0");
			Click(game, "ShopPanel.#unlockButton");
			Assert.Equal("Inventory is full. You must discard some items first.", game.PopupMessage());
			// None of the three refusals spent credits or gems.
			Assert.Equal(coins, UserData.Coins);
			Assert.Equal(gems, UserData.Gems);
		}
	}

	[Fact]
	public void ARealMoneyPurchaseIsCancelledUnpaid() {
		using (var game = new Game()) {
			var shop = Shop(game, "Spender");
			int coins = UserData.Coins, gems = UserData.Gems;
			Click(game, "ShopPanel.viewIAPButton");
			// Real-money item 3 is the Pile of Gems at $1.99. Unlocking it ends in the cancelled
			// popup with both balances unchanged.
			Click(game, "ShopPanel.iapButtons.3");
			Assert.Equal("Pile of Gems", shop.titleLabel.text);
			Assert.Equal("$1.99", shop.costLabel.text);
			Click(game, "ShopPanel.#unlockButton");
			game.Until(() => game.PopupMessage() == "Purchase cancelled!");
			Assert.Equal(coins, UserData.Coins);
			Assert.Equal(gems, UserData.Gems);
		}
	}

	[Fact]
	public void APaidPurchaseAddsTheProductsCurrency() {
		using (var game = new Game()) {
			Shop(game, "Payer");
			int coins = UserData.Coins;
			IAPService.Instance.Purchase(MSProductId.Coins1);
			// The store's answer, paid: only a test builds one.
			var paid = new[] { new BillingTransaction { ProductIdentifier = MSProductId.Coins1, TransactionState = eBillingTransactionState.PURCHASED } };
			// The private handler is invoked by reflection with one PURCHASED transaction for the
			// product just requested and null as its second argument, standing in for the store's
			// reply.
			typeof(IAPService).GetMethod("TransactionFinishedEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(IAPService.Instance, new object[] { paid, null });
			game.Do("wait 1");
			Assert.Equal("Purchase successful!", game.PopupMessage());
			// Coins1 is worth 7500 credits, and the counter label must show the new total.
			Assert.Equal(coins + 7500, UserData.Coins);
			Assert.Equal(UserData.Coins.ToString(), ((UILabel) game.Get("ResourcesCounter.coinLabel")).text);
		}
	}

	[Fact]
	public void TheDailyRewardOpensOnceADayAndCollectingAdvancesTheDay() {
		using (var game = new Game()) {
			// A first login opens the daily panel at day 1. Collecting it pays 150 credits, moves
			// the index to 1 and stamps the refresh time within the last minute.
			game.RegisterGuest("Daily");
			var panel = (DailyRewardPanel) game.Get("MenuSceneController.dailyRewardPanel");
			game.Do("wait 1");
			Assert.True(panel.gameObject.activeInHierarchy);
			Assert.Equal("Day 1 of 7 - the cycle refreshes every 7 days", panel.infoLabel.text);
			int coins = UserData.Coins;
			Click(game, "DailyRewardPanel.collectButton.button");
			Assert.Equal(coins + 150, UserData.Coins);
			Assert.Equal(1, UserData.DailyRewardIndex);
			Assert.True(DateTime.UtcNow - UserData.LastDailyRewardRefresh < TimeSpan.FromMinutes(1));
			Assert.False(panel.gameObject.activeSelf);
			Assert.True(((MenuPanel) game.Get("MenuSceneController.menuPanel")).gameObject.activeSelf);

			// A second Game on the same server and save directory acts as a relaunch. The panel
			// stays closed on the same day.
			using (var again = new Game(server: game.Server, saveDir: game.SaveDir)) {
				again.Until(() => Application.loadedLevel == 2);
				again.Do("wait 1");
				Assert.False(((DailyRewardPanel) again.Get("MenuSceneController.dailyRewardPanel")).gameObject.activeSelf);
				// These are set while this copy is still live, making the next launch see day 7,
				// last refreshed 23 hours ago.
				UserData.DailyRewardIndex = 6;
				UserData.LastDailyRewardRefresh = DateTime.UtcNow.AddHours(-23);
			}
			using (var later = new Game(server: game.Server, saveDir: game.SaveDir)) {
				later.Until(() => Application.loadedLevel == 2);
				panel = (DailyRewardPanel) later.Get("MenuSceneController.dailyRewardPanel");
				later.Do("wait 1");
				Assert.True(panel.gameObject.activeInHierarchy);
				// On the third launch the panel opens again with cell 3 hidden. Collecting day 7
				// pays 2000 credits and wraps the index back to 0.
				Assert.False(panel.cells[3].gameObject.activeSelf);
				coins = UserData.Coins;
				Click(later, "DailyRewardPanel.collectButton.button");
				Assert.Equal(coins + 2000, UserData.Coins);
				Assert.Equal(0, UserData.DailyRewardIndex);
			}
		}
	}
}
