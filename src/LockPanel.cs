using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using com.ootii.Messages;

public class LockPanel : MonoBehaviour 
{
    public UILabel infoLabel;
    public ItemCard itemCard;
    public UIGrid lockGrid;
    public List<LockButton> lockButtons;
    public BubbleButton acceptButton;
    public MSItem stolenItem;
    public LootTimeBar lootTimeBar;
    /// <summary>
    /// Kept after selection so OnResend can repeat the same Steal request with the same color after
    /// a failed call.
    /// </summary>
    private MSLockColor _selectedLockColor;

    #region messages
    /// <summary>
    /// Listeners exist only while the panel is active, so a hidden panel ignores SelectLock and
    /// LootTimeOut messages.
    /// </summary>
    private void OnEnable()
    {
        MessageDispatcher.AddListener("SelectLock", SelectLockHandler);
        MessageDispatcher.AddListener("LootTimeOut", LootTimeOutHandler);
    }

    private void OnDisable()
    {
        MessageDispatcher.RemoveListener("SelectLock", SelectLockHandler);
        MessageDispatcher.RemoveListener("LootTimeOut", LootTimeOutHandler);
    }

    private void SelectLockHandler(IMessage message)
    {
        // The message payload must be an MSLockColor; any other Data type makes this cast throw.
        MSLockColor lockColor = (MSLockColor)message.Data;
        SelectLock(lockColor);
    }

    private void LootTimeOutHandler(IMessage message)
    {
        // When the loot timer runs out without a choice, a color from RandomEnumValue is used so
        // the steal still proceeds.
        SelectLock(ListExtensions.RandomEnumValue<MSLockColor>());
    }
    #endregion
    public void Init(MSItem item)
    {
        // Open activates the panel first, which runs OnEnable and registers the timeout listener
        // before the timer begins.
        Open();
        lootTimeBar.Begin();
        stolenItem = item;
        Debug.Log("Current item state : " + item.ToString());
        Debug.Log(gameObject.activeSelf);
        Debug.Log(itemCard);
        itemCard.SetItemFrom(stolenItem, false);

        List<MSLockColor> lockColors = new List<MSLockColor>{
            MSLockColor.White,
            MSLockColor.Red,
            MSLockColor.Green,
            MSLockColor.Blue,
            MSLockColor.Purple,
            MSLockColor.Yellow
        };

        // Shuffling changes which button shows which color on each Init; the loop below needs at
        // least six entries in lockButtons.
        lockColors.Shuffle();

        for (int i = 0; i < 6; ++i)
        {
            lockButtons[i].SetColor(lockColors[i]);
        }
    }

    /// <summary>
    /// Reached from a SelectLock message, the timeout, or a direct call; the chosen color and the
    /// opponent's playerId go to SSService.Steal, whose result arrives in OnItemStolen.
    /// </summary>
    public void SelectLock(MSLockColor lockColor)
    {
        _selectedLockColor = lockColor;
        AvatarEntity player = SceneSingleton<PhaseController>.Instance.opponent.entity;
        // Hiding the grid prevents picking a second lock while the request is pending.
        lockGrid.gameObject.SetActive(false);
        itemCard.SetItemFrom(stolenItem, true);
        Debug.Log("Updated item state : " + stolenItem.ToString());
        SSService.Steal(stolenItem, player.playerId, _selectedLockColor, OnItemStolen);
        Singleton<PopupController>.Instance.Wait("Notification", "Locking item ...");
        // Hiding the timer stops it from counting down while the request is pending.
        lootTimeBar.Hide();
    }

    private void OnItemStolen(SSResult result)
    {
        Singleton<PopupController>.Instance.Clear();

        // Only ErrorCode.None counts as success; any other code shows a notice whose Resend button
        // calls OnResend.
        if (result.code == ErrorCode.None)
        {
            AudioController.Play("phase_win");

            RaiseEventOptions evOptions = new RaiseEventOptions();
            evOptions.Receivers = ExitGames.Client.Photon.ReceiverGroup.Others;
            // The reliable event goes only to the other clients, not to this one.
            PhotonNetwork.RaiseEvent((byte) MultiplayerEvents.LiveDefeatWinnerPickedLockColor, null, true, evOptions);
            ShowButtons();
        }
        else
        {
            Singleton<PopupController>.Instance.Notify("Notification", "Error contacting item server.", OnResend, "Resend Data");
        }
    }

    private void OnResend()
    {
        // Repeats the SelectLock request with the stored item and color but does not touch the
        // grid or timer again.
        AvatarEntity player = SceneSingleton<PhaseController>.Instance.opponent.entity;
        SSService.Steal(stolenItem, player.playerId, _selectedLockColor, OnItemStolen);
        Singleton<PopupController>.Instance.Wait("Notification", "Locking item ...");
    }

    private void ShowButtons()
    {
        infoLabel.text = "Item locked.\nIt will be yours in 24 hours if the lock remains intact.";
        acceptButton.gameObject.SetActive(true);
    }

    public void ReturnToMenu()
    {
        SceneSingleton<BattleSceneController>.Instance.QuitMatch();
    }

    #region animations
    public void Open()
    {
        gameObject.SetActive(true);
        // The panel starts at 95% scale and tweens to full size over 0.2 seconds.
        transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        transform.DOScale(Vector3.one, 0.2f);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
    #endregion
}
