/*
 * Boots the game: Start sets 60 fps and initializes the services, data tables, user data and
 * billing, then begins Facebook setup; once its callback sets hasFbInit, Update loads the login
 * scene.
 */
using UnityEngine;
using DG.Tweening;
using com.ootii.Messages;
using UnityEngine.Networking;

public enum InitSceneState {
	Uninitialized,
	UpdatingAssetBundle,
	UpdateAvailable,
	Done
}

public class InitSceneController : SceneSingleton<InitSceneController> {
	public InitSceneState state;
	public bool hasFbInit;

	void Start () {
		Application.targetFrameRate = 60;
		SSService.Init();
		GameResources.Init();
		UserData.Init();
		Singleton<IAPService>.Instance.Init();
		FacebookService.Init(OnFacebookInit);
	}

	void OnFacebookInit(bool result) {
		hasFbInit = true;
	}

	void OnFacebookLogin(bool success) {
		hasFbInit = true;
	}

	// Update is called once per frame
	void Update () {
		// Checked every frame, so the scene stays here until the Facebook callback arrives.
		if (hasFbInit) {
			Application.LoadLevel((int) MSScene.Login); 
		}
	}
	
	void UpdateBundleStatus() {
	}
}
