/*
 * Drives a spinning 2D gun. It instantiates the selected GunData prefab as a child, tracks ammo,
 * and fires while the gun spins and "Fire1" is pressed. Each shot spawns pooled bullets at the
 * muzzle, gives the Rigidbody2D a torque impulse, plays muzzle particles, sound and haptics, and
 * raises the static onFire and onInGameFire events. Guns with a positive rpm keep firing from a
 * coroutine until the button is released or firing becomes forbidden; other guns fire once per
 * press. _canFire, _specificGunCooldown and the mode's pause state gate both Update and every
 * Fire, and skin-selection and fever events subscribed in Awake swap the gun or the bullet type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using TORDATRA.TelbetorStarterKit;

public class Gun : MonoBehaviour
{
    private const string INPUT_NAME = "Fire1";
    /// <summary>
    /// Raised with the running count of shots fired with missionLogic on; Reload resets that count
    /// to zero.
    /// </summary>
    public static event Action<int> onInGameFire;

    [SerializeField]
    private GunData[] _guns;
    /// <summary>
    /// Lower bound that FixedUpdate keeps on the Rigidbody2D angular velocity (degrees per second)
    /// while _firstShotFlag is set.
    /// </summary>
    [SerializeField]
    private float _baseSpinSpeed = 5f;
    /// <summary>
    /// The child copy made by EquipGun, not the prefab; every shot reads its muzzle, bullets and
    /// numbers.
    /// </summary>
    protected GunData _currentGun;
    protected Rigidbody2D _rigidbody;
    protected Quaternion _initialRotation;
    /// <summary>
    /// Backing field; Reload writes it directly for zero-capacity guns, which skips onAmmoChanged.
    /// </summary>
    private int _ammo;
    private int _firedBulletCount;
    private bool _isSpinning;
    private bool _isFiring;
    private Coroutine _firingRoutine;
    /// <summary>
    /// Set by the first press and by StopSpin(false); while true, FixedUpdate keeps the gun turning
    /// at least at _baseSpinSpeed.
    /// </summary>
    private bool _firstShotFlag;
    /// <summary>
    /// Set from outside, for example by KnifeGunData, to block firing for a short time;
    /// IsFireForbidden checks it.
    /// </summary>
    private bool _specificGunCooldown;
    private bool _canFire = true;
    [SerializeField]
    private int _feverLevelToFireFeverBullet = 4;
    private bool _shouldFireFeverBullet;
    private ParticleSystem _feverMuzzleParticles;
    private SpinnyGunMode _mode;

    // PARTICLES MANAGEMENT
    private Coroutine routineFX = null;
    /// <summary>
    /// Single reused muzzle particle instance for guns whose oneShotFX is false; one-shot guns
    /// spawn a new instance on every shot instead.
    /// </summary>
    private GameObject particules = null;

    // SOUND MANAGEMENT
    private Coroutine routineSound = null;

    // SHOP GUN ANIMATION
    protected Vector3 _initialPositionGun = Vector3.zero;

    // DON'T INSTANTIATE A GUN ALREADY THERE
    private string lastInstantiated = string.Empty;

    /// <summary>
    /// Raised at the end of every Fire call that was not blocked or out of ammo.
    /// </summary>
    public static event Action onFire;
    /// <summary>
    /// A capacity of 0 means unlimited: Fire neither checks nor decrements ammo for such a gun.
    /// </summary>
    public int capacity
    {
        get
        {
            return _currentGun.capacity;
        }
    }
    /// <summary>
    /// The setter clamps to 0 and notifies listeners, so assigning -3 stores 0 and raises
    /// onAmmoChanged(0).
    /// </summary>
    public int ammo
    {
        get
        {
            return _ammo;
        }
        set
        {
            _ammo = Mathf.Max(value, 0);
            if(onAmmoChanged != null)
            {
                onAmmoChanged(_ammo);
            }
        }
    }
    public GunData equippedGun
    {
        get
        {
            return _currentGun;
        }
    }

    public bool shouldFireFeverBullet
    {
        get
        {
            return _shouldFireFeverBullet;
        }
    }

    public bool canFire()
    {
        return _canFire;
    }

    public void canFire(bool fire)
    {
        _canFire = fire;
    }

    public void specificGunCooldown(bool result)
    {
        _specificGunCooldown = result;
    }

    public static event Action<int> onAmmoChanged;

    public bool isSpinning
    {
        get
        {
            return _isSpinning;
        }
    }

    /// <summary>
    /// Fires with no ammo use, no recoil torque and no mission count, but with the vibration
    /// animation and a forced impact sound when the gun asks for it. Automatic guns keep firing
    /// until StopFiring clears _isFiring.
    /// </summary>
    public void OverrideGunShot()
    {
        if (_currentGun == null)
        {
            Debug.LogError("No gun");
            return;
        }
        if (_currentGun.rpm <= 0)
        {
            Fire(false, false, false, true, _currentGun.impactSoundOnShop);
        }
        else
        {
            // Stops any running loop first so that two firing coroutines never share the interval.
            if (_firingRoutine != null)
            {
                StopCoroutine(_firingRoutine);
            }
            _firingRoutine = StartCoroutine(StartFiring(false, false, false, true, _currentGun.impactSoundOnShop));
        }
    }

    public void StopFiring()
    {
        _isFiring = false;
    }

    /// <summary>
    /// _rigidbody must be cached before EquipGun, because EquipGun writes its angularDrag.
    /// </summary>
    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        _initialRotation = transform.localRotation;
        _initialPositionGun = transform.position;
        var selectedSkin = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;
        // Don't reload
        EquipGun(selectedSkin.gunData);
        // These static subscriptions are removed in OnDestroy so that events raised later do not
        // reach a destroyed gun.
        SkinManager.onSkinSelected += OnGunSelected;
        SpinnyGunMode.onEnterFieverMode += OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode += OnExitFieverMode;
    }

    private void OnDestroy()
    {
        SkinManager.onSkinSelected -= OnGunSelected;
        SpinnyGunMode.onEnterFieverMode -= OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode -= OnExitFieverMode;
    }

    /// <summary>
    /// Equips with reload, so the new gun starts with its full capacity.
    /// </summary>
    protected virtual void OnGunSelected(SkinData selectedSkin, string skinCategory)
    {
        var sgSkin = selectedSkin as SGSkinData;
        EquipGun(sgSkin.gunData, true);
    }

    /// <summary>
    /// Clear resets the rotation, refills ammo through Reload and zeroes the spin.
    /// </summary>
    private void Start()
    {
        _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
        Clear();
    }

    /// <summary>
    /// Destroys children that carry ParticlesDestroyer, such as one-shot muzzle instances parented
    /// to the gun, and hides the reused particle instance.
    /// </summary>
    private void OnDisable()
    {
        var particlesDestroyers = GetComponentsInChildren<ParticlesDestroyer>();
        foreach (var particleDestroyer in particlesDestroyers)
        {
            Destroy(particleDestroyer.gameObject);
        }

        if (equippedGun != null && !equippedGun.oneShotFX)
        {
            if (particules != null && particules.activeSelf)
            {
                particules.SetActive(false);
            }
        }
    }

    public void StartSpin()
    {
        _isSpinning = true;
    }

    /// <summary>
    /// With stopVelocity false, _firstShotFlag stays true and FixedUpdate keeps the gun turning at
    /// base speed; with true, the flag clears and the gun can slow under angular drag.
    /// </summary>
    public void StopSpin(bool stopVelocity = false)
    {
        _isSpinning = false;
        _isFiring = false;
        _firstShotFlag = !stopVelocity;
    }

    /// <summary>
    /// With the threshold at 4, a level of 3 changes nothing, and an already-set flag stays set.
    /// </summary>
    private void OnEnterFieverMode(int feverLevel)
    {
        if (feverLevel >= _feverLevelToFireFeverBullet)
        {
            _shouldFireFeverBullet = true;
            if (_feverMuzzleParticles != null)
            {
                _feverMuzzleParticles.Play();
            }
        }
    }

    /// <summary>
    /// Clears the fever bullet whatever the level passed in.
    /// </summary>
    private void OnExitFieverMode(int fieverLevel)
    {
        _shouldFireFeverBullet = false;
        if (_feverMuzzleParticles != null)
        {
            _feverMuzzleParticles.Stop();
        }
    }

    /// <summary>
    /// Creates at most one instance, at the muzzle and parented to the current gun. Destroying that
    /// gun also destroys the instance, after which Unity's null comparison lets this method create
    /// a new one.
    /// </summary>
    public void InitFeverMuzzleParticles()
    {
        if (_feverMuzzleParticles == null && _currentGun.feverMuzzleParticles != null)
        {
            _feverMuzzleParticles = Instantiate(_currentGun.feverMuzzleParticles, _currentGun.muzzle.position, Quaternion.identity, _currentGun.transform).GetComponent<ParticleSystem>();
        }
    }

    public void DeleteFeverMuzzleParticles()
    {
        if (_feverMuzzleParticles != null)
        {
            Destroy(_feverMuzzleParticles.gameObject);
            _feverMuzzleParticles = null;
        }
    }

    public void SetParticlePlay(bool shouldPlay)
    {
        if (_feverMuzzleParticles != null)
        {
            if (shouldPlay)
            {
                _feverMuzzleParticles.Play();
            }
            else
            {
                _feverMuzzleParticles.Stop();
            }
        }
    }

    public void SetAdditionnalParticulesPlay(bool shouldPlay)
    {
        if (_currentGun != null && _currentGun._additionnalFX != null)
        {
            foreach (var particle in _currentGun._additionnalFX)
            {
                if (shouldPlay)
                {
                    particle.Play();
                }
                else
                {
                    particle.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Fire cancels and restarts this timer on every shot, so only the latest shot's delay stops
    /// the systems.
    /// </summary>
    private IEnumerator StopFX(float waitSeconds)
    {
        yield return new WaitForSeconds(waitSeconds);
        if (particules != null)
        {
            foreach (ParticleSystem particle in particules.GetComponentsInChildren<ParticleSystem>())
            {
                particle.Stop();
            }
        }
    }

    private bool IsFireForbidden()
    {
        if (_canFire == false || _specificGunCooldown == true)
        {
            return true;
        }
        if (_mode != null && _mode.isPaused)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ammoLogic enables the empty check and the decrement, spinLogic the recoil torque,
    /// missionLogic the shot counter and event, vibrateGun the shake animation, and
    /// forceSoundImpact the delayed impact sound.
    /// </summary>
    public void Fire(bool ammoLogic = true, bool spinLogic = true, bool missionLogic = true, bool vibrateGun = false, bool forceSoundImpact = false)
    {
        if (IsFireForbidden())
        {
            return;
        }
        if (ammoLogic)
        {
            // With capacity 5 and ammo 1, the shot fires and leaves 0, and the next call returns
            // here with no effects and no onFire.
            if (ammo == 0 && capacity > 0)
            {
                return;
            }
            if (capacity > 0)
            {
                ammo--;
            }
        }
        var muzzle = _currentGun.muzzle;
        var bullet = _currentGun.bullet;
        if (_shouldFireFeverBullet && _currentGun.feverBullet != null)
        {
            bullet = _currentGun.feverBullet;
        }
        // Turns the bullet prefab's up axis onto the muzzle's right axis; LaunchBullet pushes
        // along the bullet's up axis, so bullets travel along muzzle.right.
        var upRotation = Quaternion.FromToRotation(bullet.transform.up, muzzle.right);
        if (missionLogic)
        {
            _firedBulletCount++;
            if (onInGameFire != null)
            {
                onInGameFire(_firedBulletCount);
            }
        }

        Bullet spawnedBullet = null;
        // With spreadAngle 30 and pellets 5, five bullets each get a random angle between -15 and
        // 15 degrees about Z. They share one Shell, and spawnedBullet keeps only the last pellet.
        if (_currentGun.spreadAngle > 0)
        {
            var halfSpreadAngle = _currentGun.spreadAngle * 0.5f;
            Bullet.Shell shell = new Bullet.Shell();
            shell.pelletsCount = _currentGun.pellets;
            for (int i = 0; i < _currentGun.pellets; i++)
            {
                var randomAngle = UnityEngine.Random.Range(-halfSpreadAngle, halfSpreadAngle);
                var randomRotation = Quaternion.AngleAxis(randomAngle, Vector3.forward) * upRotation;
                spawnedBullet = LaunchBullet(bullet, muzzle.position, randomRotation, shell, ammoLogic);
            }
        }
        else
        {
            spawnedBullet = LaunchBullet(bullet, muzzle.position, upRotation, null, ammoLogic);
        }

        // HACK : during the first seconds the impact sounds forbidden happen for somr reason and reset the raycast hit so the sound isn't played
        if (spawnedBullet != null && forceSoundImpact)
        {
            StartCoroutine(ForceImpactSound(spawnedBullet));
        }

        // Recoil: an impulse of fireForce, so every shot adds spin.
        if (spinLogic == true)
            _rigidbody.AddTorque(_currentGun.fireForce, ForceMode2D.Impulse);

        var muzzleParticles = _currentGun.muzzleParticles;
        if (muzzleParticles != null)
        {
            // The single instance is replayed and then stopped after 0.015 s, which gives a short
            // flash per shot.
            if (!equippedGun.oneShotFX)
            {
                if (particules == null)
                {
                    particules = InstantiateMuzzleParticules(muzzleParticles);
                }
                else
                {
                    if (!particules.activeSelf)
                    {
                        particules.SetActive(true);
                    }
                    foreach (ParticleSystem particle in particules.GetComponentsInChildren<ParticleSystem>())
                    {
                        particle.Play();
                    }
                }
                if (this.routineFX != null)
                {
                    StopCoroutine(this.routineFX);
                }
                this.routineFX = StartCoroutine(StopFX(0.015f));
            }
            else
            {
                // The new instance is not tracked here; OnDisable removes any that carry
                // ParticlesDestroyer.
                InstantiateMuzzleParticules(muzzleParticles);
            }
        }

        PlayGunSound();

        // Haptics with a positive delay wait in a coroutine; all others play at once.
        if (_currentGun.taptics != null)
        {
            foreach (GunHaptic haptic in _currentGun.taptics)
            {
                if (haptic.delay > 0)
                {
                    StartCoroutine(HapticFeedback(haptic.feedbackMode, haptic.delay));
                }
                else
                {
                    Vibration.Haptic(haptic.feedbackMode);
                }
            }
        }

        if (vibrateGun)
        {
            StartCoroutine(VibrateGun(this._initialPositionGun, this._initialRotation));
        }

        if(onFire != null)
        {
            onFire();
        }
    }

    /// <summary>
    /// The coroutine runs on the gun, so it ends without playing if the gun is disabled within the
    /// 0.4 s.
    /// </summary>
    private IEnumerator ForceImpactSound(Bullet bullet)
    {
        yield return new WaitForSeconds(0.4f);
        bullet.PlaySoundimpact();
    }

    /// <summary>
    /// A single fireSound plays on every shot. Otherwise the start and loop pair begins once, and
    /// later shots skip it while routineSound is set, even after the coroutine has finished, until
    /// StopSound clears it.
    /// </summary>
    private void PlayGunSound()
    {
        if (_currentGun.fireSound != null)
        {
            SoundManager.instance.PlaySfx(_currentGun.fireSound);
        }
        else if (_currentGun.fireSoundLoop != null && _currentGun.fireSoundStart != null)
        {
            if (routineSound != null)
            {
                return;
            }
            this.routineSound = StartCoroutine(PlayFireSoundLoop(_currentGun.fireSoundStart, _currentGun.fireSoundLoop));
        }
    }

    IEnumerator PlayFireSoundLoop(AudioClip intro, AudioClip loop)
    {
        SoundManager.instance.PlaySfx(intro, true);
        // Waits for the intro clip's length so that the loop follows it.
        yield return new WaitForSeconds(intro.length);
        SoundManager.instance.PlaySfx(loop, true, 1f, true, false);
        yield return null;
    }

    /// <summary>
    /// Does nothing unless the looping sound was started; after stopping, it plays the end clip
    /// when the gun has one.
    /// </summary>
    private void StopSound()
    {
        if (routineSound != null)
        {
            SoundManager.instance.StopSfx();
            StopCoroutine(routineSound);
            routineSound = null;

            if (_currentGun.fireSoundEnd != null)
            {
                SoundManager.instance.PlaySfx(_currentGun.fireSoundEnd, true);
            }   
        }
    }

    /// <summary>
    /// Instantiates at the muzzle to take its pose, then reparents to the gun while keeping the
    /// world pose, so the effect follows the gun rather than the muzzle.
    /// </summary>
    protected virtual GameObject InstantiateMuzzleParticules(GameObject particlePrefab)
    {
        var particles = Instantiate(particlePrefab, _currentGun.muzzle);
        particles.transform.SetParent(_currentGun.transform, true);
        return particles;
    }

    /// <summary>
    /// Takes a pooled bullet and launches it along its up axis at bulletForce. Its scale is the
    /// prefab scale times the gun's local scale per axis, so a prefab scale of 1 on a gun scaled
    /// 0.5 gives 0.5.
    /// </summary>
    protected virtual Bullet LaunchBullet(Bullet bulletPrefab, Vector3 position, Quaternion direction, Bullet.Shell shell, bool ammoLogic)
    {
        var bullet = PoolingManager<Bullet>.Instance.InstantiateItem(bulletPrefab, position, direction) as Bullet;
        bullet.Launch(bullet.transform.up * _currentGun.bulletForce, shell, ammoLogic);
        bullet.transform.localScale = new Vector3(bulletPrefab.transform.localScale.x * this.transform.localScale.x, bulletPrefab.transform.localScale.y * this.transform.localScale.y, bulletPrefab.transform.localScale.z * this.transform.localScale.z);
        return bullet;
    }

    private IEnumerator HapticFeedback(Haptic.FeedbackMode taptic, float delay)
    {
        yield return new WaitForSeconds(delay);
        Vibration.Haptic(taptic);
    }

    /// <summary>
    /// With rpm 600, rps is 10 and the interval is 0.1 s; the first shot fires at once. An empty
    /// magazine does not end the loop, because Fire just returns each interval. Clearing _isFiring
    /// or a forbidden state ends it, and the looping sound is then stopped.
    /// </summary>
    private IEnumerator StartFiring(bool ammoLogic = true, bool spinLogic = true, bool missionLogic = true, bool vibrateGun = false, bool forceImpactSound = false)
    {
        _isFiring = true;
        float rps = (_currentGun.rpm / 60.0f);
        float interval = (1.0f / rps);

        bool stopFire = false;
        while (_isFiring && !stopFire)
        {
            if (IsFireForbidden())
            {
                stopFire = true;
            }
            else
            {
                Fire(ammoLogic, spinLogic, missionLogic, vibrateGun, forceImpactSound);
                yield return new WaitForSeconds(interval);
            }
            
        }
        StopSound();
    }

    private void Update()
    {
        if (IsFireForbidden())
        {
            return;
        }

        if (_isSpinning == true)
        {
            if (Input.GetButtonDown(INPUT_NAME))
            {
                // Ignores presses over a selected UI object tagged BlockInput so that those
                // buttons do not also fire the gun.
                if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject() && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.tag == "BlockInput")
                {
                    return;
                }
                // From here FixedUpdate holds the minimum spin.
                _firstShotFlag = true;
                if (_currentGun.rpm <= 0)
                {
                    Fire(true, true, true, false, false);
                }
                else
                {
                    if (_firingRoutine != null)
                    {
                        StopCoroutine(_firingRoutine);
                    }
                    _firingRoutine = StartCoroutine(StartFiring(true, true, true, false, false));
                }
            } 
            else if (_isFiring && Input.GetButtonUp(INPUT_NAME))
            {
                _isFiring = false;
            }
        }
    }

    /// <summary>
    /// Shakes the gun toward a random target offset from the given pose, then back, then snaps to
    /// that pose. The three presets depend on oneShotFX and rpm. Each random factor lies within
    /// plus or minus its value in percent, so randomX 2 scales by 0.98 to 1.02. With x 0, weightX
    /// 0.04 and fireForce 50, the target x is about -2.
    /// </summary>
    private IEnumerator VibrateGun(Vector3 initialPos, Quaternion initialRot)
    {
        if (_currentGun != null)
        {
            float targetRotation = 0f;
            float weightRotation = 0f;
            float randomRot = 0f;
            float numberOfTicks = 0f;
            // X - Y Position
            float randomX;
            float randomY;
            float weightX;
            float weightY;
            if (!_currentGun.oneShotFX)
            {
                randomX = 2f;
                randomY = 1;
                randomRot = 1;
                weightX = 0.04f;
                weightY = 0.01f;
                weightRotation = 0.005f;
                numberOfTicks = 5f;
            }
            else
            {
                if (_currentGun.rpm > 0)
                {
                    randomX = 40f;
                    randomY = 10f;
                    randomRot = 5f;
                    weightX = 0.04f;
                    weightY = 0.02f;
                    weightRotation = 0.005f;
                    numberOfTicks = 5f;
                }
                else
                {
                    randomX = 20f;
                    randomY = 10f;
                    randomRot = 10f;
                    weightX = 0.05f;
                    weightY = 0.01f;
                    weightRotation = 0.005f;
                    numberOfTicks = 8f;
                }
            }
            var targetX = (initialPos.x - weightX * _currentGun.fireForce) * (UnityEngine.Random.Range(100 - randomX, 100 + randomX) / 100.0f);
            var targetY = (initialPos.y - weightY * _currentGun.fireForce) * (UnityEngine.Random.Range(100 - randomY, 100 + randomY) / 100.0f);
            targetRotation = (initialRot.z + weightRotation * _currentGun.fireForce) * (UnityEngine.Random.Range(100 - randomRot, 100 + randomRot) / 100.0f);
            // Each tick lerps from the current pose with t = i/numberOfTicks, so the first tick
            // does not move and the last reaches 0.8 of the remaining distance. The return loop
            // also stops short, which is why the final snap follows.
            for (var i = 0; i < numberOfTicks; i++)
            {
                transform.rotation = new Quaternion(initialRot.x, initialRot.y, Mathf.Lerp(transform.rotation.z, targetRotation, i / numberOfTicks), initialRot.w);
                transform.position = new Vector3(Mathf.Lerp(transform.position.x, targetX, i / numberOfTicks), Mathf.Lerp(transform.position.y, targetY, i / numberOfTicks), initialPos.z);
                yield return new WaitForEndOfFrame();
            }
            for (var i = 0; i < numberOfTicks; i++)
            {
                transform.rotation = new Quaternion(initialRot.x, initialRot.y, Mathf.Lerp(targetRotation, initialRot.z, i / numberOfTicks), initialRot.w);
                transform.position = new Vector3(Mathf.Lerp(targetX, initialPos.x, i / numberOfTicks), Mathf.Lerp(targetY, initialPos.y, i / numberOfTicks), initialPos.z);
                yield return new WaitForEndOfFrame();
            }
            transform.position = initialPos;
            transform.rotation = initialRot;
        }
        yield return null;
    }

    /// <summary>
    /// Only raises the spin: with a base of 5, a velocity of 2 or -100 becomes 5, while 300 stays.
    /// </summary>
    private void FixedUpdate()
    {
        if (_firstShotFlag == true && _rigidbody.angularVelocity <= _baseSpinSpeed)
        {
            _rigidbody.angularVelocity = _baseSpinSpeed;
        }
    }

    /// <summary>
    /// A capacity of 0 stores 1 directly, with no event and no reload sound. Otherwise an amount of
    /// 0 or less fills to capacity.
    /// </summary>
    public void Reload(int amount = 0)
    {
        _firedBulletCount = 0;
        if (_currentGun.capacity == 0)
        {
            _ammo = 1;
        }
        else
        {
            ammo = amount > 0 ? amount : _currentGun.capacity;
            SoundManager.instance.PlaySfx(_currentGun.reloadSound, true);
        }
    }

    /// <summary>
    /// Resets the pose and ammo, stops any spin, and ends automatic fire.
    /// </summary>
    public void Clear()
    {
        transform.localRotation = _initialRotation;
        Reload(0);
        _rigidbody.angularVelocity = 0f;
        _isFiring = false;
    }

    /// <summary>
    /// Returns early when the prefab name equals the last equipped one. The old copy's destruction
    /// is deferred to the end of the frame and takes its children, including fever particles, with
    /// it. The new copy is activated even when the prefab is stored inactive.
    /// </summary>
    public void EquipGun(GunData gunData, bool reload = false)
    {
        if (_currentGun != null)
        {
            if (lastInstantiated == gunData.name)
            {
                return;
            }
            Destroy(_currentGun.gameObject);
        }
        _currentGun = Instantiate(gunData, transform);
        lastInstantiated = gunData.name;
        _rigidbody.angularDrag = _currentGun.angularDrag;
        _currentGun.gameObject.SetActive(true);
        if (reload)
            Reload(0);
    }
}
