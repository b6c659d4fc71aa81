/*
 * Lets the player pick a guest or Facebook account on the login scene. The Facebook path is a
 * chain of callbacks: login, then a server check for an existing save. Each step shows a waiting
 * popup that the next callback clears or replaces. The chain ends either in username setup or in
 * reloading the cloud save for the returned account.
 */
using UnityEngine;
using DG.Tweening;

public class ChooseAccountPanel : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
        // Starting at 95% scale lets the 0.2 s tween grow the panel to full size as it appears.
        transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        transform.DOScale(Vector3.one, 0.2f);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void PlayAsGuest()
    {
        SceneSingleton<LoginSceneController>.Instance.SetUsername(MSAccountType.Guest);
    }

    public void FacebookConnect()
    {        
        Singleton<PopupController>.Instance.Wait("Notification", "Connecting to Facebook ...");
        FacebookService.Login(OnConnectedToFacebook);
    }

    private void OnConnectedToFacebook(bool result)
    {
        // A failed login only clears the popup; nothing else is shown and the panel stays open.
        Singleton<PopupController>.Instance.Clear();

        if(result)
        {
            Singleton<PopupController>.Instance.Wait("Notification", "Checking for existing saves ...");
            
            SSService.CheckFbExists(OnCheckFbExists);
        }
    }

    private void OnCheckFbExists(SSResult result)
    {
        // None means no save is tied to this Facebook account, so the player goes on to username
        // setup; Conflict means one exists and that account is resumed.
        if(result.code == ErrorCode.None)
        {
            Singleton<PopupController>.Instance.Clear();

            SceneSingleton<LoginSceneController>.Instance.SetUsername(MSAccountType.Facebook);
        }
        else if(result.code == ErrorCode.Conflict)
        {
            Debug.Log("Syncing remote save");

            // The response data must hold an account_id castable to int, or this cast throws.
            UserData.AccountId = (int) result.data["account_id"];

            Debug.Log("Reconnecting Account Id : " + UserData.AccountId);

            // Set before LoadCloudSave requests the access token, so the flag is already in place
            // when that request runs.
            SceneSingleton<LoginSceneController>.Instance.isReconnectingAccount = true;

            LoadCloudSave();
        }
        else
        {
            Singleton<PopupController>.Instance.Notify("Notification", "Error contacting login server.", null, "Ok");
        }
    }
    
    private void LoadCloudSave()
    {
        Close();
        SceneSingleton<LoginSceneController>.Instance.GetSSAccessToken();
        Singleton<PopupController>.Instance.Clear();
    }

}
