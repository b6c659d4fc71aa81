/*
 * Runs the login scene. Unregistered players get the account chooser. Everyone else fetches an
 * access token, then through chained callbacks the cloud save when reconnecting, then the
 * stolen-item stash, before loading the menu scene. A failed token request resets the account type
 * and returns to the chooser. Later failures still load the menu.
 */
using UnityEngine;

public class LoginSceneController : SceneSingleton<LoginSceneController> {

	public ChooseAccountPanel chooseAccountPanel;
	public SetUsernamePanel setUsernamePanel;
	public MSAccountType accountType;
	public bool isReconnectingAccount;

	void Awake() {
		// Kept hidden until Init decides from the stored account type whether the chooser is
		// needed.
		chooseAccountPanel.gameObject.SetActive(false);
	}

	void Start() {
		Init();
	}

	public void Init() {
		switch (UserData.AccountType) {
		case MSAccountType.Unregistered :
			chooseAccountPanel.gameObject.SetActive(true);
			break;
		default :
			Singleton<PopupController>.Instance.Wait("Notification", "Loading account data ...");
			GetSSAccessToken();
			break;
		}
	}

	public void Reset() {
		chooseAccountPanel.Open();
		setUsernamePanel.Close();
	}

	public void SetUsername(MSAccountType accountType) {
		// Stores the chosen type until LoginSucceed assigns it to a newly created account.
		this.accountType = accountType;
		chooseAccountPanel.Close();
		setUsernamePanel.Open();
	}

	public void GetSSAccessToken() {
		SSService.GetAccessToken(OnGetSSAccessToken);
	}

	public void LoginSucceed() {
		// Refresh save file if we are creating a new account
		if (UserData.AccountType == MSAccountType.Unregistered) {
			// A new account takes the temporary id and the type chosen through SetUsername. It is
			// saved before the scene changes.
			UserData.AccountId = SSService.TemporaryAccountId;
			UserData.AccountType = SceneSingleton<LoginSceneController>.Instance.accountType;
			SSService.CloudSave();
		}
		Application.LoadLevel((int) MSScene.Menu);
		Singleton<PopupController>.Instance.Clear();
	}

	void OnGetSSAccessToken(SSResult result) {
		if (result.code == ErrorCode.None) {
			// Reconnecting adds the cloud-save fetch before the stash; otherwise the stash is
			// fetched directly.
			if (isReconnectingAccount) {
				Singleton<PopupController>.Instance.Wait("Notification", "Loading save data ...");
				SSService.GetCloudSave(OnGetCloudSave);
			} else {
				Singleton<PopupController>.Instance.Wait("Notification", "Loading stash ...");
				SSService.GetStolenItems(OnGetStolenItems);
			}
		}
		else {
			Singleton<PopupController>.Instance.Notify("Notification", "Error contacting login server.", null, "Ok");
			UserData.AccountType = MSAccountType.Unregistered;	// reset account type so player can choose again
			chooseAccountPanel.gameObject.SetActive(true);
		}
	}

	void OnGetCloudSave(SSResult result) {
		Singleton<PopupController>.Instance.Clear();
		// A null binaryData counts as no save on the server, and the menu then loads without
		// fetching the stash or running LoginSucceed.
		if (result.binaryData != null) {
			Singleton<PopupController>.Instance.Wait("Notification", "Loading stash ...");
			SSService.GetStolenItems(OnGetStolenItems);
		}
		else {
			Debug.Log("Couldn't find save file on server");
			Application.LoadLevel((int) MSScene.Menu);
		}
	}

	void OnGetStolenItems(SSResult result) {
		Singleton<PopupController>.Instance.Clear();
		if (result.code == ErrorCode.None) {
			// Only a successful stash fetch reaches LoginSucceed; an error loads the menu without
			// creating the account.
			LoginSucceed();
		}
		else {
			Debug.Log("Error retrieving stash items");
			Application.LoadLevel((int) MSScene.Menu);
		}
	}
}
