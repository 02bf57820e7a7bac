/*
 * Drives the daily gift button: it shows either a ready label or a countdown, and on Start it may
 * open the gift popup or a premium offer. UpdateText reads the days since the last session from
 * the inherited _dailyGift, then either enables or refreshes the gift, or clears a stale unclaimed
 * reward. Start uses two PlayerPrefs keys to show the premium popup at most once per window: a
 * deadline at the next 9 AM local time, and a flag that is reset whenever that deadline passes.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using UnityEngine.UI;

public class SGDailyGiftButton : DailyGiftButton<SGDailyGiftPopup>
{
    /// <summary>
    /// Deadline stored as whole seconds since the Unix epoch in UTC; once it passes, the flag is
    /// reset and a new deadline is set.
    /// </summary>
    const string NEXT_FIRST_DAILY_SESSION = "nextDay";
    /// <summary>
    /// Non-zero once the premium offer has been handled since the last deadline.
    /// </summary>
    const string VIP_OFFER_POPUP_FLAG = "vipOfferFlag";

    [SerializeField]
    LocalizedText _text;

    [SerializeField]
    LocalizationKey _readyKey;

    [SerializeField]
    Image _icon;

    [SerializeField]
    Color _readyColor;

    [SerializeField]
    Color _notReadyColor;

    [SerializeField]
    GameObject _pastille;

    Animator _animator;

    /// <summary>
    /// Used to turn DateTime values into int seconds for PlayerPrefs.SetInt.
    /// </summary>
    readonly System.DateTime EPOCH = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

    /// <summary>
    /// Makes a second Start on this instance skip the premium-offer check.
    /// </summary>
    bool _hasCheckedNumberOfDailySession = false;

    public void UpdateText()
    {
        int daysSinceLastSession = _dailyGift.GetDaysSinceLastSession();

        // A day or more since the last session means a gift is due: enable it if none is pending,
        // otherwise only refresh the pending one.
        if (daysSinceLastSession >= 1)
        {
            if (!_dailyGift.HasReward())
            {
                _dailyGift.EnableDailyGift();
            }
            else
            {
                // prevents giving an additional daily gift
                _dailyGift.RegularUpdateDailyGift();
            }

            _text.text = LocalizationManager.instance.GetLocalizedString(_readyKey);
            _text.color = _readyColor;
            _icon.color = _readyColor;
            _pastille.SetActive(true);
        }
        else
        {
            var timeSpan = _dailyGift.GetTimeSpanUntilNextReward();

            _dailyGift.HasReward(false);//if an anterior gift is not claimed it won't appear anymore

            // TimeSpan.Hours drops whole days, so 1 day 2 h 3 min 4 s displays as 02:03:04.
            _text.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            _text.color = _notReadyColor;
            _icon.color = _notReadyColor;
            _pastille.SetActive(false);
        }
    }

    protected override void Start()
    {
        // Read before base.Start, so the check below sees the state from before the base start
        // logic runs.
        bool firstTime = _dailyGift.IsFirstSession();

        base.Start();
        if (!firstTime && _dailyGift.HasReward() && !SGVipItem.shouldReceiveSubscriptionReward)
        {
            ShowPopup();
        }

        if(_hasCheckedNumberOfDailySession)
            return;
        
        _hasCheckedNumberOfDailySession = true;

        int nowSeconds = (int)(System.DateTime.UtcNow - EPOCH).TotalSeconds;
        int nextFirstDailySession = PlayerPrefs.GetInt(NEXT_FIRST_DAILY_SESSION, 0);

        // The first run has no stored key, so the default 0 always passes and sets the first
        // deadline.
        if (nowSeconds >= nextFirstDailySession)
        {
            System.DateTime date = System.DateTime.Now;
            // 9:00 today plus one day: at 01:00 on day D the deadline is 09:00 on D+1, not 09:00
            // on D.
            System.DateTime tomorrowNineAMLocalTime = new System.DateTime(date.Year, date.Month, date.Day, 9, 0, 0).AddDays(1);

            PlayerPrefs.SetInt(NEXT_FIRST_DAILY_SESSION, (int)(tomorrowNineAMLocalTime.ToUniversalTime() - EPOCH).TotalSeconds);
            PlayerPrefs.SetInt(VIP_OFFER_POPUP_FLAG, 0);
        }
        else
        {
            bool vipPopupHasBeenDisplayed = PlayerPrefs.GetInt(VIP_OFFER_POPUP_FLAG, 0) != 0;

            if (vipPopupHasBeenDisplayed)
            {
                return;
            }

            // The flag is set even for subscribers, so they are not checked again until the next
            // deadline.
            if (_dailyGift.GetDaysSinceLastSession() < 1)
            {
                PlayerPrefs.SetInt(VIP_OFFER_POPUP_FLAG, 1);

                if (!SGVipItem.isSubscribed)
                {
                    PopupView.ShowPopup<SGPremiumPopup>();
                }
            }
        }
    }

    public DailyGift GetDailyGiftReference()
    {
        return _dailyGift;
    }
}
