/*
 * Runs the game-over screen. OnInitialize subscribes to mode events. When the mode reports a game
 * over, SpinnyGunMode_onGameOver records the count, chooses which reward or purchase button to
 * show, and opens the view. OnOpen starts Animate, which shows the failure text, scores, a sliding
 * banner and the buttons, then runs the ad, cross-promo and premium prompts. On a save-me,
 * OnBeforeSaveMeTimer shows only the failure text for the timer duration. _showPremiumBanner flips
 * on each pass, and _isAnimOver decides whether the back button is honoured.
 */
using System;
using System.Collections;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

namespace SpinnyGun
{
    public class SGGameOverView : View
    {
        /// <summary>
        /// Number of opens after which the premium popup is forced; the counter then resets to
        /// zero.
        /// </summary>
        private const int SHOW_VIP_POPUP_COUNT = 10;
        /// <summary>
        /// Footer index passed to FooterButtonManager when the back button returns to the home
        /// page.
        /// </summary>
        private const int HOME_FOOTER_BUTTON_INDEX = 2;
        
        // Exposed Fields
        public GameObject freeRewardBtn;
        public GameObject getCoinsBtn;
        public GameObject removeAdsBtn;
        public Animator premiumBtn;
        public CrossPromoSquare _crossPromoSquare;
        public Button replayBtn;
        public Text gameoverText;
        public Animator banner;
        public Text scoreText;
        public Text stageText;
        public Text bestScoreText;
        public GameObject newBestScore;

        // Local Fields
        private FooterButtonManager _footerBtnMgr;
        private StageStaging _staging;
        private SpinnyGunMode _mode;
        private Gun _player;
        private bool _isNewBestScore = false;
        private bool _showPremiumBanner = true;
        private bool _isAnimOver = false;
        private int _showCountForVipPopup = 0;

        [SerializeField]
        private LocalizationKey _stageXLocalizationKey;
        [SerializeField]
        private LocalizationKey _outOfAmmoLocalizationKey;
        [SerializeField]
        private LocalizationKey _wrongTargetLocalizationKey;

        /// <summary>
        /// Set on the game over whose prior count equals the threshold minus one. Animate then
        /// calls NotificationManager.Init once the buttons appear.
        /// </summary>
        private bool shouldInitNotifications = false;
        private int _numberGameOversBeforeInitNotifications = 3;
        
        // Events ---------------------------------------------------------------------------------------------------

        public delegate void GameOverReceiver(int numberOfGameOver);

        /// <summary>
        /// Receives the one-based count that includes the current game over.
        /// </summary>
        public static event GameOverReceiver onGameOver;
        
        /// <summary>
        /// Raised once the replay buttons become visible, near the end of Animate.
        /// </summary>
        public static Action onGameOverDisplayed;

        // Lifecycle ------------------------------------------------------------------------------------------------------

        protected override void OnInitialize()
        {
            // Each of these subscriptions is removed in OnDestroy, so the static events stop
            // holding this view after it is gone.
            GameMode<SpinnyGunMode>.onGameOver += SpinnyGunMode_onGameOver;
            GameMode<SpinnyGunMode>.onPlay += Close;
            SpinnyGunMode.onBeforeSaveMeTimer += OnBeforeSaveMeTimer;
            MainProcess.onModeChanged += MainProcess_onModeChanged;

            _mode = MainProcess.instance.GetMode<SpinnyGunMode>();

            // Setup buttons
            replayBtn.onClick.AddListener(() => { _mode.Clear(true); });
            replayBtn.onClick.AddListener(() => { SoundManager.instance.PlaySfx("button"); });

            // Find variables
            _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
            _staging = FindObjectOfType<StageStaging>();
            
            // Sets the premium button's visibility from isOpen at start and flips
            // _showPremiumBanner, so the first Animate pass sees the opposite value.
            if (_showPremiumBanner && !SGVipItem.isSubscribed)
            {
                premiumBtn.gameObject.SetActive(isOpen);
                _showPremiumBanner = false;
            }
            else
            {
                premiumBtn.gameObject.SetActive(false);
                _showPremiumBanner = true;
            }
        }

        public void OnPremiumButtonClicked()
        {
            PopupView.ShowPopup<SGPremiumPopup>();
        }

        /// <summary>
        /// Hides the premium and cross-promo elements so they do not show on the next open before
        /// Animate decides again.
        /// </summary>
        private void OnDisable()
        {
            premiumBtn.gameObject.SetActive(false);
            _crossPromoSquare.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            GameMode<SpinnyGunMode>.onGameOver -= SpinnyGunMode_onGameOver;
            GameMode<SpinnyGunMode>.onPlay -= Close;
            SpinnyGunMode.onBeforeSaveMeTimer -= OnBeforeSaveMeTimer;
            MainProcess.onModeChanged -= MainProcess_onModeChanged;
        }

        private void SpinnyGunMode_onGameOver(bool isNewBestScore)
        {
            _isAnimOver = false;
            
            int numberOfGameOver = GameOverManager.GetNumberOfGameOvers();

            shouldInitNotifications = false;
            // The count is read before AddGameOver. With the threshold at 3, a prior count of 2
            // means this is the third game over, so the flag is set.
            if ((_numberGameOversBeforeInitNotifications - 1) == numberOfGameOver)
            {
                shouldInitNotifications = true;
            }

            GameOverManager.AddGameOver(numberOfGameOver); // Record number of game over

            // Event
            if (onGameOver != null)
            {
                onGameOver(numberOfGameOver + 1);
            }

            _isNewBestScore = isNewBestScore;

            // When the last ad was rewarded-only, only the free reward button shows and both
            // purchase buttons are hidden.
            if (GameOverManager.instance.lastAd == GameOverAd.ONLY_REWARDED)
            {
                freeRewardBtn.SetActive(true);
                getCoinsBtn.SetActive(false);
                removeAdsBtn.SetActive(false);
            }
            else
            {
                freeRewardBtn.SetActive(false);

                //Show the remove ad button if it is a game where we won't show a permanent video free reward button
                int numberBannerDisplay = 1;
                if (AdsManager.instance.IsAdsDisabled())
                    numberBannerDisplay = 0;

                // Random.Range with ints excludes the upper bound. With ads enabled it returns 0
                // or 1, giving a coin flip between the coins and remove-ads buttons. With ads
                // disabled it can only return 0, so the coins button shows.
                switch (UnityEngine.Random.Range(0, numberBannerDisplay + 1))
                {
                    case 0:
                        getCoinsBtn.SetActive(true);
                        removeAdsBtn.SetActive(false);
                        break;
                    case 1:
                        getCoinsBtn.SetActive(false);
                        removeAdsBtn.SetActive(true);
                        break;
                    default:
                        getCoinsBtn.SetActive(true);
                        removeAdsBtn.SetActive(false);
                        break;
                }
            }

            Open(); // Show self
        }

        /// <summary>
        /// Any mode other than IN_GAME closes this screen.
        /// </summary>
        private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
        {
            if (newMode.id != (int) SpinnyGunMode.ID.IN_GAME)
            {
                Close();
            }
        }

        protected override void OnOpen()
        {
            // Counts every open toward the forced premium popup.
            _showCountForVipPopup++;
            
            StartCoroutine(Animate());
        }

        private IEnumerator Animate()
        {
            StatsManager statsMgr = StatsManager.instance;
            int stage = _mode.currentStage;
            int score = statsMgr.currentScore;
            int bestScore = statsMgr.bestScore;

            // Init var
            stageText.text = string.Format(
                LocalizationManager.instance.GetLocalizedString(_stageXLocalizationKey),
                stage);
            scoreText.text = score.ToString();

            // The object four parents above the replay button holds the button row. It stays
            // hidden until the sequence reaches that step.
            replayBtn.transform.parent.parent.parent.parent.gameObject.SetActive(false);
            newBestScore.SetActive(false);
            banner.gameObject.SetActive(false);
            gameoverText.gameObject.SetActive(false);
            
            // After a save-me, the failure text was already shown by ShowGameOverText during the
            // timer, so only a plain scaled-time wait happens here. Otherwise the text is shown
            // for one realtime second after a half-second pause.
            if (!_mode.hasBeenSavedWithSaveMe)
            {
                yield return new WaitForSecondsRealtime(0.5f);
            
                // Ammo remaining means the shot hit the wrong target; no ammo means the player ran
                // out.
                gameoverText.text = _player.ammo > 0
                    ? LocalizationManager.instance.GetLocalizedString(_wrongTargetLocalizationKey)
                    : LocalizationManager.instance.GetLocalizedString(_outOfAmmoLocalizationKey);
            
                gameoverText.gameObject.SetActive(true);
                yield return new WaitForSecondsRealtime(1.0f);
                gameoverText.gameObject.SetActive(false);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
            
            // Yields the staging object's gameOverBarrier twice, so the staging side controls when
            // the score reveal continues.
            yield return _staging.gameOverBarrier;
            yield return _staging.gameOverBarrier;

            // - Display best score
            if (_isNewBestScore)
            {
                newBestScore.SetActive(true);
                bestScoreText.gameObject.SetActive(false);
            }
            else
            {
                bestScoreText.text = bestScore.ToString();
                bestScoreText.gameObject.SetActive(true);
            }

            // - Move banner to center
            RectTransform bannerTransform = banner.transform as RectTransform;
            Vector2 bannerPosition = bannerTransform.anchoredPosition;
            // Starts the banner off to the right. For example, a viewport of 1080 and a banner
            // width of 600 give x = (1080 + 600) * 0.5 = 840. The loop then lerps x to 0 over 0.3
            // unscaled seconds.
            bannerPosition.x = (_viewController.viewportWidth +
                                bannerTransform.sizeDelta.x) * 0.5f;
            bannerTransform.anchoredPosition = bannerPosition;
            banner.gameObject.SetActive(true);
            float bannerSrc = bannerPosition.x;
            float bannerDuration = 0.3f;
            for (float t = 0f; t <= bannerDuration; t += Time.unscaledDeltaTime)
            {
                bannerPosition.x = Mathf.Lerp(bannerSrc, 0, t / bannerDuration);
                bannerTransform.anchoredPosition = bannerPosition;
                yield return null;
            }

            // The loop can stop short of t = duration, so x is snapped to exactly 0.
            bannerPosition.x = 0;
            bannerTransform.anchoredPosition = bannerPosition;
            yield return _staging.gameOverBarrier;
            banner.SetTrigger("OnChanged");
            yield return new WaitForSecondsRealtime(1.0f);
             
            replayBtn.transform.parent.parent.parent.parent.gameObject.SetActive(true); // show Buttons
            onGameOverDisplayed?.Invoke();

            // - Should a banner be displayed on GameOver? 
            yield return new WaitForSecondsRealtime(0.2f);

            // Notifications are initialised only on the game over flagged in
            // SpinnyGunMode_onGameOver.
            if (shouldInitNotifications)
            {
                NotificationManager.Init();
            }

            // A cross-promo game over shows the cross-promo square; any other ad type tries an
            // interstitial.
            GameOverAd lastAd = GameOverManager.instance.lastAd;
            if (lastAd == GameOverAd.ONLY_CROSS_PROMO)
            {
                _crossPromoSquare.Show();
            }
            else
            {
                AdsManager.instance.ShowInterstitialIfPossible();
            }

            if (_showPremiumBanner && !SGVipItem.isSubscribed)
            {
                premiumBtn.gameObject.SetActive(true);
            }

            // Flipping the flag on every pass means the premium button shows on alternate game
            // overs.
            _showPremiumBanner = !_showPremiumBanner;

            // After ten opens the premium popup is forced for non-subscribers, unless a
            // cross-promo was shown this time. In that case the counter keeps growing until a
            // later pass.
            if (_showCountForVipPopup >= SHOW_VIP_POPUP_COUNT && !SGVipItem.isSubscribed && lastAd != GameOverAd.ONLY_CROSS_PROMO)
            {
                _showCountForVipPopup = 0;

                PopupView.ShowPopup<SGPremiumPopup>();
            }
            
            // From here on, the back button is allowed to leave the screen.
            _isAnimOver = true;
        }

        /// <summary>
        /// Activates the view's GameObject without Open, so OnOpen and Animate do not run. The
        /// buttons, best-score badge and banner are hidden, leaving only the failure text.
        /// </summary>
        private void OnBeforeSaveMeTimer(float waitDuration)
        {
            replayBtn.transform.parent.parent.parent.parent.gameObject.SetActive(false);
            newBestScore.SetActive(false);
            banner.gameObject.SetActive(false);
            gameObject.SetActive(true);
            StartCoroutine(ShowGameOverText(waitDuration));
        }

        private IEnumerator ShowGameOverText(float duration)
        {
            gameoverText.text = _player.ammo > 0
                ? LocalizationManager.instance.GetLocalizedString(_wrongTargetLocalizationKey)
                : LocalizationManager.instance.GetLocalizedString(_outOfAmmoLocalizationKey);

            gameoverText.gameObject.SetActive(true);
            float t = 0.0f;

            // Counts scaled Time.deltaTime, so the text stays up for the given duration of game
            // time.
            while (t < duration)
            {
                t += Time.deltaTime;

                yield return null;
            }

            gameoverText.gameObject.SetActive(false);
            // Deactivates the whole view once the save-me wait ends.
            gameObject.SetActive(false);
        }

        public override void OnBackButton()
        {
            // The back button is ignored until Animate has finished.
            if (!_isAnimOver)
            {
                return;
            }

            FocusMainPage();
        }

        // GENERIC STUFF --------------------------------------------------------------------------------------------------

        private void FocusMainPage()
        {
            // Looked up lazily on first use. Passing true lets the search also find an inactive
            // FooterButtonManager.
            if (_footerBtnMgr == null)
            {
                _footerBtnMgr = _viewController.GetComponentInChildren<FooterButtonManager>(true);
            }

            _footerBtnMgr.OnButtonClicked(HOME_FOOTER_BUTTON_INDEX);
        }
    }
}
