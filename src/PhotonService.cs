using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Wraps Photon calls for matchmaking and for sharing data through custom properties. Each player
/// publishes a name, id, avatar, four serialized items and a ready flag, plus an actions array and
/// a submitted flag each turn; the room holds a random map and seed. In Bot rooms, actions go to
/// UserData instead of the network. Getters cast stored values straight back, so they assume the
/// matching setter already ran.
/// </summary>
public class PhotonService : Singleton<PhotonService> {
	
	public void SetPlayerName() {
		ExitGames.Client.Photon.Hashtable playerCustomProperties = new ExitGames.Client.Photon.Hashtable ();
		playerCustomProperties ["name"] = UserData.Username;
		// A fresh table updates only the keys it contains, so properties set elsewhere remain.
		PhotonNetwork.player.SetCustomProperties (playerCustomProperties);
	}

	public void JoinMatchmaking() {
		PhotonNetwork.JoinRandomRoom ();
	}

	public void CreatePublicRoom() {
		Debug.Log ("[PhotonService] Creating public room");
		RoomOptions options = new RoomOptions ();
		options.maxPlayers = 2;
		options.isOpen = true;
		options.isVisible = true;
		// Rooms hold two players, and a null name lets the server generate one.
		PhotonNetwork.CreateRoom (null, options, TypedLobby.Default);
	}

	public void CreatePrivateRoom() {
		Debug.Log ("[PhotonService] Creating private room");
		RoomOptions options = new RoomOptions ();
		options.maxPlayers = 2;
		options.isOpen = true;
		// Invisible rooms are not found by JoinRandomRoom, so friends must join by name through
		// JoinFriendRoom.
		options.isVisible = false;
		PhotonNetwork.CreateRoom (null, options, TypedLobby.Default);
	}

	public void JoinFriendRoom(string roomName) {
		Debug.Log ("[PhotonService] Joining room : " + roomName);
		PhotonNetwork.JoinRoom (roomName);
	}

	/// <summary>
	/// Bot rooms keep actions locally, while LiveVS publishes them with submitted set to true. Any
	/// other room type does nothing.
	/// </summary>
	public void SetLocalPlayerActions(MSAction[] actions) {
		if (UserData.RoomType == MSRoomType.Bot) {
			UserData.Actions = actions;
		}
		else if (UserData.RoomType == MSRoomType.LiveVS) {
			ExitGames.Client.Photon.Hashtable playerCustomProperties = new ExitGames.Client.Photon.Hashtable ();
			playerCustomProperties ["actions"] = actions;
			playerCustomProperties ["submitted"] = true;
			PhotonNetwork.player.SetCustomProperties (playerCustomProperties);
		}
	}

	public void ClearLocalPlayerActions() {
		if (UserData.RoomType == MSRoomType.Bot) {
			UserData.Actions = null;
		}
		else if (UserData.RoomType == MSRoomType.LiveVS) {
			ExitGames.Client.Photon.Hashtable playerCustomProperties = new ExitGames.Client.Photon.Hashtable ();
			playerCustomProperties ["actions"] = null;
			playerCustomProperties ["submitted"] = false;
			PhotonNetwork.player.SetCustomProperties (playerCustomProperties);
		}
	}

	public bool PlayerHasSubmittedActions() {
		// Unlike the ready getters there is no ?? fallback, so the submitted key must already be
		// set or the cast fails.
		return (bool)PhotonNetwork.player.customProperties ["submitted"];
	}

	public bool OpponentHasSubmittedActions() {
		return (bool)Opponent().customProperties["submitted"];
	}

	public PhotonPlayer Opponent() {
		// With two or more players, returns whichever of the first two entries is not the local
		// player; with fewer it returns null. The getters below dereference the result directly,
		// so they need an opponent present.
		if (PhotonNetwork.playerList.Length > 1) {
			return (PhotonNetwork.playerList [0] == PhotonNetwork.player) ? PhotonNetwork.playerList [1] : PhotonNetwork.playerList [0];
		}
		return null;
	}

	public MSAction[] GetPlayerActions() {
		ExitGames.Client.Photon.Hashtable playerCustomProperties = PhotonNetwork.player.customProperties;
		return (MSAction[])playerCustomProperties ["actions"];
	}

	public MSAction[] GetOpponentActions() {
		ExitGames.Client.Photon.Hashtable playerCustomProperties = Opponent().customProperties;
		return (MSAction[])playerCustomProperties ["actions"];
	}

	public AvatarEntity GetOpponentEntity() {
		ExitGames.Client.Photon.Hashtable playerCustomProperties = Opponent().customProperties;
		Debug.Log ("Opponent : " + playerCustomProperties);
		AvatarEntity entity = new AvatarEntity ();
		entity.name = (string)Opponent().customProperties["name"];
		// Unboxes the avatar as an int, then converts it to the enum.
		entity.avatar = (MSAvatar)(int)playerCustomProperties ["avatar"];
		entity.playerId = (int)playerCustomProperties ["playerId"];
		entity.items = new List<MSItem> (4);
		// Reads items back in slot order 0 to 3, matching SetupPlayerData.
		entity.items.Add (ItemUtils.Deserialize ((string)playerCustomProperties ["item0"]));
		entity.items.Add (ItemUtils.Deserialize ((string)playerCustomProperties ["item1"]));
		entity.items.Add (ItemUtils.Deserialize ((string)playerCustomProperties ["item2"]));
		entity.items.Add (ItemUtils.Deserialize ((string)playerCustomProperties ["item3"]));
		return entity;
	}

	public bool IsPlayerReady() {
		ExitGames.Client.Photon.Hashtable playerCustomProperties = PhotonNetwork.player.customProperties;
		// A missing ready key counts as not ready.
		return (bool)(playerCustomProperties["ready"] ?? false);
	}

	public void SetPlayerReady(bool ready) {
		ExitGames.Client.Photon.Hashtable playerCustomProperties = new ExitGames.Client.Photon.Hashtable ();
		playerCustomProperties ["ready"] = ready;
		PhotonNetwork.player.SetCustomProperties (playerCustomProperties);
	}

	public bool IsOpponentReady() {
		if (PhotonNetwork.room == null || Opponent() == null) return false;
		return (bool)(Opponent().customProperties["ready"] ?? false);
	}

	/// <summary>
	/// Every player in the room must be ready. When the local player is alone, that player alone
	/// decides the result.
	/// </summary>
	public bool IsMatchReady() {
		if (PhotonNetwork.room == null) return false;
		bool ready = true;
		foreach (PhotonPlayer player in PhotonNetwork.playerList) {
			if (!(bool)(player.customProperties ["ready"] ?? false)) ready = false;
		}
		return ready;
	}

	public void SetupRoom() {
		ExitGames.Client.Photon.Hashtable roomCustomProperties = new ExitGames.Client.Photon.Hashtable ();
		roomCustomProperties ["map"] = ListExtensions.RandomEnumValue<MSMap>();
		roomCustomProperties ["seed"] = Random.Range(0, 9999);
		// Storing map and seed on the room lets every player read the same values through GetMap
		// and GetSeed.
		PhotonNetwork.room.SetCustomProperties (roomCustomProperties);
	}

	public void SetupPlayerData() {
		ExitGames.Client.Photon.Hashtable playerCustomProperties = new ExitGames.Client.Photon.Hashtable ();
		List<MSItem> items = AvatarSpawner.GetGearForAvatar (UserData.CurrentAvatar);
		playerCustomProperties ["playerId"] = UserData.AccountId;
		playerCustomProperties ["avatar"] = UserData.CurrentAvatar;
		// Needs at least four gear items, or items[3] throws.
		playerCustomProperties ["item0"] = ItemUtils.Serialize (items [0]);
		playerCustomProperties ["item1"] = ItemUtils.Serialize (items [1]);
		playerCustomProperties ["item2"] = ItemUtils.Serialize (items [2]);
		playerCustomProperties ["item3"] = ItemUtils.Serialize (items [3]);
		playerCustomProperties ["ready"] = false;
		PhotonNetwork.player.SetCustomProperties (playerCustomProperties);
	}

	public MSMap GetMap() {
		ExitGames.Client.Photon.Hashtable roomCustomProperties = PhotonNetwork.room.customProperties;
		return (MSMap)(int)roomCustomProperties ["map"];
	}

	public int GetSeed() {
		ExitGames.Client.Photon.Hashtable roomCustomProperties = PhotonNetwork.room.customProperties;
		return (int)roomCustomProperties ["seed"];
	}
}
