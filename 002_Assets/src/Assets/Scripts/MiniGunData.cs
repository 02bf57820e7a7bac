using System.Collections;
using UnityEngine;

/// <summary>
/// Data related to the gun with an animation and firing muzzles
/// </summary>
public class MiniGunData : GunData
{
    [SerializeField] private Transform[] _firingMuzzles;
    [SerializeField] private Sprite _completeGunSprite;
    [SerializeField] private Animator _animator;
    
    private bool _isFiring;
    private float _t;
    private bool _isPremiumPopupOpen;


    /// <summary>
    ///  Triggers when an item is loaded in the scene
    /// </summary>
    public void Awake()
    {
        // Gun.onFire is static, so every instance hears every shot; that is why OnFire filters
        // itself. Unsubscribing in OnDestroy stops destroyed instances from being called.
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


    public override Sprite GetSprite()
    {
        return _completeGunSprite;
    }

    public override Transform muzzle
    {
        get
        {
            if (_firingMuzzles == null)
                return _muzzle;

            // The int overload of Random.Range excludes the upper bound, so each shot picks one of
            // the muzzles at random.
            var index = Random.Range(0, _firingMuzzles.Length);
            return _firingMuzzles[index];
        }
    }

    /// <summary>
    ///  Triggers when the gun is fired
    /// </summary>
    private void OnFire()
    {
        // If the popup is open and the gun is not used as a weapon
        if (_isPremiumPopupOpen && transform.parent.name != "GunUI")
        {
            return;
        }
        
        // StartCoroutine cannot run on an inactive object, so an inactive gun returns before
        // starting one.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Start animation if not already playing
        if (!_isFiring)
        {
            _isFiring = true;
            StartCoroutine(FireCooldown(0.25f));
        }
        // Else reset gun cooldown
        else
        {
            // Resetting _t extends the running coroutine, so Shoot stays true until 0.25 s after
            // the last shot.
            _t = 0;
        }
    }
    
    /// <summary>
    ///  Routine updating animation state to loop or not
    /// </summary>
    /// <param name="duration"> How much time the animator will return to default state </param>
    private IEnumerator FireCooldown(float duration)
    {
        _animator.SetBool("Shoot", true);
        _t = 0;
        
        // Because each shot can reset _t, this loop can run longer than duration in total.
        while (_t < duration)
        {
            _t += Time.deltaTime;
            yield return null;
        }
        
        _animator.SetBool("Shoot", false);
        _isFiring = false;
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
