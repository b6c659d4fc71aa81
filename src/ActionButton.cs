/*
 * One slot of the action bar: it holds the chosen action, shows its cost and sprite, and asks
 * ActionSelector to open the selection grid when clicked. SetAction and Reset switch it between
 * the filled and empty looks, and each ends with a brief shine.
 */
using DG.Tweening;
using UnityEngine;

public class ActionButton : MonoBehaviour
{
    public int phaseIndex;
    public UISprite shineSprite;

    public UILabel roundLabel;
    public UIButton button;

    public MSAction action;

    public UILabel costLabel;
    public GameObject costIndicator;

    public PhaseIndicator phaseIndicator;

    #region ActionButton

    public void SetAction(MSAction action)
    {
        costIndicator.SetActive(true);
        costLabel.text = BattleSceneController.Instance.player.GetActionCostAsString(action);
        this.action = action;
        // The sprite name is built from the enum name, so MSAction.Recover uses
        // "ActionButtonRecover"; each action needs a sprite with that exact name.
        setButtonSprite("ActionButton" + action);
        roundLabel.alpha = 0f;
        glint();
    }

    public void Disable()
    {
        this.button.isEnabled = false;
    }

    public void Reset()
    {
        this.costIndicator.SetActive(false);
        this.button.isEnabled = true;
        this.phaseIndicator.Reset();
        this.setButtonSprite("ActionButtonEmpty");
        // None marks the slot as empty; SubmitActions later turns it into Recover.
        this.action = MSAction.None;
        this.roundLabel.alpha = 1f;
        this.glint();
    }

    private void glint()
    {
        shineSprite.alpha = 1f;
        // The shine jumps to full alpha and fades linearly to zero over 0.2 seconds.
        DOTween.To(() => shineSprite.alpha, x => shineSprite.alpha = x, 0, 0.2f).SetEase(Ease.Linear);
    }

    #endregion

    #region Events

    private void OnClick()
    {
        ActionSelector.Instance.TogglePhase(phaseIndex);
    }

    #endregion

    #region Graphics

    private void setButtonSprite(string spriteName)
    {
        // Setting all three states keeps the button looking the same whether it is idle, hovered
        // or pressed.
        this.button.normalSprite = spriteName;
        this.button.pressedSprite = spriteName;
        this.button.hoverSprite = spriteName;
    }

    #endregion
}
