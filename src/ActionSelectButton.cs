/*
 * One choice in the selection grid; it shows its action's cost and sends that action to
 * ActionSelector.
 */
using UnityEngine;

public class ActionSelectButton : MonoBehaviour
{
    public MSAction action;
    public UILabel costLabel;

    void OnEnable()
    {
        costLabel.text = BattleSceneController.Instance.player.GetActionCostAsString(action);
    }

    void OnClick()
    {
        ActionSelector.Instance.Select(action);
    }
}
