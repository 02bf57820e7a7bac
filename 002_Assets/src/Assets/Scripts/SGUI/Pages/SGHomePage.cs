/*
 * Home page that forwards presses and releases on the gun area to the Gun on the Player-tagged
 * object. While focused, it refreshes the daily gift button text once a second. On enable and
 * focus it checks for a subscription gift popup, and on focus it may also request a native review.
 * When the mode changes away from mode 0, the fortune wheel button is hidden and firing stops. The
 * Gun is looked up in Awake and looked up again whenever a press or release finds it missing.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public sealed class SGHomePage : Page
{
    [SerializeField]
    SGDailyGiftButton _dailyGiftButton = null;
    [SerializeField]
    SGUnlimitedFortuneWheelButton _fortuneWheelButton;
    [SerializeField]
    GameObject _premiumBtn;

    private Gun _player = null;

    /// <summary>
    /// OnHide clears this flag. The gift coroutine checks it on each pass, so the loop stops on the
    /// pass after the page is hidden.
    /// </summary>
    private bool _isFocused = true;

    public void OnPremiumButtonClicked()
    {
        PopupView.ShowPopup<SGPremiumPopup>();
    }

    protected override void OnFocused()
    {
        base.OnFocused();
        CheckSubscriptionPopup();
        _isFocused = true;
        StartCoroutine(DailyGiftButtonUpdateCoroutine());
        _fortuneWheelButton.OnFocus();

        if (ViralityManager.instance.ShouldDisplayRating())
        {
            // We RAZ the ForceRate data (for the improved success rate of HowManyGamesPlayed)
            ViralityManager.instance.SetDataFromPlayerPref(ViralityManager.DatasPlayerPrefs.ForceRate, 0);

            // We RAZ the number of level played (to avoid multiple rate apparition)
            ViralityManager.instance.SetDataFromPlayerPref(ViralityManager.DatasPlayerPrefs.GameTurn, 0);

            // We increment HowManyGamesPlayed
            ViralityManager.instance.IncreaseData(ViralityManager.DatasPlayerPrefs.HowManyGamesPlayed);

            ViralityManager.instance.RequestNativeReviewPopup();

        }
    }

    /// <summary>
    /// Each pass updates the text, waits one second and then starts a fresh copy of itself instead
    /// of looping. The chain ends on the first pass that runs while the page is not focused.
    /// </summary>
    private IEnumerator DailyGiftButtonUpdateCoroutine()
    {
        if (!_isFocused)
            yield break;

        _dailyGiftButton.UpdateText();
        yield return new WaitForSeconds(1);
        StartCoroutine(DailyGiftButtonUpdateCoroutine());
    }

    protected override void OnHide()
    {
        base.OnHide();
        _isFocused = false;
        _fortuneWheelButton.OnHide();
    }

    void Awake()
    {
        GetGun();
    }

    void OnEnable()
    {
        CheckSubscriptionPopup();
        StartCoroutine(DailyGiftButtonUpdateCoroutine());
        MainProcess.onModeChanged += MainProcess_onModeChanged;
    }

    void OnDisable()
    {
        MainProcess.onModeChanged -= MainProcess_onModeChanged;
    }

    /// <summary>
    /// Searches by the "Player" tag only when no Gun is cached, and logs an error if that object
    /// has no Gun component.
    /// </summary>
    void GetGun()
    {
        if (_player == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            _player = player != null ? player.GetComponent<Gun>() : null;
            if (_player == null)
            {
                UnityEngine.Debug.LogError("No gun even tough FindObjectOfType !");
            }
        }
    }

    /// <summary>
    /// When the Gun is missing, the press is dropped after logging and the lookup is retried, so a
    /// later press can work.
    /// </summary>
    public void OnPointerDownGun()
    {
        if (_player != null)
        {
            _player.OverrideGunShot();
        }
        else
        {
            UnityEngine.Debug.LogError("no gun !");
            GetGun();
        }
    }

    public void OnPointerUpGun()
    {
        if (_player != null)
        {
            _player.StopFiring();
        }
        else
        {
            UnityEngine.Debug.LogError("no gun !");
            GetGun();
        }
    }

    void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
    {
        // Leaving mode 0 hides the wheel button and stops the gun firing.
        if (previousMode.id == 0)
        {
            _fortuneWheelButton.OnHide();
        }

        if (previousMode.id == 0)
        {
            if(_player)
            {
                if (_player != null)
                {
                    _player.StopFiring();
                }
                else
                {
                    UnityEngine.Debug.LogError("no gun !");
                    GetGun();
                }
            }
        }
    }

    /// <summary>
    /// Under the Conditional attribute, calls to this method are compiled only when the SOFT_LAUNCH
    /// symbol is defined.
    /// </summary>
    [Conditional("SOFT_LAUNCH")]
    private void DisablePremiumButton()
    {
        _premiumBtn.SetActive(false);
    }

    /// <summary>
    /// Has SGVipItem recompute its reward state first, then shows the gift popup only when the
    /// player is subscribed and a reward is due. Both OnEnable and OnFocused call it.
    /// </summary>
    private void CheckSubscriptionPopup()
    {
        SGVipItem.CheckSubscriptionReward();
        if (SGVipItem.isSubscribed && SGVipItem.shouldReceiveSubscriptionReward)
        {
            PopupView.ShowPopup<SGSubscriptionGiftPopup>();
        }
    }
}
