using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// What happens around a game over: the save-me offer (continue the run for a rewarded video, before a countdown
    /// ends), the ad the game-over screen goes with, and the number of game overs, kept in the prefs.
    /// </summary>
    public class GameOverManager : SingletonMB<GameOverManager>
    {
        /// <summary>
        /// The prefs key of the stored count. Renaming it starts the count again from 0.
        /// </summary>
        private const string NUMBER_OF_GAME_OVERS_KEY = "NumberOfGameOvers";

        #region Fields
        [SerializeField][Tooltip("Whether a run may be continued for a rewarded video.")]
        private bool _isSaveMeEnabled = true;
        [SerializeField][Tooltip("Seconds the save-me offer waits for the player (not slowed by the game's pause).")]
        private float _saveMeDuration = 5f;
        [SerializeField][Tooltip("Shown while the save-me offer waits; its buttons call WatchVideoToContinue and SkipSaveMe.")]
        private GameObject _saveMePanel;
        [SerializeField][Tooltip("Shows the seconds left to accept the save-me offer.")]
        private Text _saveMeTimerText;
        /// <summary>
        /// Picked in turn, per game over of the session. With the default three, the 1st, 4th and
        /// 7th game overs get Interstitial.
        /// </summary>
        [SerializeField][Tooltip("The ad of each game over of a session, in turn.")]
        private GameOverAd[] _gameOverAds = { GameOverAd.Interstitial, GameOverAd.ONLY_REWARDED, GameOverAd.ONLY_CROSS_PROMO };

        private int _sessionGameOvers;
        private Action _onSave;
        private Action _onEnd;
        private Coroutine _saveMeTimer;
        #endregion // Fields

        /// <summary>
        /// The ad that goes with the last game over.
        /// </summary>
        public GameOverAd lastAd;
        /// <summary>
        /// True from StartSaveMeTimer until EndSaveMe. Meanwhile ShouldSaveMe refuses a second
        /// offer.
        /// </summary>
        public bool isDisplayingSaveMe;

        #region Methods
        protected override void OnAwake()
        {
            // Hidden until an offer starts, whatever its state in the scene.
            _saveMePanel.SetActive(false);
        }

        public static int GetNumberOfGameOvers()
        {
            // 0 until the first game over is recorded.
            return PlayerPrefs.GetInt(NUMBER_OF_GAME_OVERS_KEY, 0);
        }

        /// <summary>
        /// Records one more game over after the count already recorded.
        /// </summary>
        public static void AddGameOver(int count)
        {
            // Stores count + 1, not the stored value + 1, so the caller must pass the count just
            // read with GetNumberOfGameOvers.
            PlayerPrefs.SetInt(NUMBER_OF_GAME_OVERS_KEY, count + 1);
            ViralityManager.instance.IncreaseData(ViralityManager.DatasPlayerPrefs.GameOver);
        }

        /// <summary>
        /// Counts a game over of this session and picks the ad that goes with it; reset starts the count again.
        /// </summary>
        public void UpdateGameOverCount(bool reset)
        {
            if (reset)
            {
                _sessionGameOvers = 0;
                lastAd = GameOverAd.None;
                return;
            }

            // The index cycles over the array. With 3 ads, the 5th game over (count 4) gets index
            // 1. An empty array gives None and avoids a modulo by zero.
            lastAd = _gameOverAds.Length > 0 ? _gameOverAds[_sessionGameOvers % _gameOverAds.Length] : GameOverAd.None;
            // Counted after the pick, so the first game over of a session uses index 0.
            _sessionGameOvers++;
        }

        /// <summary>
        /// Whether to offer a save-me; shouldSaveMe is the game mode's own condition.
        /// </summary>
        public bool ShouldSaveMe(Func<bool> shouldSaveMe)
        {
            // The game mode's own condition is evaluated only when save-me is enabled and no offer
            // is showing.
            return _isSaveMeEnabled && !isDisplayingSaveMe && shouldSaveMe();
        }

        /// <summary>
        /// Offers the save-me: onSave once a rewarded video was watched, onEnd when the countdown ends or the player
        /// declines.
        /// </summary>
        public void StartSaveMeTimer(Action onSave, Action onEnd)
        {
            _onSave = onSave;
            _onEnd = onEnd;
            isDisplayingSaveMe = true;
            _saveMePanel.SetActive(true);
            // The handle is kept so StopCountdown can tell whether the offer is still open.
            _saveMeTimer = StartCoroutine(SaveMeCountdown());
        }

        private IEnumerator SaveMeCountdown()
        {
            // Unscaled time, so a timeScale of 0 doesn't freeze the offer. CeilToInt shows 4.2
            // seconds left as 5, so 5 seconds show 5 down to 1.
            for (float left = _saveMeDuration; left > 0f; left -= Time.unscaledDeltaTime)
            {
                _saveMeTimerText.text = Mathf.CeilToInt(left).ToString();
                yield return null;
            }

            // Cleared before EndSaveMe, so a button pressed afterwards finds no countdown and does
            // nothing.
            _saveMeTimer = null;
            EndSaveMe(false);
        }

        public void WatchVideoToContinue()
        {
            // False once the offer has ended by timeout or by the other button. This keeps onSave
            // or onEnd from running twice.
            if (!StopCountdown())
            {
                return;
            }

            AdsManager adsManager = AdsManager.instance;
            bool shown = adsManager.ShowRewardedVideo(watched =>
            {
                if (!watched)
                {
                    // A video that was not fully watched shows the error, then ends the offer with
                    // onEnd.
                    adsManager.ShowVideoErrorPopup();
                }
                EndSaveMe(watched);
            });

            // When the video can't start, the offer ends here with onEnd.
            if (!shown)
            {
                adsManager.ShowVideoErrorPopup();
                EndSaveMe(false);
            }
        }

        public void SkipSaveMe()
        {
            if (StopCountdown())
            {
                EndSaveMe(false);
            }
        }

        private bool StopCountdown()
        {
            if (_saveMeTimer == null)
            {
                return false;
            }

            StopCoroutine(_saveMeTimer);
            _saveMeTimer = null;
            return true;
        }

        private void EndSaveMe(bool saved)
        {
            // Exactly one of the two callbacks runs per offer, after the panel is hidden.
            isDisplayingSaveMe = false;
            _saveMePanel.SetActive(false);
            if (saved)
            {
                _onSave();
            }
            else
            {
                _onEnd();
            }
        }
        #endregion // Methods
    }
}
