/*
 * Plays the crossbow skin's fire animation on each shot. While the premium test popup is open,
 * only the copy parented under GunUI animates. Handlers are attached in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;

public class CrossbowGunData : GunData
{

    //gun object
    [SerializeField]
    private Sprite _completeGunSprite;

    [SerializeField]
    private Animator _animator;

    private bool _isPremiumPopupOpen = false;

    public void Awake()
    {
        Gun.onFire += OnFire;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onClose += OnClosePopup;
    }

    public void OnDestroy()
    {
        Gun.onFire -= OnFire;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onClose -= OnClosePopup;
    }

    public override Sprite GetSprite()
    {
        return _completeGunSprite;
    }



    void OnFire()
    {
        if (_isPremiumPopupOpen && transform.parent.name != "GunUI")
        {
            return;
        }
        // The animator trigger is set only while the crossbow is active in the hierarchy.
        if (this.gameObject.activeInHierarchy)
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
}
