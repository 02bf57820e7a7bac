/*
 * A two-stage wheel. The first spin picks from the currency rewards. The bonus spin picks from the
 * multiplier rewards and copies the first result's currencyAmount onto the chosen reward, so its
 * totalAmount is the multiplied payout. Clear must run before the first spin, because it builds
 * the combined array that GetAvailableRewards returns.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName="MultipliedCurrencyWheel", menuName="Fortune Wheel/Multiplied Currency Wheel", order = 1)]
    public class MultipliedCurrencyWheel : FortuneWheel
    {
        protected FortuneWheelReward[] _rewards;
        [SerializeField] protected MultipliableCurrencyWheelReward[] _currencyRewards;
        [SerializeField] protected MultipliableCurrencyWheelReward[] _multiplierRewards;
        protected MultipliableCurrencyWheelReward _lastReward;

        public override void Clear()
        {
            base.Clear();

            // The combined array is built only on the first Clear. Later calls reset only the spin
            // flags and the last reward.
            if (_rewards == null)
            {
                // Put all rewards together
                _rewards = new FortuneWheelReward[_currencyRewards.Length + _multiplierRewards.Length];

                for (int i = 0; i < _currencyRewards.Length; ++i)
                {
                    // Each currency reward records where the multipliers start in _rewards. For
                    // example, with 4 currency rewards that index is 4.
                    _currencyRewards[i].firstMultiplierIndex = _currencyRewards.Length;
                    _rewards[i] = _currencyRewards[i];
                }

                for (int i = 0; i < _multiplierRewards.Length; ++i)
                {
                    _rewards[_currencyRewards.Length + i] = _multiplierRewards[i];
                }
            }

            _lastReward = null;
        }

        public override IList<FortuneWheelReward> GetAvailableRewards()
        {
            return _rewards;
        }

        protected override FortuneWheelReward OnSpin()
        {
            // The base Spin sets isBonusSpinDone before calling OnSpin, so the second Spin after a
            // Clear takes the else branch.
            if (!isBonusSpinDone)
            {
                MultipliableCurrencyWheelReward reward = RandomPicker.Pick(_currencyRewards);
                _lastReward = reward;
                return reward;
            }
            else
            {
                MultipliableCurrencyWheelReward reward = RandomPicker.Pick(_multiplierRewards);

                // The amount is written onto the picked reward asset itself and stays there for
                // later spins.
                reward.currencyAmount = _lastReward.currencyAmount;

                return reward;
            }
        }
    }
}
