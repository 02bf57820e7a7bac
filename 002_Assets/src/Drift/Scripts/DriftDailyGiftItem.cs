/*
 * Drift daily gift row: after the base setup, it tints the day bullet on today's row. For a secret
 * reward, it shows the secret object instead of the currency text.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class DriftDailyGiftItem : DailyGiftItem
{
    [SerializeField]
    Image _dayBulletBackground;

    [SerializeField]
    GameObject _secretBallz;

    [SerializeField]
    Color _todayColor = Color.green;

    public override void SetParameters(int day, DailyGiftReward reward, bool isToday)
    {
        base.SetParameters(day, reward, isToday);
        
        if (isToday)
            _dayBulletBackground.color = _todayColor;

        SGSecretGiftReward secretReward = reward as SGSecretGiftReward;

        if (secretReward != null)
        {
            _secretBallz.SetActive(true);
            _currencyText.gameObject.SetActive(false);
        }
    }
}
