/*
 * Drives the inventory screen for gear and boosters. While enabled it listens for selection
 * messages and filters UserData.Items by the current avatar and category into filteredItems. It
 * mirrors the equipped item and the selected item into two ItemCard comparers, which feed the
 * stats panel and the Equip and Boost buttons. Category, avatar and item changes all lead into
 * Refresh or its parts, which clear the selection, rebuild the list and recompute the buttons, in
 * that order. Equipping, unequipping, boosting and selling change UserData through AvatarSpawner
 * or the item itself, then refresh again, and leaving the panel saves to the cloud.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System.Linq;
using com.ootii.Messages;
using System;

public class AvatarPanel : SceneSingleton<AvatarPanel> {

	/// <summary>
	/// When this already equals helmetButton's filter, the SetCategory call in OnEnable returns
	/// early, and the Refresh that follows it does the rebuild instead.
	/// </summary>
	public CategoryFilter currentFilter = CategoryFilter.Helmets;
	/// <summary>
	/// Holds the last gear category picked. SetCategory copies each non-booster filter here, so
	/// entering Boosters lists boosters for that gear, and the comparer shows that gear's equipped
	/// item.
	/// </summary>
	public CategoryFilter currentBoostFilter = CategoryFilter.Helmets;
	/// <summary>
	/// Rebuilt from scratch by each RefreshInventory call, and its count sets the wrap content's
	/// index range.
	/// </summary>
	public List<MSItem> filteredItems;
	public UILabel itemCountLabel;
	public MSAvatar currentAvatarInView;
	public Transform avatarIndicator;
	public AvatarSelectButton[] avatarSelectButtons;
	public Transform categoryIndicator;
	public UIScrollView scrollView;
	public UIWrapContent wrapContent;
	public UILabel inventoryInfoLabel;

	[Header("Item Options")]
	public UISprite slotIndicator;
	public BubbleButton equipButton;
	public BubbleButton boostButton;
	public UIButton closeButton;
	public UIButton sortButton;
	public UIButton sellButton;

	[Header("Categories")]
	public CategoryButton helmetButton;
	public GameObject boosterCategorySelector;
	public BoosterCategoryButton[] boosterCategoryButtons;
	public Transform boosterCategoryIndicator;

	public ItemCamera itemCam;

	/// <summary>
	/// The last slot picked that held an item; Unequip selects it again after the list is rebuilt.
	/// </summary>
	public InventorySlot currentSlot;
	/// <summary>
	/// Holds what the avatar wears in the active gear category. It is compared with selectedSlot
	/// through ItemUtils.Equals to choose Equip or Unequip and to block selling.
	/// </summary>
	public ItemCard equippedSlot;
	public ItemCard selectedSlot;

	public StatsPanel statsPanel;
	public UILabel infoLabel;


	void Start() {
		closeButton.onClick.Set(Close);
		sortButton.onClick.Set(Sort);
		sellButton.onClick.Set(SellSelectedItem);

		equipButton.button.onClick.Set(Equip);
		boostButton.button.onClick.Set(Boost);
	}

	/// <summary>
	/// Listeners are added here and removed in OnDisable, so these messages reach the panel only
	/// while it is enabled.
	/// </summary>
	void OnEnable() {
		MessageDispatcher.AddListener("SelectItem", SelectItemHandler);
		MessageDispatcher.AddListener("SelectAvatar", SelectAvatarHandler);
		MessageDispatcher.AddListener("SelectCategoryFilter", SelectCategoryHandler);
		MessageDispatcher.AddListener("SelectBoosterCategoryFilter", SelectBoosterCategoryHandler);

		if (currentAvatarInView != UserData.CurrentAvatar) {	// update inventory view to match playing avatar
			foreach (AvatarSelectButton button in avatarSelectButtons) {
				if (button.avatar == UserData.CurrentAvatar) {
					SelectAvatar(button);
					break;
				}
			}
		}
		SetCategory(helmetButton);
		// Runs even when SetCategory returned early, so the list matches UserData each time the
		// panel opens.
		Refresh();
	}

	void OnDisable() {
		MessageDispatcher.RemoveListener("SelectItem", SelectItemHandler);
		MessageDispatcher.RemoveListener("SelectAvatar", SelectAvatarHandler);
		MessageDispatcher.RemoveListener("SelectCategoryFilter", SelectCategoryHandler);
		MessageDispatcher.RemoveListener("SelectBoosterCategoryFilter", SelectBoosterCategoryHandler);
	}

	void SelectAvatarHandler(IMessage message) {
		AvatarSelectButton button = (AvatarSelectButton) message.Data;
		SelectAvatar(button);
	}

	void SelectCategoryHandler(IMessage message) {
		CategoryButton button = (CategoryButton) message.Data;
		SetCategory(button);
	}

	void SelectBoosterCategoryHandler(IMessage message) {
		BoosterCategoryButton button = (BoosterCategoryButton) message.Data;
		SetBoosterCategory(button);
	}

	void SelectItemHandler(IMessage message) {
		InventorySlot slot = (InventorySlot) message.Data;
		SetSelectedItem(slot);
	}

	public void Open() {
		UIPanelTransitions.ZoomInChildPanel(gameObject);
	}

	public void Close() {
		SceneSingleton<MenuSceneController>.Instance.OpenMainMenu();
		// Saves after handing control back to the main menu, so changes made on this panel are
		// written when it is left.
		SSService.CloudSave();
	}

	/// <summary>
	/// Picking the current category again is ignored. Boosters shows the sub-selector and hands
	/// over to SetBoosterCategory with forceRefresh, so the list rebuilds even though
	/// currentBoostFilter is unchanged.
	/// </summary>
	void SetCategory(CategoryButton button) {
		if (button.filter == currentFilter) {
			return;
		}

		currentFilter = button.filter;

		Deselect();
		categoryIndicator.transform.position = button.transform.position;

		boosterCategorySelector.SetActive(currentFilter == CategoryFilter.Boosters);

		if (button.filter == CategoryFilter.Boosters) {
			infoLabel.text = "Equip an item to augment it";

			foreach (BoosterCategoryButton b in boosterCategoryButtons) {
				if (b.filter == currentBoostFilter) {
					SetBoosterCategory(b, true);
					break;
				}
			}
		}
		else {
			currentBoostFilter = button.filter;
			infoLabel.text = "No " + AvatarSpawner.FilterToEquipType(currentFilter).ToString().ToLower() + " equipped";
			UpdateItemCamera();
			Refresh();
		}
	}

	void SetBoosterCategory(BoosterCategoryButton button, bool forceRefresh = false) {
		// forceRefresh bypasses the same-filter return. Unlike Refresh, this path does not clear
		// the selection or update the capacity label.
		if (button.filter == currentBoostFilter && !forceRefresh) {
			return;
		}

		currentBoostFilter = button.filter;

		boosterCategoryIndicator.transform.position = button.transform.position;

		infoLabel.text = "Boosters can only be applied\n to an equipped item.";
		UpdateItemCamera();
		RefreshInventory();
		RefreshComparer();
	}

	void Refresh() {
		// Deselect comes first so that RefreshComparer computes the buttons against an empty
		// selection.
		Deselect();
		UpdateInventoryCount();
		ResetScroll();
		RefreshInventory();
		RefreshComparer();
	}

	void RefreshInventory() {
		// Booster stays the fallback when currentFilter matches none of the cases.
		EquipmentType type = EquipmentType.Booster;
		switch (currentFilter) {
		case CategoryFilter.Helmets :
			type = EquipmentType.Helmet;
			break;

		case CategoryFilter.Gauntlets :
			type = EquipmentType.Gauntlet;
			break;

		case CategoryFilter.Belts :
			type = EquipmentType.Belt;
			break;

		case CategoryFilter.Backpacks :
			type = EquipmentType.Backpack;
			break;

		case CategoryFilter.Boosters :
			type = EquipmentType.Booster;
			break;
		}

		// Filter by category and avatar
		filteredItems = new List<MSItem>();
		foreach (MSItem item in UserData.Items) {
			// Boosters ignore forAvatar. They are kept when their restrictions contain "All Items"
			// or the boost filter's name minus its last two characters; for a filter named Helmets
			// the text searched for is Helme. Other items must belong to the current avatar and
			// match the category's type.
			if (item.equipType == EquipmentType.Booster && type == EquipmentType.Booster) {
				if (item.GetRestrictions().Contains("All Items") || 
				    item.GetRestrictions().Contains(currentBoostFilter.ToString().Substring(0, currentBoostFilter.ToString().Length - 2))) {
					filteredItems.Add(item);	// Booster works on current gear
				}
			}
			else if (item.forAvatar == UserData.CurrentAvatar && type == item.equipType) {
				filteredItems.Add(item);
			}
		}

		wrapContent.maxIndex = 0;
		// Unary minus binds before the division, and the division truncates toward zero. So 10
		// items give -10 / 4 = -2, 3 items give 0, and an empty list gives 0.
		wrapContent.minIndex = -filteredItems.Count / 4;
		wrapContent.UpdateAllItems();
		scrollView.currentMomentum = Vector3.zero;
		scrollView.ResetPosition();

		// If no item available, show info label
		JObject avatar = GameResources.GetAvatarObj(UserData.CurrentAvatar);
		// The label is shown only for an empty list, but its text is set either way, using the
		// avatar's "name" from GameResources.
		inventoryInfoLabel.gameObject.SetActive(filteredItems.Count == 0);
		inventoryInfoLabel.text = "No " + currentFilter.ToString().ToLower() + " for " + (string) avatar["name"];
	}

	void RefreshComparer() {
		if (currentFilter == CategoryFilter.Boosters) {
			// In Boosters the comparer shows the item equipped in the gear category the boosters
			// target.
			equippedSlot.SetItemFrom(UserData.CurrentAvatar, currentBoostFilter);
		} else {
			equippedSlot.SetItemFrom(UserData.CurrentAvatar, currentFilter);
		}
		statsPanel.DisplayStats();
		UpdateItemOptions();
	}

	void UpdateItemCamera() {
		CategoryFilter filter;
		// In Boosters the camera frames the targeted gear; a Boosters value itself gets the
		// head-on view like Helmets.
		if (currentFilter == CategoryFilter.Boosters) {
			filter = currentBoostFilter;
		} else {
			filter = currentFilter;
		}

		switch (filter) {
		case CategoryFilter.Helmets :
		case CategoryFilter.Boosters :
			itemCam.HeadOn();
			break;

		case CategoryFilter.Gauntlets :
			itemCam.Arm();
			break;

		case CategoryFilter.Belts :
			itemCam.Waist();
			break;

		case CategoryFilter.Backpacks :
			itemCam.Back();
			break;
		}
	}

	void UpdateItemOptions() {
		UpdateEquipButton();
		UpdateBoostButton();
	}

	public void SelectAvatar(AvatarSelectButton button) {
		// Ignored when the avatar is already in view. Otherwise it changes the playing avatar, not
		// only the view, so MenuPanel and the inventory filter both follow it.
		if (button.avatar != currentAvatarInView) {
			currentAvatarInView = button.avatar;
			UserData.CurrentAvatar = button.avatar;
			SceneSingleton<MenuPanel>.Instance.DisplayCurrentAvatar();
			Refresh();
			UpdateItemCamera();
			avatarIndicator.position = button.transform.position;
		}
	}

	void UpdateInventoryCount() {
		// Counts every item of all avatars, not just filteredItems: 12 items with a cap of 40 read
		// "Capacity : 12/40".
		itemCountLabel.text = string.Format("Capacity : {0}/{1}", UserData.Items.Count, UserData.MaxInventorySize);
	}

	void UpdateEquipButton() {
		// Hidden in Boosters. With nothing selected it shows Unequip only if something is
		// equipped; with a selection it reads Unequip for the equipped item and Equip otherwise.
		if (currentFilter == CategoryFilter.Boosters) {
			equipButton.gameObject.SetActive(false);
			return;
		}

		if (!selectedSlot.HasItem()) {
			equipButton.gameObject.SetActive(false);
			if (equippedSlot.HasItem()) {
				equipButton.gameObject.SetActive(true);
				equipButton.SetLabel("Unequip");
			}
		}
		else {
			equipButton.gameObject.SetActive(true);

			if (ItemUtils.Equals(equippedSlot.item, selectedSlot.item)) {
				equipButton.SetLabel("Unequip");
			}
			else {
				equipButton.SetLabel("Equip");
			}
		}
	}

	void UpdateBoostButton() {
		boostButton.gameObject.SetActive(currentFilter == CategoryFilter.Boosters);
		// Visible only in Boosters, and there only when a booster is selected and an item is
		// equipped for it to apply to.
		if (currentFilter == CategoryFilter.Boosters) {
			boostButton.gameObject.SetActive(selectedSlot.HasItem() && equippedSlot.HasItem());
		}
	}

	public void Sort() {
		
		List<MSItem> items = UserData.Items;
		// Where keeps list order, so items keep their relative order inside each rarity group when
		// the groups are joined into the new list.
		var legendaries = items.Where(x => x.rarity == LootQuality.Legendary);
		var rares = items.Where(x => x.rarity == LootQuality.Rare);
		var uncommons = items.Where(x => x.rarity == LootQuality.Uncommon);
		var commons = items.Where(x => x.rarity == LootQuality.Common);

		UserData.Items = legendaries.Concat(rares).Concat(uncommons).Concat(commons).ToList();
		RefreshInventory();
		Singleton<PopupController>.Instance.Notify("Notification", "Inventory is now sorted by item rarity.", null, "Ok");
	}

	public void Unequip() {
		// Takes the gear off the avatar first, then empties the comparer before stats, buttons and
		// the list are recomputed.
		AvatarSpawner.RemoveGearForAvatar(UserData.CurrentAvatar, currentFilter);
		SceneSingleton<MenuPanel>.Instance.DisplayCurrentAvatar();
		
		equippedSlot.SetItemFrom((MSItem) null, true);
		statsPanel.DisplayStats();

		UpdateItemOptions();
		RefreshInventory();

		// A remaining selection is run through SetSelectedItem again with currentSlot; see its
		// toggle rule.
		if (!selectedSlot.HasItem()) {
			Deselect();
		}
		else {
			SetSelectedItem(currentSlot);
		}
	}

	public void Equip() {
		// Handles three cases. With nothing selected but something equipped, it unequips.
		// Selecting the equipped item unequips it and selects again. Any other selection replaces
		// the gear, removing the old piece first.
		if (equippedSlot.HasItem() && !selectedSlot.HasItem()) {
			Unequip();
		}
		else if (selectedSlot.HasItem()) {

			if (ItemUtils.Equals(equippedSlot.item, selectedSlot.item)) {		// check if this item is already equipped
				Unequip();
				SetSelectedItem(currentSlot);
				return;
			}

			if (equippedSlot.HasItem()) {
				AvatarSpawner.RemoveGearForAvatar(UserData.CurrentAvatar, currentFilter);
			}
			AvatarSpawner.SetGearForAvatar(UserData.CurrentAvatar, currentFilter, selectedSlot.item);
			SceneSingleton<MenuPanel>.Instance.DisplayCurrentAvatar();

			equippedSlot.SetItemFrom(selectedSlot.item, true);

			RefreshInventory();
			RefreshComparer();
		}
	}

	/// <summary>
	/// Reached only through the boost popup's confirm callback. It applies the booster to the
	/// equipped item, takes the booster out of UserData.Items, and Refresh then clears the
	/// selection.
	/// </summary>
	void OnConfirmBoost() {
		AudioController.Play("boost");
		equippedSlot.item.ApplyBooster(selectedSlot.item);
		UserData.Items.Remove(selectedSlot.item);
		Refresh();
	}

	/// <summary>
	/// Reached from the sell popup's confirm callback; Refresh then drops the removed item from the
	/// list and the selection.
	/// </summary>
	void OnConfirmSell() {
		UserData.RemoveItem(selectedSlot.item);
		Refresh();
	}

	public void Boost() {
		// Allows the boost when the restrictions contain "All Items" or the equipped item's
		// equipType name; otherwise the popup lists the restrictions.
		if (!selectedSlot.item.GetRestrictions().Contains("All Items") && 
			!selectedSlot.item.GetRestrictions().Contains(equippedSlot.item.equipType.ToString())) {
			Singleton<PopupController>.Instance.Notify("Notification", "The selected booster only works on the following item types :\n\n" + selectedSlot.item.GetRestrictions(), null, "Ok");
			return;
		}

		// Both branches open the same popup; only the warning text differs when the equipped item
		// already has boosts.
		if (equippedSlot.item.boosts.Count > 0) {
			Singleton<PopupController>.Instance.Boost(
				"Confirmation", 
				"Replace boost on this item? This action cannot be undone.", 
				selectedSlot.item,
				equippedSlot.item,
				null, OnConfirmBoost, "No", "Yes"
				);
		} else {
			Singleton<PopupController>.Instance.Boost(
				"Confirmation", 
				"Use booster to augment item? This action cannot be undone.", 
				selectedSlot.item,
				equippedSlot.item,
				null, OnConfirmBoost, "No", "Yes"
				);
		}
	}
	
	public void SetSelectedItem(InventorySlot slot) {
		// Works as a toggle: an empty slot or the item already selected clears the selection.
		// Otherwise it records the slot, moves the indicator onto it and compares stats with its
		// item.
		if (slot.item == null || ItemUtils.Equals(selectedSlot.item, slot.item)) {
			Deselect();
		}
		else {
			currentSlot = slot;
			slotIndicator.alpha = 1f;
			slotIndicator.transform.position = slot.transform.position;
			selectedSlot.SetItemFrom(slot.item, false);
			statsPanel.CompareStatsWithItem(slot.item);
			UpdateItemOptions();
		}
	}

	public void SellSelectedItem() {
		if (selectedSlot.HasItem()) {
			// Equipped items cannot be sold; any other selection goes through a confirmation popup
			// whose Yes action is OnConfirmSell.
			if (ItemUtils.Equals(equippedSlot.item, selectedSlot.item)) {
				Singleton<PopupController>.Instance.Notify("Notification", "You can't sell an equipped item.", null, "Ok");
			} else {
				string title = "Confirmation";
				string message = string.Format("Discard this item? This cannot be undone.");
				Singleton<PopupController>.Instance.Sell(
					title, message, selectedSlot.item, null, OnConfirmSell, "No", "Yes"
					);
			}
		} else {
			Singleton<PopupController>.Instance.Notify("Notification", "No item selected.", null, "Ok");
		}
	}

	void ResetScroll() {
		scrollView.ResetPosition();
	}

	void Deselect() {
		// Hides the indicator, empties selectedSlot and restores plain stats and buttons;
		// currentSlot is left unchanged.
		slotIndicator.alpha = 0f;
		selectedSlot.SetItemFrom((MSItem) null, false);

		statsPanel.DisplayStats();

		UpdateItemOptions();
	}
}
