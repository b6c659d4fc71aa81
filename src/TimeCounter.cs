/*
 * Round timer that slides into view on "NewTurn", counts down from RoundTime and slides out again
 * on "PlayerActionsLockedIn" or "BattleEnded". Each frame while running, it updates the label and
 * bar and plays a countdown sound once. It sends "TimeOut" when the time reaches zero.
 */
using UnityEngine;
using com.ootii.Messages;
using DG.Tweening;

public class TimeCounter :MonoBehaviour {
    public const float RoundTime = 20f;

    public UIProgressBar timeBar;
    public UILabel timeLabel;

    public bool isRunning;

    private float _timeLeft;

    private bool hasPlayedCountdownAudio;

    void OnEnable() {
        MessageDispatcher.AddListener("NewTurn", OnMSBeginNewTurn);
        MessageDispatcher.AddListener("PlayerActionsLockedIn", OnMSExecuteTurn);
        MessageDispatcher.AddListener("BattleEnded", OnMSBattleEnded);
    }

    void OnDisable() {
        MessageDispatcher.RemoveListener("NewTurn", OnMSBeginNewTurn);
        MessageDispatcher.RemoveListener("PlayerActionsLockedIn", OnMSExecuteTurn);
        MessageDispatcher.RemoveListener("BattleEnded", OnMSBattleEnded);
    }

    void OnMSBeginNewTurn(IMessage message) {
        Begin();
    }

    void OnMSExecuteTurn(IMessage message) {
        Hide();
    }

    void OnMSBattleEnded(IMessage message) {
        Hide();
    }

    void Start() {
        // Sets the bar sprite width to UIDisplaySize.width minus 426, then starts off-screen.
        timeBar.GetComponent<UISprite>().width = (int)(UIDisplaySize.width - 426f);
        Hide();
    }

    void Begin() {
        hasPlayedCountdownAudio = false;
        transform.DOLocalMoveY(0, 0.3f);

        isRunning = true;
        _timeLeft = RoundTime;
        // Flips the label once right away and then once every second, until CancelInvoke in Stop.
        InvokeRepeating("animateTimeFlip", 0f, 1f);
    }

    void Hide() {
        Stop();
        transform.DOLocalMoveY(-100f, 0.3f);
    }

    void animateTimeFlip() {
        timeLabel.transform.localScale = new Vector3(1, 0, 1);
        timeLabel.transform.DOScaleY(1, 0.1f);
    }

    void Update() {
        if (isRunning) {
            // This check runs before the decrement, so the sound starts on the first frame that
            // begins at 10 seconds or less.
            if (_timeLeft <= 10 && !hasPlayedCountdownAudio) {
                hasPlayedCountdownAudio = true;
                AudioController.Play("countdown");
            }

            _timeLeft -= Time.deltaTime;
            // Rounds up, so 12.3 seconds left shows "13" while the bar shows 12.3 / 20 = 0.615.
            timeLabel.text = string.Format("{0}", Mathf.CeilToInt(_timeLeft));
            timeBar.value = _timeLeft / RoundTime;

            if (_timeLeft <= 0) {
                TimerRanOut();
            }
        }
    }

    void TimerRanOut() {
        MessageDispatcher.SendMessage("TimeOut");

        Stop();
    }

    void Stop() {
        // Cancels every pending Invoke on this component, which stops the label flip.
        CancelInvoke();

        isRunning = false;
        _timeLeft = 0;

        AudioController.Stop("countdown");
    }
}
