/*
 * Gates spins of a wrapped FortuneWheel behind a saved cooldown or a rewarded-ad ticket. Refresh
 * sets _isFreeSpinAvailable to true when a ticket is held, when no next-spin time is stored, or
 * when the stored UTC time has passed, and then raises onRefreshed. Spin trusts the flag cached by
 * the last Refresh, so IsFreeSpinAvailable or Refresh must run first. Spin uses up the ticket,
 * stores the next time when the interval is positive, raises onSpin and then delegates to the
 * wheel.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    // This class is a container of Fortune Wheel Instance
    [CreateAssetMenu(fileName = "UnlimitedFortuneWheelContainer", menuName = "Fortune Wheel/Unlimited Fortune Wheel Container", order = 1)]
    
    public class UnlimitedFortuneWheelContainer : ScriptableObject
    {
        [SerializeField] private FortuneWheel _fortuneWheel;
        [SerializeField, Tooltip("Interval in minutes before a free spin is available (smaller than 0 is none).")]
        private int _freeSpinInterval;

        private TimestampPref _nextFreeSpin = new TimestampPref("nextFreeSpin");
        private TogglePref _rewardedAdTicket = new TogglePref("fortuneWheelContainerRewardedAd", false);

        private bool _isFreeSpinAvailable;

        public FortuneWheel wheel { get => _fortuneWheel; }

        public event Action<bool> onRefreshed;
        public event Action onSpin;

        public bool IsFreeSpinAvailable()
        {
            Refresh();
            return _isFreeSpinAvailable;
        }

        public void Refresh()
        {
            // A held ticket overrides the timer and skips the time check.
            if (_rewardedAdTicket.value)
            {
                _isFreeSpinAvailable = true;
                if (onRefreshed != null) { onRefreshed(_isFreeSpinAvailable); } //Call OnRefreshed event
                return;
            }

            DateTime nextFreeSpinTime;
            if (_nextFreeSpin.GetTime(out nextFreeSpinTime))
            {
                DateTime now = DateTime.UtcNow;
                _isFreeSpinAvailable = now >= nextFreeSpinTime;
            }
            else
            {
                // With no stored time, for example before any spin with a positive interval, a
                // spin is always available.
                _isFreeSpinAvailable = true;
            }
            if (onRefreshed != null) { onRefreshed(_isFreeSpinAvailable); }    //Call OnRefreshed event
        }

        public bool WatchRewardedVideo(Action<bool> onComplete)
        {
            return AdsManager.instance.ShowRewardedVideo((result) =>
            {
                // Grant a spin ticket once the rewarded video has been watched to the end
                if (result) { _rewardedAdTicket.Set(true, true); }
                Refresh();
                if (onComplete != null) onComplete(result);
            });
        }

        public FortuneWheelReward Spin()
        {
            // The flag comes from the last Refresh and is not recalculated here.
            if (!_isFreeSpinAvailable)
            {
                UnityEngine.Debug.LogError("Cannot spin. Please check 'IsSpinAvailable' before calling this function.");
                return null;
            }

            if (_rewardedAdTicket.value)
            {
                // The ticket is used up even when the timer alone would have allowed the spin.
                _rewardedAdTicket.Set(false, true);
            }

            // An interval of 0 or less stores no cooldown. Example: 30 stores a time 30 minutes
            // from now, in UTC.
            if (_freeSpinInterval > 0)
            {
                _nextFreeSpin.SetTime(DateTime.UtcNow.AddMinutes(_freeSpinInterval), false);
            }

            if (onSpin != null) { onSpin(); }

            return _fortuneWheel.Spin();
        }

        public TimeSpan GetRemainingTimeUntilNextFreeSpin()
        {
            DateTime nextFreeSpinTime;
            if (_nextFreeSpin.GetTime(out nextFreeSpinTime))
            {
                // The result is negative once the stored time has passed. It is TimeSpan.Zero when
                // no time is stored.
                return nextFreeSpinTime - DateTime.UtcNow;
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// The Conditional attributes remove calls outside the editor and development builds. This
        /// stores a time one interval in the past, so the next Refresh reports a spin as available.
        /// </summary>
        [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public void DebugSetWheelAvailable() { _nextFreeSpin.SetTime(DateTime.UtcNow.AddMinutes(-_freeSpinInterval), false); }
    }
}
