/*
 * Checks the menu scene through host commands, one fresh Game per test, each starting by
 * registering a guest to reach the menu. Items are made directly with LootGenerator and put into
 * UserData, then found in the inventory grid by SlotOf, which only works after OpenInventory has
 * filtered the panel to that avatar and category. Assertions check both UserData and the labels
 * the player sees, since a change to one can leave the other stale. One test opens a second Game
 * on the first one's server and save folder to check what survives a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class MenuTests {
	[Fact]
	public void TheMenuCyclesTheAvatarsWithTheirStatsAndGear() {
		using (var game = new Game()) {
			game.RegisterGuest("Mira");
			// The glove gets a single atk stat of 9 and is equipped on Small, whose stats and
			// model NextAvatar then shows.
			MSItem glove = AddItem(MSAvatar.Small, EquipmentType.Gauntlet);
			glove.stats = new List<KeyValuePair<string, float>> { new KeyValuePair<string, float>("atk", 9) };
			AvatarSpawner.SetGearForAvatar(MSAvatar.Small, EquipmentType.Gauntlet, glove);
			game.Do("call MenuPanel.NextAvatar");
			MenuPanel menu = MenuPanel.Instance;
			Assert.Equal("PIPER", menu.nameLabel.text);
			Assert.Equal("The Quick Striker", menu.subtitleLabel.text);
			// The label is a colour tag followed by base attack plus the glove's 9; a base of 12
			// would read "[52FCFF]21".
			Assert.Equal("[52FCFF]" + (AvatarSpawner.CalculateBaseStats(MSAvatar.Small).atk + 9), menu.statsPanel.attackLabel.text);
			PedastalView pedestal = PedastalView.Instance;
			MountPoints mounts = pedestal.currentAvatar.GetComponent<MountPoints>();
			Assert.Equal("Monkey - Small", pedestal.currentAvatar.name);
			// A gauntlet mounts one child on each arm.
			Assert.Equal(1, mounts.leftArm.childCount);
			Assert.Equal(1, mounts.rightArm.childCount);
			game.Do("drag PedastalView.#swipe 100 0");
			game.Do("wait 0.5");
			// After a sideways drag and half a second, the pedestal's y angle lies more than 10
			// degrees away from 180.
			Assert.True(Math.Abs(pedestal.playerPedastal.eulerAngles.y - 180) > 10);

			// Stepping back twice from PIPER gives Tanker, and stepping forward again gives NYKE,
			// which shows the cycle order.
			game.Do("call MenuPanel.PrevAvatar");
			game.Do("call MenuPanel.PrevAvatar");
			Assert.Equal(MSAvatar.Tanker, UserData.CurrentAvatar);
			Assert.Equal("OBEL", menu.nameLabel.text);
			// Tanker has no gauntlet, so an empty left arm shows the model was rebuilt for the new
			// avatar.
			Assert.Equal(0, pedestal.currentAvatar.GetComponent<MountPoints>().leftArm.childCount);
			game.Do("call MenuPanel.NextAvatar");
			Assert.Equal("NYKE", menu.nameLabel.text);

			MenuSceneController scene = MenuSceneController.Instance;
			game.Do("call MenuSceneController.OpenRecordsPanel");
			Assert.True(scene.recordsPanel.gameObject.activeSelf);
			// The overlay sits exactly one depth below the records panel's inner Panel.
			Assert.Equal(scene.recordsPanel.transform.Find("Panel").GetComponent<UIPanel>().depth - 1, scene.overlayRect.GetComponent<UIPanel>().depth);
			game.Do("call MenuSceneController.OpenAvatarPanel");
			// Opening one panel closes the one before it, and returning to the main menu turns the
			// pedestal camera back on.
			Assert.False(scene.recordsPanel.gameObject.activeSelf);
			Assert.True(scene.avatarPanel.gameObject.activeSelf);
			game.Do("call MenuSceneController.OpenMainMenu");
			Assert.False(scene.avatarPanel.gameObject.activeSelf);
			Assert.True(pedestal.camera.gameObject.activeSelf);
		}
	}

	[Fact]
	public void TheInventoryComparesEquipsAndUnequipsOnTheChosenAvatar() {
		using (var game = new Game()) {
			game.RegisterGuest("Wren");
			MSItem glove = AddItem(MSAvatar.Muscular, EquipmentType.Gauntlet);
			// Avatar button 2 selects the Muscular avatar, WRECK, and also makes it the current
			// avatar.
			AvatarPanel panel = OpenInventory(game, 2, "Gauntlets");
			Assert.Equal(MSAvatar.Muscular, UserData.CurrentAvatar);
			Assert.Equal("WRECK", MenuPanel.Instance.nameLabel.text);
			Assert.All(panel.filteredItems, i => Assert.True(i.forAvatar == MSAvatar.Muscular && i.equipType == EquipmentType.Gauntlet));

			game.Do("click " + SlotOf(glove));
			AvatarStats withGlove = AvatarSpawner.CalculateDerivedStatsWithItem(MSAvatar.Muscular, glove);
			Assert.Same(glove, panel.selectedSlot.item);
			// Before equipping, the stats panel already previews the attack the glove would give.
			Assert.EndsWith(withGlove.atk.ToString(), panel.statsPanel.attackLabel.text);
			Assert.Equal("Equip", panel.equipButton.label.text);

			game.Do("click AvatarPanel.equipButton.button");
			// Index 1 of the gear array holds the gauntlet, as the nykeGear check in the cloud
			// save also shows.
			Assert.Same(glove, UserData.WreckGear[1]);
			Assert.True(glove.isEquipped);
			Assert.Equal("[52FCFF]" + withGlove.atk, panel.statsPanel.attackLabel.text);
			Assert.Equal("Unequip", panel.equipButton.label.text);
			Assert.Equal(1, PedastalView.Instance.currentAvatar.GetComponent<MountPoints>().leftArm.childCount);

			game.Do("click AvatarPanel.equipButton.button");
			Assert.Null(UserData.WreckGear[1]);
			Assert.False(glove.isEquipped);
			Assert.Equal("Equip", panel.equipButton.label.text);
		}
	}

	[Fact]
	public void EquipThenUnequipAcrossASaveReload() {
		using (var first = new Game()) {
			first.RegisterGuest("Rhea");
			MSItem glove = AddItem(MSAvatar.AllRounder, EquipmentType.Gauntlet);
			OpenInventory(first, 0, "Gauntlets");
			first.Do("click " + SlotOf(glove));
			first.Do("click AvatarPanel.equipButton.button");
			first.Do("click AvatarPanel.closeButton");
			SSResult cloud = null;
			SSService.GetCloudSave(r => cloud = r);
			first.Until(() => cloud != null);
			// The cloud save comes back as UTF-8 JSON bytes, and the equipped glove's uid must
			// already be in NYKE's gauntlet slot there.
			Assert.Equal(glove.uid, (string) JObject.Parse(Encoding.UTF8.GetString(cloud.binaryData))["nykeGear"][1]["uid"]);

			// Sharing the server and save folder means this copy owns neither, so its Dispose
			// leaves both to the first copy; the stored account takes it straight to the menu
			// without registering again.
			using (var again = new Game(server: first.Server, saveDir: first.SaveDir)) {
				again.Until(() => Application.loadedLevel == 2);
				again.Do("wait 1");
				AvatarPanel panel = OpenInventory(again, 0, "Gauntlets");
				again.Do("click " + SlotOf(glove));
				Assert.Equal("Unequip", panel.equipButton.label.text);
				again.Do("click AvatarPanel.equipButton.button");
				Assert.Null(UserData.NykeGear[1]);
				// The reloaded inventory holds new objects, so the glove is found again by uid
				// rather than by reference.
				Assert.False(UserData.Items.Single(i => i.uid == glove.uid).isEquipped);
				Assert.Equal("Equip", panel.equipButton.label.text);
			}
		}
	}

	[Fact]
	public void ABoosterAugmentsTheEquippedItemOnceConfirmed() {
		using (var game = new Game()) {
			game.RegisterGuest("Bea");
			MSItem glove = AddItem(MSAvatar.AllRounder, EquipmentType.Gauntlet), booster = GauntletBooster(), spare = GauntletBooster();
			AvatarPanel panel = OpenInventory(game, 0, "Gauntlets");
			game.Do("click " + SlotOf(glove));
			game.Do("click AvatarPanel.equipButton.button");
			game.Do("press AvatarPanel.#Boosters");
			game.Do("press AvatarPanel.boosterCategoryButtons.1");
			Assert.Same(glove, panel.equippedSlot.item);
			game.Do("wait 0.5");
			// Opening the booster tab turns the item camera to 90 degrees, checked to one decimal
			// place.
			Assert.Equal(90f, panel.itemCam.transform.localEulerAngles.y, 1);
			game.Do("click " + SlotOf(booster));
			int count = UserData.Items.Count;
			game.Do("click AvatarPanel.boostButton.button");
			Assert.Equal("Use booster to augment item? This action cannot be undone.", game.PopupMessage());
			Assert.Equal("Yes", PopupController.Instance.yesButton.transform.Find("Label").GetComponent<UILabel>().text);
			game.Do("click PopupController.yesButton");
			// The glove's boost list now matches the booster's, and using the booster removes it,
			// so capacity drops by one out of 50.
			Assert.Equal(booster.boosts, glove.boosts);
			Assert.DoesNotContain(booster, UserData.Items);
			Assert.Equal("Capacity : " + (count - 1) + "/50", panel.itemCountLabel.text);

			// A second booster asks to replace the boost; declining keeps both as they were.
			game.Do("click " + SlotOf(spare));
			game.Do("click AvatarPanel.boostButton.button");
			Assert.StartsWith("Replace boost on this item?", game.PopupMessage());
			game.Do("click PopupController.noButton");
			Assert.Contains(spare, UserData.Items);
			Assert.Equal(booster.boosts, glove.boosts);
		}
	}

	[Fact]
	public void DiscardingAndSortingTheInventory() {
		using (var game = new Game()) {
			game.RegisterGuest("Dex");
			MSItem helm = AddItem(MSAvatar.AllRounder, EquipmentType.Helmet), worn = AddItem(MSAvatar.AllRounder, EquipmentType.Helmet);
			AvatarPanel panel = OpenInventory(game, 0, "Helmets");
			// Selling with nothing selected only shows a notice; each popup is dismissed so the
			// next click reaches the panel.
			game.Do("click AvatarPanel.sellButton");
			Assert.Equal("No item selected.", game.PopupMessage());
			game.Do("click PopupController.yesButton");
			game.Do("click " + SlotOf(worn));
			game.Do("click AvatarPanel.equipButton.button");
			game.Do("click AvatarPanel.sellButton");
			Assert.Equal("You can't sell an equipped item.", game.PopupMessage());
			game.Do("click PopupController.yesButton");

			int count = UserData.Items.Count;
			game.Do("click " + SlotOf(helm));
			game.Do("click AvatarPanel.sellButton");
			Assert.Equal("Discard this item? This cannot be undone.", game.PopupMessage());
			game.Do("click PopupController.yesButton");
			Assert.DoesNotContain(helm, UserData.Items);
			Assert.Equal("Capacity : " + (count - 1) + "/50", panel.itemCountLabel.text);

			game.Do("click AvatarPanel.sortButton");
			Assert.Equal("Inventory is now sorted by item rarity.", game.PopupMessage());
			Assert.Equal(count - 1, UserData.Items.Count);
			// After sorting, rarities never increase down the list, and no item was added or lost.
			Assert.Equal(UserData.Items.Select(i => i.rarity).OrderByDescending(r => r), UserData.Items.Select(i => i.rarity));
		}
	}

	[Fact]
	public void RecordsShowTheLifetimeCounters() {
		using (var game = new Game()) {
			game.RegisterGuest("Rex");
			UserData.NumBotMatchesPlayed = 3;
			UserData.NumWinsPiper = 2;
			UserData.GemsSpent = 9;
			game.Do("call MenuSceneController.OpenRecordsPanel");
			RecordsPanel records = MenuSceneController.Instance.recordsPanel;
			Assert.StartsWith("Total number of bot matches played\n", records.labelField.text);
			// Twelve counters, one per line: bot matches first, PIPER wins seventh and gems spent
			// last, all others 0 for a new guest.
			Assert.Equal("3\n0\n0\n0\n0\n0\n2\n0\n0\n0\n0\n9", records.valueField.text);
		}
	}

	[Fact]
	public void TheOptionsToggleSoundAndMusicAndRunTheCheats() {
		using (var game = new Game()) {
			game.RegisterGuest("Opal");
			game.Do("call MenuSceneController.OpenDeveloperPanel");
			DeveloperPanel options = DeveloperPanel.Instance;
			Assert.Equal("Sound FX Enabled", options.soundBtn.label.text);
			game.Do("call DeveloperPanel.ToggleSoundFX");
			// Turning sound off sets both the saved volume and the SFX audio category to 0;
			// toggling music twice brings both back to 1.
			Assert.Equal(0f, UserData.SoundVolume);
			Assert.Equal(0f, AudioController.categoryVolumes["SFX"]);
			Assert.Equal("Sound FX Disabled", options.soundBtn.label.text);
			game.Do("call DeveloperPanel.ToggleMusic");
			Assert.Equal("Music Disabled", options.musicBtn.label.text);
			game.Do("call DeveloperPanel.ToggleMusic");
			Assert.Equal(1f, UserData.MusicVolume);
			Assert.Equal(1f, AudioController.categoryVolumes["Music"]);
			Assert.Equal("Music Enabled", options.musicBtn.label.text);

			MSItem worn = AddItem(MSAvatar.AllRounder, EquipmentType.Belt);
			AvatarSpawner.SetGearForAvatar(MSAvatar.AllRounder, EquipmentType.Belt, worn);
			int count = UserData.Items.Count;
			game.Do("call DeveloperPanel.AddToInventory");
			Assert.Equal(count + 10, UserData.Items.Count);
			game.Do("call DeveloperPanel.ClearInventory");
			// Clearing leaves exactly the equipped belt, so the ten added items and every
			// unequipped item are gone.
			Assert.Equal(new[] { worn }, UserData.Items);

			int coins = UserData.Coins, gems = UserData.Gems;
			game.Do("call DeveloperPanel.AddGoldAndGems");
			Assert.Equal(gems + 5, UserData.Gems);
			// One cheat adds 100 coins and 5 gems, shown at once on the coin label; the C key adds
			// a further 100.
			Assert.Equal((coins + 100).ToString(), ((ResourcesCounter) game.Get("ResourcesCounter")).coinLabel.text);
			game.Do("key C");
			Assert.Equal(coins + 200, UserData.Coins);
			game.Do("call DeveloperPanel.RemoveGoldAndGems");
			// Removing leaves coins and gems at -5, whatever they held before.
			Assert.Equal(-5, UserData.Coins);
			Assert.Equal(-5, UserData.Gems);

			DateTime refresh = UserData.LastBotRefresh;
			game.Do("call DeveloperPanel.ResetFreeRefresh");
			// Resetting the free refresh moves its time back by exactly one day.
			Assert.Equal(refresh.AddDays(-1), UserData.LastBotRefresh);
			game.Do("call DeveloperPanel.UnlockNextQuest");
			game.Do("call DeveloperPanel.UnlockNextQuest");
			Assert.Equal(2, UserData.QuestsUnlocked);
			game.Do("call DeveloperPanel.ResetQuests");
			Assert.Equal(0, UserData.QuestsUnlocked);

			game.Do("call DeveloperPanel.DeleteSave");
			// The save file is gone at once, but the popup says the change shows only after a
			// restart.
			Assert.False(ES2.Exists(UserData.FileName));
			Assert.Equal("Save data deleted - restart app to see changes.", game.PopupMessage());
		}
	}

	static MSItem AddItem(MSAvatar avatar, EquipmentType type) {
		// Every test item is created at level 1.
		MSItem item = LootGenerator.CreateItem(1, avatar, type);
		UserData.AddItem(item);
		return item;
	}

	// A booster that the gauntlets' booster tab lists.
	static MSItem GauntletBooster() {
		MSItem booster;
		do booster = LootGenerator.CreateBooster(2); while (booster.GetRestrictions().StartsWith("Helmets"));
		// Only the booster that is kept goes into the inventory; rejected draws are simply
		// dropped.
		UserData.AddItem(booster);
		return booster;
	}

	static AvatarPanel OpenInventory(Game game, int avatar, string category) {
		game.Do("call MenuSceneController.OpenAvatarPanel");
		// Avatar button 0 is NYKE and 2 is WRECK, as the tests use them.
		game.Do("press AvatarPanel.avatarSelectButtons." + avatar);
		game.Do("press AvatarPanel.#" + category);
		return AvatarPanel.Instance;
	}

	// The inventory slot that shows the item: rows of four under the panel's list.
	static string SlotOf(MSItem item) {
		// Matching uses ItemUtils.Equals, not reference; index 6, for example, gives
		// "AvatarPanel.wrapContent.#Row1.#slots 2".
		int i = AvatarPanel.Instance.filteredItems.FindIndex(x => ItemUtils.Equals(x, item));
		Assert.True(i >= 0, "not listed: " + item.name);
		return "AvatarPanel.wrapContent.#Row" + i / 4 + ".#slots " + i % 4;
	}
}
