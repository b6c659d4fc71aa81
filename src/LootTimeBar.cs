/*
 * A 15-second countdown bar: Begin shows it full and starts the countdown, Update drains it each
 * frame, and when time runs out it broadcasts LootTimeOut once and stops. Hide stops and hides it,
 * and Awake calls Hide so the bar starts invisible.
 */
using UnityEngine;
using DG.Tweening;
using com.ootii.Messages;

public class LootTimeBar : MonoBehaviour
{
    public const float LootTime = 15f;

    public UIProgressBar timeBar;

    public bool isRunning = false;
    float _timeLeft = 0f;

    void Awake()
    {
        Hide();
    }

    public void Begin()
    {
        timeBar.alpha = 1f;

        isRunning = true;
        _timeLeft = LootTime;
    }

    public void Hide()
    {
        Stop();
        timeBar.alpha = 0f;
    }

    void Update()
    {
        if(isRunning)
        {
            _timeLeft -= Time.deltaTime;
            // The fill is the fraction of time left; after 6 seconds it is 9 / 15 = 0.6.
            timeBar.value = _timeLeft / LootTime;

            if(_timeLeft <= 0f)
            {
                TimerRanOut();
            }
        }
    }

    void TimerRanOut()
    {
        MessageDispatcher.SendMessage("LootTimeOut");
        // Stopping clears isRunning, so the timeout message is sent only once per Begin.
        Stop();
    }

    void Stop()
    {
        isRunning = false;
        _timeLeft = 0f;
    }
}
