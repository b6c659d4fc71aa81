/*
 * Styles a reward card for credits or gems by setting its title, colors and icon, shows the amount
 * as "+value", and can fade a flash overlay from full to clear over 0.2 seconds. Pulse, Empty and
 * Mute change only the card's scale or its UIWidget alpha.
 */
using UnityEngine; 
using DG.Tweening;

public class CurrencyCard : MonoBehaviour {
	public InventorySlot slot;
	public MSItem item;
	public UISprite titleBg;
	public UISprite cardBg;
	public UILabel nameLabel;
	public UILabel valueLabel;
	public UISprite flashSprite;

	public void SetValue(MSCurrency currency, int value, bool flash = false) {
		switch(currency) {
			case MSCurrency.Credits:
				nameLabel.text = "CREDITS";
				titleBg.color = ColorUtils.HexToColor("DEAA1CFF");
				cardBg.color = ColorUtils.HexToColor("6A4100FF");
				slot.itemSprite.spriteName = "EmojiCredit";
				slot.raritySprite.color = ColorUtils.HexToColor("6A4100FF");
			break;
			case MSCurrency.Gems:
			// Any currency other than Credits falls through to the gems look.
			default:
				nameLabel.text = "GEMS";
				titleBg.color = ColorUtils.HexToColor("EC3716FF");
				cardBg.color = ColorUtils.HexToColor("580A02FF");
				slot.itemSprite.spriteName = "EmojiGem";
				slot.raritySprite.color = ColorUtils.HexToColor("580A02FF");
			break;
		}
		valueLabel.text = string.Format("+{0}", value);
		
		if(flash && flashSprite != null) {
			// Killing running tweens first keeps repeated flashes from fighting over the alpha.
			flashSprite.DOKill();
			flashSprite.alpha = 1f;
			DOTween.To(() => flashSprite.alpha, x => flashSprite.alpha = x, 0f, 0.2f).SetEase(Ease.Linear);
		}
	}
	
	public void Pulse() {
		// Starts at 90% scale and springs back to full size with an OutBack overshoot over 0.3
		// seconds.
		transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
	}
	
	public void Empty() {
		this.GetComponent<UIWidget>().alpha = 0;
	}
	
	public void Mute() {
		this.GetComponent<UIWidget>().alpha = 0.2f;
	}
}
