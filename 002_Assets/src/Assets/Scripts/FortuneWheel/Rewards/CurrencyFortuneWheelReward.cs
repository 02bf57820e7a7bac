/*
 * A currency reward. Claim plays the base sound if one is set, then adds the fixed _amount to the
 * player's currency through StatsManager.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "CurrencyFortuneWheelReward", menuName = "Fortune Wheel/Currency Reward", order = 1)]
    public class CurrencyFortuneWheelReward : FortuneWheelReward
    {
        [SerializeField] protected int _amount;

        public int amount { get => _amount; }

        public override void Claim()
        {
            base.Claim();
            StatsManager.instance.AddCurrency(_amount, false);
        }
    }
}
