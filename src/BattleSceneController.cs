/*
 * Sets up and runs the battle scene: on start it bumps the match counter for the current room
 * type, builds the level from map data, spawns the local player and an opponent (a bot or the
 * networked rival), then starts the intro, phase control and music. Escape and Q, and the quit
 * helpers, leave the scene, and in a live match each of these exits disconnects from Photon before
 * loading another scene.
 */
using UnityEngine;
using com.ootii.Messages;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class BattleSceneController : SceneSingleton<BattleSceneController>
{
    public AvatarLifeBar playerLifeBar;
    public AvatarLifeBar opponentLifeBar;

    public AvatarInfoPanel infoPanel;

    public PlayerController player;
    public PlayerController opponent;

    public LockPanel lockPanel;
    public VictoryPanel victoryPanel;
    public ActionBar decisionBar;

    void Start()
    {
        // Bot games count once; live games count as random or buddy matches by room visibility,
        // and any other visibility adds to no counter.
        switch(UserData.RoomType)
        {
            case MSRoomType.Bot:
                UserData.NumBotMatchesPlayed++;
                break;

            case MSRoomType.LiveVS:
                switch(UserData.RoomVisibility)
                {
                    case MSRoomVisibility.Public:
                        UserData.NumRandomMatchesPlayed++;
                        break;

                    case MSRoomVisibility.FriendsOnly:
                        UserData.NumBuddyMatchesPlayed++;
                        break;
                }
                break;
        }

        // The level is built before the players so the scene's fog and lighting are set when the
        // avatars appear.
        SpawnLevel();
        SpawnPlayers();

        // The intro is announced half a second later, and the decision bar stays locked until
        // later code unlocks it.
        MessageDispatcher.SendMessage(this, "BeginIntro", null, .5f);
        decisionBar.Lock();

        SceneSingleton<PhaseController>.Instance.Init();

        // Unity's integer Random.Range excludes the upper bound, so this picks 1, 2 or 3, giving
        // track names battle_bgm1 to battle_bgm3.
        int battleBGMNum = Random.Range(1, 4);

        AudioController.StopMusic();
        AudioController.PlayMusic("battle_bgm" + battleBGMNum);
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            QuitMatch();
        }

        // Q skips straight to a fresh bot match on a random map.
        if(Input.GetKeyDown(KeyCode.Q))
        {
            NextMatch();
        }
    }

    //===============================
    // Spawning
    //-------------------------------
    void SpawnLevel()
    {
        // The map entry is looked up by the enum name of the next map; its "object" field names a
        // prefab under Resources/Levels.
        JObject mapObj = GameResources.GetMapObj(UserData.NextMap.ToString());

        string level = mapObj.Value<string>("object");

        Instantiate(Resources.Load("Levels/" + level));
        RenderSettings.fogStartDistance = mapObj.Value<float>("fogStart");
        RenderSettings.fogEndDistance = mapObj.Value<float>("fogEnd");
        RenderSettings.ambientIntensity = mapObj.Value<float>("ambientIntensity");

        // The colour fields are read as raw JSON text and turned into Color32 by the custom
        // converter.
        RenderSettings.fogColor = JsonConvert.DeserializeObject<Color32>(mapObj["fogColor"].ToString(), new Color32Converter());
        RenderSettings.ambientLight = JsonConvert.DeserializeObject<Color32>(mapObj["lightColor"].ToString(), new Color32Converter());
    }

	void SpawnPlayers()
	{
        GameObject playerGO = AvatarSpawner.Spawn(AvatarSpawner.GetPlayerEntity());
        player = playerGO.GetComponent<PlayerController>();
        // The player stands at z -1.5 and the opponent at z 1.5 turned 180 degrees, so the two
        // face each other across the origin.
        player.Init(new Vector3(0, 0.56f, -1.5f), Quaternion.Euler(0, 0, 0));

        playerLifeBar.Observe(player);

        // Only Bot and LiveVS rooms spawn an opponent here.
        switch(UserData.RoomType)
        {
            case MSRoomType.Bot:
                GameObject opponentGO = AvatarSpawner.Spawn(UserData.OpponentBotEntity);
                opponent = opponentGO.GetComponent<PlayerController>();
                opponent.Init(new Vector3(0, 0.56f, 1.5f), Quaternion.Euler(0, 180f, 0));

                break;

            case MSRoomType.LiveVS:
                // The rival's entity is stored in UserData before spawning, so other code can read
                // it later.
                UserData.OpponentEntity = PhotonService.Instance.GetOpponentEntity();
                GameObject networkOpponentGO = AvatarSpawner.Spawn(UserData.OpponentEntity);
                opponent = networkOpponentGO.GetComponent<PlayerController>();
                opponent.Init(new Vector3(0, 0.56f, 1.5f), Quaternion.Euler(0, 180f, 0));

                break;
        }

        // Photon players are linked only after both avatars exist.
        if(UserData.RoomType == MSRoomType.LiveVS)
        {
            player.player = PhotonNetwork.player;
            opponent.player = PhotonService.Instance.Opponent();
        }

        opponentLifeBar.Observe(opponent);
        infoPanel.Populate();
	}

    //===============================
    // Actions
    //-------------------------------
    public void QuitMatch()
    {
        if(UserData.RoomType == MSRoomType.LiveVS)
            PhotonNetwork.Disconnect();

        Application.LoadLevel((int) MSScene.Menu);
    }
    public void NextMatch()
    {
        if(UserData.RoomType == MSRoomType.LiveVS)
            PhotonNetwork.Disconnect();

        // The next match is always forced to a bot room, even when leaving a live one.
        UserData.RoomType = MSRoomType.Bot;
        UserData.NextMap = ListExtensions.RandomEnumValue<MSMap>();
        Application.LoadLevel((int) MSScene.Battle);
    }

    //---------------------------------------
    // Quiting
    //---------------------------------------
    void OnApplicationPause(bool isPaused)
    {
        // Only pausing during a live match ends it; bot matches just pause.
        if (isPaused && UserData.RoomType == MSRoomType.LiveVS)
        {
            PhotonNetwork.Disconnect();
            Application.LoadLevel((int) MSScene.Menu);

            PopupController.Instance.Notify("Notification", "You left the game.", null, "Ok");
        }
    }

    void OnPhotonPlayerDisconnected()
    {
        // A leaving rival ends the match only while it is still running; after game over the
        // result screen stays.
        if (!SceneSingleton<PhaseController>.Instance.isGameOver)
        {
            PhotonNetwork.Disconnect();
            Application.LoadLevel((int) MSScene.Menu);

            PopupController.Instance.Notify("Notification", "Other player has left the game.", null, "Ok");
        }
    }
}
