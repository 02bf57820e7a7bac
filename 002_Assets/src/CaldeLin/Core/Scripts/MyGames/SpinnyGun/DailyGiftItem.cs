using System;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A day of the daily gift's calendar.
    /// </summary>
    public class DailyGiftItem : MonoBehaviour
    {
        [SerializeField] protected Text _dayText;
        [SerializeField] protected Text _currencyText;
        [SerializeField] protected LocalizationKey _formatLocalizationId;

        /// <param name="day">The day of this item, from 1.</param>
        /// <param name="currentDayReward">The day of the reward on offer or next to come.</param>
        /// <param name="timeSpanUntilReward">Time left before that reward is due.</param>
        public virtual void SetParameters(int day, DailyGiftReward reward, int currentDayReward, TimeSpan timeSpanUntilReward)
        {
            // The item is today only when its day equals currentDayReward, so both must be counted
            // from 1. timeSpanUntilReward is left to overrides.
            SetParameters(day, reward, day == currentDayReward);
        }

        public virtual void SetParameters(int day, DailyGiftReward reward, bool isToday)
        {
            // The localized format gets the day as {0}.
            _dayText.text = string.Format(LocalizationManager.instance.GetLocalizedString(_formatLocalizationId), day);

            CurrencyReward currencyReward = reward as CurrencyReward;
            // A non-currency reward leaves _currencyText as it was.
            if (currencyReward != null)
            {
                _currencyText.text = currencyReward.amount.ToString();
            }
        }
    }
}
