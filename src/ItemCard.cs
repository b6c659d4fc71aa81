/*
 * Fills one card widget with either an equipment item or a currency reward, and animates it with
 * DOTween. SetFromEntity picks the path: the item path stores the item and calls Display, while
 * SetCurrency writes the labels and colours itself. Display shows the item's name, rarity and
 * stats, or hides the card by alpha when no item is set. Every item display and Empty call also
 * hides the status counter.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class ItemCard : MonoBehaviour
{
	public InventorySlot slot;
	public MSItem item;

	public UISprite titleBg;
	public UISprite cardBg;
	public UILabel nameLabel;
	public UILabel statLabel;
	public UILabel boostsLabel;
	public UILabel rarityLabel;

	public UISprite flashSprite;

	public ItemCardStatusCounter statusCounter;

	public bool HasItem()
	{
		return item != null;
	}

	/// <summary>
	/// The item path wins whenever entity.item is non-null, so an entity with both an item and a
	/// currency shows only the item.
	/// </summary>
	public void SetFromEntity( MSLootEntity entity, bool flash = false )
	{
        if (entity.item != null)
        {
            SetItemFrom(entity.item, flash );
        }
        else
        {
            SetCurrency(entity.currency, entity.amount, flash);
        }
	}

	/// <summary>
	/// If no gear is found and item becomes null, Display falls through to Empty and the card turns
	/// invisible.
	/// </summary>
	public void SetItemFrom( MSAvatar avatar, CategoryFilter filter )
	{
		item = AvatarSpawner.GetGearForAvatar( avatar, filter );
		Display();
	}

	public void Pulse()
	{
		// Starts at 90% scale and grows to full size over 0.6 s; OutBack briefly overshoots past 1
		// before settling.
		transform.localScale =  new Vector3(0.9f,0.9f,0.9f);
		transform.DOScale(Vector3.one, 0.6f).SetEase(Ease.OutBack);
	}

    /// <summary>
    /// Leaves item untouched and never calls Display, so HasItem still reports whatever item was
    /// set before.
    /// </summary>
    public void SetCurrency( MSCurrency currency, int value, bool flash = false )
    {
        if (currency == MSCurrency.Credits)
        {
            nameLabel.text = "CREDITS";
            titleBg.color = ColorUtils.HexToColor("DEAA1CFF");
            cardBg.color = ColorUtils.HexToColor("6A4100FF");
            slot.itemSprite.spriteName = "EmojiCredit";
            slot.raritySprite.color = ColorUtils.HexToColor("6A4100FF");
        }
        else
        {
            nameLabel.text = "GEMS";
            titleBg.color = ColorUtils.HexToColor("EC3716FF");
            cardBg.color = ColorUtils.HexToColor("580A02FF");
            slot.itemSprite.spriteName = "EmojiGem";
            slot.raritySprite.color = ColorUtils.HexToColor("580A02FF");
        }

        // Fixed offsets move the icon and centre the amount, so a value of 250 shows "+250";
        // Display in this class sets no positions back.
        slot.transform.localPosition = new Vector3(0, -50, 0);

        statLabel.text = "+" + value;
        statLabel.pivot = UIWidget.Pivot.Center;
        statLabel.transform.localPosition = new Vector3( 0,-103,0);
        boostsLabel.text = String.Empty;
        rarityLabel.text = "CURRENCY";

        if (flash && flashSprite != null)
        {
            // Killing the running fade first keeps repeated flashes from fighting over alpha; the
            // sprite then fades linearly from 1 to 0 in 0.2 s.
            flashSprite.DOKill();
            flashSprite.alpha = 1;
            DOTween.To(() => {
                return flashSprite.alpha;
            }, (x) => {
                flashSprite.alpha = x;
            }, 0f, 0.2f).SetEase( Ease.Linear);
        }

    }

    public void SetItemFrom( MSItem item, bool flash = false )
	{
        this.item = item;

        if (flash && flashSprite != null)
        {
            flashSprite.DOKill();
            flashSprite.alpha = 1;
            DOTween.To(() => {
                return flashSprite.alpha;
            }, (x) => {
                flashSprite.alpha = x;
            }, 0f, 0.2f).SetEase( Ease.Linear);
        }

        Display();
	}

	void Display()
	{
		if (item != null)
		{
			GetComponent<UIWidget>().alpha = 1;
			// Boosters show their restrictions above the rarity line, long booster text and an
			// empty boosts label; other items show stats and booster text.
			if (item.equipType == EquipmentType.Booster)
			{
				slot.Display(item, true);
				titleBg.color = item.GetCardTitleColor();
				cardBg.color = item.GetCardBgColor();
				nameLabel.text = item.name.ToUpper();
				rarityLabel.text = ("FOR " + item.GetRestrictions().ToUpper() + "\n" + item.GetRarityAndType().ToUpper());
				statLabel.text = item.GetBoosterLongText();
				boostsLabel.text = String.Empty;
			}
			else
			{
				slot.Display(item, true);
				titleBg.color = item.GetCardTitleColor();
				cardBg.color = item.GetCardBgColor();
				nameLabel.text = item.name.ToUpper();
				rarityLabel.text = item.GetRarityAndType().ToUpper();
				statLabel.text = item.GetStats();
                boostsLabel.text = item.GetBoosterText();
			}

            statusCounter.Disable();

		}
		else Empty();
	}

	public void Empty()
	{
		// Hides the card by alpha only and keeps the object active, unlike Hide.
		GetComponent<UIWidget>().alpha = 0;
        statusCounter.Disable();
	}

	public void Mute()
	{
		GetComponent<UIWidget>().alpha = 0.2f;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
