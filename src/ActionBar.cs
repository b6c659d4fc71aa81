/*
 * Drives the three-slot action bar for a battle turn. Message handlers registered in OnEnable move
 * it through a cycle. NewTurn slides the bar into view and resets every button. The player fills
 * slots through ActionSelector. SubmitActions, which TimeOut also calls, fills blank slots with
 * Recover and sends the actions through PhotonService, and lock-in or battle end lower the parts
 * via Lock. During execution, StartPhase and the phase result messages mark each button's
 * indicator, and a Photon ActionOverride event can replace the action in one slot.
 */
using DG.Tweening;
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using com.ootii.Messages;

public class ActionBar : SceneSingleton<ActionBar>
{
    #region Variables

    public TimeCounter timeCounter;

    public Transform battleButton;
    public Transform barTexture;
    public BoxCollider touchCollider;

    public Transform buttonGrid;
    public ActionButton[] actionButtons;

    public Transform phaseIndicatorGrid;

    public GameObject waitLabel;
    #endregion

    #region Lifecycle

    void OnEnable()
    {
        // Every subscription here is mirrored in OnDisable, so a disabled bar receives no Photon
        // events or messages.
        PhotonNetwork.OnEventCall += OnEventCall;
        MessageDispatcher.AddListener("TimeOut", OnMSTimeOut);
        MessageDispatcher.AddListener("BattleEnded", OnMSBattleEnded);

        MessageDispatcher.AddListener("NewTurn", OnMSBeginNewTurn);
        MessageDispatcher.AddListener("PlayerActionsLockedIn", OnMSExecuteTurn);

        MessageDispatcher.AddListener("StartPhase", OnMSStartPhase);
        MessageDispatcher.AddListener("PhaseWon", OnMSPhaseWon);
        MessageDispatcher.AddListener("PhaseLost", OnMSPhaseLost);
        MessageDispatcher.AddListener("PhaseClash", OnMSPhaseClash);
        MessageDispatcher.AddListener("PhaseNeutral", OnMSPhaseNeutral);
    }

    void OnDisable()
    {
        PhotonNetwork.OnEventCall -= OnEventCall;
        MessageDispatcher.RemoveListener("TimeOut", OnMSTimeOut);
        MessageDispatcher.RemoveListener("BattleEnded", OnMSBattleEnded);

        MessageDispatcher.RemoveListener("NewTurn", OnMSBeginNewTurn);
        MessageDispatcher.RemoveListener("PlayerActionsLockedIn", OnMSExecuteTurn);

        MessageDispatcher.RemoveListener("StartPhase", OnMSStartPhase);
        MessageDispatcher.RemoveListener("PhaseWon", OnMSPhaseWon);
        MessageDispatcher.RemoveListener("PhaseLost", OnMSPhaseLost);
        MessageDispatcher.RemoveListener("PhaseClash", OnMSPhaseClash);
        MessageDispatcher.RemoveListener("PhaseNeutral", OnMSPhaseNeutral);
    }

    public void OnEventCall(byte eventCode, object content, int senderID)
    {
        if (eventCode == (byte) PhotonEvent.ActionOverride)
            OverrideAction((ExitGames.Client.Photon.Hashtable)content);
    }

    void OnMSTimeOut(IMessage message)
    {
        // A timeout submits whatever has been chosen so far; SubmitActions turns any empty slot
        // into Recover.
        SubmitActions();
    }

    void OnMSBattleEnded(IMessage message)
    {
        Lock();
        foreach(ActionButton button in actionButtons)
        {
            button.gameObject.SetActive(false);
        }
    }

    void OnMSBeginNewTurn(IMessage message)
    {
        // Undoes the -300 offset from Start so the bar sits at its origin for the turn.
        transform.localPosition = new Vector3(0, 0, 0);

        Singleton<PhotonService>.Instance.ClearLocalPlayerActions();
        Show();
    }

    void OnMSExecuteTurn(IMessage message)
    {
        Lock();
        // In LiveVS rooms the wait label shown by SubmitActions stays up until this message
        // arrives.
        if (UserData.RoomType == MSRoomType.LiveVS)
            waitLabel.gameObject.SetActive(false);
    }

    void OnMSStartPhase(IMessage message)
    {
        int p = (int)message.Data;
        HandlePhase(p);
    }

    void OnMSPhaseWon(IMessage message)
    {
        AudioController.Play("phase_win");
        // currentPhaseIndex is read as a 1-based phase number here, so phase 1 maps to button 0.
        actionButtons[SceneSingleton<PhaseController>.Instance.currentPhaseIndex - 1].phaseIndicator.Win();
    }

    void OnMSPhaseLost(IMessage message)
    {
        AudioController.Play("phase_lose");
        actionButtons[SceneSingleton<PhaseController>.Instance.currentPhaseIndex - 1].phaseIndicator.Lose();
    }

    void OnMSPhaseClash(IMessage message)
    {
        actionButtons[SceneSingleton<PhaseController>.Instance.currentPhaseIndex - 1].phaseIndicator.Clash();
    }

    void OnMSPhaseNeutral(IMessage message)
    {
        actionButtons[SceneSingleton<PhaseController>.Instance.currentPhaseIndex - 1].phaseIndicator.Neutral();
    }


    #endregion

    #region ActionBar

    void Start()
    {
        // The bar starts 300 units below its origin and moves back only when a new turn begins.
        transform.localPosition = new Vector3(0, -300, 0);
    }

    // Action

    public void OverrideAction(ExitGames.Client.Photon.Hashtable ht)
    {
        // The event content must hold int values under "phaseIndex" and "action"; a missing key or
        // a value of another type makes the cast throw.
        int phaseIndex = (int)ht["phaseIndex"];
        MSAction action = (MSAction)((int)ht["action"]);
        OverrideAction(phaseIndex, action);
    }

    public void OverrideAction(int phaseIndex, MSAction action)
    {
        ActionButton[] buttons = ActionBar.Instance.actionButtons;
        // phaseIndex here is a 0-based button index. Out-of-range indexes and numbers that are not
        // MSAction members are dropped silently rather than thrown.
        if (buttons == null || phaseIndex < 0 || phaseIndex >= buttons.Length)
            return;
        if (!Enum.IsDefined(typeof(MSAction), action))
            return;
        buttons[phaseIndex].SetAction(action);
    }

    public void SubmitActions()
    {
        // Runs first so no slot is sent as None.
        SetDefaultActions();

        // The array is sized for three slots and filled from the buttons in slot order.
        MSAction[] actions = new MSAction[3];
        for (int i = 0; i < actionButtons.Length; i++)
        {
            actions[i] = actionButtons[i].action;
        }

        Singleton<PhotonService>.Instance.SetLocalPlayerActions(actions);

        PhaseController.Instance.BroadcastActionSubmitted();

        ActionSelector.Instance.Hide();

        // Other room types leave the bar open at this point; it is locked when
        // PlayerActionsLockedIn arrives.
        if (UserData.RoomType == MSRoomType.LiveVS)
        {
            Lock();
            waitLabel.gameObject.SetActive(true);
        }
    }

    private void SetDefaultActions()
    {
        foreach (ActionButton b in actionButtons)
        {
            // Only empty slots change. For example, slots holding A, None, B are sent as A,
            // Recover, B.
            if (b.action == MSAction.None)
                b.SetAction(MSAction.Recover);
        }
    }

    // Indicator

    public void Show()
    {
        gameObject.SetActive(true);
        // Show and Lock are opposite states: Show turns the touch collider off and raises the
        // parts, while Lock turns it on and lowers them.
        touchCollider.enabled = false;

        battleButton.DOLocalMoveY(0f, 0.3f);

        barTexture.DOLocalMoveY(0f, 0.4f);

        // Resetting each button sets its action back to None and enables it again for the new
        // turn.
        foreach (ActionButton b in actionButtons)
            b.Reset();

        buttonGrid.DOLocalMoveY(75f, 0.4f);
        phaseIndicatorGrid.DOLocalMoveY(75f, 0.4f);
    }

    public void Lock()
    {
        touchCollider.enabled = true;

        battleButton.DOLocalMoveY(-100f, 0.3f);

        barTexture.DOLocalMoveY(-120f, 0.3f);

        buttonGrid.DOLocalMoveY(85f, 0.3f);
        phaseIndicatorGrid.DOLocalMoveY(85f, 0.3f);
    }

    // Phase Indicator

    private void HandlePhase(int phase)
    {
        // Disable old button but keep its action
        if (phase >= 2)
        {
            // phase is 1-based. Phase 3 disables button 1, the previous phase's button, and marks
            // button 2 as current; phase 1 disables nothing.
            actionButtons[phase - 2].Disable();
        }

        // Set indicator
        actionButtons[phase - 1].phaseIndicator.CurrentPhase();
    }

    #endregion

    public void SetAction(int phase, MSAction action)
    {
        // phase is a 0-based button index here, as ActionSelector passes its currentPhaseIndex.
        actionButtons[phase].SetAction(action);
    }
}
