using UnityEngine;

/// <summary>
/// Data related to the gun with an animation description
/// </summary>
public class TromblonGunData : GunData
{
    [SerializeField] private Animator _animator;

    private bool _isPremiumPopupOpen;

    /// <summary>
    ///  Triggers when an item is loaded in the scene
    /// </summary>
    public void Awake()
    {
        // Gun.onFire is static, so every instance hears every shot; OnDestroy removes the
        // handlers.
        Gun.onFire += OnFire;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onClose += OnClosePopup;
    }

    /// <summary>
    ///  Triggers when an item is removed from the scene
    /// </summary>
    public void OnDestroy()
    {
        Gun.onFire -= OnFire;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onClose -= OnClosePopup;
    }


    /// <summary>
    ///  Triggers when the gun is fired
    /// </summary>
    private void OnFire()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // While the popup is open, only a gun whose parent is named "GunUI" animates. This reads
        // transform.parent, so the gun needs a parent here.
        if (_isPremiumPopupOpen && transform.parent.name != "GunUI")
            return;
        
        // A trigger plays once per shot, where MiniGunData holds a bool for a cooldown instead.
        _animator.SetTrigger("Fire");
    }

    /// <summary>
    ///  Used for gun blocking while on Skin Popup
    /// </summary>
    /// <param name="pos"></param>
    private void OnShowPopup(Vector3 pos)
    {
        _isPremiumPopupOpen = true;
    }

    /// <summary>
    ///  Triggers on popup close
    /// </summary>
    private void OnClosePopup()
    {
        _isPremiumPopupOpen = false;
    }
}
