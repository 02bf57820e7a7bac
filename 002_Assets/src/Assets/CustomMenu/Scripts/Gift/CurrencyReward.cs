/*
 * Adds a fixed number of coins as a daily gift, whatever the step, then queues the coin popup
 * showing that amount.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "CurrencyReward", menuName = "Daily Reward/Currency Reward", order = 0)]
    public class CurrencyReward : DailyGiftReward
    {
        public int amount;

        public override void GiveReward(int step)
        {
            StatsManager.instance.AddCurrency(amount);
            CurrencyPopup popup = PopupView.GetPopup<CurrencyPopup>();
            // The amount is set before queuing, so the popup shows this reward's coins.
            popup.SetAmount(amount);
            PopupView.QueuePopup(popup);
        }
    }
}
