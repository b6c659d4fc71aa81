/*
 * Lists the player's friends and sends a game invite to the chosen one. Each time the panel is
 * enabled, it sends itself "RefreshFriends". That loads the friends through FacebookService, and
 * the friend list is then rebuilt in RefreshContent. An "InviteFriend" message carries the chosen
 * friend and starts SSService.SendInvite, which shows a wait popup first. On success, Close hides
 * the panel and restores the room panel that MenuSceneController.OpenInvitePanel made transparent.
 */
using DG.Tweening;
using UnityEngine;
using com.ootii.Messages;

public class InvitePanel : MonoBehaviour {

    public UIButton closeButton;
    public UIScrollView scrollView;
    public UIWrapContent wrapContent;

    public UILabel infoLabel;

    void Start()
    {
        // The list stays hidden until RefreshContent has a friend count, which avoids showing an
        // empty or stale list.
        this.scrollView.gameObject.Hide();
        EventDelegate.Set(closeButton.onClick, Close);
    }

    void OnEnable()
    {
        // Listeners are added before the refresh message below is sent, so this panel receives its
        // own request.
        MessageDispatcher.AddListener("RefreshFriends", this.OnMSRefreshFriends);
        MessageDispatcher.AddListener("InviteFriend", this.OnMSInviteFriend);

        MessageDispatcher.SendMessage(this, "RefreshFriends");
    }
        
    void OnDisable()
    {
        MessageDispatcher.RemoveListener("RefreshFriends", this.OnMSRefreshFriends);
        MessageDispatcher.RemoveListener("InviteFriend", this.OnMSInviteFriend);
    }

    void OnMSRefreshFriends(IMessage message)
    {
        FacebookService.LoadFriends(this.OnLoadFriends);
    }

    void OnMSInviteFriend(IMessage message)
    {
        PopupController.Instance.Wait("Notification", "Sending invite ...");

        // The message data must be an FBFriend, or this cast throws.
        FBFriend friend = (FBFriend)message.Data;
        SSService.SendInvite(friend, this.OnDidInviteFriend);
    }

    void OnDidInviteFriend(SSResult result)
    {
        if (result.code == ErrorCode.None)
        {
            this.Close();
            PopupController.Instance.Notify("Notification", "Invite sent! The invite will be remain valid until you leave this room.", null, "Ok");

        }
        else
        {
            PopupController.Instance.Notify("Notification", "Error sending invite.", null, "Ok");
        }
    }

    void OnLoadFriends(bool success)
    {
        // The success flag is ignored, so the list is rebuilt even when loading fails, using
        // whatever FacebookService.Friends already holds.
        RefreshContent();
    }

    public void Open()
    {
        UIPanelTransitions.ZoomInChildPanel(this.gameObject, 5);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);

        RoomPanel roomPanel = SceneSingleton<MenuSceneController>.Instance.roomPanel;
        // Undoes the zero alpha that OpenInvitePanel set on the room panel, then moves the overlay
        // back under the room.
        roomPanel.GetComponentInChildren<UIPanel>().alpha = 1f;
        SceneSingleton<MenuSceneController>.Instance.overlayRect.SetDepthUnderPanel(roomPanel.gameObject);
    }

    public void RefreshContent()
    {
        int count = FacebookService.Friends.Count;

        wrapContent.maxIndex = 0;
        // Integer division, so 5 friends give minIndex -2 (indices -2 to 0), and 1 or 0 friends
        // give minIndex 0.
        wrapContent.minIndex = -count / 2;
        wrapContent.UpdateAllItems();
        // need to reset this to prevent a weird jump
        scrollView.currentMomentum = Vector3.zero;
        scrollView.ResetPosition();
        // need to do this last
        scrollView.gameObject.SetActive(count > 0);

        if (count == 0)
        {
            this.infoLabel.text = "No friends playing Monkey Showdown.\nInvite some!";
        }
        else
        {
            this.infoLabel.text = string.Empty;
        }

    }

}
