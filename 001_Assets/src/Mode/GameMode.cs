/*
 * Base for a game mode that runs one play session. Selecting the mode resets its state and the
 * score, starts the interstitial timer and raises onPlay. RequestGameOver either offers a save-me
 * or ends the game, recording the achievement, the best score and the leaderboard score. Pause and
 * Continue stop and resume game time. The events are static, so each concrete mode type T has its
 * own set shared by all its instances, and subclasses hook in through the empty On* methods.
 */
using UnityEngine;
using System.Collections;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class GameMode<T> : Mode where T : GameMode<T>
    {
        #region Events
        public delegate void PlayDelegate();
        public delegate void GameOverDelegate(bool isNewBestScore);
        public delegate void PauseDelegate();
        public delegate void ContinueDelegate();

        public static event PlayDelegate onPlay;
        public static event GameOverDelegate onGameOver;
        public static event PauseDelegate onPause;
        public static event ContinueDelegate onContinue;
        #endregion // Events

        #region Properties
        protected bool isGameover { get; private set; }
        protected bool saveMeUsed { get; private set; }
        public bool isPaused { get; private set; }
        #endregion // Properties

        #region Fields
        [SerializeField] string _scoreLeaderboardName = "Score";
        [SerializeField] private bool _showBannerAtFirstGameOver = false;
        /// <summary>
        /// True while the save-me decision is pending; it blocks repeated game-over requests and
        /// halts the interstitial timer.
        /// </summary>
        protected bool _isCheckingGameOver;
        #endregion // Fields

        #region Methods
        protected override void OnInitialize()
        {
            _isCheckingGameOver = false;
            isGameover = false;
            saveMeUsed = false;
            isPaused = false;
        }

        protected sealed override void OnSelected()
        {
            _isCheckingGameOver = false;
            isGameover = false;
            saveMeUsed = false;
            isPaused = false;
            StatsManager.instance.ResetCurrentScore();
            // Runs on _process and ends once isGameover is true; each new session starts a fresh
            // timer.
            _process.StartCoroutine(UpdateInterstitialTimer());

            OnPlay();
            if (onPlay != null)
            {
                onPlay();
            }
        }

        private IEnumerator UpdateInterstitialTimer()
        {
            AdsManager adsManager = AdsManager.instance;
            // Ticks the ads timer every frame except while paused or while game over is being
            // decided.
            while(!isGameover)
            {
                if(!_isCheckingGameOver && !isPaused)
                {
                    adsManager.UpdateInterstitialTimer();
                }
                yield return null;
            }
        }

        /// <summary>
        /// By default a session gets one save, because Save sets saveMeUsed.
        /// </summary>
        protected virtual bool ShouldSaveMe()
        {
            return !saveMeUsed;
        }

        protected virtual void RequestGameOver()
        {
            if(_isCheckingGameOver)
            {
                return;
            }
            _isCheckingGameOver = true;

            GameOverManager gameOverManager = GameOverManager.instance;
            // Save and End are handed to the timer as continuations, and whichever one runs clears
            // _isCheckingGameOver.
            if (gameOverManager.ShouldSaveMe(ShouldSaveMe))
            {
                gameOverManager.StartSaveMeTimer(Save, End);
                OnSaveMePrompted();
            }
            else
            {
                End();
            }
        }

        protected void Save()
        {
            _isCheckingGameOver = false;
            isGameover = false;
            saveMeUsed = true;
            OnSaved();
        }

        /// <summary>
        /// The achievement, best score and leaderboard are all updated from currentScore before the
        /// subclass and listeners are told. UpdateBestScore's result is passed on to them as
        /// isNewBestScore.
        /// </summary>
        protected void End()
        {
            _isCheckingGameOver = false;
            isGameover = true;
            ProgressionManager.instance.SetAchievementProgression("Highscore",
                                                                  StatsManager.instance.currentScore);
            bool isNewBestScore = StatsManager.instance.UpdateBestScore();
            GameOverManager.instance.UpdateGameOverCount(false);
            GameServicesManager.instance.ReportScore(_scoreLeaderboardName, StatsManager.instance.currentScore);
            OnGameOver(isNewBestScore);
            if (onGameOver != null)
            {
                onGameOver(isNewBestScore);
            }

            if (_showBannerAtFirstGameOver)
            {
                AdsManager.instance.ShowBanner();
            }
        }

        public void Pause()
        {
            isPaused = true;
            // A timeScale of 0 stops scaled time for the whole game; Continue sets it back to 1,
            // not to any earlier value.
            Time.timeScale = 0;
            OnPause();
            if (onPause != null)
            {
                onPause();
            }
        }

        public void Continue()
        {
            isPaused = false;
            Time.timeScale = 1;
            OnContinue();
            if (onContinue != null)
            {
                onContinue();
            }
        }

        protected virtual void OnPlay()
        {
        }

        protected virtual void OnGameOver(bool isNewBestScore)
        { 
        }

        protected virtual void OnSaveMePrompted()
        {
        }

        protected virtual void OnSaved()
        {
        }

        protected virtual void OnPause()
        {

        }

        protected virtual void OnContinue()
        {

        }
        #endregion // Methods
    }
}
