/*
 * Builds and runs the end-of-match reward screen for bot matches and live player-versus-player
 * matches. Init records the outcome, updates bot results and win counters, spends security
 * boosters in live matches, and fills up to six reward slots; the lists in _lootEntities,
 * lootButtons and itemCards share indexes. Players pick slots through local messages, or a random
 * slot is chosen on timeout. In live matches the winner's pick is sent to the other client as a
 * Photon event, and the loser's panel shows the matching message. Each branch ends by calling
 * ShowButtons after a short Invoke delay, which reveals the accept button.
 */
using System;
using System.Collections.Generic;
using com.ootii.Messages;
using ExitGames.Client.Photon;
using UnityEngine;

public class VictoryPanel : SceneSingleton<VictoryPanel>
{
    public UIGrid lootButtonGrid;
    public UIGrid itemCardGrid;
    public LootButton[] lootButtons;
    public ItemCard[] itemCards;
    public UILabel titleLabel;
    public UILabel infoLabel;
    public BubbleButton acceptButton;

    /// <summary>
    /// One entry per visible slot; index i here matches lootButtons[i] and itemCards[i], so it is
    /// rebuilt by SetupRewardGrid before any pick.
    /// </summary>
    private List<MSLootEntity> _lootEntities;
    /// <summary>
    /// These two totals are never read or written by the code here.
    /// </summary>
    private int _creditsEarned;
    private int _gemsEarned;
    /// <summary>
    /// The opponent's power rating, set in Init before SetupRewardGrid so BotVictory can pass it to
    /// the loot generator.
    /// </summary>
    private int _treasureRating;
    /// <summary>
    /// Counts bot-match picks; the third pick reveals the remaining slots.
    /// </summary>
    private int _numlootOpened;
    public LootTimeBar lootTimeBar;
    public bool isVictory;

    /// <summary>
    /// Depth is set under this panel so the overlay sits behind it once it is zoomed in.
    /// </summary>
    public void Open()
    {
        UIPanelTransitions.ZoomInChildPanel(gameObject, 5);
        GameObject.Find("OverlayRect").GetComponent<OverlayRect>().SetDepthUnderPanel(gameObject);
    }

    public void Close()
    {
        // Deactivating the object triggers OnDisable, which drops the Photon and message
        // subscriptions.
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        // Subscriptions are paired with OnDisable so a closed panel stops reacting to network
        // events and pick messages.
        PhotonNetwork.OnEventCall += this.OnEventCall;
        MessageDispatcher.AddListener("LootTimeOut", LootTimeOutHandler);
        MessageDispatcher.AddListener("SelectLootCrate", SelectLootCrateHandler);
    }

    void OnDisable()
    {
        PhotonNetwork.OnEventCall -= this.OnEventCall;
        MessageDispatcher.RemoveListener("LootTimeOut", LootTimeOutHandler);
        MessageDispatcher.RemoveListener("SelectLootCrate", SelectLootCrateHandler);
    }

    public void OnEventCall(byte eventCode, object content, int senderID)
    {
        // The content is taken to be the item uid sent by the winner's UnlockLootEntity.
        if (eventCode == (byte) MultiplayerEvents.LiveDefeatWinnerPickedItem)
        {
            LiveDefeatWinnerPickedItem((string) content);
        }

        // This chain is separate from the check above, but one event code can match only one
        // branch.
        if (eventCode == (byte) MultiplayerEvents.LiveDefeatWinnerPickedProtectedItem)
        {
            LiveDefeatWinnerPickedProtectedItem((string) content);
        }
        else if (eventCode == (byte) MultiplayerEvents.LiveDefeatWinnerPickedLockColor)
        {
            LiveDefeatWinnerPickedLockColor();
        }
        else if (eventCode == (byte) MultiplayerEvents.LiveDefeatWinnerPickedNothing)
        {
            LiveDefeatWinnerPickedNothing();
        }
    }

    void LootTimeOutHandler(IMessage message)
    {
        if (isVictory)
        {
            // Random.Range with int bounds excludes the upper bound, so the index falls in [0,
            // Count).
            PickCrate(UnityEngine.Random.Range(0, _lootEntities.Count));
        }
    }

    void SelectLootCrateHandler(IMessage message)
    {
        // The message data must be a boxed int slot index.
        var rewardIndex = (int) message.Data;
        PickCrate(rewardIndex);
    }

    public void Init(bool isVictory)
    {
        // Stored first because SetupRewardGrid and the bot loop below branch on it.
        this.isVictory = isVictory;
        acceptButton.gameObject.SetActive(false);

        Open();

        //find bot match and set it to won if it was a PVE
        if (UserData.RoomType == MSRoomType.Bot)
        {
            List<BotEntity> botEntities = UserData.BotList;
            foreach (BotEntity botEntity in botEntities)
            {
                // Only a victory marks the matching bot as won; a defeat leaves its result
                // unchanged.
                if (botEntity.name == UserData.OpponentBotEntity.name && isVictory)
                    botEntity.result = BotFightResult.Won;
            }

            // The list is assigned back to UserData after its entries have been changed.
            UserData.BotList = botEntities;
            _treasureRating = UserData.OpponentBotEntity.GetPowerRating();
        }
        else
        {
            _treasureRating = UserData.OpponentEntity.GetPowerRating();
        }

        if (UserData.RoomType == MSRoomType.LiveVS)
        {
            // Runs before SetupRewardGrid, so the loser's protection is already applied when the
            // grid is built.
            DeductSecurityBoosters();
        }

        SetupRewardGrid();

        if (isVictory)
        {
            UserData.NumWins++;
            // Only the four listed avatars have their own counter; any other value bumps NumWins
            // alone.
            switch (UserData.CurrentAvatar)
            {
                case MSAvatar.AllRounder:
                    UserData.NumWinsNyke++;
                    break;
                case MSAvatar.Small:
                    UserData.NumWinsPiper++;
                    break;
                case MSAvatar.Muscular:
                    UserData.NumWinsWreck++;
                    break;
                case MSAvatar.Tanker:
                    UserData.NumWinsObel++;
                    break;
            }
        }

        titleLabel.text = (isVictory) ? "Victory" : "Defeat";
    }

    void DeductSecurityBoosters()
    {
        // The list is reset on every call, so it only holds items used up in this match.
        UserData.itemsWithUsedUpSecurityBoosters = new List<string>();
        List<MSItem> activeItems = AvatarSpawner.GetGearForAvatar(UserData.CurrentAvatar);
        foreach (MSItem activeItem in activeItems)
        {
            if (activeItem == null)
                continue;
            // The loop runs backwards so RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = activeItem.boosts.Count; i-- > 0;)
            {
                KeyValuePair<string, float> boosts = activeItem.boosts[i];
                if (boosts.Key == "security")
                {
                    float secBoost = boosts.Value;
                    // Example: a security value of 3 becomes 2. A value of 1 is removed and the
                    // item's colored name is recorded. A value of 1.5 becomes 0.5 and is removed
                    // next match.
                    if (secBoost > 1)
                    {
                        activeItem.boosts[i] = new KeyValuePair<string, float>("security", secBoost - 1);
                    }
                    else
                    {
                        UserData.itemsWithUsedUpSecurityBoosters.Add(activeItem.GetColoredItemName());
                        activeItem.boosts.RemoveAt(i);
                    }
                }
            }
        }
    }

    void SetupRewardGrid()
    {
        // The list is always recreated so a reused panel never shows loot from a previous match.
        _lootEntities = new List<MSLootEntity>();
        if (UserData.RoomType == MSRoomType.LiveVS)
        {
            if (isVictory)
            {
                LiveVictory();
            }
            else
            {
                LiveDefeat();
            }

            // In live matches the timer starts for both sides. Its timeout message only picks a
            // slot when isVictory is set.
            lootTimeBar.Begin();
        }
        else if (UserData.RoomType == MSRoomType.Bot)
        {
            if (isVictory)
            {
                BotVictory();
            }
            else
            {
                BotDefeat();
            }
        }

        // The UI arrays must have at least six entries. Slots beyond the loot count are hidden.
        for (var i = 0; i < 6; i++)
        {
            if (i < _lootEntities.Count)
            {
                lootButtons[i].Init(i);
                itemCards[i].gameObject.SetActive(true);
            }
            else
            {
                lootButtons[i].Hide();
                itemCards[i].Hide();
            }
        }

        // even loot can have 3 per line
        if (_lootEntities.Count >= 5)
        {
            lootButtonGrid.maxPerLine = 3;
            lootButtonGrid.Reposition();
            itemCardGrid.maxPerLine = 3;
            itemCardGrid.Reposition();
        }
        else // odd loot needs two per line
        {
            lootButtonGrid.maxPerLine = 2;
            lootButtonGrid.Reposition();
            itemCardGrid.maxPerLine = 2;
            itemCardGrid.Reposition();
        }
    }

    void BotVictory()
    {
        AudioController.StopMusic();
        AudioController.PlayMusic("victory_bgm");

        infoLabel.text = string.Format("Pick three items from the reward grid");

        // Each of the six slots gets its own roll. Example: a roll of 0.75 is not below 0.6 but is
        // below 0.9, so it becomes a credit reward.
        for (var i = 0; i < 6; i++)
        {
            float rngRoll = UnityEngine.Random.value;
            if (rngRoll < 0.6) // 60% chance to get loot
            {
                _lootEntities.Add(LootGenerator.CreateBattleLoot(_treasureRating));
            }
            else if (rngRoll < 0.9) // 30% chance to get gold
            {
                _lootEntities.Add(LootGenerator.CreateBattleCreditReward(_treasureRating));
            }
            else // 10% chance to get gems
            {
                _lootEntities.Add(LootGenerator.CreateBattleGemReward(_treasureRating));
            }
        }

        // Shuffling after generation mixes the reward types across the grid.
        _lootEntities.Shuffle();
    }

    void BotDefeat()
    {
        AudioController.StopMusic();
        AudioController.PlayMusic("defeat_bgm");
        infoLabel.transform.localPosition = new Vector3(0f, -20f, 0f);
        infoLabel.text = string.Format("Defeated ... better luck next time.");
        // No loot is added, so SetupRewardGrid hides all six slots. ShowButtons is called by name
        // after 0.3 seconds.
        Invoke("ShowButtons", 0.3f);
    }

    void LiveVictory()
    {
        AudioController.StopMusic();
        AudioController.PlayMusic("victory_bgm");
        AvatarEntity opponent = PhaseController.Instance.opponent.entity;

        infoLabel.text = string.Format("Steal one of the following items from {0}", opponent.name);

        // Every non-null opponent item becomes a possible steal. A null gear slot is skipped, so
        // the slot count can be lower than the list size.
        List<MSItem> items = PhaseController.Instance.opponent.entity.items;
        for (int i = 0; i < items.Count; i++)
        {
            MSItem item = items[i];
            if (item == null)
                continue;
            MSLootEntity lootEntity = new MSLootEntity();
            lootEntity.item = items[i];
            // This changes the opponent's item object itself, not a copy.
            lootEntity.item.isEquipped = false;
            _lootEntities.Add(lootEntity);
        }

        if (_lootEntities.Count == 0)
        {
            // With nothing to steal the list is not shuffled, and the loser is told directly.
            LiveVictoryNoLoot();
            return;
        }

        _lootEntities.Shuffle();
    }

    void LiveVictoryNoLoot()
    {
        AvatarEntity opponent = PhaseController.Instance.opponent.entity;
        infoLabel.text = string.Format("{0} has no items to steal!", opponent.name);
        lootButtonGrid.gameObject.SetActive(false);
        itemCardGrid.gameObject.SetActive(false);
        infoLabel.transform.localPosition = new Vector3(0f, -40f, 0f);
        Invoke("ShowButtons", 0.3f);
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
        raiseEventOptions.Receivers = ReceiverGroup.Others;

        // Sent only to the other clients, which run LiveDefeatWinnerPickedNothing from
        // OnEventCall.
        PhotonNetwork.RaiseEvent((byte) MultiplayerEvents.LiveDefeatWinnerPickedNothing, null, true,
            raiseEventOptions);
    }


    /// <summary>
    /// Runs on the winner's side after a protected pick, mirroring
    /// LiveDefeatWinnerPickedProtectedItem on the loser's side.
    /// </summary>
    void LiveVictoryBlocked(string uid)
    {
        DisplayGear(uid);
        AvatarEntity opponent = PhaseController.Instance.opponent.entity;
        infoLabel.text = string.Format(
            "Item protected by security booster!.\n {0} retains ownership of it.", opponent.name);
        itemCardGrid.transform.localPosition = new Vector3(0f, 90f, 0f);
        infoLabel.transform.localPosition = new Vector3(0f, -133f, 0f);
        Invoke("ShowButtons", 0.3f);
    }

    /// <summary>
    /// The loser gets no loot entries, so the panel only waits for the winner's events.
    /// </summary>
    void LiveDefeat()
    {
        AudioController.StopMusic();
        AudioController.PlayMusic("defeat_bgm");
        itemCardGrid.gameObject.SetActive(false);
        lootButtonGrid.gameObject.SetActive(false);

        AvatarEntity opponent = PhaseController.Instance.opponent.entity;
        infoLabel.transform.localPosition = new Vector3(0f, -60f, 0f);
        infoLabel.text = string.Format("Hold on while {0} selects one of your items ...", opponent.name);
    }

    /// <summary>
    /// The loser sees the chosen item, and the timer is started again for the lock-color step.
    /// </summary>
    void LiveDefeatWinnerPickedItem(string uid)
    {
        DisplayGear(uid);
        AvatarEntity opponent = PhaseController.Instance.opponent.entity;
        infoLabel.text = string.Format("Hold on while {0} selects a lock color ...", opponent.name);
        itemCardGrid.transform.localPosition = new Vector3(0f, 90f, 0f);
        infoLabel.transform.localPosition = new Vector3(0f, -133f, 0f);
        lootTimeBar.Begin();
    }

    void LiveDefeatWinnerPickedProtectedItem(string uid)
    {
        DisplayGear(uid);
        AvatarEntity opponent = PhaseController.Instance.opponent.entity;
        infoLabel.text = string.Format("{0} picked this item but was thwarted by your security booster!", opponent.name);
        itemCardGrid.transform.localPosition = new Vector3(0f, 90f, 0f);
        infoLabel.transform.localPosition = new Vector3(0f, -133f, 0f);
        Invoke("ShowButtons", 0.3f);
    }


    void LiveDefeatWinnerPickedLockColor()
    {
        infoLabel.text =
            string.Format(
                "The following item was taken and locked. You have 3 chances to guess the lock color within 24 hours before it's gone for good.");
        Invoke("ShowButtons", 0.3f);
    }

    void LiveDefeatWinnerPickedNothing()
    {
        infoLabel.text = string.Format("You were defeated, but no equipment was stolen from you.");
        Invoke("ShowButtons", 0.3f);
    }

    /// <summary>
    /// Live matches allow one pick. Bot matches allow three, with the remaining slots revealed on
    /// the third.
    /// </summary>
    public void PickCrate(int rewardIndex)
    {
        if (UserData.RoomType == MSRoomType.LiveVS)
        {
            UnlockLootEntity(rewardIndex);
            ShowRemainingLockedLoot();
            // The label is hidden because the protected-item message needs to show in its place.
            infoLabel.alpha = 0f;
            //Hide infolabel so that all invokes don't overwrite the "protected item" label
            //Need to delay invoke 'till after TakeLoot popup is shown
            Invoke("ShowButtons", 0.3f);
        }
        else if (UserData.RoomType == MSRoomType.Bot)
        {
            UnlockLootEntity(rewardIndex);
            _numlootOpened++;
            // An exact check: picks after the third do not reveal the slots again.
            if (_numlootOpened == 3)
            {
                ShowRemainingLockedLoot();
                Invoke("ShowButtons", 0.3f);
            }     
        }
    }

    public void UnlockLootEntity(int rewardIndex)
    {
        // The card is filled before the button is hidden, so the reward shows in its place.
        itemCards[rewardIndex].SetFromEntity(_lootEntities[rewardIndex], true);
        lootButtons[rewardIndex].gameObject.SetActive(false);

        MSLootEntity lootEntity = _lootEntities[rewardIndex];
        MSItem itemEntity = lootEntity.item;

        if (UserData.RoomType == MSRoomType.Bot)
        {
            // A pure currency reward is added as currency. Anything else, including an entry with
            // an item, is added whole.
            if (itemEntity == null && lootEntity.amount > 0)
            {
                UserData.AddCurrency(lootEntity.currency, lootEntity.amount);
            }
            else
            {
                UserData.AddLootEntity(lootEntity);
            }
        }
        else if (UserData.RoomType == MSRoomType.LiveVS)
        {
            if (itemEntity != null && itemEntity.IsProtected())
            {
                RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
                raiseEventOptions.Receivers = ReceiverGroup.Others;

                // The uid lets the loser's DisplayGear find the same item in its own player list.
                PhotonNetwork.RaiseEvent(
                    (byte) MultiplayerEvents.LiveDefeatWinnerPickedProtectedItem, itemEntity.uid,
                    true, raiseEventOptions);

                LiveVictoryBlocked(itemEntity.uid);
            }
            else if (itemEntity != null)
            {
                // The panel is closed before the lock panel opens. Closing also unsubscribes this
                // panel from further events.
                Close();
                SceneSingleton<BattleSceneController>.Instance.lockPanel.Init(itemEntity);
                RaiseEventOptions raiseEventOptions = new RaiseEventOptions();
                raiseEventOptions.Receivers = ReceiverGroup.Others;
                PhotonNetwork.RaiseEvent((byte) MultiplayerEvents.LiveDefeatWinnerPickedItem, itemEntity.uid,
                    true, raiseEventOptions);
            }
        }
    }

    /// <summary>
    /// Any slot whose loot button is still active is one that was not picked. It is revealed and
    /// muted to show what was missed.
    /// </summary>
    public void ShowRemainingLockedLoot()
    {
        infoLabel.alpha = 0;
        for (var i = 0; i < 6; i++)
        {
            if (lootButtons[i].gameObject.activeSelf)
            {
                lootButtons[i].gameObject.SetActive(false);
                itemCards[i].SetFromEntity(_lootEntities[i], true);
                itemCards[i].Mute();
            }
        }
    }

    void ShowButtons()
    {
        lootTimeBar.Hide();
        acceptButton.gameObject.SetActive(true);
        // Live matches always return to the menu. In bot matches only a victory is labelled as
        // accepting rewards.
        if (UserData.RoomType == MSRoomType.LiveVS)
        {
            acceptButton.SetLabel("Back to Menu");
        }
        else if (isVictory)
        {
            acceptButton.SetLabel("Accept Rewards");
        }
        else
        {
            acceptButton.SetLabel("Back to Menu");
        }
    }

    public void AcceptRewards()
    {
        // Accepting only quits the match, because bot rewards were already added in
        // UnlockLootEntity.
        SceneSingleton<BattleSceneController>.Instance.QuitMatch();
    }
    private void DisplayGear(string uid)
    {
        // The uid is looked up among the loser's items. If nothing matches, the card is set from null.
        List<MSItem> items = (isVictory ? SceneSingleton<PhaseController>.Instance.opponent : SceneSingleton<PhaseController>.Instance.player).entity.items;
        MSItem item = null;

        foreach (MSItem i in items)
        {
            if (i != null && i.uid == uid)
            {
                item = i;
                break;
            }
        }

        itemCardGrid.gameObject.SetActive(true);
        // Only the card at index 1 is shown with the item; the other five are hidden.
        for (var i = 0; i < 6; i++)
        {
            if (i == 1)
            {
                itemCards[i].gameObject.Show();
                itemCards[i].SetItemFrom(item, false);
            }
            else
            {
                itemCards[i].Hide();
            }
        }

        // The loot button grid is set to one item per line here, while itemCardGrid keeps its
        // earlier layout.
        lootButtonGrid.maxPerLine = 1;
        lootButtonGrid.Reposition();
    }
}
