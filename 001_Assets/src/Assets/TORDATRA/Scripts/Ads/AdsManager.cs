using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The game's ads, shown through the ad network: interstitials spaced by play time, the banner, rewarded videos
    /// (the currency one pays coins) and the bought no-ads, kept in the prefs.
    /// </summary>
    public class AdsManager : SingletonMB<AdsManager>
    {
        private const string NO_ADS_KEY = "NoAds";

        #region Fields
        [SerializeField][Tooltip("Seconds of play between two interstitials.")]
        private float _interstitialInterval = 30f;
        [SerializeField][Tooltip("Coins a currency rewarded video pays.")]
        private int _rewardedVideoCurrency = 50;

        private float _interstitialTimer;
        #endregion // Fields

        #region Events
        public event Action onAdsDisabled;
        #endregion // Events

        #region Properties
        public bool hasBoughtNoAds { get { return PlayerPrefs.GetInt(NO_ADS_KEY, 0) == 1; } }
        public int rewardedVideoCurrency { get { return _rewardedVideoCurrency; } }
        #endregion // Properties

        #region Methods
        public bool IsAdsDisabled()
        {
            return hasBoughtNoAds;
        }

        public void DisableAds(bool disable)
        {
            PlayerPrefs.SetInt(NO_ADS_KEY, disable ? 1 : 0);
            PlayerPrefs.Save();
            if (disable)
            {
                AdNetwork.HideBanner();
                onAdsDisabled?.Invoke();
            }
        }

        /// <summary>
        /// Counts play time towards the next interstitial; called each frame of play.
        /// </summary>
        public void UpdateInterstitialTimer()
        {
            _interstitialTimer += Time.deltaTime;
        }

        public void ResetTimerInterstitial(bool reset)
        {
            if (reset)
            {
                _interstitialTimer = 0f;
            }
        }

        public void ShowInterstitialIfPossible()
        {
            if (IsAdsDisabled() || _interstitialTimer < _interstitialInterval)
            {
                return;
            }

            AdNetwork.ShowInterstitial();
            _interstitialTimer = 0f;
        }

        public void ShowBanner()
        {
            if (!IsAdsDisabled())
            {
                AdNetwork.ShowBanner();
            }
        }

        public void FetchRewardedVideo()
        {
            AdNetwork.FetchRewardedVideo();
        }

        /// <summary>
        /// Plays a rewarded video; callback gets whether it was watched to the end.
        /// Returns false when no video could play (callback is then not called).
        /// </summary>
        public bool ShowRewardedVideo(Action<bool> callback)
        {
            return AdNetwork.ShowRewardedVideo(watched =>
            {
                FetchRewardedVideo();
                callback?.Invoke(watched);
            });
        }

        /// <summary>
        /// Plays a rewarded video that pays rewardedVideoCurrency coins once watched to the end.
        /// </summary>
        public void ShowCurrencyRewardedVideo(Action<bool> callback)
        {
            bool shown = ShowRewardedVideo(watched =>
            {
                if (watched)
                {
                    StatsManager.instance.AddCurrency(_rewardedVideoCurrency);
                }
                else
                {
                    ShowVideoErrorPopup();
                }
                callback?.Invoke(watched);
            });

            if (!shown)
            {
                ShowVideoErrorPopup();
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Tells the player that the video could not be watched (no popup type holds this message: it is logged).
        /// </summary>
        public void ShowVideoErrorPopup()
        {
            Debug.Log(LocalizationManager.instance.GetLocalizedString(LocalizationKey.Popup_VideoFailed));
        }

        public void ShowMediationTestSuite()
        {
            AdNetwork.ShowMediationTestSuite();
        }
        #endregion // Methods
    }
}
