/*
 * Popup that shows an unlimited fortune wheel, spins it for free when the container allows it and
 * otherwise offers a rewarded video, counting down to the next free spin. Clicking any
 * UnlimitedFortuneWheelButton hands its container to this popup, clears the wheel and opens the
 * popup; OnShow fills the wheel from the container and Refresh decides which button set and timer
 * to show. Spin and video callbacks each end in Refresh, and when the countdown reaches zero the
 * wheel is cleared, refilled and refreshed.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    public class UnlimitedFortuneWheelPopup : Popup
    {
        [SerializeField]
        private FortuneWheelObject _fortuneWheelObject;
        [SerializeField]
        private Button _spinbutton;
        [SerializeField]
        private GameObject _spinUIElementsButton;
        [SerializeField]
        private GameObject _rewardedSpinUIElementsButton;
        [SerializeField]
        private CanvasGroup _timer;
        [SerializeField]
        private Text _timerText;
        [SerializeField]
        private bool _autoSpinAfterRewardedAds;
        [SerializeField]
        private LocalizationKey _titleLocalizationKey;

        /// <summary>
        /// Canvas groups used to hide the spin and close buttons by alpha while also switching off
        /// interaction.
        /// </summary>
        CanvasGroup _spinBtnCanvasGroup, _mainBtnCanvasGroup;
        protected UnlimitedFortuneWheelContainer _fortuneWheelContainer;
        protected Coroutine _currentTimerCoroutine;

        protected override void OnInitialize()
        {
            // Subscribes with T fixed to this type, so the popup opened is always
            // UnlimitedFortuneWheelPopup; subtypes can subscribe with their own T.
            UnlimitedFortuneWheelButton.onFortuneWheelButtonPressed += OnFortuneWheelButtonPressed<UnlimitedFortuneWheelPopup>;
            _spinbutton.onClick.AddListener(OnSpinButtonPressed);

            _spinBtnCanvasGroup = _spinbutton.GetComponent<CanvasGroup>();
            // The close button is hidden through the canvas group on its parent.
            _mainBtnCanvasGroup = _mainButton.transform.parent.GetComponent<CanvasGroup>();
        }

        protected virtual void OnFortuneWheelButtonPressed<T>(UnlimitedFortuneWheelContainer fortuneWheelContainer) where T : UnlimitedFortuneWheelPopup
        {
            _fortuneWheelContainer = fortuneWheelContainer;
            // Clears the wheel before showing, so OnShow fills from the container's freshly
            // available rewards.
            _fortuneWheelContainer.wheel.Clear();

            PopupView.ShowPopup<T>();
        }

        protected override void OnShow()
        {
            _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(_titleLocalizationKey);
            _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.CLOSE);
            _fortuneWheelObject.gameObject.SetActive(true);
            // FillRewards also resets the shrink state of the wheel object, so each showing starts
            // with a full wheel.
            _fortuneWheelObject.FillRewards(_fortuneWheelContainer.wheel.GetAvailableRewards());

            _spinbutton.gameObject.SetActive(true);
            SetSpinButtonDisplay(true);
            _timer.gameObject.SetActive(true);

            Refresh();
            // Refresh has already set the button set from the free spin state; this call then sets
            // the UI elements with its own four flags.
            SetUIElementsActive(true, false, true, false);
        }

        private void OnSpinButtonPressed()
        {
            // A free spin spins immediately; otherwise the press asks for a rewarded video
            // instead.
            if (_fortuneWheelContainer.IsFreeSpinAvailable())
            {
                SetSpinButtonDisplay(false);
                SetCloseButtonDisplay(false);
                // Both buttons stay hidden until OnSpinComplete, which runs after the spin and any
                // shrink animation.
                _fortuneWheelObject.LaunchSpinAnimation(_fortuneWheelContainer.Spin(), OnSpinComplete);
            }
            else
            {
                // A false return means the video could not start; the popup then shows the ads
                // error, clears the wheel and queues itself to be shown again.
                bool success = _fortuneWheelContainer.WatchRewardedVideo(OnWatchedVideo);
                
                if (!success)
                {
                    AdsManager.instance.ShowVideoErrorPopup();
                    _fortuneWheelContainer.wheel.Clear();
                    PopupView.QueuePopup(this);
                }
            }
        }

        private void OnSpinComplete()
        {
            SetSpinButtonDisplay(true);
            SetCloseButtonDisplay(true);
            Refresh();
        }

        private void OnWatchedVideo(bool result)
        {
            if(!result)
            {
                AdsManager.instance.ShowVideoErrorPopup();
                _fortuneWheelContainer.wheel.Clear();
                PopupView.QueuePopup(this);
            }
            else
            {
                if (_autoSpinAfterRewardedAds)
                {
                    // Re-enters the button path, so whether a spin happens depends on
                    // IsFreeSpinAvailable after the video.
                    OnSpinButtonPressed();
                }
                else
                {
                    Refresh();
                }
            }
        }

        public override void OnClose()
        {
            // Stops the countdown and restores the close button in case the popup closes mid-spin.
            StopTimer();
            SetCloseButtonDisplay(true);
        }

        private void StopTimer()
        {
            if (_currentTimerCoroutine != null)
            {
                StopCoroutine(_currentTimerCoroutine);
            }
            // Nulling the handle lets later calls tell that no countdown is running.
            _currentTimerCoroutine = null;
        }

        private void SetSpinButtonDisplay(bool display)
        {
            _spinbutton.interactable = display;
            // Alpha 0 hides the button while interactable false blocks clicks.
            _spinBtnCanvasGroup.alpha = display ? 1 : 0;
        }

        private void SetCloseButtonDisplay(bool display)
        {
            _mainButton.interactable = display;
            _mainBtnCanvasGroup.alpha = display ? 1 : 0;
        }

        /// <summary>
        /// Three states: a free spin ready on a spinnable wheel shows the free button and hides the
        /// timer; a spinnable wheel without a free spin shows the rewarded button; a wheel that can
        /// no longer spin hides the spin button. The last two show the timer and restart the
        /// countdown only while the popup is open.
        /// </summary>
        private void Refresh()
        {
            if (_fortuneWheelContainer.IsFreeSpinAvailable() && _fortuneWheelObject.CanSpin())
            {
                SetSpinButtonDisplay(true);
                _spinUIElementsButton.SetActive(true);
                _rewardedSpinUIElementsButton.SetActive(false);
                _timer.alpha = 0;
                StopTimer();
            }
            else
            {
                if (_fortuneWheelObject.CanSpin())
                {
                    SetSpinButtonDisplay(true);
                    _spinUIElementsButton.SetActive(false);
                    _rewardedSpinUIElementsButton.SetActive(true);
                }
                else
                {
                    SetSpinButtonDisplay(false);
                }

                _timer.alpha = 1;
                if (popupView.isOpen)
                {
                    StopTimer();
                    _currentTimerCoroutine = StartCoroutine(UpdateTimer());
                }
            }

            // The close button is re-enabled in every state.
            SetCloseButtonDisplay(true);
        }

        /// <summary>
        /// Counts down locally from one reading of the remaining time, once per real second, then
        /// rebuilds the wheel and refreshes when it reaches zero.
        /// </summary>
        private IEnumerator UpdateTimer()
        {
            TimeSpan remainingTime = _fortuneWheelContainer.GetRemainingTimeUntilNextFreeSpin();
            TimeSpan oneSecond = TimeSpan.FromSeconds(1);
            
            while (remainingTime.TotalSeconds > 0)
            {
                // Shows the Hours component only, so days are dropped: 1 day 2:03:04 shows
                // 02:03:04.
                _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                yield return new WaitForSecondsRealtime(1);
                remainingTime = remainingTime.Subtract(oneSecond);
            }

            // Waits half a second past zero before refilling the wheel.
            yield return new WaitForSecondsRealtime(0.5f);

            _fortuneWheelContainer.wheel.Clear();

            _fortuneWheelObject.FillRewards(_fortuneWheelContainer.wheel.GetAvailableRewards());

            Refresh();
        }

        /// <summary>
        /// Calls to this method are compiled only in the editor or in development builds.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        [Conditional("DEVELOPMENT_BUILD")]
        public void DebugWheel()
        {
            _fortuneWheelContainer.wheel.Clear();
            _fortuneWheelObject.FillRewards(_fortuneWheelContainer.wheel.GetAvailableRewards());

            Refresh();
        }
    }
}
