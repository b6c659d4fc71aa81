// This table stands in for the engine's scene and prefab files: the four scenes' root objects, the prefabs
// the code loads, and what those files also say (array sizes, list rows, named children, wired buttons and
// the few serialized values the code depends on).
using System;
using UnityEngine;

public static class Scenes {
	public static void Register() {
		Engine.Register(Scene, Prefab, Table);
	}

	static Type[] Scene(int index) {
		switch (index) {
		case 0: return new[] { typeof(InitSceneController), typeof(AppInit), typeof(PopupController) };
		case 1: return new[] { typeof(LoginSceneController), typeof(LoginModel), typeof(ChooseAccountPanel), typeof(SetUsernamePanel) };
		case 2: return new[] { typeof(MenuSceneController), typeof(OverlayRect), typeof(MenuPanel), typeof(StatsPanel), typeof(PedastalView),
			typeof(ResourcesCounter), typeof(BattlePanel), typeof(AvatarPanel), typeof(QuestPanel), typeof(ComicPanel), typeof(RoomPanel),
			typeof(InvitePanel), typeof(RecordsPanel), typeof(ShopPanel), typeof(SelectBotPanel), typeof(RewardPanel), typeof(StashPanel),
			typeof(TutorialPanel), typeof(UnlockPanel), typeof(DeveloperPanel), typeof(GameInvitesPanel), typeof(DailyRewardPanel) };
		default: return new[] { typeof(BattleSceneController), typeof(PhaseController), typeof(ActionBar), typeof(ActionSelector),
			typeof(SigilPanel), typeof(TimeCounter), typeof(CutsceneManager), typeof(EffectSpawner), typeof(DamageCounterSpawner),
			typeof(VictoryPanel), typeof(LockPanel) };
		}
	}

	static Type[] Prefab(string path) {
		if (path == "ItemCard") return new[] { typeof(ItemCard) };
		if (path == "CurrencyCard") return new[] { typeof(CurrencyCard) };
		if (path == "PageDot" || path == "BrokenSection") return new[] { typeof(UISprite) };
		if (path == "DmgCounter") return new[] { typeof(DamageCounter) };
		if (path.StartsWith("Monkey - ")) return new[] { typeof(PlayerController), typeof(MountPoints) };
		if (path.StartsWith("Gear/")) return new[] { typeof(MeshRenderer) };
		if (path.StartsWith("Levels/")) return new Type[0];
		if (path == "Particles/LifeBarShatterPS") return new[] { typeof(ParticleSystem), typeof(RenderQueueModifier) };
		if (path.StartsWith("Particles/")) return new[] { typeof(ParticleSystem) };
		return null;
	}

	static readonly Type[] closedPanels = { typeof(SetUsernamePanel), typeof(BattlePanel), typeof(AvatarPanel), typeof(QuestPanel),
		typeof(ComicPanel), typeof(RoomPanel), typeof(InvitePanel), typeof(RecordsPanel), typeof(ShopPanel), typeof(SelectBotPanel),
		typeof(RewardPanel), typeof(StashPanel), typeof(TutorialPanel), typeof(UnlockPanel), typeof(DeveloperPanel),
		typeof(GameInvitesPanel), typeof(DailyRewardPanel), typeof(VictoryPanel), typeof(LockPanel) };

	static void Table(Component c) {
		if (Array.IndexOf(closedPanels, c.GetType()) >= 0) {
			c.gameObject.SetActive(false);
			Child<UIPanel>(c, "Panel");
		}
		if (c is OverlayRect) c.gameObject.AddComponent<UIPanel>();

		var popup = c as PopupController;
		if (popup != null) {
			popup.popupPanel = Child<UIPanel>(popup, "popupPanel");
			popup.shade = Child<UISprite>(popup, "shade");
			popup.buttonContainer = new GameObject("buttonContainer");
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
			var input = usernamePanel.usernameLabel.gameObject.AddComponent<UIInput>();
			input.label = usernamePanel.usernameLabel;
			usernamePanel.usernameLabel.gameObject.AddComponent<UsernameInput>();
		}
	}

	static T Child<T>(Component parent, string name) where T : Component {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	// A button with its "Label" child, wired to a method as the scene's button would be.
	static UIButton Button(GameObject parent, string name, EventDelegate.Callback onClick) {
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		var button = go.AddComponent<UIButton>();
		Child<UILabel>(button, "Label");
		EventDelegate.Set(button.onClick, onClick);
		return button;
	}
}
