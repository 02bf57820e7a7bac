/*
 * Level-up popup: it shows the new level number and title, the badge for the highest threshold
 * reached, and optionally an unlocked gun skin. A SetParameters overload must run before OnShow,
 * because it sets the skin flag, the texts and the temporary mode that OnShow reads. In temporary
 * mode, the third UI element is hidden and the popup closes itself after two seconds. The static
 * isPlayerUnlockingASkin stays true from a skin-unlock show until close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGLevelPopup : Popup
{
    [SerializeField]
    Text _levelNumber;

    [SerializeField]
    Text _levelText;

    bool _isUnlockingSkin;

    [SerializeField]
    Image _gunImage;

    public static bool isPlayerUnlockingASkin = false;

    [SerializeField]
    private LocalizationKey _levelUpTitle;

    [SerializeField]
    GameObject _sgLevelUpGameObject;

    [SerializeField]
    GameObject _shareButton;

    [SerializeField]
    Image _badgeIcon;

    bool _temporaryDisplay;

    protected override void OnShow()
    {
        base.SetUIElementsActive(true, false, !_temporaryDisplay, false);
        _shareButton.SetActive(true);
        // Forces a canvas update right away so the new texts are laid out before display.
        Canvas.ForceUpdateCanvases();

        if (_isUnlockingSkin)
        {
            isPlayerUnlockingASkin = true;
            _gunImage.gameObject.SetActive(true);
        }
        else
        {
            _gunImage.gameObject.SetActive(false);
        }

        _sgLevelUpGameObject.SetActive(true);

        if (_temporaryDisplay)
        {
            // Closes through popupView after 2 seconds of scaled time.
            StartCoroutine(this.DelayedClose());
        }
    }

    /// <summary>
    /// Level-up without a skin unlock.
    /// </summary>
    public void SetParameters(int levelBeforeNextSkin, SGSkinData nextSkin, bool temporaryDisplay = false)
    {
        _isUnlockingSkin = false;

        SetCommonParameters(temporaryDisplay);
        RefreshBadge();
    }

    /// <summary>
    /// Shows whatever level ProgressionManager holds at call time.
    /// </summary>
    void SetCommonParameters(bool temporaryDisplay = false)
    {
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.CONTINUE);
        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(_levelUpTitle);
        _levelText.text = ProgressionManager.instance.GetLevelTitle();
        _levelNumber.text = ProgressionManager.instance.GetLevel().ToString();
        _temporaryDisplay = temporaryDisplay;
    }

    /// <summary>
    /// Skin-unlock variant; OnShow reveals _gunImage with this sprite.
    /// </summary>
    public void SetParameters(SGSkinData unlockedSkin, bool temporaryDisplay = false)
    {
        _isUnlockingSkin = true;

        SetCommonParameters(temporaryDisplay);

        RefreshBadge();

        _gunImage.sprite = unlockedSkin.sprite;
    }

    IEnumerator DelayedClose()
    {
        yield return new WaitForSeconds(2.0f);

        this.popupView.ClosePopup();
    }


    /// <summary>
    /// Scans from the last badge to the first and takes the first threshold reached: with
    /// thresholds 1, 5, 10 and level 7, the level-5 badge is chosen. Below every threshold, the
    /// sprite is left unchanged.
    /// </summary>
    void RefreshBadge()
    {
        int levelNext = ProgressionManager.instance.GetLevel();

        LevelBadgeManager.LevelBadge[] badges = LevelBadgeManager.instance.GetLevelBadges();

        for (int i = badges.Length - 1; i >= 0; --i)
        {
            if (levelNext >= badges[i].levelToUnlock)
            {
                _badgeIcon.sprite = badges[i].badge;

                break;
            }
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        _shareButton.SetActive(false);
        if (isPlayerUnlockingASkin)
        {
            isPlayerUnlockingASkin = false;
        }

        _sgLevelUpGameObject.SetActive(false);
    }
}
