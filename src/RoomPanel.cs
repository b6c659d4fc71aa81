/*
 * Drives the two-player online room screen. On enable it listens for invite messages and Photon
 * events, clears the local ready flag, shows both profiles and starts a once-per-second queue
 * timer. Every frame it copies the ready state from PhotonService onto the buttons and sprites.
 * Once the match is ready it counts down from 3 seconds, and the master client then raises
 * LoadBattle to all players. Each client that receives the event seeds Random and loads the battle
 * scene. Player joins, leaves, property changes and avatar switches clear readiness and rebuild
 * the room state, and closing disconnects and returns to the battle menu.
 */
using System;
using com.ootii.Messages;
using DG.Tweening;
using ExitGames.Client.Photon;
using UnityEngine;

public class RoomPanel : MonoBehaviour
{
    public UIButton closeButton;

    public float queueTime;
    public UILabel queueTimeLabel;
    public UILabel startTimeLabel;
    public BubbleButton readyButton;
    public Transform vsTransform;
    public float roundTime;

    public UILabel playerNameLabel;
    public UILabel opponentNameLabel;

    public UISprite pReadySprite;
    public UISprite oReadySprite;

    public PowerRatingIcon playerRating;
    public PowerRatingIcon opponentRating;
    public UITexture playerTex;
    public UITexture opponentTex;

    public GameObject prevAvatarButton;
    public GameObject nextAvatarButton;

    public GameObject inviteButton;

    public bool isWaitingForOpponent;

    public bool hasInvited;

    private void Start()
    {
        // Pulses the VS marker forever: it scales to 1.1 over 1 second, then back, with -1 loops
        // in Yoyo mode.
        vsTransform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);

        EventDelegate.Set(closeButton.onClick, Close);
    }

    /// <summary>
    /// Handles the "InviteFriend" message, whose payload is cast to FBFriend, so any other payload
    /// type throws here.
    /// </summary>
    private void OnMSInviteFriend(IMessage message)
    {
        this.hasInvited = true;
        this.inviteButton.gameObject.SetActive(false);
        this.queueTimeLabel.text = "Waiting for\n" + ((FBFriend)message.Data).name + "...";
    }

    #region Open & Close
    public void Open()
    {
        if (!gameObject.activeSelf)
        {
            UIPanelTransitions.ZoomInChildPanel(gameObject, 2);
        }
    }

    public void Close()
    {
        PhotonNetwork.Disconnect();
        SceneSingleton<MenuSceneController>.Instance.OpenBattleMenu();
    }

    private void OnEnable()
    {
        MessageDispatcher.AddListener("InviteFriend", OnMSInviteFriend);

        // Clears the ready flag on entry so that a ready state from an earlier visit to the room
        // does not carry over.
        Singleton<PhotonService>.Instance.SetPlayerReady(false);

        PhotonNetwork.OnEventCall += OnEventCall;

        hasInvited = false;

        showPlayerProfile(true);
        showOpponentProfile(false);

        isWaitingForOpponent = true;

        readyButton.gameObject.SetActive(false);

        // Starts at -1 because the first updateQueueTime call runs at once and increments it, so
        // the first value shown is 0 seconds.
        queueTime = -1;
        // Invoked by string name, so renaming updateQueueTime stops the timer without a compile
        // error.
        InvokeRepeating("updateQueueTime", 0, 1);

        if (PhotonNetwork.isMasterClient)
        {
            inviteButton.SetActive(UserData.RoomVisibility == MSRoomVisibility.FriendsOnly);
        }
        else
        {
            inviteButton.SetActive(false);

        }

        createOrUpdateRoomState();
    }

    private void OnDisable()
    {
        MessageDispatcher.RemoveListener("InviteFriend", OnMSInviteFriend);

        PhotonNetwork.OnEventCall -= OnEventCall;

        // Stops the repeating updateQueueTime started in OnEnable.
        CancelInvoke();
    }
    #endregion

    #region GameStart

    /// <summary>
    /// Subscribed in OnEnable and removed in OnDisable; only LoadBattle is acted on and other event
    /// codes are ignored.
    /// </summary>
    public void OnEventCall(byte eventCode, object content, int senderID)
    {
        if (eventCode == (byte) PhotonEvent.LoadBattle)
        {
            loadBattle();
        }
    }
    #endregion

    public void OpenInvites()
    {
        SceneSingleton<MenuSceneController>.Instance.OpenInvitePanel();
    }

    public void Invite(string s)
    {
        hasInvited = true;
        inviteButton.SetActive(false);
    }

    void Update()
    {
        updateButtons();
        updateRoundStartTime();
    }

    /// <summary>
    /// While the match is ready, roundTime counts down and the label shows its ceiling, so 2.3
    /// shows "3". On the first frame it drops below zero (for example -0.02), the broadcast fires;
    /// it is then pinned at -1, so later frames fail the &gt; -1 test and do not broadcast again.
    /// If the match stops being ready, the timer resets to 3.
    /// </summary>
    private void updateRoundStartTime()
    {
        if (Singleton<PhotonService>.Instance.IsMatchReady())
        {
            roundTime -= Time.deltaTime;
            startTimeLabel.text = "Match begins in " + Mathf.CeilToInt(roundTime);

            if (roundTime < 0)
            {
                startTimeLabel.text = "Match starting ...";

                if (roundTime > -1)
                    broadcastLoadBattle();
                roundTime = -1;
            }
        }
        else
        {
            startTimeLabel.text = string.Empty;
            roundTime = 3;
        }
    }

    private void broadcastLoadBattle()
    {
        // Only the master raises the event. ReceiverGroup.All includes the sender, so the master
        // also receives it in OnEventCall and loads the battle.
        if (PhotonNetwork.isMasterClient)
        {
            RaiseEventOptions eventOptions = new RaiseEventOptions();
            eventOptions.Receivers = ReceiverGroup.All;

            // Raise event to begin game
            PhotonNetwork.RaiseEvent((byte) PhotonEvent.LoadBattle, null, true, eventOptions);
        }
    }

    /// <summary>
    /// Sets the Random seed from PhotonService before anything in the battle scene draws from it,
    /// then stores the chosen map for that scene.
    /// </summary>
    private void loadBattle()
    {
        // Seed random number generator
        UnityEngine.Random.seed = Singleton<PhotonService>.Instance.GetSeed();
        UserData.NextMap = Singleton<PhotonService>.Instance.GetMap();

        PhotonNetwork.LoadLevel((int) MSScene.Battle);
    }

    #region UI
    private void updateButtons()
    {
        if (Singleton<PhotonService>.Instance.IsPlayerReady())
        {
            readyButton.SetLabel("Unready");
        }
        else
        {
            readyButton.SetLabel("Ready");
        }

        // The ready button exists only when an opponent is present.
        readyButton.gameObject.SetActive(!isWaitingForOpponent);
        oReadySprite.gameObject.SetActive(Singleton<PhotonService>.Instance.IsOpponentReady());
        pReadySprite.gameObject.SetActive(Singleton<PhotonService>.Instance.IsPlayerReady());

        // The avatar arrows are hidden while ready; changing avatar through PrevAvatar or
        // NextAvatar also clears ready.
        prevAvatarButton.SetActive(!Singleton<PhotonService>.Instance.IsPlayerReady());
        nextAvatarButton.SetActive(!Singleton<PhotonService>.Instance.IsPlayerReady());
    }

    private void createOrUpdateRoomState()
    {
        // An empty custom-property table means the room has not been set up yet, so SetupRoom runs
        // once before the shared state refresh.
        if (PhotonNetwork.room.customProperties.Count == 0)
        {
            Singleton<PhotonService>.Instance.SetupRoom();
        }

        updateRoomState();
    }

    private void updateRoomState()
    {
        // With one player in the room it is still waiting; updateQueueTime reads this flag every
        // second.
        isWaitingForOpponent = PhotonNetwork.room.playerCount == 1;

        Singleton<PhotonService>.Instance.SetupPlayerData();

        updateAvatars();


        // Cleared here; only the friends-only branch below writes it again, and in public rooms
        // updateQueueTime refills it on its next tick.
        queueTimeLabel.text = string.Empty;

        if (UserData.RoomVisibility == MSRoomVisibility.FriendsOnly)
        {
            if (PhotonNetwork.isMasterClient)
            {
                inviteButton.SetActive(!hasInvited);
                // The master of a friends-only room keeps the invite prompt until a second player
                // arrives.
                queueTimeLabel.text = PhotonNetwork.room.playerCount == 2 ? string.Empty : "Invite a friend\nto duel";
            }
            else
            {
                queueTimeLabel.text = string.Empty;
                inviteButton.Hide();
            }
        }
    }

    private void updateAvatars()
    {
        showPlayerProfile(true);

        if (PhotonNetwork.room.playerCount == 2)
        {
            showOpponentProfile(true);
        }
        else
        {
            showOpponentProfile(false);
        }
    }

    private void showPlayerProfile(bool show)
    {
        if (show)
        {
            playerTex.alpha = 1;
            playerNameLabel.text = UserData.Username;
            playerRating.SetValue(AvatarSpawner.GetPlayerEntity().GetPowerRating());
        }
        else
        {
            playerTex.alpha = 0;
            playerRating.Hide();
        }
    }

    private void showOpponentProfile(bool show)
    {
        if (show)
        {
            SceneSingleton<PedastalView>.Instance.UpdateOpponentAvatar();
            opponentTex.alpha = 1;
            // The opponent's name comes from their Photon custom property "name", cast to string.
            opponentNameLabel.text = (string)Singleton<PhotonService>.Instance.Opponent().customProperties["name"];

            opponentRating.SetValue(Singleton<PhotonService>.Instance.GetOpponentEntity().GetPowerRating());
        }
        else
        {
            opponentTex.alpha = 0;
            opponentRating.Hide();

            // For any other visibility the name label keeps its previous text.
            if (UserData.RoomVisibility == MSRoomVisibility.Public)
            {
                opponentNameLabel.text = "Searching ...";
            }
            else if (UserData.RoomVisibility == MSRoomVisibility.FriendsOnly)
            {
                opponentNameLabel.text = "Waiting ...";
            }
        }
    }
    #endregion

    /// <summary>
    /// Moves the avatar index back by one and redraws the pedestal. It clears ready so a new avatar
    /// needs a fresh ready, then refreshes the room state.
    /// </summary>
    public void PrevAvatar()
    {
        UserData.ShiftAvatarIndex(-1);
        SceneSingleton<PedastalView>.Instance.UpdatePlayerAvatar();
        Singleton<PhotonService>.Instance.SetPlayerReady(false);
        updateRoomState();
    }

    public void NextAvatar()
    {
        UserData.ShiftAvatarIndex(1);
        SceneSingleton<PedastalView>.Instance.UpdatePlayerAvatar();
        Singleton<PhotonService>.Instance.SetPlayerReady(false);
        updateRoomState();
    }

    /// <summary>
    /// Toggles the local ready flag; the labels and sprites follow on the next Update.
    /// </summary>
    public void Ready()
    {
        Singleton<PhotonService>.Instance.SetPlayerReady(!Singleton<PhotonService>.Instance.IsPlayerReady());
    }

    public void LeaveRoom()
    {
        onCancelSearch();
    }

    /// <summary>
    /// Disconnects, then hands over to Close, which also disconnects and opens the battle menu.
    /// </summary>
    private void onCancelSearch()
    {
        PhotonNetwork.Disconnect();
        Close();
    }

    /// <summary>
    /// Runs once per second. In a public room that is waiting, the counter grows by 1 per tick, so
    /// after 65 ticks PrettifySeconds(65) is shown under NGUI colour markup. In a friends-only room
    /// the invite prompt is kept up until an invite is sent.
    /// </summary>
    void updateQueueTime()
    {
        readyButton.gameObject.SetActive(!isWaitingForOpponent);

        if (UserData.RoomVisibility == MSRoomVisibility.Public)
        {
            if (isWaitingForOpponent)
            {
                queueTime++;
                queueTimeLabel.text = "[00FFFFFF]Finding an opponent :[-]\n" + PrettyTimestamp.PrettifySeconds(queueTime);
            }
            else
            {
                queueTimeLabel.text = string.Empty;
            }
        }
        else if (UserData.RoomVisibility == MSRoomVisibility.FriendsOnly)
        {
            if (hasInvited == false)
            {
                queueTimeLabel.text = "Invite a friend\nto duel";
            }
        }
    }

    #region Photon
    /// <summary>
    /// Photon calls these callbacks by name on active MonoBehaviours.
    /// </summary>
    void OnPhotonPlayerPropertiesChanged()
    {
        updateAvatars();
    }

    void OnPhotonPlayerConnected()
    {
        Singleton<PhotonService>.Instance.SetPlayerReady(false);
        updateRoomState();
    }

    void OnPhotonPlayerDisconnected()
    {
        // After the opponent leaves, inviting is possible again and the public queue timer
        // restarts from 0.
        hasInvited = false;
        queueTime = 0;
        Singleton<PhotonService>.Instance.SetPlayerReady(false);
        updateRoomState();
    }
    #endregion
}
