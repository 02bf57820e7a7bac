/*
 * Animates the cannon skin on each shot and keeps its wick particles burning while shots keep
 * coming. The first shot starts a two-second cooldown coroutine that plays the particles and stops
 * them when it ends. Shots inside that window restart the timer instead of starting another
 * coroutine. Event handlers are attached in Awake and detached in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class CanonGunData : GunData
{

    //gun object
    [SerializeField]
    private Sprite _completeGunSprite;

    [SerializeField]
    private Animator _animator;

    private bool _isPremiumPopupOpen = false;

    [SerializeField] private ParticleSystem[] _wickParticles;

    /// <summary>
    /// True while the wick coroutine runs; OnFire reads it to decide whether to start the cooldown
    /// or extend it.
    /// </summary>
    private bool _isFiring = false;
    /// <summary>
    /// Elapsed time of the running cooldown; OnFire resets it to 0 to extend the burn.
    /// </summary>
    private float _t;
    private Coroutine _fireCooldown;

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

        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        _animator.SetTrigger("Fire");

        //if the cannon is already firing, dont start a new cooldown. Make the first one last longer
        if (!_isFiring)
        {
            _isFiring = true;
            if (gameObject.activeInHierarchy)
            {
                if (_fireCooldown != null)
                {
                    StopCoroutine(_fireCooldown);
                }
                _fireCooldown = StartCoroutine(FireCooldown(2f));
            }
        }
        else
        {
            // Example: shots at 0 s and 1.5 s keep the wick burning until about 3.5 s.
            _t = 0;
        }
    }

    IEnumerator FireCooldown(float duration)
    {
        foreach (var ws in _wickParticles)
        {
            ws.Play();
        }
        _t = 0;

        while (_t < duration)
        {  
            _t += Time.deltaTime;
            yield return null;
        }
        foreach (var ws in _wickParticles)
        {
            ws.Stop();
        }
        _isFiring = false;
    }

    //premium popin
    void OnShowPopup(Vector3 pos)
    {
        _isPremiumPopupOpen = true;
        // Clearing the flag makes the next shot stop any running cooldown and start a fresh one.
        _isFiring = false;
    }

    void OnClosePopup()
    {
        _isPremiumPopupOpen = false;
    }
}
