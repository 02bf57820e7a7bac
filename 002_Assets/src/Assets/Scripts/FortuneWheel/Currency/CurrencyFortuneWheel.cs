using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    // Wheel of Fortune with currency amount multiplier
    [CreateAssetMenu(fileName = "CurrencyFortuneWheel", menuName ="Fortune Wheel/Currency Fortune Wheel", order = 1)]
    public class CurrencyFortuneWheel : ScriptableObject
    {
        [SerializeField] protected int[] _currencyAmounts;
        [SerializeField] protected int[] _multipliers;
        [SerializeField] protected int _retryCount = 1; // number of retry allowed

        protected int _tryCount; // number of tries spinned

        /// <summary>
        /// True while tries ≤ _retryCount. With _retryCount 1, the first Spin returns true and the
        /// second returns false.
        /// </summary>
        public bool canRetry { get => _tryCount <= _retryCount; }

        // Call this method to initialize the fortune wheel, at start of game for example
        public virtual void Init()
        {

        }

        public virtual void Reset()
        {
            _tryCount = 0;
        }

        // Call this method when player spin the wheel
        // Returns true if player can retry
        public virtual bool Spin()
        {
            // The count is raised before the check, so the returned value already includes this
            // spin.
            _tryCount++;

            return canRetry;
        }
    }
}
