/*
 * Shared popup that survives scene loads and shows one modal dialog at a time: a wait message, a
 * one-button notice, a two-button choice, or variants that add item cards. Every show method first
 * calls Clear, then sets the labels, turns on the shade and panel, lays out the buttons and stores
 * the callbacks in cancelAction and confirmAction. OnUserCancel and OnUserConfirm run the stored
 * callback and close the popup. Spawned item cards are tracked in additionalObjs, and Clear
 * destroys them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.ootii.Messages;

public class PopupController : Singleton<PopupController>
{
    public UISprite shade;

    /// <summary>
    /// Parent of both buttons; Wait hides it so the popup has no buttons at all.
    /// </summary>
    public GameObject buttonContainer;
    public UIPanel popupPanel;
    public UILabel titleLabel;
    public UILabel messageLabel;
    /// <summary>
    /// The *Obj fields are toggled and positioned; the UIButton fields are only used to reach the
    /// child named "Label" whose text is set.
    /// </summary>
    public GameObject noButtonObj;
    public GameObject yesButtonObj;
    public UIButton noButton;
    public UIButton yesButton;

    /// <summary>
    /// Run by OnUserCancel; null means the cancel button only closes the popup.
    /// </summary>
    public Action cancelAction;
    /// <summary>
    /// Run by OnUserConfirm after the popup is cleared.
    /// </summary>
    public Action confirmAction;
    /// <summary>
    /// Item cards added under popupPanel by Sell, ShowItem and Boost; Clear destroys and empties
    /// them.
    /// </summary>
    public List<GameObject> additionalObjs;

    void Awake()
    {
        // Keeps this object and its popup alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
        // Created here, so any value set in the inspector is replaced, and the show methods need
        // Awake to have run first.
        additionalObjs = new List<GameObject>();
    }

    /// <summary>
    /// Offers no buttons and clears both callbacks, so the popup stays up until Clear or another
    /// show method is called.
    /// </summary>
    public void Wait(string title, string message)
    {
        Clear();

        // Centres the message again, because Sell and Boost move it up to make room for item
        // cards.
        messageLabel.transform.localPosition = new Vector3(0, 0, 0);

        titleLabel.text = title;
        messageLabel.text = message;
        shade.gameObject.SetActive(true);
        popupPanel.gameObject.SetActive(true);

        buttonContainer.SetActive(false);

        cancelAction = null;
        confirmAction = null;
    }

    /// <summary>
    /// Shows one button, centred at x 0, labelled with confirmMessage; dismissing it only runs
    /// confirmAction.
    /// </summary>
    public void Notify(string title, string message, Action confirmAction = null, string confirmMessage = "Ok")
    {
        Clear();

        messageLabel.transform.localPosition = new Vector3(0, 0, 0);

        titleLabel.text = title;
        messageLabel.text = message;
        shade.gameObject.SetActive(true);
        popupPanel.gameObject.SetActive(true);

        buttonContainer.SetActive(true);
        noButtonObj.SetActive(false);
        yesButtonObj.SetActive(true);

        yesButtonObj.transform.localPosition = new Vector3(0, 0, 0);
        // Needs a child named "Label" holding a UILabel under the button.
        yesButton.transform.FindChild("Label").GetComponent<UILabel>().text = confirmMessage;

        cancelAction = null;
        this.confirmAction = confirmAction;
    }

    /// <summary>
    /// Places two buttons 130 units either side of centre; the cancel side is on the left.
    /// </summary>
    public void Confirm(string title, string message, Action cancelAction = null, Action confirmAction = null, string cancelMessage = "No", string confirmMessage = "Yes")
    {
        Clear();

        messageLabel.transform.localPosition = new Vector3(0, 0, 0);

        titleLabel.text = title;
        messageLabel.text = message;
        shade.gameObject.SetActive(true);
        popupPanel.gameObject.SetActive(true);

        buttonContainer.SetActive(true);
        noButtonObj.SetActive(true);
        yesButtonObj.SetActive(true);

        noButtonObj.transform.localPosition = new Vector3(-130, 0, 0);
        yesButtonObj.transform.localPosition = new Vector3(130, 0, 0);

        noButton.transform.FindChild("Label").GetComponent<UILabel>().text = cancelMessage;
        yesButton.transform.FindChild("Label").GetComponent<UILabel>().text = confirmMessage;

        this.cancelAction = cancelAction;
        this.confirmAction = confirmAction;
    }

    /// <summary>
    /// The left button is labelled "Store" and runs buyAction through the cancel path; "Ok" runs
    /// confirmAction.
    /// </summary>
    public void NotEnoughCurrency(MSCurrency currency, Action buyAction = null, Action confirmAction = null)
    {
        Clear();

        messageLabel.transform.localPosition = new Vector3(0, 0, 0);

        titleLabel.text = "Notification";
        // Only Credits and Gems set a message; for any other currency the label keeps its previous
        // text, because Clear does not reset labels.
        if (currency == MSCurrency.Credits)
        {
            messageLabel.text = "You don't have enough credits to complete that action.";
        }
        else if (currency == MSCurrency.Gems)
        {
            messageLabel.text = "You don't have enough gems to complete that action.";
        }
        shade.gameObject.SetActive(true);
        popupPanel.gameObject.SetActive(true);

        buttonContainer.SetActive(true);
        noButtonObj.SetActive(true);
        yesButtonObj.SetActive(true);

        noButtonObj.transform.localPosition = new Vector3(-130, 0, 0);
        yesButtonObj.transform.localPosition = new Vector3(130, 0, 0);

        noButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Store";
        yesButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Ok";

        cancelAction = buyAction;
        this.confirmAction = confirmAction;
    }

    /// <summary>
    /// The message is raised to y 105 so that the item card placed at y 16 fits between it and the
    /// buttons.
    /// </summary>
    public void Sell(string title, string message, MSItem item, Action cancelAction = null, Action confirmAction = null, string cancelMessage = "No", string confirmMessage = "Yes")
    {

        Clear();

        messageLabel.transform.localPosition = new Vector3(0, 105, 0);

        titleLabel.text = title;
        messageLabel.text = message;
        shade.gameObject.SetActive(true);
        popupPanel.gameObject.SetActive(true);

        buttonContainer.SetActive(true);
        noButtonObj.SetActive(true);
        yesButtonObj.SetActive(true);

        noButtonObj.transform.localPosition = new Vector3(-130, 0, 0);
        yesButtonObj.transform.localPosition = new Vector3(130, 0, 0);

        noButton.transform.FindChild("Label").GetComponent<UILabel>().text = cancelMessage;
        yesButton.transform.FindChild("Label").GetComponent<UILabel>().text = confirmMessage;

        this.cancelAction = cancelAction;
        this.confirmAction = confirmAction;


        // Loads the ItemCard prefab from Resources, adds it under the panel and records it so
        // Clear can remove it.
        GameObject obj = NGUITools.AddChild(popupPanel.gameObject, (GameObject)Resources.Load("ItemCard"));
        obj.GetComponent<ItemCard>().SetItemFrom(item, false);
        obj.transform.localPosition = new Vector3(0, 16, 0);
        additionalObjs.Add(obj);
    }

    /// <summary>
    /// Has one "Ok" button and no callbacks, so confirming only closes the popup; the card sits at
    /// y 32 because the message stays centred.
    /// </summary>
    public void ShowItem(MSItem item, string message = "")
    {
        Clear();

        messageLabel.transform.localPosition = new Vector3(0, 0, 0);

        titleLabel.text = "Item";
        messageLabel.text = message;
        shade.gameObject.SetActive(true);
        popupPanel.gameObject.SetActive(true);

        buttonContainer.SetActive(true);
        noButtonObj.SetActive(false);
        yesButtonObj.SetActive(true);

        yesButtonObj.transform.localPosition = new Vector3(0, 0, 0);

        yesButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Ok";

        cancelAction = null;
        confirmAction = null;


        GameObject obj = NGUITools.AddChild(popupPanel.gameObject, (GameObject)Resources.Load("ItemCard"));
        obj.GetComponent<ItemCard>().SetItemFrom(item, false);
        obj.transform.localPosition = new Vector3(0, 32, 0);
        additionalObjs.Add(obj);
    }

    /// <summary>
    /// Shows two cards at y 16: the booster on the left and the item on the right, each lined up
    /// over a button at x ±130.
    /// </summary>
    public void Boost(string title,
        string message,
        MSItem booster,
        MSItem item,
        Action cancelAction = null,
        Action confirmAction = null,
        string cancelMessage = "No",
        string confirmMessage = "Yes"
        )
    {

        Clear();

        messageLabel.transform.localPosition = new Vector3(0, 105, 0);

        titleLabel.text = title;
        messageLabel.text = message;
        shade.gameObject.SetActive(true);
        popupPanel.gameObject.SetActive(true);

        buttonContainer.SetActive(true);
        noButtonObj.SetActive(true);
        yesButtonObj.SetActive(true);

        noButtonObj.transform.localPosition = new Vector3(-130, 0, 0);
        yesButtonObj.transform.localPosition = new Vector3(130, 0, 0);

        noButton.transform.FindChild("Label").GetComponent<UILabel>().text = cancelMessage;
        yesButton.transform.FindChild("Label").GetComponent<UILabel>().text = confirmMessage;

        this.cancelAction = cancelAction;
        this.confirmAction = confirmAction;


        GameObject obj = NGUITools.AddChild(popupPanel.gameObject, (GameObject)Resources.Load("ItemCard"));
        obj.GetComponent<ItemCard>().SetItemFrom(booster, false);
        obj.transform.localPosition = new Vector3(-130, 16, 0);
        additionalObjs.Add(obj);

        obj = NGUITools.AddChild(popupPanel.gameObject, (GameObject)Resources.Load("ItemCard"));
        obj.GetComponent<ItemCard>().SetItemFrom(item, false);
        obj.transform.localPosition = new Vector3(130, 16, 0);
        additionalObjs.Add(obj);
    }

    /// <summary>
    /// Runs the callback before Clear, so a popup opened inside cancelAction is closed at once by
    /// the Clear that follows.
    /// </summary>
    public void OnUserCancel()
    {
        if (cancelAction != null)
        {
            cancelAction();
        }

        Clear();
    }

    /// <summary>
    /// Clears first, so confirmAction can open a new popup that stays visible.
    /// </summary>
    public void OnUserConfirm()
    {
        Clear();

        if (confirmAction != null)
        {
            confirmAction();
        }
    }

    /// <summary>
    /// Hides the shade and panel and destroys the item cards; titles, messages and button texts
    /// stay as they were.
    /// </summary>
    public void Clear()
    {
        // if none of it's visible, no need to clear
        if (!popupPanel.gameObject.activeSelf)
        {
            return;
        }

        int count = additionalObjs.Count;
        // Walks from the last index down to 0 before the list is emptied in one step.
        for (int i = count; i-- > 0; )
        {
            GameObject.Destroy(additionalObjs[i]);
        }
        additionalObjs.Clear();

        shade.gameObject.SetActive(false);
        popupPanel.gameObject.SetActive(false);
    }
}
