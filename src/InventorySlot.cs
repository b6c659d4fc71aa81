/*
 * Shows one item in an inventory grid cell with its icon and rarity color, and reports clicks
 * through the SelectItem message with the slot itself as the payload.
 */
using UnityEngine;
using com.ootii.Messages;

public class InventorySlot : MonoBehaviour {
	public UISprite slotSprite;
	public UISprite itemSprite;
	public UISprite raritySprite;
	public MSItem item;
	public bool canSelect = true;

	public void Init(int index) {
		this.item = null;
		
		// Indexes past the end of AvatarPanel.filteredItems show an empty slot.
		if (index < SceneSingleton<AvatarPanel>.Instance.filteredItems.Count) {
			Display(SceneSingleton<AvatarPanel>.Instance.filteredItems[index]);
		} else {
			Display(null);
		}
	}
	
	public void Display(MSItem item, bool showOverlays = true) {
		this.item = item;
		if (item != null) {
			itemSprite.alpha = 1;
			itemSprite.spriteName = item.GetIcon();
			itemSprite.MakePixelPerfect();
			
			raritySprite.alpha = 1;
			raritySprite.color = item.GetRarityColor();

			// Equipped items are dimmed to half alpha, but only in selectable slots.
			if (item.isEquipped && canSelect) {
				itemSprite.alpha = 0.5f;
			}
		} else {
			Empty();
		}
	}
	
	public void Empty() {
		this.item = null;
		raritySprite.alpha = 0f;
		itemSprite.alpha = 0f;
	}
	
	public void OnClick() {
		if (canSelect) {
			MessageDispatcher.SendMessage(this, "SelectItem", this, 0f);
		}
	}
}
