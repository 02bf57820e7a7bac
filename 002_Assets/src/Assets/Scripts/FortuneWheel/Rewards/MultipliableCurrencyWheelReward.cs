/*
 * A currency reward that pays currencyAmount times multiplierAmount, counting a zero or negative
 * multiplier as 1. For example, 100 with 3 pays 300, and 100 with 0 pays 100.
 * MultipliedCurrencyWheel sets currencyAmount and firstMultiplierIndex at runtime.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName ="MultipliableCurrencyWheelReward", menuName = "Fortune Wheel/Multipliable Currency Reward", order = 1)]
    public class MultipliableCurrencyWheelReward : FortuneWheelReward
    {
        public int firstMultiplierIndex;
        public int currencyAmount;
        public int multiplierAmount;

        public int totalAmount
        {
            get {
                return currencyAmount * (multiplierAmount > 0 ? multiplierAmount : 1);
            }
        }

        public override void Claim()
        {
            base.Claim();
            StatsManager.instance.AddCurrency(totalAmount, false);
        }
    }
}
