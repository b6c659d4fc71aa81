/*
 * Pop-up grid of actions for the slot last toggled on the action bar. Selecting an action writes
 * it to that slot via ActionBar.SetAction and closes the grid, which also closes when actions are
 * locked in.
 */
using com.ootii.Messages;
using DG.Tweening;
using UnityEngine;

public class ActionSelector : SceneSingleton<ActionSelector>
{
    public GameObject buttonGrid;
    /// <summary>
    /// Holds -1 until a slot is first toggled.
    /// </summary>
    public int currentPhaseIndex = -1;
    public bool isOpen = false;

    private Tweener _scaleTween;

    void OnEnable()
    {
        MessageDispatcher.AddListener("PlayerActionsLockedIn", OnMSExecuteTurn);
    }

    void OnDisable()
    {
        MessageDispatcher.RemoveListener("PlayerActionsLockedIn", OnMSExecuteTurn);
    }

    void OnMSExecuteTurn(IMessage message)
    {
        Hide();
    }

    public void Select(MSAction action)
    {
        ActionBar.Instance.SetAction(currentPhaseIndex, action);
        Hide();
    }

    public void TogglePhase(int phaseIndex)
    {
        // Clicking a different slot reopens the grid over that slot; clicking the same slot opens
        // or closes it.
        if (phaseIndex != currentPhaseIndex)
        {
            currentPhaseIndex = phaseIndex;
            Show();
        }
        else if (!isOpen)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    public void Show()
    {
        isOpen = true;

        Vector3 pos = transform.position;
        pos.x = ActionBar.Instance.actionButtons[currentPhaseIndex].transform.position.x;
        transform.position = pos;

        // Killing the previous scale tween stops a quick reopen from running against an older
        // tween.
        if (_scaleTween != null) _scaleTween.Kill();
        buttonGrid.SetActive(true);
        buttonGrid.transform.localScale = Vector3.zero;
        _scaleTween = buttonGrid.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }

    public void Hide()
    {
        isOpen = false;
        buttonGrid.SetActive(false);
    }

}
