/*
 * Builds the 3D avatars shown on the player and opponent pedestals, and switches the pedestal
 * camera on or off. Each Update method destroys the avatar it spawned earlier, spawns a new one
 * through AvatarSpawner with four gear items, and parents it at the pedestal origin. The player's
 * avatar comes from UserData. The opponent's avatar comes from the Photon custom properties
 * "avatar" and "item0" to "item3".
 */
using System.Collections.Generic;
using UnityEngine;

public class PedastalView : SceneSingleton<PedastalView>
{
    public Camera camera;

    public Transform playerPedastal;
    public GameObject currentAvatar;

    public Transform opponentPedastal;
    public GameObject opponentAvatar;

    public void UpdatePlayerAvatar()
    {
        if (this.currentAvatar != null)
            Destroy(this.currentAvatar);

        // The pedestal faces backwards at 180 degrees, while the avatar itself is zeroed locally
        // beneath it.
        playerPedastal.transform.rotation = Quaternion.Euler(0, 180, 0);

        List<MSItem> gear = UserData.GetGearForAvatar(UserData.CurrentAvatar);

        // GetGearForAvatar must return at least four items, or the indexing throws.
        this.currentAvatar = AvatarSpawner.Spawn(UserData.CurrentAvatar, gear[0], gear[1], gear[2], gear[3]);
        this.currentAvatar.transform.parent = playerPedastal;
        this.currentAvatar.transform.localPosition = Vector3.zero;
        this.currentAvatar.transform.localRotation = Quaternion.Euler(0, 0, 0);
    }


    public void EnableCamera(bool enabled)
    {
        this.camera.gameObject.SetActive(enabled);
    }

    public void UpdateOpponentAvatar()
    {
        PhotonPlayer[] players = PhotonNetwork.playerList;
        PhotonPlayer opponentPlayer = null;

        // Find the opponent
        for (int i = 0; i < 2; i++)
        {
            if (players[i] != PhotonNetwork.player)
                opponentPlayer = players[i];
        }

        if (this.opponentAvatar != null)
            Destroy(this.opponentAvatar);

        // If no opponent was found, opponentPlayer is still null here, and this line throws after
        // the old avatar has already been destroyed.
        ExitGames.Client.Photon.Hashtable properties = opponentPlayer.customProperties;

        MSItem[] gears = new MSItem[4];

        // The avatar id is stored as an int and cast to MSAvatar. Each item is stored as a string
        // that ItemUtils.Deserialize turns back into an MSItem.
        MSAvatar newAvatar = (MSAvatar)(int)properties["avatar"];
        gears[0] = ItemUtils.Deserialize((string)properties["item0"]);
        gears[1] = ItemUtils.Deserialize((string)properties["item1"]);
        gears[2] = ItemUtils.Deserialize((string)properties["item2"]);
        gears[3] = ItemUtils.Deserialize((string)properties["item3"]);

        this.opponentAvatar = AvatarSpawner.Spawn(newAvatar, gears[0], gears[1], gears[2], gears[3]);
        this.opponentAvatar.transform.parent = opponentPedastal;
        this.opponentAvatar.transform.localPosition = Vector3.zero;
        this.opponentAvatar.transform.localRotation = Quaternion.Euler(0, 0, 0);
    }
}
