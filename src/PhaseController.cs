/*
 * Runs the three phases of each battle turn for both bot rooms and live Photon rooms. A submission
 * resets the phase counter. Once both sides' actions are locked in, AdvancePhaseSequence
 * increments the counter and checks for a winner. It then either resolves an action pair for
 * phases 1 to 3 or starts a new turn at phase 4. Resolution runs ParseNextAction,
 * BroadcastStartPhase, StartPhase, the sigil display, CompareActions and one Sequence_ method, and
 * the end of that sequence calls AdvancePhaseSequence again. In live rooms only the master client
 * chooses actions and advances; the other client follows the events the master raises.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Photon;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using com.ootii.Messages;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhaseController : SceneSingleton<PhaseController>
{
    /// <summary>
    /// Zero between turns and 1 to 3 while a phase plays; reaching 4 starts the next turn. Phase n
    /// reads its actions from array slot n - 1.
    /// </summary>
    public int currentPhaseIndex;
    /// <summary>
    /// The attacker, defender and recoverer fields are set by each Sequence_ entry method before
    /// anything asynchronous starts, because the coroutine phases, OnHit and TurnEndDelay read
    /// these fields rather than parameters.
    /// </summary>
    public PlayerController attacker;
    public PlayerController defender;
    public PlayerController recoverer;
    public PlayerController player; // The user's avatar
    public PlayerController opponent; // The opponent's avatar
    /// <summary>
    /// Stays null both before a result and after a draw.
    /// </summary>
    public PlayerController winner; // The avatar who won the battle

    /// <summary>
    /// Read once in Start: Bot resolves every step locally, while LiveVS routes steps through
    /// Photon events.
    /// </summary>
    private MSRoomType roomType;
    /// <summary>
    /// Seen from this client: on the non-master client StartPhase swaps the payload slots, so
    /// playerAction always holds the local avatar's action.
    /// </summary>
    private MSAction playerAction;
    private MSAction opponentAction;

    /// <summary>
    /// Once set, CheckWinner returns early, so the first result is kept.
    /// </summary>
    public bool isGameOver;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable means a disabled controller reacts neither
    /// to Photon events nor to the lock-in message.
    /// </summary>
    private void OnEnable() {
        PhotonNetwork.OnEventCall += OnEventCall;
        MessageDispatcher.AddListener("PlayerActionsLockedIn", OnMSPlayerActionsLockedIn);
    }


    private void OnDisable() {
        PhotonNetwork.OnEventCall -= OnEventCall;
        MessageDispatcher.RemoveListener("PlayerActionsLockedIn", OnMSPlayerActionsLockedIn);        
    }


    /// <summary>
    /// Routes incoming Photon events by code. StartPhase is the only one with content, the
    /// Hashtable built in BroadcastStartPhase; codes not listed are ignored here.
    /// </summary>
    public void OnEventCall(byte eventCode, object content, int senderID) {
        if (eventCode == (byte) PhotonEvent.BeginPhases) { BeginPhases(); }        
        else if (eventCode == (byte) PhotonEvent.StartPhase) { StartPhase((Hashtable)content); } 
        else if (eventCode == (byte) PhotonEvent.BeginNewTurn) { BeginNewTurn(); } 
        else if (eventCode == (byte) PhotonEvent.SubmitActions) { ActionSubmitted(); }
        else if (eventCode == (byte) PhotonEvent.WonBattle) { WonBattle(); }
        else if (eventCode == (byte) PhotonEvent.LostBattle) { LostBattle(); }
    }


    /// <summary>
    /// Sent locally, either straight from BroadcastActionSubmitted in bot rooms or from
    /// ActionSubmitted once both live submissions are seen.
    /// </summary>
    private void OnMSPlayerActionsLockedIn(IMessage message) {
        BeginPhases();
    }

    // Use this for initialization
    void Start () {
        // roomType is cached here, so UserData.RoomType must be set before this component starts.
        winner = null;
        roomType = UserData.RoomType; // If local, ignore photon workflow
    }

    /// <summary>
    /// Must run before phases begin, since CheckWinner and every sequence dereference player and
    /// opponent.
    /// </summary>
    public void Init() {
        player = SceneSingleton<BattleSceneController>.Instance.player;
        opponent = SceneSingleton<BattleSceneController>.Instance.opponent;
        currentPhaseIndex = 0;
    }

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Resets the phase counter and signals that the local actions are final. Bot rooms lock in at
    /// once. Live rooms send the event to All, including this client, so each client can check
    /// whether both sides have submitted.
    /// </summary>
    public void BroadcastActionSubmitted() {
        currentPhaseIndex = 0;
        if (roomType == MSRoomType.Bot) {
            MessageDispatcher.SendMessage("PlayerActionsLockedIn");
        }
        else if (roomType == MSRoomType.LiveVS) {
            RaiseEventOptions eventOptions = new RaiseEventOptions {
                Receivers = ReceiverGroup.All
            };
            PhotonNetwork.RaiseEvent((byte) PhotonEvent.SubmitActions, null, true, eventOptions);
        }
    }

    /// <summary>
    /// Runs on every client for each SubmitActions event. The lock-in message goes out only once
    /// PhotonService reports both sides submitted, so the first of the two events only logs.
    /// </summary>
    private void ActionSubmitted() {
        Debug.Log("Received 1 action submission");
        if (Singleton<PhotonService>.Instance.PlayerHasSubmittedActions() &&
            Singleton<PhotonService>.Instance.OpponentHasSubmittedActions()) {
            Debug.Log("Received 2 action submissions");
            MessageDispatcher.SendMessage("PlayerActionsLockedIn");
        }
    }

    private void BroadcastBeginPhases() {
        if (PhotonNetwork.isMasterClient) {
            RaiseEventOptions eventOptions = new RaiseEventOptions {
                Receivers = ReceiverGroup.All
            };
            PhotonNetwork.RaiseEvent((byte) PhotonEvent.BeginPhases, null, true, eventOptions);
        }
    }

    /// <summary>
    /// In live rooms every client reaches this, but only the master starts the sequence; the other
    /// client waits for StartPhase events.
    /// </summary>
    private void BeginPhases() {
        if (roomType == MSRoomType.Bot) {
            Debug.Log("Beginning Phase 1 (Bots)");
            AdvancePhaseSequence();
        }
        else if (roomType == MSRoomType.LiveVS) {
            Debug.Log("Beginning Phase 1 (Live)");
            if (PhotonNetwork.isMasterClient) {
                AdvancePhaseSequence();
            }            
        }        
    }

    private void StopPhases() {
        SceneSingleton<BattleSceneController>.Instance.victoryPanel.Init(true);
    }

    /// <summary>
    /// The master guard is repeated here because this method is also reached from the end of every
    /// sequence, and sequences play on both clients.
    /// </summary>
    private void AdvancePhaseSequence() {
        if (roomType == MSRoomType.LiveVS && !PhotonNetwork.isMasterClient) {
            Debug.Log("Waiting for master client to advance phase sequence ...");
            return;
        }   

        // Example: after lock-in the index is 0, so the first call makes it 1 and plays phase 1.
        // The call after phase 3's sequence makes it 4, which starts a new turn.
        currentPhaseIndex++;
        Debug.Log("Phase Index : " + currentPhaseIndex);

        // Checking before the next phase means a knockout in phase 2 ends the battle without phase
        // 3 being played.
        CheckWinner();
        if (isGameOver) {
            BroadcastBattleEnded();
            return;
        }

        if (currentPhaseIndex == 1 || currentPhaseIndex == 2 || currentPhaseIndex == 3) {
            ParseNextAction();        
        } else {
            BroadcastBeginNewTurn();
        }        
    }

    /// <summary>
    /// Both avatars down is a draw with no winner.
    /// </summary>
    private void CheckWinner() {
        if (isGameOver) { 
            return;
        } else if (!player.isAlive && !opponent.isAlive) {
            isGameOver = true;
            winner = null; // Draw
        } else if (!player.isAlive) {
            isGameOver = true;
            winner = opponent;
        } else if (!opponent.isAlive) {
            isGameOver = true;
            winner = player;
        }        
    }

    /// <summary>
    /// A draw leaves winner null, which is not equal to player, so it takes the losing branch. In
    /// live rooms the master shows its own result and sends the opposite result to the other client
    /// only.
    /// </summary>
    private void BroadcastBattleEnded() {
        if (roomType == MSRoomType.Bot) {
            if (winner == player) {
                WonBattle();
            } else {
                LostBattle();
            }
        }
        else if (roomType == MSRoomType.LiveVS) {
            if (PhotonNetwork.isMasterClient) {
                if (winner == player) {
                    WonBattle();
                    RaiseEventOptions eventOptions = new RaiseEventOptions {
                        Receivers = ReceiverGroup.Others
                    };
                    PhotonNetwork.RaiseEvent((byte) PhotonEvent.LostBattle, null, true, eventOptions);
                } else {
                    LostBattle();
                    RaiseEventOptions eventOptions = new RaiseEventOptions {
                        Receivers = ReceiverGroup.Others
                    };
                    PhotonNetwork.RaiseEvent((byte) PhotonEvent.WonBattle, null, true, eventOptions);
                }
            }
        }
    }

    /// <summary>
    /// Both end paths mark the game over, send BattleEnded and open the victory panel, passing true
    /// for a win and false for a loss.
    /// </summary>
    private void WonBattle()
    {
        isGameOver = true;
        MessageDispatcher.SendMessage("BattleEnded");
        SceneSingleton<BattleSceneController>.Instance.victoryPanel.Init(true);
    }

    private void LostBattle()
    {
        isGameOver = true;
        MessageDispatcher.SendMessage("BattleEnded");
        SceneSingleton<BattleSceneController>.Instance.victoryPanel.Init(false);
    }

    /// <summary>
    /// Live rooms send to All, so the master's own handler also runs BeginNewTurn and both clients
    /// make the same call.
    /// </summary>
    private void BroadcastBeginNewTurn() {
        if (roomType == MSRoomType.Bot) {
            BeginNewTurn();
        }
        else if (roomType == MSRoomType.LiveVS) {
            RaiseEventOptions eventOptions = new RaiseEventOptions {
                Receivers = ReceiverGroup.All,
            };
            PhotonNetwork.RaiseEvent((byte) PhotonEvent.BeginNewTurn, null, true, eventOptions);
        }
    }

    private void BeginNewTurn() {
        MessageDispatcher.SendMessage("NewTurn");
    }
    
    /// <summary>
    /// Both actions start as None and are filled from the submitted arrays at slot
    /// currentPhaseIndex - 1, so phase 1 reads slot 0. An action the avatar cannot afford becomes
    /// Recover, and the action bar slot is overwritten to show it. In bot rooms PickNextMove
    /// chooses the opponent's move.
    /// </summary>
    private void ParseNextAction() {  
        playerAction = MSAction.None;
        opponentAction = MSAction.None;

        if (roomType == MSRoomType.Bot) {
            Debug.Log("Parsing actions for bot");
            playerAction = UserData.Actions[currentPhaseIndex - 1];
            if (!player.HasEnoughStamina(playerAction)) {
                Debug.Log("Player not enough stamina");
                playerAction = MSAction.Recover;
                SceneSingleton<ActionBar>.Instance.OverrideAction(currentPhaseIndex - 1, playerAction);
            }
            opponentAction = PickNextMove(opponent);
            BroadcastStartPhase();
        }
        else if (roomType == MSRoomType.LiveVS && PhotonNetwork.isMasterClient) {
            Debug.Log("Parsing actions for players");
            playerAction = Singleton<PhotonService>.Instance.GetPlayerActions()[currentPhaseIndex - 1];                       
            if (!player.HasEnoughStamina(playerAction)) {
                Debug.Log("Player not enough stamina");
                playerAction = MSAction.Recover;
                SceneSingleton<ActionBar>.Instance.OverrideAction(currentPhaseIndex - 1, playerAction);
            }
            // The master checks the remote side's stamina as well. It sends any replacement, with
            // its zero-based slot, to the other client only in an ActionOverride event.
            opponentAction = Singleton<PhotonService>.Instance.GetOpponentActions()[currentPhaseIndex - 1];
            if (!opponent.HasEnoughStamina(opponentAction)) {
                Debug.Log("Opponent not enough stamina");
                opponentAction = MSAction.Recover;
                Hashtable content = new Hashtable {
                    { "phaseIndex", currentPhaseIndex - 1 },
                    { "action", opponentAction }
                };
                RaiseEventOptions eventOptions = new RaiseEventOptions {
                    Receivers = ReceiverGroup.Others
                };
                PhotonNetwork.RaiseEvent((byte) PhotonEvent.ActionOverride, content, true, eventOptions);
            }
            BroadcastStartPhase(); // Only MasterClient broadcasts
        }        
    }

    /// <summary>
    /// Keys are from the master's side, so p1Action is the master's own action. Bot rooms skip the
    /// network and pass the same table straight to StartPhase.
    /// </summary>
    private void BroadcastStartPhase() {
        Hashtable content = new Hashtable {
            { "phaseIndex", currentPhaseIndex },
            { "p1Action", playerAction },
            { "p2Action", opponentAction }
        };

        if (roomType == MSRoomType.LiveVS) {
            RaiseEventOptions eventOptions = new RaiseEventOptions {
                Receivers = ReceiverGroup.All
            };
            PhotonNetwork.RaiseEvent((byte) PhotonEvent.StartPhase, content, true, eventOptions);
        } else if (roomType == MSRoomType.Bot) {
            StartPhase(content);
        }
    }

    /// <summary>
    /// Payload values are read back as int and cast to MSAction. The non-master client takes
    /// p2Action as its own, because the master wrote its own action as p1Action.
    /// </summary>
    private void StartPhase(Hashtable ht) {
        currentPhaseIndex = (int)ht["phaseIndex"];

        if (roomType == MSRoomType.Bot) {
            playerAction = (MSAction)(int)ht["p1Action"];
            opponentAction = (MSAction)(int)ht["p2Action"];
        } else if (roomType == MSRoomType.LiveVS) {
            if (PhotonNetwork.isMasterClient) {
                playerAction = (MSAction)(int)ht["p1Action"];
                opponentAction = (MSAction)(int)ht["p2Action"];
            } else {
                playerAction = (MSAction)(int)ht["p2Action"];
                opponentAction = (MSAction)(int)ht["p1Action"];
            }
        }

        // Recover is excluded here; recovering avatars call Recover() during their sequence
        // instead.
        if (playerAction != MSAction.Recover) {
            player.ModifyStamina(playerAction);
        }
        if (opponentAction != MSAction.Recover) {
            opponent.ModifyStamina(opponentAction);
        }       

        Debug.Log(string.Format("Start phase : Player({0}) vs Opponent({1})", playerAction, opponentAction));
        // The sigil panel shows both actions and, when done, calls OnSigilCompareComplete, which
        // is where the matching sequence starts.
        MessageDispatcher.SendMessage(this, "StartPhase", currentPhaseIndex, -1);
        SceneSingleton<SigilPanel>.Instance.Display(playerAction, opponentAction, OnSigilCompareComplete);
    }

    /// <summary>
    /// The bot's choice depends on stamina. At 3 or more it picks evenly from FastAttack, Defend
    /// and StrongAttack; from 2 up to 3, from FastAttack and Defend; from 1 up to 2, from Recover
    /// and Defend; below 1 it always recovers. Example: stamina 2 gives FastAttack or Defend at 50%
    /// each.
    /// </summary>
    private MSAction PickNextMove(PlayerController avatar) {

        if (avatar.stamina >= 3) {
            // Randomize from 3 choices
            MSAction[] choices = { MSAction.FastAttack, MSAction.Defend, MSAction.StrongAttack};
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to Length -
            // 1.
            return choices[Random.Range(0, choices.Length)];
        } else if (avatar.stamina >= 2) {
            // Randomize from 2 choices
            MSAction[] choices = { MSAction.FastAttack, MSAction.Defend };
            return choices[Random.Range(0, choices.Length)];
        } else if (avatar.stamina >= 1) {
            // Randomize from 2 choices
            MSAction[] choices = { MSAction.Recover, MSAction.Defend };
            return choices[Random.Range(0, choices.Length)];
        } else {
            // Recover
            return MSAction.Recover;
        }  
        
    }    

    private void OnSigilCompareComplete() {
        CompareActions();
    }

    /// <summary>
    /// Chooses one sequence for the action pair. FastAttack strikes before StrongAttack,
    /// StrongAttack hits a defender, and FastAttack into Defend gets a counter hit from the
    /// defender. Equal attacks clash, and an attack against Recover lands before or after the
    /// recovery depending on its speed. Mirrored cases swap player and opponent so the attacker or
    /// recoverer is always passed first.
    /// </summary>
    private void CompareActions() {

        if (playerAction == MSAction.FastAttack) {
            if (opponentAction == MSAction.Defend) {
                Sequence_FastAttackVsDefend(player, opponent);
            }
            else if (opponentAction == MSAction.FastAttack) {
                Sequence_Clash();
            }
            else if (opponentAction == MSAction.StrongAttack) {
                Sequence_FastAttack(player, opponent);
            }
            else if (opponentAction == MSAction.Recover) {
                Sequence_AttackBeforeRecover(player, opponent);
            }
        }

        else if (playerAction == MSAction.Defend) {
            if (opponentAction == MSAction.Defend) {
                Sequence_BothDefend();
            }
            else if (opponentAction == MSAction.FastAttack) {
                Sequence_FastAttackVsDefend(opponent, player);
            }
            else if (opponentAction == MSAction.StrongAttack) {
                Sequence_StrongAttack(opponent, player);
            }
            else if (opponentAction == MSAction.Recover) {
                Sequence_RecoverVsDefend(opponent, player);
            }
        }

        else if (playerAction == MSAction.StrongAttack) {
            if (opponentAction == MSAction.Defend) {
                Sequence_StrongAttack(player, opponent);
            }
            else if (opponentAction == MSAction.FastAttack) {
                Sequence_FastAttack(opponent, player);
            }
            else if (opponentAction == MSAction.StrongAttack) {
                Sequence_Clash();
            }
            else if (opponentAction == MSAction.Recover) {
                Sequence_RecoverBeforeAttack(player, opponent);
            }
        }

        else if (playerAction == MSAction.Recover) {
            if (opponentAction == MSAction.Defend) {
                Sequence_RecoverVsDefend(player, opponent);
            }
            else if (opponentAction == MSAction.FastAttack) {
                Sequence_AttackBeforeRecover(opponent, player);
            }
            else if (opponentAction == MSAction.StrongAttack) {
                Sequence_RecoverBeforeAttack(opponent, player);
            }
            else if (opponentAction == MSAction.Recover) {
                Sequence_BothRecover();
            }
        }

    }

    /* SEQUENCE: ATTACK BEFORE RECOVER */

    void Sequence_AttackBeforeRecover(PlayerController attacker, PlayerController defender) {
        this.attacker = attacker;
        this.defender = defender;     
        // The fast attack gets Sequence_AttackBeforeRecover_Phase1 as its completion callback
        // instead of OnTurnEnd, so the recovery plays after the hit and this chain advances the
        // phase.
        Sequence_FastAttack_Phase1(attacker, defender, Sequence_AttackBeforeRecover_Phase1);
    }

    void Sequence_AttackBeforeRecover_Phase1()
    {
        StartCoroutine(Sequence_AttackBeforeRecover_Phase2());
    }

    /// <summary>
    /// Here defender is the recovering side. The fist trail is switched off here because
    /// TurnEndDelay, which does it in other attacks, is not part of this chain.
    /// </summary>
    IEnumerator Sequence_AttackBeforeRecover_Phase2() {
        defender.Recover();
        yield return new WaitForSeconds(1f);
        attacker.SetFistTrailEmit(false);
        SceneSingleton<CutsceneManager>.Instance.Standby();
        AdvancePhaseSequence();
    }

    /* SEQUENCE: RECOVER BEFORE ATTACK */

    void Sequence_RecoverBeforeAttack(PlayerController attacker, PlayerController defender) {
        this.attacker = attacker;
        this.defender = defender;
        // The recovery plays first; the strong attack follows one second later and finishes
        // through OnTurnEnd.
        defender.Recover();
        StartCoroutine(Sequence_RecoverBeforeAttack_Phase1());
    }

    IEnumerator Sequence_RecoverBeforeAttack_Phase1() {        
        yield return new WaitForSeconds(1f);
        SceneSingleton<CutsceneManager>.Instance.Standby();
        Sequence_StrongAttack_Phase1(attacker, defender, OnTurnEnd);
    }

    /* SEQUENCE: RECOVER VS DEFEND */

    void Sequence_RecoverVsDefend(PlayerController recoverer, PlayerController defender) {
        this.recoverer = recoverer;
        this.defender = defender;
        StartCoroutine(Sequence_RecoverVsDefend_Phase1());
    }

    IEnumerator Sequence_RecoverVsDefend_Phase1() {
        recoverer.Recover();
        yield return new WaitForSeconds(1f);
        AdvancePhaseSequence();
    }

    /* SEQUENCE: CLASH */

    void Sequence_Clash() {
        // Both sides take ClashHit damage in the same step, so a double knockout can follow, and
        // CheckWinner then records a draw.
        StartCoroutine(Sequence_Clash_Phase1());        
    }

    IEnumerator Sequence_Clash_Phase1() {

        SceneSingleton<CutsceneManager>.Instance.PlayClash();

        // All Avatars Leap forward
        player.LeapToClash(1.25f);
        opponent.LeapToClash(1.25f);
        yield return new WaitForSeconds(0.25f);

        // Time Ramp Down
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0.1f, 0.1f).SetUpdate(true);
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, 0.1f).SetDelay(0.3f).SetUpdate(true);
        yield return new WaitForSeconds(0.1f);

        // Spawn Blood Spurt
        SceneSingleton<EffectSpawner>.Instance.SpawnClashPS();
                
        yield return new WaitForSeconds(0.1f);

        AudioController.Play("strong_attack");

        // Both players get hit
        RollDamage(player, opponent, "ClashHit");
        // Deaths from either roll are only acted on at the next AdvancePhaseSequence.
        RollDamage(opponent, player, "ClashHit");

        yield return new WaitForSeconds(1.4f);
        AdvancePhaseSequence();
    }

    /* SEQUENCE: BOTH DEFEND */

    void Sequence_BothDefend() {
        StartCoroutine(Sequence_BothDefend_Phase1());
    }

    IEnumerator Sequence_BothDefend_Phase1() {
        yield return new WaitForSeconds(0.8f);
        AdvancePhaseSequence();
    }

    /* SEQUENCE: FAST ATTACK VS DEFEND */

    void Sequence_FastAttackVsDefend(PlayerController attacker, PlayerController defender) {
        this.attacker = attacker;
        this.defender = defender;
        StartCoroutine(Sequence_FastAttackVsDefend_Phase1());
    }

    IEnumerator Sequence_FastAttackVsDefend_Phase1() {        

        // Play cutscene
        if (defender == player) {
            SceneSingleton<CutsceneManager>.Instance.PlayPlayerDefend();
        } else {
            SceneSingleton<CutsceneManager>.Instance.PlayOpponentDefend();
        }

        // Attacker leaps forward
        attacker.LeapToClash(2.25f);
        yield return new WaitForSeconds(0.25f);

        // Time Ramp Down
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0.1f, 0.1f).SetUpdate(true);
        DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1, 0.1f).SetDelay(0.3f).SetUpdate(true);

        // Defender blocks
        defender.Block();
        yield return new WaitForSeconds(0.1f);

        AudioController.Play("defend");

        // Sword Block FX
        SceneSingleton<EffectSpawner>.Instance.SpawnBlockParticle(defender);
        yield return new WaitForSeconds(0.1f);

        // Attacker takes counter damage               
        RollDamage(defender, attacker, "ClashHit");

        yield return new WaitForSeconds(1.4f);
        SceneSingleton<CutsceneManager>.Instance.Standby();
        AdvancePhaseSequence();
    }

    /* SEQUENCE: BOTH RECOVER */

    void Sequence_BothRecover() {
        StartCoroutine(Sequence_BothRecover_Phase1());
    }

    IEnumerator Sequence_BothRecover_Phase1() {
        // Neither avatar acts against the other; the one-second wait only lets the recovery play
        // before the phase advances.
        player.Recover();
        opponent.Recover();
        yield return new WaitForSeconds(1f);
        AdvancePhaseSequence();
    }

    /* SEQUENCE: ATTACK */

    void Sequence_Attack(PlayerController attacker, PlayerController defender, bool isStrong) {
        this.attacker = attacker;
        this.defender = defender;

        if (isStrong) {
            Sequence_StrongAttack_Phase1(attacker, defender, OnTurnEnd);
        } else {
            Sequence_FastAttack_Phase1(attacker, defender, OnTurnEnd);
        }        
    }    

    void Sequence_FastAttack(PlayerController attacker, PlayerController defender) {
        this.attacker = attacker;
        this.defender = defender;
        Sequence_FastAttack_Phase1(attacker, defender, OnTurnEnd);
    }

    /// <summary>
    /// Starts the fast attack, passing OnHit for the moment of impact and the given callback for
    /// completion. The fist trail shows on about half of fast attacks, while strong attacks always
    /// show it.
    /// </summary>
    void Sequence_FastAttack_Phase1(PlayerController attacker, PlayerController defender, System.Action OnAttackComplete) {
        attacker.FastAttack(defender, OnHit, OnAttackComplete);

        float rand = Random.value;
        bool willTrail = rand > 0.5f;

        if (willTrail) {
            attacker.SetFistTrailEmit(true);
        }        

        if (attacker == player) {
            SceneSingleton<CutsceneManager>.Instance.PlayPlayerCrit();
        } else if (attacker == opponent) {
            SceneSingleton<CutsceneManager>.Instance.PlayOpponentCrit();
        }
    }

    void Sequence_StrongAttack(PlayerController attacker, PlayerController defender) {
        this.attacker = attacker;
        this.defender = defender;
        Sequence_StrongAttack_Phase1(attacker, defender, OnTurnEnd);
    }

    void Sequence_StrongAttack_Phase1(PlayerController attacker, PlayerController defender, System.Action OnAttackComplete) {
        attacker.StrongAttack(defender, OnHit, OnAttackComplete);
        attacker.SetFistTrailEmit(true);

        if (attacker == player) {
            SceneSingleton<CutsceneManager>.Instance.PlayPlayerCrit();
        } else if (attacker == opponent) {
            SceneSingleton<CutsceneManager>.Instance.PlayOpponentCrit();
        }
    }

    /// <summary>
    /// Damage is a uniform roll between 75% and 100% of atk, times the ability's dmgCoefficient. A
    /// crit happens when an integer roll from 0 to 99 is below cc and multiplies damage by cd /
    /// 100. Then def is taken off as a percentage. Example: atk 100, coefficient 1, roll 80, no
    /// crit, def 20 gives 80 - 16 = 64. The result is rounded up and held between 1 and 9999, and
    /// bash abilities also drain the receiver's stamina by the attacker's bash.
    /// </summary>
    void RollDamage(PlayerController attacker, PlayerController receiver, string abilityId) {

        JObject ability = GameResources.GetAbilityObj(abilityId);
        float dmgCoefficient = ability.Value<float>("dmgCoefficient");
        bool canBash = ability.Value<bool>("canBash");

        float max = attacker.stats.atk;
        float min = attacker.stats.atk * 0.75f;
        float damageRoll = Random.Range(min, max) * dmgCoefficient;
        float dummyCritRoll = Random.Range(0, 100);
        if (dummyCritRoll < attacker.stats.cc) {
            damageRoll *= attacker.stats.cd / 100;
        }
        damageRoll -= (damageRoll * receiver.stats.def / 100);

        int finalDmg = Mathf.CeilToInt(damageRoll);
        if (finalDmg < 1) { finalDmg = 1; }
        else if (finalDmg > 9999) { finalDmg = 9999; }
        receiver.ModifyLife(-finalDmg);

        if (canBash && attacker.stats.bash > 0) {            
            receiver.ModifyStamina(-attacker.stats.bash);
        }

        SceneSingleton<DamageCounterSpawner>.Instance.Spawn(finalDmg);
    }

    /// <summary>
    /// Called by the attack with the ability id. It reads the attacker and defender fields, so
    /// those must be set before the attack starts.
    /// </summary>
    void OnHit(string abilityId) {

        JObject ability = GameResources.GetAbilityObj(abilityId);

        // Defender flinches
        defender.Flinch();

        // Roll damage rolling
        RollDamage(attacker, defender, abilityId);

        // Play Sound
        string sound = ability.Value<string>("sound");
        AudioController.Play(sound);

        // Play hit particle
        SceneSingleton<EffectSpawner>.Instance.SpawnHitStrike(attacker.gameObject, ability.Value<string>("hitParticle"));
    }    

    void OnTurnEnd() {        
        StartCoroutine(TurnEndDelay());
    }

    /// <summary>
    /// Crit cutscenes are dismissed before the pause, and Standby is called again after it. Setting
    /// the time scale to 1 here ends any slow motion before the next phase starts.
    /// </summary>
    IEnumerator TurnEndDelay() {

        if (SceneSingleton<CutsceneManager>.Instance.currentCutscene == SceneSingleton<CutsceneManager>.Instance.playerCrit ||
            SceneSingleton<CutsceneManager>.Instance.currentCutscene == SceneSingleton<CutsceneManager>.Instance.opponentCrit) {
            SceneSingleton<CutsceneManager>.Instance.Standby();
        }

        yield return new WaitForSeconds(0.5f);
        attacker.SetFistTrailEmit(false);
        Time.timeScale = 1f;
        SceneSingleton<CutsceneManager>.Instance.Standby();
        AdvancePhaseSequence();
    }    
}
