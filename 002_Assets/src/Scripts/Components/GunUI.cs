/*
 * Shows a second Gun for the premium-skin test popup. It stays hidden until the popup's onShow
 * places it, fires through OverrideGunShot on the popup's fire event and stops on onFireStop. The
 * gun, its bullets and its muzzle effects are all moved to the "GunUI" layer, and bullets also get
 * the "GunUI" sorting layer.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class GunUI : Gun
{
    /// <summary>
    /// Repeats Gun's setup but subscribes to popup events instead of fever events, then deactivates
    /// itself.
    /// </summary>
    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _initialRotation = transform.localRotation;
        _initialPositionGun = transform.position;
        var selectedSkin = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;
        EquipGun(selectedSkin.gunData);
        // Must run after EquipGun, because it relayers the new gun copy.
        SetLayerGunUI();
        SkinManager.onSkinSelected += OnGunSelected;
        SGPremiumSkinTestPopup.onShow += OnShowPopup;
        SGPremiumSkinTestPopup.onFire += OnFire;
        SGPremiumSkinTestPopup.onFireStop += OnFireStop;
        gameObject.SetActive(false);
    }

    private void SetLayerGunUI()
    {
        Transform[] ts = _currentGun.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in ts)
            t.gameObject.layer = LayerMask.NameToLayer("GunUI");
    }

    private void OnDestroy()
    {
        SkinManager.onSkinSelected -= OnGunSelected;
        SGPremiumSkinTestPopup.onShow -= OnShowPopup;
        SGPremiumSkinTestPopup.onFire -= OnFire;
        SGPremiumSkinTestPopup.onFireStop -= OnFireStop;
    }

    /// <summary>
    /// Reapplies the layer because the base method creates a new gun copy.
    /// </summary>
    protected override void OnGunSelected(SkinData selectedSkin, string skinCategory)
    {
        base.OnGunSelected(selectedSkin, skinCategory);
        SetLayerGunUI();
    }

    /// <summary>
    /// Updating _initialPositionGun makes the shake animation return to the popup position.
    /// </summary>
    private void OnShowPopup(Vector3 pos)
    {
        gameObject.SetActive(true);
        transform.position = pos;
        _initialPositionGun = pos;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnFire()
    {
        OverrideGunShot();
    }

    public void OnFireStop()
    {
        StopFiring();
    }

    /// <summary>
    /// Adds a SortingGroup when the pooled bullet lacks one, then sets its sorting layer and the
    /// layer of every child.
    /// </summary>
    protected override Bullet LaunchBullet(Bullet bulletPrefab, Vector3 position, Quaternion direction, Bullet.Shell shell, bool ammoLogic)
    {
        var bullet = base.LaunchBullet(bulletPrefab, position, direction, shell, ammoLogic);
        if (bullet.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>() == null)
        {
            bullet.gameObject.AddComponent<UnityEngine.Rendering.SortingGroup>();
        }

        bullet.gameObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "GunUI";
        var ts = bullet.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
            t.gameObject.layer = LayerMask.NameToLayer("GunUI");

        return bullet;
    }

    /// <summary>
    /// Relayers the spawned effect and its children so that they draw with the popup gun.
    /// </summary>
    protected override GameObject InstantiateMuzzleParticules(GameObject particlePrefab)
    {
        var particles = base.InstantiateMuzzleParticules(particlePrefab);
        var ts = particles.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
            t.gameObject.layer = LayerMask.NameToLayer("GunUI");
        return particles;
    }
}
