/*
 * Makes a gun whose sprite vanishes on each shot. On every Gun.onFire it hides the sprite and
 * blocks the owning Gun through specificGunCooldown for 0.15 s, then restores both. Because onFire
 * is static, each active instance hears every gun; while the popup is open, only the one under an
 * object named "GunUI" reacts. OnDisable restores the sprite and clears the cooldown if the
 * coroutine was cut short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnifeGunData : GunData
{
    private Gun _gun;
    private SpriteRenderer _spriteRenderer;
    private bool _isPremiumPopupOpen;

    private void Awake()
    {
        _gun = transform.GetComponentInParent<Gun>();
        _spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        Gun.onFire += OnFire;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onClose += OnClosePopup;
    }

    private void OnDestroy()
    {
        Gun.onFire -= OnFire;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onClose -= OnClosePopup;
    }

    private void OnDisable()
    {
        _spriteRenderer.enabled = true;
        _gun.specificGunCooldown(false);
    }

    private void OnFire()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (_isPremiumPopupOpen && transform.parent.name != "GunUI")
        {
            return;
        }
        StartCoroutine(OnFireCooldown(0.15f));
    }

    private void OnShowPopup(Vector3 pos)
    {
        _isPremiumPopupOpen = true;
    }

    private void OnClosePopup()
    {
        _isPremiumPopupOpen = false;
    }

    private IEnumerator OnFireCooldown(float duration)
    {
        _gun.specificGunCooldown(true);
        _spriteRenderer.enabled = false;
        var t = 0f;
        // Counts scaled frame time, so a paused time scale stretches the cooldown.
        while (t < duration)
        {
            t += Time.deltaTime;
            yield return null;
        }
        _spriteRenderer.enabled = true;
        _gun.specificGunCooldown(false);
    }
}
