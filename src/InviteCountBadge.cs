/*
 * On every physics step, shows how many entries SSService.gameInvites holds, and hides the badge
 * when that list is null or empty.
 */
using UnityEngine;

public class InviteCountBadge : MonoBehaviour {

    public GameObject countObj;
    public UILabel countLabel;

    void FixedUpdate()
    {
        if (SSService.gameInvites == null) 
        {
            this.countObj.SetActive(false);
        } 
        else 
        {
            int count = SSService.gameInvites.Count;

            this.countLabel.text = "" + count;
            this.countObj.SetActive(count > 0);
        }
    }
}
