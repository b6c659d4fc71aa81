/*
 * Shows the merged boost text of the player's and the opponent's gear, and fades both labels in or
 * out together on each toggle.
 */
using DG.Tweening;
using UnityEngine;

public class AvatarInfoPanel : MonoBehaviour
{
    public UILabel playerLabel;
    public UILabel opponentLabel;

    public bool showInfo = true;

    public void Populate()
    {
        playerLabel.text = string.Empty;
        opponentLabel.text = string.Empty;

        playerLabel.text = AvatarSpawner.GetMergedBoosts(BattleSceneController.Instance.player.entity.items);
        // GetMergedBoosts returns an empty string when no item has boosts, so that case gets a
        // fixed message.
        if (playerLabel.text == string.Empty)
            playerLabel.text = "No mods equipped";

        opponentLabel.text = AvatarSpawner.GetMergedBoosts( BattleSceneController.Instance.opponent.entity.items );
        if (opponentLabel.text == string.Empty)
            opponentLabel.text = "No mods equipped";
    }

    public void ToggleInfo()
    {
        showInfo = !showInfo;
        if(showInfo)
        {
            // Killing tweens by label target first, together with SetTarget below, stops a fast
            // double toggle from leaving two fades running on the same label.
            DOTween.Kill(playerLabel);
            DOTween.Kill(opponentLabel);
            DOTween.To(() => playerLabel.alpha, x => playerLabel.alpha = x, 1, 0.3f).SetTarget(playerLabel);
            DOTween.To(() => opponentLabel.alpha, x => opponentLabel.alpha = x, 1, 0.3f).SetTarget(opponentLabel);
        }
        else
        {
            DOTween.Kill(playerLabel);
            DOTween.Kill(opponentLabel);
            DOTween.To(() => playerLabel.alpha, x => playerLabel.alpha = x, 0, 0.3f).SetTarget(playerLabel);
            DOTween.To(() => opponentLabel.alpha, x => opponentLabel.alpha = x, 0, 0.3f).SetTarget(opponentLabel);

        }
    }
}
