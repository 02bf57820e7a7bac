/*
 * Moves a pooled bullet, detects the first target it touches and reports the result through the
 * static onCollision event, either directly or through a Shell that gathers every pellet of one
 * shot. Launch resets the per-shot state. Update sweeps a ray between frames so fast bullets still
 * register hits, and both that sweep and trigger contacts go through OnTriggerEnter2D. A bullet
 * reports at most one outcome, either a hit or the miss sent by NotifyTriggerExit. Start, which
 * ReUse reruns, restores trail lengths and returns the bullet to the pool after two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Snapshot of a hit target taken just after the hit is applied, so hp is the value after damage.
/// </summary>
public class HitTargetInfo
{
    public Vector3 position;
    public Vector3 up;
    public int hp;
}

public class Bullet : PoolableItem
{
    [SerializeField] protected Rigidbody2D _rigidBody;
    [SerializeField] private ImpactEffect _impactEffect;
    [SerializeField] private UnityEngine.AudioClip _impactSound;

    public enum HitType
    {
        Missed,
        Target,
        Ally
    }

    /// <summary>
    /// Raised per unpelleted bullet, or per resolved shell entry; the target info is null on
    /// misses.
    /// </summary>
    public delegate void BulletCollisionDelegate(HitType hitType, HitTargetInfo target);
    public static event BulletCollisionDelegate onCollision;

    /// <summary>
    /// Set when the bullet is one pellet of a multi-pellet shot; its outcome then goes to the shell
    /// instead of to onCollision.
    /// </summary>
    Shell _shell = null;

    /// <summary>
    /// Makes each bullet report only one outcome until it is launched again.
    /// </summary>
    bool _hasHit = false;

    /// <summary>
    /// When false, Update skips the ray sweep, so only trigger contacts can register a hit.
    /// </summary>
    bool _ammoLogic = true;

    Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// -1 means the Target layer mask has not been looked up yet.
    /// </summary>
    int layerMaskTarget = -1;

    /// <summary>
    /// Call after taking the bullet from the pool. It clears the hit flag and sets the sweep start
    /// to the current position, so the first ray does not reach back to an old location.
    /// </summary>
    public void Launch(Vector3 force, Shell shell = null, bool ammoLogic = true)
    {
        lastPosition = transform.position;

        _rigidBody.AddForce(force, ForceMode2D.Impulse);
        _ammoLogic = ammoLogic;
        _hasHit = false;
        _shell = shell;
    }

    public void Update()
    {
        if (_hasHit || !_ammoLogic)
        {
            return;
        }

        if (layerMaskTarget < 0)
        {
            layerMaskTarget = LayerMask.GetMask("Target");
        }

        var from = lastPosition;
        from.z = 0;
        var to = transform.position;
        to.z = 0;

        Debug.DrawLine(from, to, Color.red);

        // Casts a ray on the Target layer from last frame's position to the current one, with both
        // flattened to z 0, catching targets passed through between frames.
        var hit = Physics2D.Raycast(from, to - from, Vector3.Distance(from, to), layerMaskTarget);
        if (hit.collider != null)
        {
            OnTriggerEnter2D(hit.collider);
        }

        lastPosition = to;
    }

    float trailTime = -1;

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (_hasHit)
        {
            return;
        }

        // Objects on the Track layer are not targets, so touching them does not use up the
        // bullet's hit.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Track"))
        {
            // Not a target, feel free to continue through
            return;
        }
        var target = collider.GetComponent<Target>();
        var hitCounted = target.Hit(_rigidBody);
        _hasHit = true;

        // notify the collision if anyone is listening
        if (onCollision != null)
        {
            // Everything from here runs only while something listens to onCollision, including
            // shell counting, the impact effect and the sound. A hit the target did not count is
            // reported as Missed; a counted hit is reported as Ally or Target.
            var type = hitCounted ? (target.isAlly ? HitType.Ally : HitType.Target) : HitType.Missed;
			
            HitTargetInfo hitTargetInfo = null;
            if (target != null)
            {
                hitTargetInfo = new HitTargetInfo() { hp = target.hp, position = target.transform.position, up = target.transform.up };
            }
            if (_shell != null)
            {
                _shell.IncrementHit(type, hitTargetInfo);
            }
            else
            {
                if(onCollision != null)
                    onCollision(type, hitTargetInfo);
            }
            // Drops the reference so this bullet reports to that shell only once.
            _shell = null;

			//Display an impact animation on the target of shot
			if (_impactEffect != null && hitCounted)
			{
				ImpactEffect effect = Instantiate(_impactEffect, target.transform.position,Quaternion.identity);
				Vector3 dir = effect.transform.position - this.transform.position;
				float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
				// Rotates the effect so its local up axis points from the bullet to the target.
				// For a target straight to the right, the angle is 0 and the rotation is -90
				// degrees.
				effect.transform.rotation = Quaternion.Euler(0,0,angle-90);
			}
            if (_impactSound != null && hitCounted)
                PlaySoundimpact();
            SpecificImpactBehaviour(type, hitTargetInfo);
        }

    }
    
    
    protected virtual void SpecificImpactBehaviour(HitType hitType, HitTargetInfo hitTargetInfo)
    {
    }

    public void PlaySoundimpact()
    {
        TORDATRA.TelbetorStarterKit.SoundManager.instance.PlaySfx(_impactSound, true, 1f, false, true);
    }    

    /// <summary>
    /// Called when the bullet leaves the track. If it has not hit anything, it reports a miss and
    /// returns to the pool 0.5 seconds later.
    /// </summary>
    public void NotifyTriggerExit(GameObject track)
    {
        if (_hasHit)
        {
            return;
        }
        _hasHit = true;

        if (_shell != null)
        {
            _shell.IncrementHit(HitType.Missed, null);
        }
        else
        {
            if (onCollision != null)
                onCollision(HitType.Missed, null);
        }

        StartCoroutine(DestroyIn(0.5f));

        _shell = null;
    }

    /// <summary>
    /// Waits one frame, then records the first enabled trail's time on the first run. Every other
    /// enabled trail, and every trail on later runs, is reset to that time, undoing the zero set by
    /// SelfDestroy. The bullet then returns to the pool two seconds later.
    /// </summary>
    protected IEnumerator Start()
    {
        yield return null;
        // Trail renderer times are tweaked by gunmode, we need to remember them
        var trails = GetComponentsInChildren<TrailRenderer>();
        foreach (var trail in trails)
        {
            if (trail != null && trail.enabled)
            {
                if (trailTime == -1)
                {
                    trailTime = trail.time;
                }
                else
                {
                    trail.time = trailTime;
                }
            }
        }
        yield return DestroyIn(2f);
    }

    IEnumerator DestroyIn(float secondsToDestroy)
    {
        yield return new WaitForSeconds(secondsToDestroy);
        SelfDestroy();

        yield return null;
        // One frame after returning to the pool, the bullet moves to the origin while keeping its
        // z.
        transform.position = new Vector3(0, 0, transform.position.z);

    }

    /// <summary>
    /// Stops motion and sets trail time to 0 so the trails vanish, then hands the bullet back to
    /// the Bullet pool.
    /// </summary>
    protected void SelfDestroy()
    {
        _rigidBody.velocity = Vector2.zero;
        var trails = GetComponentsInChildren<TrailRenderer>();
        foreach (var trail in trails)
        {
            if (trail != null && trail.enabled)
            {
                trail.time = 0;
            }
        }

        PoolingManager<Bullet>.Instance.DestroyBullet(this);
    }

    public override void ReUse()
    {
        StartCoroutine(Start());
    }

    /// <summary>
    /// Gathers the outcomes of all pellets from one shot and resolves them once pelletsCount
    /// outcomes have arrived.
    /// </summary>
    public class Shell
    {

        public int pelletsCount;
        List<HitState> _hitList = new List<HitState>();

        int _counter;

        public void IncrementHit(HitType hitType , HitTargetInfo target)
        {
            _counter += 1;

            _hitList.Add(new HitState()
            {
                _hitType = hitType,
                _hitTarget = target
            });

            // Example: with pelletsCount 3 and results Target, Missed, Target, the third call
            // resolves the shot and notifies two Target hits.
            if (_counter >= pelletsCount)
            {
                ComputeShots();
            }
        }

        // Notify hits based on prioritization:
        //  - an ally will always get notified
        //  - unless there is none, then every target hit will notify
        //  - unless there is none, then it will be a miss
        void ComputeShots()
        {
            bool noTargetHit = true;

            foreach (HitState hit in _hitList)
            {
                if (hit._hitType == HitType.Ally)
                {
                    Bullet.onCollision(hit._hitType, hit._hitTarget);
                    return;
                }
            }

            foreach (HitState hit in _hitList)
            {
                if (hit._hitType == HitType.Target)
                {
                    noTargetHit = false;
                    Bullet.onCollision(hit._hitType, hit._hitTarget);
                }
            }

            if (noTargetHit)
            {
                Bullet.onCollision(HitType.Missed, null);
            }
        }

    }

    public class HitState
    {
        public HitTargetInfo _hitTarget;
        public HitType _hitType;
    }
}
