/*
 * Fills one row of the daily gift list: its day label, its reward amount and a look for upcoming,
 * ready, counting-down or already-taken. SetParameters receives the row's 1-based day, its reward,
 * the 1-based current reward day and the time left, and picks the state by comparing them. The
 * amount is kept in _currencyReward for GetCurrencyReward, and GetCoinPosition gives the coin
 * icon's position. A secret gun that has not yet been granted hides the amount, shows the secret
 * gun panel and sets the amount to zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGDailyGiftItem : DailyGiftItem
{
    [SerializeField]
    Image _dayBulletBackground;

    [SerializeField]
    Image _dailyGiftItemBackground;

    [SerializeField]
    Image _coinIcone;

    [SerializeField]
    GameObject _rewardAmount;

    [SerializeField]
    GameObject _rewardTakenIcon;

    [SerializeField]
    Color _pastColor;

    [SerializeField]
    Color _pastTextColor;

    [SerializeField]
    Color _notPastColor;

    [SerializeField]
    Color _notPastTextColor;

    [SerializeField]
    GameObject _secretGunObject;

    [SerializeField]
    LocalizedText _secretGunText;

    [SerializeField]
    Image _secretGunBackground;
    
    /// <summary>
    /// Zero until a currency or secret reward sets it; forced back to zero while a secret gun is
    /// still to be won.
    /// </summary>
    int _currencyReward = 0;

    public int GetCurrencyReward()
    {
        return _currencyReward;
    }

    public override void SetParameters(int day, DailyGiftReward reward, int currentDayReward, TimeSpan timeSpanUntilReward)
    {
        // Hidden by default; only the last branch of this method shows it.
        _secretGunObject.SetActive(false);

        SGSecretGiftReward secretReward = reward as SGSecretGiftReward;

        if (_dayText != null)
        {
            var format = LocalizationManager.instance.GetLocalizedString(_formatLocalizationId);

            _dayText.text = string.Format(format, day);
        }

        CurrencyReward currencyReward = null;

        if (_currencyText != null)
        {
            // The assignment inside the test keeps the cast result; a non-currency reward leaves
            // the text and amount unchanged.
            if ((currencyReward = reward as CurrencyReward) != null)
            {
                _currencyText.text = "+ " + currencyReward.amount.ToString();
                _currencyReward = currencyReward.amount;
            }
        }

        // Runs after the currency branch, so the secret reward's amount wins if both casts match.
        if (_currencyText != null)
        {
            if (secretReward != null)
            {
                _currencyText.text = "+ " + secretReward.amount.ToString();
                _currencyReward = secretReward.amount;
            }
        }

        // For example, with current day 3: day 4 is upcoming, day 3 is ready if no time is left,
        // or counting down if less than a day is left, and days 1–2 are taken.
        if (day > currentDayReward)
        {
            SetNotPastBackground();
            SetRewardNotReadyElements();
        }
        else if (day == currentDayReward && timeSpanUntilReward <= TimeSpan.Zero)
        {
            SetPastBackground();
            SetRewardReadyElements();
        }
        else if (day == currentDayReward && timeSpanUntilReward > TimeSpan.Zero && timeSpanUntilReward < TimeSpan.FromDays(1.0))
        {
            SetNotPastBackground();
            SetRewardNotReadyElements();
        }
        else
        {
            // Earlier days land here, and so does the current day when a day or more is left.
            SetPastBackground();
            SetRewardTakenElements();
        }
        
        // An unclaimed secret gun replaces the amount and the taken icon with the secret panel,
        // and counts no coins.
        if (secretReward != null && !secretReward.IsGunGiftRewarded())
        {
            _rewardAmount.SetActive(false);
            _rewardTakenIcon.SetActive(false);
            _secretGunObject.SetActive(true);
            _currencyReward = 0;
        }
    }

    /// <summary>
    /// Past and ready rows share these colours; the text colour also tints the secret gun panel.
    /// </summary>
    void SetPastBackground()
    {
        _dailyGiftItemBackground.color = _pastColor;
        _dayBulletBackground.color = _pastColor;
        _dayText.color = _pastTextColor;
        _currencyText.color = _pastTextColor;
        _secretGunBackground.color = _pastTextColor;
        _secretGunText.color = _pastTextColor;
    }

    void SetNotPastBackground()
    {
        _dailyGiftItemBackground.color = _notPastColor;
        _dayBulletBackground.color = _notPastColor;
        _dayText.color = _notPastTextColor;
        _currencyText.color = _notPastTextColor;
        _secretGunBackground.color = _notPastTextColor;
        _secretGunText.color = _notPastTextColor;
        
    }
    
    void SetRewardTakenElements()
    {
        _rewardAmount.SetActive(false);
        _rewardTakenIcon.SetActive(true);
    }
    
    void SetRewardReadyElements()
    {
        _rewardAmount.SetActive(true);
        _rewardTakenIcon.SetActive(false);
        
        // The coin tint follows the row's text colour for the state.
        _coinIcone.color = _pastTextColor;
    }
    
    void SetRewardNotReadyElements()
    {
        _rewardAmount.SetActive(true);
        _rewardTakenIcon.SetActive(false);
        
        _coinIcone.color = _notPastTextColor;
    }
    public Vector3 GetCoinPosition()
    {
        return _coinIcone.transform.position;
    }
}
