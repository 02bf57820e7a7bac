/*
 * Holds the current run's score and the player's currency, raising a static event whenever either
 * changes. Currency is read from PlayerPrefs on awake, defaulting to _startCurrencyAmount, and
 * written back by SaveCurrency, which also runs on every pause or resume. The best score lives
 * only in PlayerPrefs and changes through UpdateBestScore.
 */
using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class StatsManager : SingletonMB<StatsManager>
    {
        public static event Action<int> onScoreChanged;
        public static event Action<int> onCurrencyChanged;
        /// <summary>
        /// Set on each AddCurrency call so currency listeners can tell whether to skip a display
        /// update.
        /// </summary>
        public bool preventDisplayUpdate;

        [SerializeField]
        private int _startCurrencyAmount = 380;

        public int currentScore
        {
            get;
            private set;
        }

        public int bestScore
        {
            // Each read goes straight to PlayerPrefs; nothing is cached.
            get { return PlayerPrefs.GetInt("bestScore", 0); }
            private set { PlayerPrefs.SetInt("bestScore", value); }
        }

        public int currency
        {
            get;
            private set;
        }

        protected override void OnAwake()
        {
            currentScore = 0;
            currency = PlayerPrefs.GetInt("currency", _startCurrencyAmount);
        }

        public void SaveCurrency()
        {
            PlayerPrefs.SetInt("currency", currency);
            PlayerPrefs.Save();
        }

        public void ResetCurrentScore()
        {
            currentScore = 0;

            InvokeScoreEvent(0);
        }

        public void AddScore(int score = 1)
        {
            currentScore += score;

            InvokeScoreEvent(currentScore);
        }

        public void SetScore(int score)
        {
            currentScore = score;

            InvokeScoreEvent(currentScore);
        }

        public void AddCurrency(int amount = 1, bool shouldPreventUpdateDisplay = false)
        {
            // A zero amount returns without changing the flag or raising the event; a negative
            // amount subtracts.
            if (amount == 0)
            {
                return;
            }

            // The flag is set before the event fires so listeners see the value for this change.
            preventDisplayUpdate = shouldPreventUpdateDisplay;
            currency += amount;

            InvokeCurrencyEvent(currency);
        }

        public bool UpdateBestScore()
        {
            // Only a strictly higher score is stored, and it is written to PlayerPrefs without
            // calling Save.
            if (currentScore > bestScore)
            {
                bestScore = currentScore;
                return true;
            }

            return false;
        }

        private void InvokeScoreEvent(int newScore)
        {
            if (onScoreChanged != null)
            {
                onScoreChanged(newScore);
            }
        }

        private void InvokeCurrencyEvent(int newCurrency)
        {
            if (onCurrencyChanged != null)
            {
                onCurrencyChanged(newCurrency);
            }
        }

        /// <summary>
        /// Runs on both pause and resume, saving currency each time.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            SaveCurrency();
        }
    }
}
