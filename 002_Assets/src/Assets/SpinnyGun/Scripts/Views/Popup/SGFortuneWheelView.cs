/*
 * Runs the fortune wheel popup. Opening fills the wheel from the mode's available rewards and
 * shows only the spin button. A spin asks the mode for a reward and animates it, then
 * OnSpinComplete shows the claim button. After the first spin only, a video button offers one more
 * spin. A completed video replaces the reward, and claiming grants the stored reward and closes
 * the popup.
 */
using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class SGFortuneWheelView : View
{
    // Exposed Fields
    public FortuneWheelObject fortuneWheelUi;
    public Text claimButtonText;
    public Button spinButton;
    public Button videoButton;
    public Button claimButton;
    public Animator claimButtonAnimator;
    public ParticleSystem[] smallWheelCoinsFx;
    public ParticleSystem[] bigWheelCoinsFx;

    private SpinnyGunMode _mode;
    private FortuneWheelReward _lastReward;
    private bool _isFirstSpinDone;

    public static event Action<int> onClaim;
    
    // Lifecycle ------------------------------------------------------------------------------------------------------

    protected override void OnInitialize()
    {
        _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
        spinButton.onClick.AddListener(OnSpinButtonPressed);
        videoButton.onClick.AddListener(OnVideoButtonPressed);
        claimButton.onClick.AddListener(OnClaimButtonPressed);
    }

    /// <summary>
    /// Display available rewards based on current stage.
    /// </summary>
    protected override void OnOpen()
    {
        // Resets per-open state so a previous session's reward or spin count does not carry over.
        _lastReward = null;
        fortuneWheelUi.FillRewards(_mode.fortuneWheel.GetAvailableRewards());

        // UI
        spinButton.gameObject.SetActive(true);
        videoButton.gameObject.SetActive(false);
        claimButtonAnimator.SetBool("ShouldBeat", false);
        claimButton.gameObject.SetActive(false);
        _isFirstSpinDone = false;
        // Opens the currency view alongside the wheel.
        _viewController.Open<SGCurrencyView>();
    }
    
    // Callbacks ------------------------------------------------------------------------------------------------------

    private void OnSpinButtonPressed()
    {
        spinButton.gameObject.SetActive(false);
        // The reward is decided by the mode before the animation runs; the animation only shows it
        // and then calls OnSpinComplete.
        _lastReward = _mode.SpinFortuneWheel();
        fortuneWheelUi.LaunchSpinAnimation(_lastReward, OnSpinComplete);
    }

    private void OnClaimButtonPressed()
    {
        // The claim button only appears after a spin completes, so _lastReward has been set by
        // this point.
        _lastReward.Claim();
        Close();
    }

    // Once the video is completed, the player will spin the fortune wheel.
    private void OnVideoButtonPressed()
    {
        // The flag is set before the ad starts and cleared both when the ad fails to start and in
        // OnVideoComplete.
        SGBossView.hackFlagNoPauseInterstitial = true;
        if (AdsManager.instance.ShowRewardedVideo( OnVideoComplete))
        {
            videoButton.gameObject.SetActive(false);
            claimButton.gameObject.SetActive(false);
        }
        else
        {
            SGBossView.hackFlagNoPauseInterstitial = false;
            AdsManager.instance.ShowVideoErrorPopup();
        }
    }

    private void OnSpinComplete()
    {
        // The label shows the reward's totalAmount after casting it to
        // MultipliableCurrencyWheelReward.
        claimButtonText.text = $"{LocalizationManager.instance.GetLocalizedString(LocalizationKey.COMMON_CLAIM)} {(_lastReward as MultipliableCurrencyWheelReward).totalAmount}";

        claimButton.gameObject.SetActive(true);

        // The video spin gets the big coin effects and a beating claim button; the first spin gets
        // the small effects.
        if (_isFirstSpinDone)
        {
            foreach (var fx in bigWheelCoinsFx)
            {
                fx.Play();
            }

            claimButtonAnimator.SetBool("ShouldBeat", true);
        }
        else
        {
            foreach (var fx in smallWheelCoinsFx)
            {
                fx.Play();
            }
        }

        // The video button is offered only after the first spin, so each open allows at most one
        // extra spin.
        if (!_isFirstSpinDone)
        {
            videoButton.gameObject.SetActive(true);
        }

        _isFirstSpinDone = true;
    }

    private void OnVideoComplete(bool result)
    {
        SGBossView.hackFlagNoPauseInterstitial = false;
        if (result)
        {
            // Replaces _lastReward, so claiming grants the video spin's result instead of the
            // first one.
            _lastReward = _mode.SpinFortuneWheel();
            fortuneWheelUi.LaunchSpinAnimation(_lastReward, OnSpinComplete);
        }
        else
        {
            // On failure both buttons come back, so the player can retry the video or claim the
            // first reward.
            AdsManager.instance.ShowVideoErrorPopup();
            videoButton.gameObject.SetActive(true);
            claimButton.gameObject.SetActive(true);
        } 
    }
}
