/*
 * Drives a fortune-wheel button's label, colour and badge from the wheel container's free-spin
 * state. When a spin is ready it shows a localized ready text; otherwise it shows an HH:MM:SS
 * countdown that a coroutine refreshes once a second. Container events, OnFocus, OnHide and
 * application pause each either go through Refresh or stop the timer. Three flags coordinate them:
 * _shouldTimerCoroutineBeActive keeps the loop running, _isTimerCoroutineActive stops a second
 * loop from starting, and _isFocused decides whether resuming the app restarts the countdown.
 * Start also passes the wheel container and a sibling daily gift to the local notification
 * manager.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGUnlimitedFortuneWheelButton : UnlimitedFortuneWheelButton
{
    [SerializeField]
    private Color _readyColor;

    [SerializeField]
    private Color _notReadyColor;

    [SerializeField]
    private LocalizationKey _readyKey;

    [SerializeField]
    private Image _iconBG;

    [SerializeField]
    private Text _text;

    /// <summary>
    /// Loop condition for TimerCoroutine. Refresh sets it true only when no free spin is available,
    /// so the loop ends on the first tick that finds one ready.
    /// </summary>
    private bool _shouldTimerCoroutineBeActive;


    /// <summary>
    /// OnHide and pause clear this as well as the loop's own end, since StopCoroutine skips the
    /// code after the loop.
    /// </summary>
    private bool _isTimerCoroutineActive;


    private Coroutine _timerCoroutine;

    private bool _isFocused = false;

    private void Start()
    {
        _fortuneWheelContainer.onRefreshed += (isFreeSpinAvailable) =>
        {
            Refresh(isFreeSpinAvailable);
        };

        _fortuneWheelContainer.onSpin += () =>
        {
            _shouldTimerCoroutineBeActive = true;
            // Shows the countdown at once after a spin; Refresh(false) also starts the timer if
            // none is running.
            Refresh(false);
        };

        _isFocused = true;
        Refresh(_fortuneWheelContainer.IsFreeSpinAvailable());

        LocalNotificationManager.SetDataShrinkingWheel(_fortuneWheelContainer);

        // Looks among all children of this button's parent, inactive ones included, for the daily
        // gift button.
        var dailyGift = transform.parent.GetComponentInChildren<SGDailyGiftButton>(true).GetDailyGiftReference();
        LocalNotificationManager.SetDataDailyGift(dailyGift);
    }

    protected override void OnEnable()
    {
        // Repeats the display half of Refresh but leaves _shouldTimerCoroutineBeActive as it is,
        // so a timer started here keeps looping only if an earlier call set that flag.
        if (!_fortuneWheelContainer.IsFreeSpinAvailable())
        {
            if (_badge != null)
            {
                _badge.SetActive(false);
            }

            _text.color = _notReadyColor;
            _iconBG.color = new Color(1,1,1,.5f);
            var remainingTime = _fortuneWheelContainer.GetRemainingTimeUntilNextFreeSpin();
            _text.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);

            if (!_isTimerCoroutineActive)
            {
                _timerCoroutine = StartCoroutine(TimerCoroutine());
            }
        }
        else
        {
            if (_badge != null)
            {
                _badge.SetActive(true);
            }

            _text.text = LocalizationManager.instance.GetLocalizedString(_readyKey);
            _text.color = _readyColor;
            _iconBG.color = new Color(1,1,1,0);
        }
    }

    private IEnumerator TimerCoroutine()
    {
        if (_isTimerCoroutineActive)
        {
            yield break;
        }

        // Set before the first Refresh, which runs synchronously inside StartCoroutine, so that
        // nested Refresh sees the flag and starts no second loop.
        _isTimerCoroutineActive = true;

        while (_shouldTimerCoroutineBeActive)
        {
            Refresh(_fortuneWheelContainer.IsFreeSpinAvailable());
            yield return new WaitForSeconds(1);
        }

        _isTimerCoroutineActive = false;
    }

    private void Refresh(bool isFreeSpinAvailable)
    {
        _shouldTimerCoroutineBeActive = !isFreeSpinAvailable;
        if (isFreeSpinAvailable)
        {
            _text.text = LocalizationManager.instance.GetLocalizedString(_readyKey);
            _text.color = _readyColor;
            _iconBG.color = new Color(1,1,1,0);

            if (_badge != null)
            {
                _badge.SetActive(true);
            }
        }
        else
        {
            _text.color = _notReadyColor;
            _iconBG.color = new Color(1,1,1,.5f);
            var remainingTime = _fortuneWheelContainer.GetRemainingTimeUntilNextFreeSpin();
            _text.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);

            if (_badge != null)
            {
                _badge.SetActive(false);
            }

            if (!_isTimerCoroutineActive)
            {
                _timerCoroutine = StartCoroutine(TimerCoroutine());
            }
        }
    }

    public void OnFocus()
    {
        _shouldTimerCoroutineBeActive = !_fortuneWheelContainer.IsFreeSpinAvailable();
        Refresh(_fortuneWheelContainer.IsFreeSpinAvailable());
        _isFocused = true;
    }

    public void OnHide()
    {
        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
        }
        _shouldTimerCoroutineBeActive = false;
        _isTimerCoroutineActive = false;
        _isFocused = false;
    }

    public void OnApplicationPause(bool pause)
    {
        if (!pause && _isFocused)
        {
            _shouldTimerCoroutineBeActive = !_fortuneWheelContainer.IsFreeSpinAvailable();
            Refresh(_fortuneWheelContainer.IsFreeSpinAvailable());
        }
        else if (pause)
        {
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
            }
            _shouldTimerCoroutineBeActive = false;
            _isTimerCoroutineActive = false;
        }
    }
}
