using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Base wheel that tracks first and bonus spins. Subclasses decide which reward is picked.
    /// </summary>
    public abstract class FortuneWheel : ScriptableObject
    {
        public bool isFirstSpinDone { get; protected set; }
        public bool isBonusSpinDone { get; protected set; }

        /// <summary> Get all the rewards available in the wheel</summary>
        /// <returns> Return the rewards available</returns>
        public abstract IList<FortuneWheelReward> GetAvailableRewards();

        /// <summary> Spin the fortune wheel to get a random reward</summary>
        /// <returns> Return the picked reward</returns>
        public FortuneWheelReward Spin()
        {
            // If first spin is already done, this player get the bonus spin
            if (isFirstSpinDone)
            {
                // Every spin after the first counts as a bonus spin until Clear.
                isBonusSpinDone = true;
            }
            
            // Set first spin as done
            isFirstSpinDone = true;

            // The flags are set before OnSpin, so subclasses already see the bonus state of the
            // current spin.
            return OnSpin();
        }

        protected abstract FortuneWheelReward OnSpin();

        public virtual void Clear()
        {
            isFirstSpinDone = false;
            isBonusSpinDone = false;
        }
    }
}
