/*
 * Collects a username and keeps the accept button disabled until the name has at least three
 * characters. It registers the name with the server against this device's identifier. On success
 * it stores the name and goes on to fetch the access token.
 */
using UnityEngine;
using DG.Tweening;

public class SetUsernamePanel : MonoBehaviour
{

	public UILabel usernameLabel;
	public UIButton acceptButton;
	    
	public void Open()
    {
        gameObject.SetActive(true);
        transform.localScale = new Vector3(0.95f, 0.95f, 1f);
        transform.DOScale(Vector3.one, 0.2f);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
    	// Rechecked every frame, so "ab" leaves the button disabled and "abc" enables it.
    	acceptButton.isEnabled = (usernameLabel.text.Length >= 3);
    }

	public void RegisterUsername()
	{	
		Singleton<PopupController>.Instance.Wait("Notification", "Checking username ...");
		SSService.Register(SystemInfo.deviceUniqueIdentifier, usernameLabel.text, OnRegisterUsername);
	}

	private void OnRegisterUsername(SSResult result)
	{
		if(result.code == ErrorCode.None)
		{
			UserData.Username = usernameLabel.text;
			SceneSingleton<LoginSceneController>.Instance.GetSSAccessToken();
		}
		else if(result.code == 2)
		{
			Singleton<PopupController>.Instance.Notify("Notification", "That username has been taken. Try another one!", null, "Ok");
		}
		else
		{
			Singleton<PopupController>.Instance.Notify("Notification", "Couldn't connecting to server. Try again later!", null, "Ok");
		}
	}
}
