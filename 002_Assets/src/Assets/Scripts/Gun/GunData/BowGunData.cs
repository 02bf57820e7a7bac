/*
 * Drives the bow skin's fire animation and swaps its arrow sprite at high fever levels. Handlers
 * for firing, the premium skin test popup and fever mode are attached to static events in Awake
 * and detached in OnDestroy, so destroyed bows stop receiving those events.
 */
using UnityEngine;

public class BowGunData : GunData
{
    [SerializeField]
    private Sprite _completeGunSprite;

    [SerializeField]
    private Animator _animator;

    private bool _isPremiumPopupOpen = false;

    private bool _isAdaptedToFieverMode = false;

    [SerializeField] private Sprite _normalArrowSprite;
    [SerializeField] private Sprite _feverModeArrowSprite;

    [SerializeField] private SpriteRenderer _bowArrow;

    public void Awake()
    {
        Gun.onFire += OnFire;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onClose += OnClosePopup;

        SpinnyGunMode.onEnterFieverMode += OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode += OnExitFieverMode;
    }

    public void OnDestroy()
    {
        Gun.onFire -= OnFire;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onClose -= OnClosePopup;

        SpinnyGunMode.onEnterFieverMode -= OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode -= OnExitFieverMode;
    }

    public override Sprite GetSprite()
    {
        return _completeGunSprite;
    }



    /// <summary>
    /// While the premium popup is open, only the bow parented to an object named GunUI animates; an
    /// inactive bow never animates.
    /// </summary>
    void OnFire()
    {
        if (_isPremiumPopupOpen && transform.parent.name != "GunUI")
        {
            return;
        }

        if (gameObject.activeInHierarchy)
            _animator.SetTrigger("Fire");
    }

    //premium popin
    void OnShowPopup(Vector3 pos)
    {
        _isPremiumPopupOpen = true;
    }

    void OnClosePopup()
    {
        _isPremiumPopupOpen = false;
    }

    /// <summary>
    /// Fever level 4 or higher applies the fever arrow sprite and scale once; the flag stops later
    /// levels from reapplying them.
    /// </summary>
    void OnEnterFieverMode(int feverLevel)
    {
        if (!_isAdaptedToFieverMode)
        {
            if (feverLevel >= 4)
            {
                _bowArrow.sprite = _feverModeArrowSprite;
                _isAdaptedToFieverMode = true;
                _bowArrow.transform.localScale = new Vector3(1.08f, 0.875f, 1);
            }
        }
    }

    /// <summary>
    /// Restores the normal arrow sprite and scale, but only if the fever look was applied.
    /// </summary>
    void OnExitFieverMode(int feverLevel)
    {
        if (_isAdaptedToFieverMode)
        {
            _bowArrow.sprite = _normalArrowSprite;
            _bowArrow.transform.localScale = new Vector3(0.585f, 0.83f, 1);
            _isAdaptedToFieverMode = false;
        }
    }
}
