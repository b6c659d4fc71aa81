// This table stands in for the engine's scene and prefab files: the four scenes' root objects, the prefabs
// the code loads, and what those files also say (array sizes, list rows, named children, wired buttons and
// the few serialized values the code depends on).
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Hands Engine three callbacks: Scene lists the component types on a scene's roots, Prefab those
/// on a loaded prefab, and Table completes each component with its children, array sizes and button
/// wiring.
/// </summary>
public static class Scenes {
	public static void Register() {
		Engine.Register(Scene, Prefab, Table);
	}

	/// <summary>
	/// Index 3 and any higher index build the battle scene.
	/// </summary>
	static Type[] Scene(int index) {
		switch (index) {
		case 0: return new[] { typeof(InitSceneController), typeof(AppInit), typeof(PopupController) };
		case 1: return new[] { typeof(LoginSceneController), typeof(LoginModel), typeof(ChooseAccountPanel), typeof(SetUsernamePanel) };
		case 2: return new[] { typeof(MenuSceneController), typeof(OverlayRect), typeof(MenuPanel), typeof(StatsPanel), typeof(PedastalView),
			typeof(ResourcesCounter), typeof(BattlePanel), typeof(AvatarPanel), typeof(QuestPanel), typeof(ComicPanel), typeof(RoomPanel),
			typeof(InvitePanel), typeof(RecordsPanel), typeof(ShopPanel), typeof(SelectBotPanel), typeof(RewardPanel), typeof(StashPanel),
			typeof(TutorialPanel), typeof(UnlockPanel), typeof(DeveloperPanel), typeof(GameInvitesPanel), typeof(DailyRewardPanel),
			typeof(ContendedItemsBadge), typeof(InviteCountBadge) };
		default: return new[] { typeof(BattleSceneController), typeof(OverlayRect), typeof(PhaseController), typeof(ActionBar),
			typeof(ActionSelector), typeof(SigilPanel), typeof(TimeCounter), typeof(CutsceneManager), typeof(EffectSpawner),
			typeof(DamageCounterSpawner), typeof(VictoryPanel), typeof(LockPanel) };
		}
	}

	static Type[] Prefab(string path) {
		if (path == "ItemCard") return new[] { typeof(ItemCard), typeof(UIWidget) };
		if (path == "CurrencyCard") return new[] { typeof(CurrencyCard) };
		if (path == "PageDot" || path == "BrokenSection") return new[] { typeof(UISprite) };
		if (path == "DmgCounter") return new[] { typeof(DamageCounter) };
		if (path.StartsWith("Monkey - ")) return new[] { typeof(PlayerController), typeof(MountPoints) };
		if (path.StartsWith("Gear/")) return new[] { typeof(MeshRenderer) };
		// Level prefabs get an empty component list; a path not matched here returns null instead.
		if (path.StartsWith("Levels/")) return new Type[0];
		// This exact path is tested before the general Particles/ prefix, which would otherwise
		// catch it.
		if (path == "Particles/LifeBarShatterPS") return new[] { typeof(ParticleSystem), typeof(RenderQueueModifier) };
		if (path.StartsWith("Particles/")) return new[] { typeof(ParticleSystem) };
		return null;
	}

	/// <summary>
	/// Panels that start hidden; each one is given a "Panel" child carrying a UIPanel.
	/// </summary>
	static readonly Type[] closedPanels = { typeof(SetUsernamePanel), typeof(BattlePanel), typeof(AvatarPanel), typeof(QuestPanel),
		typeof(ComicPanel), typeof(RoomPanel), typeof(InvitePanel), typeof(RecordsPanel), typeof(ShopPanel), typeof(SelectBotPanel),
		typeof(RewardPanel), typeof(StashPanel), typeof(TutorialPanel), typeof(UnlockPanel), typeof(DeveloperPanel),
		typeof(GameInvitesPanel), typeof(DailyRewardPanel), typeof(VictoryPanel), typeof(LockPanel) };

	static void Table(Component c) {
		// The match is on the exact runtime type, so a subclass of a listed panel is not matched.
		if (Array.IndexOf(closedPanels, c.GetType()) >= 0) {
			c.gameObject.SetActive(false);
			Child<UIPanel>(c, "Panel");
		}
		if (c is OverlayRect || c is StatsPanel) c.gameObject.AddComponent<UIPanel>();
		if (c is ItemCard || c is CurrencyCard) c.gameObject.AddComponent<UIWidget>();
		// Arrays are sized only; their elements start out null.
		if (c is DailyRewardPanel) ((DailyRewardPanel) c).cells = new DailyRewardCell[5];
		if (c is StashItemLockCounter) ((StashItemLockCounter) c).lockSprites = new UISprite[3];
		if (c is InventoryRow) ((InventoryRow) c).slots = new InventorySlot[4];
		if (c is FriendsRow) ((FriendsRow) c).slots = new FriendButton[2];
		if (c is ComicPanel) Child<ComicSwipeSensor>(c, "swipeSensor");
		if (c is TutorialPanel) Child<TutorialSwipeSensor>(c, "swipeSensor");
		// Each list gets a "wrapContent" child holding ten rows of the given row type.
		if (c is StashPanel) ((StashPanel) c).wrapContent = Rows<ContendedItemEntry>(c, 10);
		if (c is GameInvitesPanel) ((GameInvitesPanel) c).wrapContent = Rows<GameInvitationCell>(c, 10);
		if (c is InvitePanel) ((InvitePanel) c).wrapContent = Rows<FriendsRow>(c, 10);

		var quests = c as QuestPanel;
		if (quests != null) {
			// Button i is wired to chapter i + 1, e.g. "Chapter3" calls ViewChapter3.
			EventDelegate.Callback[] chapters = { quests.ViewChapter1, quests.ViewChapter2, quests.ViewChapter3, quests.ViewChapter4 };
			quests.questButtons = new UIButton[4];
			for (int i = 0; i < 4; i++) quests.questButtons[i] = Button(quests.gameObject, "Chapter" + (i + 1), chapters[i]);
			quests.locks = new UISprite[4];
		}

		var avatars = c as AvatarPanel;
		if (avatars != null) {
			avatars.avatarSelectButtons = new AvatarSelectButton[4];
			// The first four MSAvatar values each get a button named by the enum name and holding
			// that value.
			for (int i = 0; i < 4; i++) (avatars.avatarSelectButtons[i] = Child<AvatarSelectButton>(avatars, ((MSAvatar) i).ToString())).avatar = (MSAvatar) i;
			// One CategoryButton per CategoryFilter value; the Helmets one is also kept as
			// helmetButton.
			foreach (CategoryFilter filter in Enum.GetValues(typeof(CategoryFilter))) {
				var button = Child<CategoryButton>(avatars, filter.ToString());
				button.filter = filter;
				if (filter == CategoryFilter.Helmets) avatars.helmetButton = button;
			}
			avatars.boosterCategorySelector = new GameObject("boosterCategorySelector");
			avatars.boosterCategorySelector.transform.SetParent(avatars.transform, false);
			avatars.boosterCategoryButtons = new BoosterCategoryButton[4];
			for (int i = 0; i < 4; i++) {
				// Filters are the bit values 1, 2, 4 and 8, e.g. i = 2 gives filter 4 and the name
				// "Booster" plus that value's enum name.
				var button = avatars.boosterCategoryButtons[i] = Child<BoosterCategoryButton>(avatars.boosterCategorySelector.transform, "Booster" + (CategoryFilter) (1 << i));
				button.filter = (CategoryFilter) (1 << i);
			}
			avatars.wrapContent = Rows<InventoryRow>(avatars, 13);
			avatars.statsPanel = Child<StatsPanel>(avatars, "StatsPanel");
		}

		var bots = c as SelectBotPanel;
		// Ten opponent entries, "Opponent0" to "Opponent9".
		if (bots != null) bots.opponentButtons = Enumerable.Range(0, 10).Select(i => Child<OpponentEntry>(bots, "Opponent" + i)).ToList();

		var stash = c as StashPanel;
		if (stash != null) {
			stash.acquireButton = Bubble(stash, "acquireButton", stash.ViewAcquired);
			stash.lostButton = Bubble(stash, "lostButton", stash.ViewLost);
		}

		var unlock = c as UnlockPanel;
		if (unlock != null) {
			unlock.lockGrid = Child<UIGrid>(unlock, "lockGrid");
			// Six lock buttons, "Lock0" to "Lock5", placed under the lock grid.
			unlock.lockButtons = Enumerable.Range(0, 6).Select(i => Child<LockButton>(unlock.lockGrid, "Lock" + i)).ToList();
		}

		var lockButton = c as LockButton;
		if (lockButton != null) lockButton.button = lockButton.gameObject.AddComponent<UIButton>();

		var room = c as RoomPanel;
		if (room != null) room.readyButton = Bubble(room, "readyButton", room.Ready);

		var locks = c as LockPanel;
		if (locks != null) {
			locks.lockButtons = Enumerable.Range(0, 6).Select(i => Child<LockButton>(locks, "Lock" + i)).ToList();
			locks.acceptButton = Bubble(locks, "acceptButton", locks.ReturnToMenu);
			locks.acceptButton.gameObject.SetActive(false); // shown once the item is locked
		}

		var shop = c as ShopPanel;
		if (shop != null) {
			shop.crateGrid = Child<UIGrid>(shop, "crateGrid");
			shop.iapGrid = Child<UIGrid>(shop, "iapGrid");
			shop.crateButtons = new[] { "normal1", "normal2", "normal3", "premium1", "premium2", "premium3" }
				.Select(id => Child<ShopItemButton>(shop.crateGrid, id)).ToList();
			// The store's product ids are keyed in ShopItems.json by the names of MSProductId's constants.
			shop.iapButtons = new[] { "Coins1", "Coins2", "Coins3", "Gems1", "Gems2", "Gems3" }.Select(id => Child<ShopItemButton>(shop.iapGrid, id)).ToList();
			// Each shop button's crateId is its child name, e.g. "premium2" or "Gems1".
			foreach (ShopItemButton button in shop.crateButtons.Concat(shop.iapButtons)) button.crateId = button.name;
			Button(shop.gameObject, "unlockButton", shop.Unlock);
		}

		var reward = c as RewardPanel;
		if (reward != null) {
			reward.acceptButton = Child<BubbleButton>(reward, "acceptButton");
			// Unlike Bubble, the clickable button sits on a separate child named "button".
			reward.acceptButton.button = Button(reward.acceptButton.gameObject, "button", reward.OnAcceptAll);
		}

		var pedestal = c as PedastalView;
		if (pedestal != null) {
			pedestal.playerPedastal = new GameObject("playerPedastal").transform;
			pedestal.playerPedastal.SetParent(pedestal.transform, false);
			Child<SwipeToRotate>(pedestal, "swipe").pedastalTransform = pedestal.playerPedastal;
		}

		// The avatars are spawned: the battle scene holds none.
		var avatar = c as PlayerController;
		// A controller with a parent is destroyed with its object; a root one gets an Animator.
		if (avatar != null && avatar.transform.parent != null) UnityEngine.Object.DestroyImmediate(avatar.gameObject);
		else if (avatar != null) avatar.animator = avatar.gameObject.AddComponent<Animator>();

		var bar = c as ActionBar;
		if (bar != null) {
			bar.actionButtons = new ActionButton[3];
			for (int i = 0; i < 3; i++) {
				// Children are named "actionButtons 0" to "actionButtons 2" and phase indexes run
				// 0 to 2.
				var button = bar.actionButtons[i] = Child<ActionButton>(bar, "actionButtons " + i);
				button.phaseIndex = i;
				button.button = button.gameObject.AddComponent<UIButton>();
			}
			// Only the battle button's transform is stored; its click calls SubmitActions.
			bar.battleButton = Button(bar.gameObject, "battleButton", bar.SubmitActions).transform;
		}

		var selector = c as ActionSelector;
		if (selector != null) {
			selector.buttonGrid = new GameObject("buttonGrid");
			selector.buttonGrid.transform.SetParent(selector.transform, false);
			// The grid starts hidden; it holds one button for each of the four actions, named
			// after the action.
			selector.buttonGrid.SetActive(false);
			foreach (MSAction action in new[] { MSAction.FastAttack, MSAction.StrongAttack, MSAction.Defend, MSAction.Recover })
				Child<ActionSelectButton>(selector.buttonGrid.transform, action.ToString()).action = action;
		}

		var timer = c as TimeCounter;
		if (timer != null) (timer.timeBar = Child<UIProgressBar>(timer, "timeBar")).gameObject.AddComponent<UISprite>();

		var victory = c as VictoryPanel;
		if (victory != null) {
			victory.lootButtons = new LootButton[6];
			// Loot buttons carry reward indexes 0 to 5; the six item cards stay null.
			for (int i = 0; i < 6; i++) (victory.lootButtons[i] = Child<LootButton>(victory, "lootButtons " + i)).rewardIndex = i;
			victory.itemCards = new ItemCard[6];
			victory.acceptButton = Bubble(victory, "acceptButton", victory.AcceptRewards);
		}

		var popup = c as PopupController;
		if (popup != null) {
			popup.popupPanel = Child<UIPanel>(popup, "popupPanel");
			popup.shade = Child<UISprite>(popup, "shade");
			popup.buttonContainer = new GameObject("buttonContainer");
			// The No and Yes buttons sit under buttonContainer inside popupPanel; panel and shade
			// both start hidden.
			popup.buttonContainer.transform.SetParent(popup.popupPanel.transform, false);
			popup.noButton = Button(popup.buttonContainer, "No", popup.OnUserCancel);
			popup.yesButton = Button(popup.buttonContainer, "Yes", popup.OnUserConfirm);
			popup.noButtonObj = popup.noButton.gameObject;
			popup.yesButtonObj = popup.yesButton.gameObject;
			popup.titleLabel = Child<UILabel>(popup.popupPanel, "titleLabel");
			popup.messageLabel = Child<UILabel>(popup.popupPanel, "messageLabel");
			popup.popupPanel.gameObject.SetActive(false);
			popup.shade.gameObject.SetActive(false);
		}

		var usernamePanel = c as SetUsernamePanel;
		if (usernamePanel != null) {
			usernamePanel.usernameLabel = Child<UILabel>(usernamePanel, "usernameLabel");
			// The UIInput sits on the label's own object, with the label attached so a typed value
			// shows on it.
			var input = usernamePanel.usernameLabel.gameObject.AddComponent<UIInput>();
			input.label = usernamePanel.usernameLabel;
			usernamePanel.usernameLabel.gameObject.AddComponent<UsernameInput>();
			usernamePanel.acceptButton = Button(usernamePanel.gameObject, "acceptButton", usernamePanel.RegisterUsername);
		}
	}

	// A BubbleButton whose button is wired to a method.
	static BubbleButton Bubble(Component parent, string name, EventDelegate.Callback onClick) {
		var bubble = Child<BubbleButton>(parent, name);
		bubble.button = bubble.gameObject.AddComponent<UIButton>();
		// EventDelegate.Set replaces any callbacks already in the list with this one.
		EventDelegate.Set(bubble.button.onClick, onClick);
		return bubble;
	}

	// A list under a UIWrapContent, with its rows.
	static UIWrapContent Rows<T>(Component parent, int count) where T : Component {
		var list = Child<UIWrapContent>(parent, "wrapContent");
		// Rows are named "Row0" up to Row(count - 1).
		for (int i = 0; i < count; i++) Child<T>(list, "Row" + i);
		return list;
	}

	static T Child<T>(Component parent, string name) where T : Component {
		var go = new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale as set.
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	// A button with its "Label" child, wired to a method as the scene's button would be.
	static UIButton Button(GameObject parent, string name, EventDelegate.Callback onClick) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		var button = go.AddComponent<UIButton>();
		// Every button gets a "Label" child carrying a UILabel.
		Child<UILabel>(button, "Label");
		EventDelegate.Set(button.onClick, onClick);
		return button;
	}
}
