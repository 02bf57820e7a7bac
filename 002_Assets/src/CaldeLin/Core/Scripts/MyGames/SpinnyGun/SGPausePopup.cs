/*
 * Pause popup for SpinnyGun: showing it pauses the current mode if that mode is a
 * GameMode<SpinnyGunMode>, and closing continues it. It shows the pause buttons and hides the
 * credits, restore purchase, GDPR and rate-us objects. OnClose turns those back on before
 * base.OnClose.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGPausePopup : Popup
{
    [SerializeField]
    GameObject _pauseBtns;

    [SerializeField]
    GameObject _credits;
    
    [SerializeField]
    GameObject _restorePurchase;
    
    [SerializeField]
    GameObject _GDPR;

    [SerializeField]
    GameObject _rateUs;

    protected override void OnShow()
    {
        // Any other mode yields null and keeps running.
        var sgMode = MainProcess.instance.currentMode() as GameMode<SpinnyGunMode>;

        if (sgMode != null)
        {
            sgMode.Pause();
        }

        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.PAUSE);
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.CONTINUE);

        base.SetUIElementsActive(true, false, true, false);
        _pauseBtns.SetActive(true);

        _credits.SetActive(false);
        _restorePurchase.SetActive(false);
        _GDPR.SetActive(false);
        _rateUs.SetActive(false);
    }

    public override void OnClose()
    {
        _credits.SetActive(true);
        _restorePurchase.SetActive(true);
        _GDPR.SetActive(true);
        _rateUs.SetActive(true);

        base.OnClose();

        var sgMode = MainProcess.instance.currentMode() as GameMode<SpinnyGunMode>;

        if (sgMode != null)
        {
            sgMode.Continue();
        }
    }
}
