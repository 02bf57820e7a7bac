/*
 * Button for an unlimited fortune wheel that announces a click through a static event carrying its
 * wheel container, and shows a badge while a free spin is available. When no free spin is ready on
 * enable, it schedules a single recheck for when the next one should be available.
 */
using System;
using System.Collections;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class UnlimitedFortuneWheelButton : ButtonController
    {
        /// <summary>
        /// Static, so a single subscriber hears clicks from every button of this type.
        /// </summary>
        public static event Action<UnlimitedFortuneWheelContainer> onFortuneWheelButtonPressed;

        [SerializeField]
        protected UnlimitedFortuneWheelContainer _fortuneWheelContainer;

        [SerializeField]
        protected GameObject _badge;

        protected override void Awake()
        {
            base.Awake();

            // The handler checks for subscribers at click time, so clicks before any subscription
            // do nothing.
            _button.onClick.AddListener(() =>
            {
                if (onFortuneWheelButtonPressed != null)
                {
                    onFortuneWheelButtonPressed(_fortuneWheelContainer);
                }
            });
        }

        protected virtual void OnEnable()
        {
            if (_badge != null)
            {
                bool freeSpinAvailable = _fortuneWheelContainer.IsFreeSpinAvailable();
                _badge.SetActive(freeSpinAvailable);

                if (!freeSpinAvailable)
                {
                    var remainingTime = _fortuneWheelContainer.GetRemainingTimeUntilNextFreeSpin();
                    // The remaining time is truncated to whole seconds and one is added on wait:
                    // 90.7 seconds left gives 90, then a 91 second wait in real time, unaffected
                    // by time scale.
                    StartCoroutine(DelayedRefresh((int)remainingTime.TotalSeconds));
                }
            }
        }

        protected virtual IEnumerator DelayedRefresh(float delay)
        {
            yield return new WaitForSecondsRealtime(delay + 1);
            // Checks only once; if a free spin is still not available the badge stays off until
            // the next OnEnable.
            _badge.SetActive(_fortuneWheelContainer.IsFreeSpinAvailable());
        }
    }
}
