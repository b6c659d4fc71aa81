/*
 * Screen for picking a bot opponent. On enable it sets the room type to Bot, starts a one-second
 * Tick that counts down to the next free refresh, and either rolls a new bot list or shows the
 * stored one. A free refresh is allowed FreeRefreshDelay seconds after UserData.LastBotRefresh;
 * before that, a refresh costs 10 gems. When no listed bot is still unfought, the list is
 * refreshed for free and the player receives 10 gems.
 */
using System;
using System.Collections.Generic;
using com.ootii.Messages;
using UnityEngine;

public class SelectBotPanel : SceneSingleton<SelectBotPanel>
{
    /// <summary>
    /// Delay in seconds between free refreshes; 120 is two minutes.
    /// </summary>
    public static int FreeRefreshDelay = 120;

    public UIButton closeButton;
    public List<OpponentEntry> opponentButtons;

    public UILabel refreshTimeLabel;
    public UIButton refreshButton;

    public UILabel playerPowerLabel;

    private AvatarEntity _playerEntity;
    private bool _hasFreeRefresh;

    // Use this for initialization
    void Start()
    {
        EventDelegate.Set(closeButton.onClick, Close);
    }

    #region Open & Close
    public void Open()
    {
        UIPanelTransitions.ZoomInChildPanel(gameObject, 2);
    }

    public void Close()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenBattleMenu();
    }
    #endregion

    void OnEnable()
    {
        UserData.RoomType = MSRoomType.Bot;
        checkRefreshTime();
        InvokeRepeating("Tick", 0, 1f);

        _playerEntity = AvatarSpawner.GetPlayerEntity();
        playerPowerLabel.text = string.Format("{0}", _playerEntity.GetPowerRating());

        if (UserData.BotList == null)
        {
            refreshBots();
        }
        else
        {
            loadBots();
        }
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    System.TimeSpan timeSpanTillRefresh;

    void Tick()
    {
        if (!_hasFreeRefresh)
        {
            // Counts down one second per tick without reading the clock; once it reaches zero,
            // checkRefreshTime recomputes from real UTC time.
            timeSpanTillRefresh = timeSpanTillRefresh - new System.TimeSpan(0, 0, 1);
            if (timeSpanTillRefresh.TotalSeconds <= 0)
                checkRefreshTime();
            else
                refreshTimeLabel.text = string.Format("Free Refresh available in\n{0:00}:{1:00}", timeSpanTillRefresh.Minutes, timeSpanTillRefresh.Seconds);
        }
    }

    /// <summary>
    /// Compares UTC now with the last refresh. If the last refresh was 90 seconds ago, 90 &lt; 120,
    /// so 30 seconds remain and Tick shows "00:30".
    /// </summary>
    void checkRefreshTime()
    {
        var elapsed = System.DateTime.UtcNow - UserData.LastBotRefresh;

        if (elapsed.TotalSeconds >= FreeRefreshDelay)
        {
            refreshTimeLabel.text = string.Format("Free Refresh available");
            _hasFreeRefresh = true;
        }
        else
        {
            var nextRefreshTime = UserData.LastBotRefresh + new System.TimeSpan(0, 0, FreeRefreshDelay);
            timeSpanTillRefresh = nextRefreshTime - System.DateTime.UtcNow;

            _hasFreeRefresh = false;
        }
    }

    private void loadBots()
    {
        List<BotEntity> bots = UserData.BotList;
        bool finalCheckHasTrue = true;

        // Bots are matched to buttons by index, so the stored list needs at least as many entries
        // as there are buttons.
        for (int i = 0; i < opponentButtons.Count; i++)
        {
            opponentButtons[i].Init(bots[i]);

            if (bots[i].result == BotFightResult.Unfought)
                finalCheckHasTrue = false;
        }

        // True when no shown bot is Unfought, which is also the case when there are no buttons.
        if (finalCheckHasTrue)
        {
            onFinishList();
        }
    }

    /// <summary>
    /// Forces the free path so Refresh rolls a new list and resets the refresh timestamp.
    /// </summary>
    void onFinishList()
    {
        _hasFreeRefresh = true;
        Refresh();
        Singleton<PopupController>.Instance.Notify("Notification", "You've earned 10 gems for clearing out the list!", null, "Ok");
        UserData.AddCurrency(MSCurrency.Gems, 10);
        MessageDispatcher.SendMessage("UpdateCurrency");
    }

    /// <summary>
    /// Averages the tiers of non-null items using integer division: tiers 3, 4 and 4 give 11 / 3 =
    /// 3. With no items the average stays 0.
    /// </summary>
    private void refreshBots()
    {
        int avgTier = 0;
        int itemCount = 0;
        foreach (var item in _playerEntity.items)
        {
            if (item != null)
            {
                itemCount++;
                avgTier += item.tier;
            }
        }
        if (itemCount > 0)
            avgTier /= itemCount;

        var botList = AvatarSpawner.RollBotList(avgTier);
        UserData.BotList = botList;
        loadBots();
    }

    public void Refresh()
    {
        if (_hasFreeRefresh)
        {
            refreshBots();
            UserData.LastBotRefresh = DateTime.UtcNow;
            checkRefreshTime();
        }
        else
        {
            Singleton<PopupController>.Instance.Confirm("Refresh", "Free refresh unavailable. Use 10 gems?", null, onRefreshWithGems, "No", "Yes");
        }
    }

    /// <summary>
    /// The gem-paid refresh does not touch LastBotRefresh, so the free countdown keeps running.
    /// </summary>
    void onRefreshWithGems()
    {
        if (UserData.Gems >= 10)
        {
            UserData.SpendCurrency(MSCurrency.Gems, 10);
            MessageDispatcher.SendMessage("UpdateCurrency");
            refreshBots();
        }
        else
        {
            Singleton<PopupController>.Instance.NotEnoughCurrency(MSCurrency.Gems);
        }
    }
}
