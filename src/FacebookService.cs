/*
 * Static wrapper around the Facebook Unity SDK that reports each asynchronous step through a
 * stored callback. Init must run first; its handler activates the app and, if a session already
 * exists, fetches the profile. Login requests read permissions and, on success, also fetches the
 * profile, so the login callback fires only after that Graph request returns. LoadFriends fills
 * Friends.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class FacebookService : Singleton<FacebookService>
{
    #region VAR
    /// <summary>
    /// Each callback is stored when its request starts and replaced by the next call of the same
    /// kind.
    /// </summary>
    public static System.Action<bool> InitCallback;
    public static System.Action<bool> LoginCallback;
    public static System.Action<bool> LoadFriendsCallback;

    public static List<FBFriend> Friends;

    public static string Name;
    public static string Email;
    public static string ThirdPartyId;
    #endregion

    #region PROPERTY
    public static string UserId
    {
        get
        {
            // Empty string rather than null when no session exists.
            if (FB.IsLoggedIn)
                return AccessToken.CurrentAccessToken.UserId;
            else
                return string.Empty;
        }
    }
    #endregion

    #region INIT
    public static bool IsInitialized()
    {
        return FB.IsInitialized;
    }

    public static bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public static void Init(System.Action<bool> callback)
    {
        InitCallback = callback;
        FB.Init(OnInit, OnHideUnity);
    }

    public static void Login(System.Action<bool> callback)
    {
        LoginCallback = callback;
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, OnLogin);
    }

    public static void Logout()
    {
        FB.LogOut();
    }

    public static void InviteFriend()
    {
        FB.AppRequest(
            message: "You are invited to a duel.",
            maxRecipients: 1,
            title: "Duel Invitation",
            callback: OnInviteFriend
            );
    }

    private static void OnInit()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        
        // Reports whether the SDK came up; when already logged in, the profile fetch then runs,
        // which also fires LoginCallback if one was set.
        InitCallback(FB.IsInitialized);
        if (FB.IsLoggedIn)
            GetUserInfo();
    }

    private static void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Freezes game time while the Facebook overlay covers the game, restoring it when
            // shown again.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    private static void OnLogin(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            var token = AccessToken.CurrentAccessToken;
            Debug.Log("FB Access Token : " + token.UserId);
            FB.API("me?fields=name,id,third_party_id,email", HttpMethod.GET, OnGetUserInfo);
        }
        else
        {
            Debug.Log("User cancelled login");
            // Failure is reported here directly; success waits for OnGetUserInfo.
            LoginCallback(false);
        }
    }

    public static void GetUserInfo()
    {
        FB.API("me?fields=name,id,third_party_id,email", HttpMethod.GET, OnGetUserInfo);
    }

    private static void OnGetUserInfo(IGraphResult result)
    {
        Debug.Log("FB - " + result.RawResult);
        // An empty reply skips parsing and reports false to the login callback.
        if (!string.IsNullOrEmpty(result.RawResult))
        {
            JObject info = JObject.Parse(result.RawResult);
            UserData.FBName = (string)info["name"];
            Email = (string)info["email"];
            ThirdPartyId = (string)info["third_party_id"];
        }
        if (LoginCallback != null)
            LoginCallback(!string.IsNullOrEmpty(result.RawResult));
    }

    private static void OnInviteFriend(IAppRequestResult result)
    {
        Debug.Log(result);
    }

    /// <summary>
    /// Instance method, so it runs only on the singleton's object; resuming logs another app
    /// activation.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (!paused && FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }

    #endregion

    #region FRIENDS
    public static void LoadFriends(System.Action<bool> callback)
    {
        LoadFriendsCallback = callback;
        FB.API("me/friends?fields=name,installed&limit=100", HttpMethod.GET, OnLoadFriends);
    }

    private static void OnLoadFriends(IGraphResult result)
    {
        // Friends is reset to an empty list first, so a failed request leaves it empty rather than
        // stale; the callback gets true only when a data array was found.
        Friends = new List<FBFriend>();
        JArray data = null;
        if (!string.IsNullOrEmpty(result.RawResult))
        {
            JObject main = JObject.Parse(result.RawResult);
            data = main["data"] as JArray;
        }
        if (data != null)
        {
            List<FBFriend> friends = JsonConvert.DeserializeObject<List<FBFriend>>(data.ToString());
            Friends = friends;
        }
        LoadFriendsCallback(data != null);
    }
    #endregion
}
