/*
 * Lists contended items as either taken (TemporarilyYours) or stolen. On enable it subscribes,
 * shows the acquired tab, then calls UpdateView. That sends "RefreshContendedItems", which this
 * panel's own handler receives: it hides the list, fetches from SSService, and on the callback
 * rebuilds from UserData.ContendedItems. Both badges count every item of their state, whichever
 * tab is open.
 */
using System.Collections.Generic;
using com.ootii.Messages;
using UnityEngine;

public class StashPanel : SceneSingleton<StashPanel>
{
    public UIButton closeButton;

    public ItemState viewItemsWithState;
    public List<ContendedItem> stashItems;
    public BubbleButton acquireButton;
    public BubbleButton lostButton;
    public UILabel infoLabel;

    public UIScrollView scrollView;
    public UIWrapContent wrapContent;
    public CountBadge takenBadge;
    public CountBadge stolenBadge;

    public int takenCount;
    public int stolenCount;

    void Start()
    {
        EventDelegate.Set(closeButton.onClick, Close);
    }

    void OnEnable()
    {
        MessageDispatcher.AddListener("RefreshContendedItems", OnMSRefreshContendedItem);
        MessageDispatcher.AddListener("SelectItem", OnMSSelectItem);
        ViewAcquired();
        UpdateView();
    }

    void OnDisable()
    {
        MessageDispatcher.RemoveListener("RefreshContendedItems", OnMSRefreshContendedItem);
        MessageDispatcher.RemoveListener("SelectItem", OnMSSelectItem);
    }

    private void OnMSSelectItem(IMessage message)
    {
        // The "SelectItem" payload is cast to InventorySlot.
        var slot = (InventorySlot)message.Data;
        Singleton<PopupController>.Instance.ShowItem(slot.item, string.Empty);
    }

    private void OnMSRefreshContendedItem(IMessage message)
    {
        scrollView.gameObject.SetActive(false);
        infoLabel.text = "Retrieving stash ...";

        SSService.GetStolenItems(OnGetStash);
    }

    /// <summary>
    /// The result is not examined; the list is rebuilt from whatever UserData.ContendedItems holds.
    /// </summary>
    private void OnGetStash(SSResult result)
    {
        RefreshContent();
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

    public void UpdateView()
    {
        // Sent as the message payload; the handler in this panel does not read it.
        float refresh = -1f;

        MessageDispatcher.SendMessage("RefreshContendedItems", refresh);
    }

    public void ViewAcquired()
    {
        // The active tab's button is disabled and the other is enabled, so each button switches
        // only to the other view.
        viewItemsWithState = ItemState.TemporarilyYours;
        acquireButton.button.isEnabled = false;
        lostButton.button.isEnabled = true;

        RefreshContent();
    }

    public void ViewLost()
    {
        viewItemsWithState = ItemState.Stolen;
        lostButton.button.isEnabled = false;
        acquireButton.button.isEnabled = true;

        RefreshContent();
    }

    public void RefreshContent()
    {
        takenCount = 0;
        stolenCount = 0;

        stashItems = new List<ContendedItem>();

        foreach (var ci in UserData.ContendedItems)
        {
            if (ci.state == ItemState.Stolen)
            {
                stolenCount++;

                if (viewItemsWithState == ItemState.Stolen)
                {
                    stashItems.Add(ci);
                }
            }
            else if (ci.state == ItemState.TemporarilyYours)
            {
                takenCount++;

                if (viewItemsWithState == ItemState.TemporarilyYours)
                {
                    stashItems.Add(ci);
                }
            }
        }

        takenBadge.SetValue(takenCount);
        stolenBadge.SetValue(stolenCount);

        // The wrap range runs from -Count to 0, so 5 items give minIndex -5 and maxIndex 0.
        wrapContent.maxIndex = 0;
        wrapContent.minIndex = -stashItems.Count;

        wrapContent.UpdateAllItems();

        // Stops any leftover scrolling and resets the position so a rebuilt list starts at its
        // beginning.
        scrollView.currentMomentum = Vector3.zero;
        scrollView.ResetPosition();

        // An empty list hides the scroll view and leaves the info label to say which view is
        // empty.
        scrollView.gameObject.SetActive(stashItems.Count > 0);

        if (stashItems.Count == 0)
        {
            if (viewItemsWithState == ItemState.TemporarilyYours)
            {
                infoLabel.text = "No items currently being contended.";
            }
            else if (viewItemsWithState == ItemState.Stolen)
            {
                infoLabel.text = "No items have been stolen from you.";
            }
        }
        else
        {
            infoLabel.text = string.Empty;

        }

    }


}
