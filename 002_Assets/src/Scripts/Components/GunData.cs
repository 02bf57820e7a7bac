/*
 * Holds one gun's serialized setup on its prefab: muzzle, bullet prefabs, particles, sounds,
 * haptics and firing numbers, exposed through read-only properties. Gun instantiates the prefab as
 * its child and reads these values from that copy on each shot, reload or vibration.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class GunData : MonoBehaviour
{
    [SerializeField]
    protected Transform _muzzle;
    [SerializeField]
    private Bullet _bullet;
    [SerializeField]
    private Bullet _feverBullet;
    [SerializeField]
    private GameObject _muzzleParticles;
    [SerializeField]
    private GameObject _feverMuzzleParticles;
    [SerializeField]
    private float _spreadAngle;
    /// <summary>
    /// Keeps values serialized under the old field name _sound.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("_sound")]
    private AudioClip _fireSound;
    /// <summary>
    /// Start, loop and end are used only when _fireSound is null, and the loop begins only when
    /// both start and loop are set.
    /// </summary>
    [SerializeField]
    private AudioClip _fireSoundStart;
    [SerializeField]
    private AudioClip _fireSoundLoop;
    [SerializeField]
    private AudioClip _fireSoundEnd;
    [SerializeField]
    private AudioClip _reloadSound;
    [SerializeField]
    private GunHaptic[] _taptics;
    /// <summary>
    /// A value of 0 makes ammo unlimited for Gun.
    /// </summary>
    [SerializeField]
    private int _capacity = 5;
    /// <summary>
    /// A value of 0 or less gives one shot per press; a positive value gives automatic fire every
    /// 60/rpm seconds, for example 0.5 s at 120.
    /// </summary>
    [SerializeField]
    private int _rpm = -1;
    /// <summary>
    /// Torque impulse per shot; it also scales the offset of the shake animation.
    /// </summary>
    [SerializeField]
    private float _fireForce = 50f;
    /// <summary>
    /// Multiplies the bullet's up vector to give the launch vector.
    /// </summary>
    [SerializeField]
    private float _bulletForce = 15f;
    /// <summary>
    /// Played or stopped together by Gun.SetAdditionnalParticulesPlay.
    /// </summary>
    [SerializeField]
    public List<ParticleSystem> _additionnalFX = new List<ParticleSystem>();
    /// <summary>
    /// Used only when _spreadAngle is above 0; otherwise each shot is a single bullet.
    /// </summary>
    [SerializeField]
    private int _pellets = 1;
    /// <summary>
    /// Copied onto the Rigidbody2D when the gun is equipped, so it sets how fast the spin decays.
    /// </summary>
    [SerializeField]
    private float _angularDrag = 1.0f;
    
    /// <summary>
    /// True spawns a new muzzle effect per shot; false reuses one instance. It also selects the
    /// shake preset.
    /// </summary>
    [SerializeField]
    private bool _oneShotFX = true;

    [SerializeField]
    private bool _useBullets = true;

    /// <summary>
    /// Passed by OverrideGunShot as forceSoundImpact.
    /// </summary>
    [SerializeField]
    private bool _impactSoundOnShop = false;

    [SerializeField]
    private List<GunType> _thisGunType = new List<GunType>() { GunType.NONE };


    public int capacity
    {
        get
        {
            return _capacity;
        }
    }
    public int rpm
    {
        get
        {
            return _rpm;
        }
    }
    public float fireForce
    {
        get
        {
            return _fireForce;
        }
    }
    public virtual Transform muzzle
    {
        get
        {
            return _muzzle;
        }
    }
    public Bullet bullet
    {
        get
        {
            return _bullet;
        }
    }
    public Bullet feverBullet
    {
        get
        {
            return _feverBullet;
        }
    }
    public float bulletForce
    {
        get
        {
            return _bulletForce;
        }
    }

    public GameObject muzzleParticles
    {
        get
        {
            return _muzzleParticles;
        }
    }

    public GameObject feverMuzzleParticles
    {
        get
        {
            return _feverMuzzleParticles;
        }
    }

    public float spreadAngle
    {
        get
        {
            return _spreadAngle;
        }
    }
    public int pellets
    {
        get
        {
            return _pellets;
        }
    }
    public float angularDrag
    {
        get
        {
            return _angularDrag;
        }
    }
    public AudioClip fireSound
    {
        get
        {
            return _fireSound;
        }
    }

    public AudioClip fireSoundStart
    {
        get
        {
            return _fireSoundStart;
        }
    }

    public AudioClip fireSoundEnd
    {
        get
        {
            return _fireSoundEnd;
        }
    }

    public AudioClip fireSoundLoop
    {
        get
        {
            return _fireSoundLoop;
        }
    }

    public AudioClip reloadSound
    {
        get
        {
            return _reloadSound;
        }
    }

    public GunHaptic[] taptics
    {
        get
        {
            return _taptics;
        }
    }

    public bool oneShotFX
    {
        get
        {
            return _oneShotFX;
        }
    }

    public bool useBullets
    {
        get
        {
            return _useBullets;
        }
    }

    public bool impactSoundOnShop
    {
        get
        {
            return _impactSoundOnShop;
        }
    }

    public List<GunType> thisGunType
    {
        get
        {
            return _thisGunType;
        }
    }

    /// <summary>
    /// Also searches inactive children.
    /// </summary>
    public virtual Sprite GetSprite()
    {
        return GetComponentInChildren<SpriteRenderer>(true).sprite;
    }
}
