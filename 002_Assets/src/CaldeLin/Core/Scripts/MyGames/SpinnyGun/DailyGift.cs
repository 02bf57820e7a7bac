using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The daily gift calendar: one reward a day, a step further each day the player comes back in time.
    /// A reward is due a day after the last one was claimed; missing a whole day starts the calendar over,
    /// and so does claiming its last step. Everything is kept in PlayerPrefs.
    /// </summary>
    [CreateAssetMenu(fileName = "DailyGift", menuName = "Daily Reward/Daily Gift", order = 0)]
    public class DailyGift : ScriptableObject
    {
        private const string STEP_KEY = "dailyGiftStep";

        public DailyGiftReward[] dailyGiftRewards;

        /// <summary>UTC time from which the next reward is due; unset until the first claim.</summary>
        private TimestampPref _nextReward = new TimestampPref("dailyGiftNextReward");
        private TogglePref _hasReward = new TogglePref("dailyGiftHasReward", false);
        private TogglePref _firstSession = new TogglePref("dailyGiftFirstSession", true);

        /// <summary>
        /// The step of the reward on offer, or of the last one claimed.
        /// </summary>
        public int currentStep
        {
            // 0 until a step was stored.
            get { return PlayerPrefs.GetInt(STEP_KEY, 0); }
            private set { PlayerPrefs.SetInt(STEP_KEY, value); }
        }

        /// <summary>
        /// The step of the reward on offer, or else of the next one to come.
        /// </summary>
        public int GetCurrentRewardStep()
        {
            return HasReward() ? currentStep : GetNextStep();
        }

        public TimeSpan GetTimeSpanUntilNextReward()
        {
            DateTime nextReward;
            if (_nextReward.GetTime(out nextReward))
            {
                // Negative once the reward is due.
                return nextReward - DateTime.UtcNow;
            }

            // Before the first claim this gives 0, so GetDaysSinceLastSession returns 1.
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Whole days since the last claim: 0 until the next reward is due, 1 on the day it is due, 2 or more when days were missed.
        /// </summary>
        public int GetDaysSinceLastSession()
        {
            TimeSpan late = -GetTimeSpanUntilNextReward();
            // For example, due in 3 h gives 0. Due 5 h ago gives 1. Due 30 h ago gives 2, a whole
            // day missed.
            return late < TimeSpan.Zero ? 0 : (int)late.TotalDays + 1;
        }

        /// <summary>
        /// Whether a reward is on offer, waiting to be claimed.
        /// </summary>
        public bool HasReward()
        {
            return _hasReward.value;
        }

        public void HasReward(bool hasReward)
        {
            _hasReward.Set(hasReward, false);
        }

        public bool IsFirstSession()
        {
            return _firstSession.value;
        }

        public void EndFirstSession()
        {
            _firstSession.Set(false, false);
        }

        /// <summary>
        /// Offers the reward of the next step.
        /// </summary>
        public void EnableDailyGift()
        {
            // The next step is computed from the last claimed one before being overwritten.
            currentStep = GetNextStep();
            HasReward(true);
        }

        /// <summary>
        /// Keeps the reward on offer without offering another; it goes back to the first step once a whole day was missed.
        /// </summary>
        public void RegularUpdateDailyGift()
        {
            if (HasReward() && GetDaysSinceLastSession() >= 2)
            {
                // The reward stays on offer, but at the first step.
                currentStep = 0;
            }
        }

        /// <summary>
        /// Gives the reward on offer; the next one is due a day later.
        /// </summary>
        public void GiveReward()
        {
            if (!HasReward())
            {
                return;
            }

            // Read before anything else, since it picks the reward given.
            int step = currentStep;
            // The offer is cleared before the reward is granted, so any further call returns
            // early.
            HasReward(false);
            _nextReward.SetTime(DateTime.UtcNow.AddDays(1), true);
            // step stays below the array length because GetNextStep wraps with %.
            dailyGiftRewards[step].GiveReward(step);
        }

        private int GetNextStep()
        {
            DateTime nextReward;
            // No claim yet, or a whole day missed: start at the first step.
            if (!_nextReward.GetTime(out nextReward) || GetDaysSinceLastSession() >= 2)
            {
                return 0;
            }

            // For example, with 7 rewards, step 6 wraps to 0, so claiming the last step starts
            // over.
            return (currentStep + 1) % dailyGiftRewards.Length;
        }
    }
}
