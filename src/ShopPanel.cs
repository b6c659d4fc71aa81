/*
 * Shop screen with two tabs, crates priced in gems or credits and real-money items. Selecting a
 * button looks up its shop entry by crateId, fills the sprite, title, description and price, and
 * plays a bounce. Unlock sends real-money items to IAPService. For other items it checks inventory
 * space and balance, asks for confirmation, spends the currency and opens the reward panel for the
 * crate.
 */
using com.ootii.Messages;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ShopPanel : SceneSingleton<ShopPanel>
{
    public UIButton closeButton;

    /// <summary>
    /// Static, so the current selection is shared by every instance and outlives the panel being
    /// disabled.
    /// </summary>
    public static ShopItemButton selectedButton;
    public Transform selector;

    public UISprite crateSprite;
    public UILabel titleLabel;
    public UILabel descLabel;
    public UILabel costLabel;

    public UIGrid crateGrid;
    public UIGrid iapGrid;

    public List<ShopItemButton> crateButtons;
    public List<ShopItemButton> iapButtons;

    public UIButton viewCrateButton;
    public UIButton viewIAPButton;

    private int _cost;
    private float _iapCost;
    private string _crateName;
    private string _crateDesc;
    private MSCurrency _currency;

    // Use this for initialization
    void Start()
    {
        EventDelegate.Set(closeButton.onClick, Close);
        EventDelegate.Set(viewCrateButton.onClick, OnSelectCrates);
        EventDelegate.Set(viewIAPButton.onClick, OnSelectIAP);
    }

    #region Open & Close
    public void Open()
    {
        UIPanelTransitions.ZoomInChildPanel(gameObject, 2);
    }

    public void Close()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenMainMenu();
    }
    #endregion

    /// <summary>
    /// Every opening resets the view to the crates tab with its first button selected.
    /// </summary>
    protected void OnEnable()
    {
        OnSelectCrates();
    }

    public void OnSelectIAP()
    {
        iapGrid.gameObject.Show();
        crateGrid.gameObject.Hide();

        // Needs at least one IAP button; the crates tab needs the same of crateButtons.
        Select(iapButtons[0]);
    }

    public void OnSelectCrates()
    {
        iapGrid.gameObject.Hide();
        crateGrid.gameObject.Show();

        Select(crateButtons[0]);
    }

    public void Select(ShopItemButton button)
    {
        selectedButton = button;

        var item = GameResources.GetShopItem(selectedButton.crateId);

        crateSprite.spriteName = item.Value<string>("sprite");

        _crateName = item.Value<string>("name");
        _crateDesc = item.Value<string>("desc");

        // "[gems]" and "[credits]" read the cost as an int; any other value is treated as real
        // money and the cost is read as a float.
        var currency = item.Value<string>("currency");

        if (currency == "[gems]")
        {
            _currency = MSCurrency.Gems;
            _cost = item.Value<int>("cost");
            // The colour prefix is followed by the amount and the enum name, for example 50 and
            // Gems.
            costLabel.text = LootGenerator.GetCurrencyColor(currency) + _cost + " " + _currency;
        }
        else if (currency == "[credits]")
        {
            _currency = MSCurrency.Credits;
            _cost = item.Value<int>("cost");
            costLabel.text = LootGenerator.GetCurrencyColor(currency) + _cost + " " + _currency;
        }
        else
        {
            _currency = MSCurrency.RealMoney;
            _iapCost = item.Value<float>("cost");
            costLabel.text = "$" + _iapCost;
        }

        titleLabel.text = _crateName;
        descLabel.text = _crateDesc;

        // Kills any running tween first, so quick reselection restarts the bounce from 0.9 instead
        // of stacking scale tweens.
        crateSprite.transform.DOKill();

        crateSprite.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        crateSprite.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);

        selector.transform.position = button.transform.position;
    }

    public void Unlock()
    {
        if (_currency == MSCurrency.RealMoney)
        {
            Singleton<IAPService>.Instance.Purchase(selectedButton.crateId);
            return;
        }

        // The inventory limit is checked only for gem and credit purchases, because the real-money
        // path has already returned.
        if (UserData.Items.Count >= UserData.MaxInventorySize)
        {
            Singleton<PopupController>.Instance.Notify("Notification", "Inventory is full. You must discard some items first.", null, "Ok");
            return;
        }

        if (_currency == MSCurrency.Gems)
        {
            if (UserData.Gems >= _cost)
            {
                Singleton<PopupController>.Instance.Confirm("Notification", "Confirm purchase of " + _crateName + " for " + _cost + " Gems?", null, onConfirmUnlock, "No", "Yes");
            }
            else
            {
                // The popup is given OnStoreRedirect, which switches the shop to the IAP tab.
                Singleton<PopupController>.Instance.NotEnoughCurrency(MSCurrency.Gems, OnStoreRedirect, null);
            }
        }
        else if (_currency == MSCurrency.Credits)
        {
            if (UserData.Coins >= _cost)
            {
                Singleton<PopupController>.Instance.Confirm("Notification", "Confirm purchase of " + _crateName + " for " + _cost + " Credits?", null, onConfirmUnlock, "No", "Yes");
            }
            else
            {
                Singleton<PopupController>.Instance.NotEnoughCurrency(MSCurrency.Credits, OnStoreRedirect, null);
            }
        }
    }

    void OnStoreRedirect()
    {
        ShopPanel.Instance.OnSelectIAP();
    }

    /// <summary>
    /// Spends the _cost and _currency stored by the last Select.
    /// </summary>
    void onConfirmUnlock()
    {
        AudioController.Play("purchase");

        UserData.SpendCurrency(_currency, _cost);
        MessageDispatcher.SendMessage("UpdateCurrency");

        SceneSingleton<MenuSceneController>.Instance.OpenRewardPanel(selectedButton.crateId);
    }
}
