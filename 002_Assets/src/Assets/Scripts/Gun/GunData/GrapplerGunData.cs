/*
 * Plays the grappler skin's fire animation and particles, and hides its ammo sprite for a 0.3
 * second cooldown. During the cooldown it tells the parent Gun, found in Awake,
 * specificGunCooldown(true), then false when the cooldown ends or this object is disabled.
 */
using UnityEngine;
using System.Collections;

public class GrapplerGunData : GunData
{
	[SerializeField] Animator _animator = null;

	Gun _gun;
	[SerializeField] SpriteRenderer _ammoSpriteRenderer = null;

	[SerializeField] ParticleSystem[] _shootingParticleSystems = null;
	[SerializeField] Sprite _completeGunSprite = null;

	private bool _isPremiumPopupOpen = false;
	public void Awake()
	{
		_gun = transform.GetComponentInParent<Gun>();

		Gun.onFire += OnFire;

		SGPremiumSkinTestPopup.onShow += OnShowPopup;
		SGPremiumSkinTestPopup.onClose += OnClosePopup;
	}	

	public override Sprite GetSprite()
	{
		return _completeGunSprite;
	}

	public void OnDestroy()
	{
		Gun.onFire -= OnFire;

		SGPremiumSkinTestPopup.onShow -= OnShowPopup;
		SGPremiumSkinTestPopup.onClose -= OnClosePopup;
	}

	void OnDisable()
	{
		// Deactivating the object stops the cooldown coroutine, so this restores the ammo sprite
		// and clears any gun cooldown left set.
		_ammoSpriteRenderer.enabled = true;
		_gun.specificGunCooldown(false);
	}

	void OnFire()
	{
		if (!gameObject.activeInHierarchy) {
			return;
		}
		if (_isPremiumPopupOpen && transform.parent.name != "GunUI")
		{
			return;
		}
		
		// Each shot starts a separate cooldown coroutine; the first one to finish shows the ammo
		// sprite again.
		StartCoroutine(OnFireCooldown(0.3f));
		_animator.SetTrigger("Fire");
		foreach (var particleSystem in _shootingParticleSystems)
		{
			particleSystem.Play();
		}
	}

	IEnumerator OnFireCooldown(float duration)
	{
		_gun.specificGunCooldown(true);
		_ammoSpriteRenderer.enabled = false;
		float t = 0;
		while (t < duration)
		{ 
			t += Time.deltaTime;
			yield return null;
		}
		_ammoSpriteRenderer.enabled = true;
		_gun.specificGunCooldown(false);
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
