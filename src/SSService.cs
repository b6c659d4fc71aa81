/*
 * Wraps a game server's HTTP API in static calls built on BestHTTP. Each public method stores its
 * caller's callback in a static field for that operation and posts form fields to BaseUrl plus an
 * endpoint name. Its private On handler then wraps the response in SSResult, updates shared state
 * such as AccessToken, the account id, the invite cache or the local save, and invokes the stored
 * callback. Most requests send AccessToken, so GetAccessToken or ConnectAccountToFacebook must
 * succeed first, while Register, CheckFbExists and GetAccessToken send only ids. Init hooks native
 * notification events, which supply the device token for UpdateUserRemoteNotificationToken and
 * trigger invite checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using VoxelBusters.NativePlugins;

public static class SSService {
    /// <summary>
    /// Every endpoint URL is this prefix plus a path segment, so the prefix must end with a slash.
    /// </summary>
    public static string BaseUrl = "https://gameserver.example/api/";
    /// <summary>
    /// Sent as the token field on most calls; it stays empty until GetAccessToken or
    /// ConnectAccountToFacebook succeeds.
    /// </summary>
    public static string AccessToken = string.Empty;
    /// <summary>
    /// Set by the native registration handler; while it is null or empty,
    /// UpdateUserRemoteNotificationToken does nothing.
    /// </summary>
    public static string RemoteNotificationToken = null;

    // server-generated
    public static int TemporaryAccountId = 0;

    // response caches
    public static List<InvitationEntity> gameInvites;

    #region UPDATE USER COMPLETION

    /// <summary>
    /// Each operation keeps one stored callback: a second call made before the first response
    /// arrives replaces it, so both responses go to the newer callback.
    /// </summary>
    static System.Action<SSResult> UpdateUserCallback;

    #endregion

    #region REMOTE NOTIFICATIONS

    static System.Action<SSResult> SendRemoteNotificationCallback;

    #endregion

    #region INVITATIONS

    static System.Action<SSResult> SendInviteCallback;
    static System.Action<SSResult> CheckInvitesCallback;
    static System.Action<SSResult> AcceptInviteCallback;
    static System.Action<SSResult> RejectInviteCallback;

    #endregion

    #region ACCESS TOKEN

    static System.Action<SSResult> OnGetAccessTokenCallback;

    #endregion

    #region REGISTRATION

    static System.Action<SSResult> OnRegisterCallback;
    static System.Action<SSResult> OnCheckFBExistsCallback;
    static System.Action<SSResult> OnConnectAccountToFacebookCallback;

    #endregion

    #region ITEM STEALING

    static System.Action<SSResult> StealCallback;
    static System.Action<SSResult> GetStolenItemsCallback;
    static System.Action<SSResult> AttemptUnlockCallback;
    static System.Action<SSResult> ClaimItemCallback;
    static System.Action<SSResult> AcknowledgeItemCallback;

    #endregion

    #region SAVE FILE

    static System.Action<SSResult> OnCloudSaveCallback;
    static System.Action<SSResult> OnGetCloudSaveCallback;

    #endregion

    /// <summary>
    /// Must run before the notification features: it subscribes the handlers below, then asks the
    /// native plugin for alert, badge and sound permission and a remote push token, which arrives
    /// later through DidFinishRegisterForRemoteNotificationEvent.
    /// </summary>
    public static void Init () {
        //Events for remote notifications
        NotificationService.DidFinishRegisterForRemoteNotificationEvent += DidFinishRegisterForRemoteNotificationEvent;
        NotificationService.DidReceiveRemoteNotificationEvent += DidReceiveRemoteNotificationEvent;

        //Register for local and remote notifications
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
        NPBinding.NotificationService.RegisterForRemoteNotifications();
    }
    #region NOTIFICATION EVENT HANDLERS

    /// <summary>
    /// Any incoming push triggers CheckInvites with no callback, which also clears the callback of
    /// an earlier CheckInvites call that has not yet been answered.
    /// </summary>
    static void DidReceiveRemoteNotificationEvent(CrossPlatformNotification _notification) {
        Debug.Log("[DidReceiveRemoteNotificationEvent] : " + _notification);
        CheckInvites();
    }

    /// <summary>
    /// The token is stored as received, whether or not _error is set.
    /// </summary>
    static void DidFinishRegisterForRemoteNotificationEvent(string _deviceToken, string _error) {
        Debug.Log("[DidFinishRegisterForRemoteNotificationEvent] deviceToken : " + _deviceToken);
        Debug.Log("[DidFinishRegisterForRemoteNotificationEvent] error : " + _error);
        RemoteNotificationToken = _deviceToken;
    }

    #endregion

	#region UPDATE USER

    /// <summary>
    /// Returns without sending a request or calling back while no device token is known, so a
    /// caller waiting on the callback hears nothing; call it only after the registration event has
    /// fired.
    /// </summary>
    public static void UpdateUserRemoteNotificationToken (System.Action<SSResult> callback = null) {
        if(string.IsNullOrEmpty(RemoteNotificationToken)) return;

        // Defaults to ios; Android gives android, the macOS editor gives an empty string, and any
        // other platform, such as the Windows editor, keeps ios.
        string deviceType = "ios";
        if(Application.platform == RuntimePlatform.Android) deviceType = "android";
        else if(Application.platform == RuntimePlatform.IPhonePlayer) deviceType = "ios";
        else if(Application.platform == RuntimePlatform.OSXEditor) deviceType = string.Empty;

        UpdateUserCallback = callback;
        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "update_device_token"), HTTPMethods.Post, OnUpdateUser);
        request.AddField("token", AccessToken);
        request.AddField("device_type", deviceType);
        request.AddField("device_token", RemoteNotificationToken);
        request.Send();
    }

	/// <summary>
	/// Passes the result on without changing any shared state.
	/// </summary>
	static void OnUpdateUser (HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (UpdateUserCallback != null)
            UpdateUserCallback(result);
    }

    #endregion

    #region REMOTE NOTIFICATIONS

    /// <summary>
    /// Informs the other by player a notification that someone wants to invite them to a game
    /// </summary>
    /// <param name="friend">the player you want to send to</param>
    /// <param name="callback">callback when the response arrives</param>
    public static void SendRemoteNotification (FBFriend friend, System.Action<SSResult> callback) {
        // The friend is addressed by Facebook id and the sender by UserData.Username.
        SendRemoteNotificationCallback = callback; 

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "send_notification"), HTTPMethods.Post, OnSendRemoteNotification);
        request.AddField("token", AccessToken);
        request.AddField("sender_name", UserData.Username);
        request.AddField("fb_id", friend.id);
        request.Send();
    }

    static void OnSendRemoteNotification(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (SendRemoteNotificationCallback != null)
            SendRemoteNotificationCallback(result);
    }

    #endregion

    #region INVITATIONS

    /// <summary>
    /// The game id sent is UserData.RoomName, and sender and receiver are identified by Facebook
    /// ids.
    /// </summary>
    public static void SendInvite (FBFriend friend, System.Action<SSResult> callback = null) {
        SendInviteCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "send_invite"), HTTPMethods.Post, OnSendInvite);
        request.AddField("token", AccessToken);
        request.AddField("game_id", UserData.RoomName);
        request.AddField("sender_name", UserData.FBName);
        request.AddField("sender_fbid", FacebookService.UserId);
        request.AddField("receiver_fbid", friend.id);
        request.Send();
    }

    static void OnSendInvite(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (SendInviteCallback != null)
            SendInviteCallback(result);
    }

    public static void CheckInvites (System.Action<SSResult> callback = null) {
        CheckInvitesCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "check_invite"), HTTPMethods.Post, OnCheckInvites);
        request.AddField("token", AccessToken);
        request.Send();
    }

    /// <summary>
    /// On success the invites array replaces gameInvites entirely before the callback runs; on an
    /// error code the previous list, which may be null, stays.
    /// </summary>
    static void OnCheckInvites(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if(result.code == ErrorCode.None) {
            JArray array = (JArray)result.data["invites"];
            gameInvites = JsonConvert.DeserializeObject<List<InvitationEntity>>(array.ToString());
        }

        if (CheckInvitesCallback != null)
            CheckInvitesCallback(result);
    }

    /// <summary>
    /// The invite is identified to the server only by entity.id.
    /// </summary>
    public static void AcceptInvite (InvitationEntity entity, string action = null, System.Action<SSResult> callback = null) {
        AcceptInviteCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "accept_invite"), HTTPMethods.Post, OnAcceptInvite);
        request.AddField("token", AccessToken);
        request.AddField("invite_id", entity.id.ToString());
        request.Send();
    }

    static void OnAcceptInvite(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);
    }

    public static void RejectInvite (InvitationEntity entity, string action = null, System.Action<SSResult> callback = null) {
        RejectInviteCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "reject_invite"), HTTPMethods.Post, OnRejectInvite);
        request.AddField("token", AccessToken);
        request.AddField("invite_id", entity.id.ToString());
        request.Send();
    }

    static void OnRejectInvite(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);
    }

    #endregion

    #region ACCESS TOKEN

    /// <summary>
    /// Trades the stored account id and the Facebook user id for the access token that the
    /// token-bearing calls need.
    /// </summary>
    public static void GetAccessToken (System.Action<SSResult> callback) {
        Debug.Log(string.Format("[SS] Getting access token for account id {0}", UserData.AccountId));

        OnGetAccessTokenCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "load_account"), HTTPMethods.Post, OnGetAccessToken);
        request.AddField("account_id", UserData.AccountId.ToString());
        request.AddField("fb_id", FacebookService.UserId);
        request.Send();
    }

    /// <summary>
    /// AccessToken is set before the callback runs, so the callback can start further requests; the
    /// callback is invoked without a null check, so GetAccessToken must be given one.
    /// </summary>
    static void OnGetAccessToken(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (result.code == ErrorCode.None)
            AccessToken = (string)result.data["token"];
        OnGetAccessTokenCallback(result);

        Debug.Log("SSService Access Token received");
    }

    #endregion

    #region REGISTRATION

    /// <summary>
    /// Creates an account from the device id, the Facebook user id and the username; no token is
    /// sent, since none exists yet.
    /// </summary>
    public static void Register (string deviceId, string username, System.Action<SSResult> callback) {
        Debug.Log(string.Format("[SS] Registering {0}", username));

        OnRegisterCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "register"), HTTPMethods.Post, OnRegister);
        request.AddField("device_id", deviceId);
        request.AddField("fb_id", FacebookService.UserId);
        request.AddField("username", username);
        request.Send();
    }

    /// <summary>
    /// On success the server's account_id becomes both TemporaryAccountId and UserData.AccountId,
    /// which GetAccessToken later sends; the callback has no null check.
    /// </summary>
    static void OnRegister(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if(result.code == ErrorCode.None) {
            TemporaryAccountId = (int)result.data["account_id"];
            UserData.AccountId = TemporaryAccountId;
        }

        OnRegisterCallback(result);
    }

    /// <summary>
    /// Asks whether the current Facebook user id is already linked to an account; the result is
    /// passed on unchanged, and the callback must not be null.
    /// </summary>
    public static void CheckFbExists (System.Action<SSResult> callback) {
        Debug.Log(string.Format("[SS] Checking for previously linked Fb accounts on file for fb_id {0}", FacebookService.UserId));

        OnCheckFBExistsCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "check_fb_exists"), HTTPMethods.Post, OnCheckFBExists);
        request.AddField("fb_id", FacebookService.UserId);
        request.Send();
    }

    static void OnCheckFBExists(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        OnCheckFBExistsCallback(result);
    }

    public static void ConnectAccountToFacebook (System.Action<SSResult> callback) {
        Debug.Log(string.Format("[SS] Linking Facebook account {0}", FacebookService.UserId));

        OnConnectAccountToFacebookCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "connect_facebook"), HTTPMethods.Post, OnConnectAccountToFacebook);
        request.AddField("token", AccessToken);
        request.AddField("account_id", UserData.AccountId.ToString());
        request.AddField("fb_id", FacebookService.UserId);
        request.Send();
    }

    /// <summary>
    /// The token and the account_id are each replaced only when present in the response; a new
    /// account_id updates TemporaryAccountId but not UserData.AccountId. The callback runs in both
    /// branches without a null check.
    /// </summary>
    static void OnConnectAccountToFacebook(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (result.code == ErrorCode.None) {
            if (result.data["token"] != null) {
                AccessToken = (string)result.data["token"];
                Debug.Log("SSService Access Token was changed");
            }

            if (result.data["account_id"] != null) {
                TemporaryAccountId = (int)result.data["account_id"];
                Debug.Log("SSService Account Id was changed to : " + TemporaryAccountId);
            }
        } else {
            Debug.LogError("Error linking user to FB account");
        }

        OnConnectAccountToFacebookCallback(result);
    }

    #endregion

    #region STEAL & CONTEST ITEM

    /// <summary>
    /// Sends the item as text from ItemUtils.Serialize, the victim's id, and the lock color as its
    /// member name, for example Red.
    /// </summary>
    public static void Steal (MSItem item, int victimId, MSLockColor lockColor, System.Action<SSResult> callback = null) {
        StealCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "steal_item"), HTTPMethods.Post, OnSteal);
        request.AddField("token", AccessToken);
        request.AddField("victim_id", victimId.ToString());
        request.AddField("item", ItemUtils.Serialize(item));
        request.AddField("lock_color", lockColor.ToString());
        request.Send();
    }

    static void OnSteal(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (StealCallback != null)
            StealCallback(result);
    }

    public static void GetStolenItems(System.Action<SSResult> callback = null) {
        GetStolenItemsCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "get_stolen_items"), HTTPMethods.Post, OnGetStolenItems);
        request.AddField("token", AccessToken);
        request.Send();
    }

    /// <summary>
    /// Contended items are rebuilt from the response before the callback runs, so the callback sees
    /// the refreshed UserData.
    /// </summary>
    static void OnGetStolenItems(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (result.code == ErrorCode.None) {
            UserData.InitContendedItems(result.data);
        }

        if (GetStolenItemsCallback != null)
            GetStolenItemsCallback(result);
    }

    /// <summary>
    /// The item is named by its transactionId and the color by its enum member name.
    /// </summary>
    public static void AttemptUnlock(ContendedItem ci, MSLockColor lockColor, System.Action<SSResult> callback = null) {
        AttemptUnlockCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "attempt_unlock"), HTTPMethods.Post, OnAttemptUnlock);
        request.AddField("token", AccessToken);
        request.AddField("item_id", ci.transactionId);
        request.AddField("lock_color", lockColor.ToString());
        request.Send();
    }

    static void OnAttemptUnlock(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (AttemptUnlockCallback != null)
            AttemptUnlockCallback(result);
    }

    /// <summary>
    /// As in AttemptUnlock, the item is named by its transactionId; the result is passed on with no
    /// local changes.
    /// </summary>
    public static void ClaimItem(ContendedItem ci, System.Action<SSResult> callback = null) {
        ClaimItemCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "claim_item"), HTTPMethods.Post, OnClaimItem);
        request.AddField("token", AccessToken);
        request.AddField("item_id", ci.transactionId);
        request.Send();
    }

    static void OnClaimItem(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (ClaimItemCallback != null)
            ClaimItemCallback(result);
    }

    /// <summary>
    /// isVictim compares the item's victimId with the local account id, and bool.ToString sends
    /// True or False; for example, victimId 12 with AccountId 12 sends True.
    /// </summary>
    public static void AcknowledgeItem (ContendedItem ci, System.Action<SSResult> callback = null) {
        bool isVictim = ci.victimId == UserData.AccountId;

        AcknowledgeItemCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "acknowledge_item"), HTTPMethods.Post, OnAcknowledgeItem);
        request.AddField("token", AccessToken);
        request.AddField("item_id", ci.transactionId);
        request.AddField("is_victim", isVictim.ToString());
        request.Send();


        // Logs both ids and the resulting flag to help trace the victim comparison.
        Debug.Log(ci.victimId + " " + UserData.AccountId);
        Debug.Log("is_victim " + isVictim);
    }

    static void OnAcknowledgeItem(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (AcknowledgeItemCallback != null)
            AcknowledgeItemCallback(result);
    }

    #endregion

    #region SAVE FILE

    /// <summary>
    /// SaveInventory runs first, so the Save entry loaded below holds the current inventory rather
    /// than an older copy.
    /// </summary>
    public static void CloudSave (System.Action<SSResult> callback = null) {
        UserData.SaveInventory();
        Debug.Log(string.Format("<--- Sending {0} bytes for account {1} ({2})", ES2.LoadRaw("Save").Length, UserData.AccountId, UserData.Username));

        // save the save file first to cloud
        OnCloudSaveCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "update_save_data"), HTTPMethods.Post, OnCloudSave);
        // The whole raw save is posted as a binary form field named data, alongside the token.
        request.AddBinaryData("data", ES2.LoadRaw("Save"));
        request.AddField("token", AccessToken);
        request.Send();
    }

    static void OnCloudSave(HTTPRequest request, HTTPResponse response) {
        SSResult result = new SSResult(response);

        if (OnCloudSaveCallback != null)
            OnCloudSaveCallback(result);
    }

    /// <summary>
    /// Downloads the account's save; OnGetCloudSave decides whether it replaces the local one.
    /// </summary>
    public static void GetCloudSave (System.Action<SSResult> callback = null) {
        Debug.Log("---> Retrieving cloud save");

        OnGetCloudSaveCallback = callback;

        HTTPRequest request = new HTTPRequest(new Uri(BaseUrl + "get_data"), HTTPMethods.Post, OnGetCloudSave);
        request.AddField("token", AccessToken);
        request.Send();
    }

    static void OnGetCloudSave(HTTPRequest request, HTTPResponse response) {
        // Snapshot of the local save, taken before anything is overwritten, so a failed import can
        // put it back; it is null when no local save exists, and then nothing is restored.
        byte[] localSave = ES2.Exists("Save") ? ES2.LoadRaw("Save") : null;
        try {
            // Built from the raw response bytes rather than from the response object; if response
            // is null, reading Data throws and the catch path runs.
            SSResult result = new SSResult(response.Data);

            // An empty or missing payload leaves the local save and inventory untouched, but the
            // callback still runs with the result.
            if (result.binaryData != null && result.binaryData.Length > 0) {
                // The file is written before LoadInventory reads it, and if loading throws, the
                // catch below writes the snapshot back.
                ES2.SaveRaw(result.binaryData, "Save");
                UserData.LoadInventory();

                Debug.Log(string.Format("Imported Account Id : {0} ({1})", UserData.AccountId, UserData.Username));
            }

            // The callback runs inside the try, so an exception it throws also restores the
            // snapshot and causes a second call with an empty result.
            if (OnGetCloudSaveCallback != null)
                OnGetCloudSaveCallback(result);
        }
        catch (Exception e) {
            // Only the file is restored here; the inventory in memory is not reloaded.
            if (localSave != null)
                ES2.SaveRaw(localSave, "Save");
            Debug.LogWarning(string.Format("Corrupted save file for : {0} ({1})", UserData.AccountId, UserData.Username));
            // Failure is reported through an SSResult built from a null string, so the callback
            // still runs.
            if (OnGetCloudSaveCallback != null)
                OnGetCloudSaveCallback(new SSResult((string)null));
        }

    }

    #endregion
}
