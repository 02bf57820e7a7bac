/*
 * Moves a destructible target around a rectangular Track, takes bullet hits, shows boss emotes and
 * can teleport along the track. SetTrack starts TrackProgression on MainProcess. That coroutine
 * waits for the player's gun to spin, then alternates a straight phase and a quarter-circle corner
 * phase. It reads speed, the teleport flag and the hit cooldown from fields that Track and Hit
 * write. Hit lowers hp and sets a short cooldown that both pauses movement and blocks new hits; at
 * zero hp the target either destroys itself or scatters its pieces. Every enabled target listens
 * to Bullet.onCollision to pick emotes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class Target : MonoBehaviour {

    /// <summary>
    /// Raised through InvokeOnHitEvent for each accepted hit, passing the target that was hit.
    /// </summary>
    public static event Action<Target> onHit;


    [SerializeField] protected bool _isAlly;
    [SerializeField] protected ParticleSystem _particles;
    [SerializeField] protected AudioClip _destroyedSound;
    [SerializeField] protected bool _disableRotation;
    [SerializeField] protected int _hp = 1;
    [SerializeField] private bool _isBoss;
    public EmoteBoss _emotePrefab;
    public bool isAlly => _isAlly;
    public int hp => _hp;
    public bool isBoss => _isBoss;
    //State TP boss
    [SerializeField] SpriteRenderer _target;
    /// <summary>
    /// SetTpPhase sets this flag and TrackProgression reads it, runs ApplyTpPhase once and clears
    /// it; _tpBossPhase supplies the timings and the teleport type.
    /// </summary>
    bool _isTpPhase;
    BossPhase _tpBossPhase;
    public void SetTpPhase(BossPhase tpBossPhase = default) {
        _isTpPhase = true;
        _tpBossPhase = tpBossPhase;
    }
    public void UnsetTpPhase() {
        _isTpPhase = false;
    }

    /// <summary>
    /// Seconds since the last emote or target hit; Update fires a WAITING emote once this passes
    /// numberSecondsWaitingEmote (10 s).
    /// </summary>
    float currentSecondsWaiting = 0f;
    bool firstHit = true;
    float numberSecondsWaitingEmote = 10f;
    /// <summary>
    /// Fetches the BoxCollider2D lazily if Awake has not cached it yet, then returns its width in
    /// local units.
    /// </summary>
    public float width => _collider == null ? (_collider = GetComponent<BoxCollider2D>()).size.x : _collider.size.x;

    /// <summary>
    /// Set when hp reaches zero; every loop in TrackProgression checks it and ends the coroutine.
    /// </summary>
    public bool _isDestroyed = false;
    /// <summary>
    /// Bullet history used only to choose emotes: the previous hit type, and whether any bullet has
    /// been reported yet.
    /// </summary>
    Bullet.HitType _lastBulletHitType = Bullet.HitType.Ally;
    bool _firstShoot = true;
    private bool _speedChanged;
    private float _speed;

    /// <summary>
    /// Setting speed flags _speedChanged, so the movement coroutine recomputes duration and
    /// direction at its next fixed step; a negative value runs the target backwards.
    /// </summary>
    public float speed { get => _speed; set {
        _speed = value;
        _speedChanged = true;
    } }

    protected Track _track;
    /// <summary>
    /// Hit cooldown in seconds, where a negative value means none; Hit sets it to 0.1 and Cooldown
    /// counts it down.
    /// </summary>
    protected float _cooldown = -1;

    protected BoxCollider2D _collider;
    protected bool _isHit;

    /// <summary>
    /// Movement state shared between TrackProgression and the teleport handlers: segment ends, 0..1
    /// progress, corner indices, current phase and the current edge rotation.
    /// </summary>
    Vector3 _src;
    Vector3 _dst;
    float _trackTimer;
    int _currentPoint;
    int _nextIndex;
    bool _isInLinePhase;
    Quaternion _rotation;

    /// <summary>
    /// Remembers the pieces' original parent so ResetTarget can put them back after DestroyTarget
    /// has detached them.
    /// </summary>
    private void Awake() {
        _collider = GetComponent<BoxCollider2D>();
        if (_piecesDestroyed != null && _piecesDestroyed.Count > 0) {
            parentDestroyed = _piecesDestroyed[0].transform.parent;
        }
    }

    /// <summary>
    /// Loop conditions for forward travel (progress up to 1) and backward travel (progress down to
    /// 0).
    /// </summary>
    private bool CheckProgression01(float a) => a <= 1;
    private bool CheckInversedProgression01(float a) => a >= 0;

    /// <summary>
    /// While a cooldown is running, returns true and spends one step of it, so the movement loops
    /// keep waiting without advancing. Once the cooldown goes negative it clears _isHit, which lets
    /// Hit accept the next bullet.
    /// </summary>
    private bool Cooldown() {
        if (_cooldown < 0) {
            _isHit = false;
            return false;
        }
        _cooldown -= Time.deltaTime;
        return true;
    }

    /// <summary>
    /// Runs on MainProcess rather than on this object, so it can outlive the target; this is why it
    /// checks this and transform for null.
    /// </summary>
    private IEnumerator TrackProgression(int initialPoint, float initialT, float initialSpeed, Gun player) {
        _cooldown = -1;

        _trackTimer = initialT;
        _currentPoint = initialPoint;
        Transform transform = this.transform;
        bool isInversed = initialSpeed < 0;
        _speed = initialSpeed;
        _nextIndex = _track.GetNextIndex(_currentPoint, false);

        Vector3[] points = _track.GetPoints();
        float cornerRadius = _track.cornerRadius;
        Vector3 right = Vector3.right * cornerRadius;

        _src = points[initialPoint];
        _dst = points[_nextIndex];
        _rotation = Track.GetRotation(_src, _dst);
        Vector3 localRight = _rotation * right;
        // Both segment ends are pushed cornerRadius apart along the edge's rotated right axis; the
        // same adjustment is applied after each corner.
        _src -= localRight;
        _dst += localRight;

        transform.localPosition = Vector3.Lerp(_src, _dst, _trackTimer);
        transform.localRotation = _disableRotation ? Quaternion.identity : _rotation;

        // The target sits at its spawn pose and does not move until the player's gun starts
        // spinning.
        while (!player.isSpinning) {
            yield return null;
        }

        // durationInverse is speed divided by segment length, that is, progress per second. For
        // example, speed 2 on a segment of length 4 gives 0.5, so the target crosses it in 2 s.
        float durationInverse = ComputeDurationInverse(_src, _dst, _speed);
        // Inverse of the quarter-circle arc time. With radius 0.5 and speed 2 the arc is about
        // 0.785 long, giving about 2.55 per second, or roughly 0.39 s per corner.
        float cornerDurationInverse = 1 / (Mathf.PI / 2 * cornerRadius / _speed);

        Func<float, bool> progressionCheck;
        if (!isInversed) {
            progressionCheck = CheckProgression01;
        } else {
            progressionCheck = CheckInversedProgression01;
        }

        while (this != null) {
            if (_isDestroyed) {
                yield break;
            }
            _isInLinePhase = true;

            // Straight phase: runs until progress leaves 0..1 on the side the current direction
            // heads toward.
            while (progressionCheck(_trackTimer)) {
                if (_isDestroyed) {
                    yield break;
                }
                // The teleport runs as a nested coroutine; duration is recomputed afterwards
                // because the handlers replace _src and _dst.
                if (_isTpPhase) {
                    yield return ApplyTpPhase(points);
                    _isTpPhase = false;
                    durationInverse = ComputeDurationInverse(_src, _dst, _speed);
                }
                if (transform != null) {
                    transform.localPosition = Vector3.Lerp(_src, _dst, _trackTimer);
                }

                // Waits at least one fixed step, and keeps waiting without moving while a hit
                // cooldown runs.
                do {
                    if (_isDestroyed) {
                        yield break;
                    }
                    yield return new WaitForFixedUpdate();
                } while (Cooldown());

                // A speed change may flip direction, which only swaps the end test; the timer then
                // counts the other way along the same segment.
                if (_speedChanged) {
                    durationInverse = ComputeDurationInverse(_src, _dst, _speed);
                    isInversed = _speed < 0;

                    if (!isInversed) {
                        progressionCheck = CheckProgression01;
                    } else {
                        progressionCheck = CheckInversedProgression01;
                    }

                    _speedChanged = false;
                }
                _trackTimer += Time.deltaTime * durationInverse;
            }
            _isInLinePhase = false;

            // Steps both indices to enter the corner; _src and _dst now hold raw corner points,
            // not offset ones.
            _currentPoint = _track.GetNextIndex(_currentPoint, isInversed);
            _nextIndex = _track.GetNextIndex(_nextIndex, isInversed);

            _src = points[_currentPoint];
            _dst = points[_nextIndex];

            cornerDurationInverse = 1 / (Mathf.PI / 2 * cornerRadius / _speed);
            // Corner progress restarts at the end that matches the direction of travel.
            _trackTimer = isInversed ? 1 : 0;

            Quaternion dstRot;
            Quaternion srcRot;
            Vector3 cornerPoint;
            bool prevInversion = isInversed;

            while (progressionCheck(_trackTimer)) {
                if (_isDestroyed) {
                    yield break;
                }

                if (_isTpPhase) {
                    yield return ApplyTpPhase(points);
                    _isTpPhase = false;
                }

                // The angle goes from 0 to 90 degrees with progress. At 0 the position is
                // cornerPoint plus srcRot*right*radius; at 1 it is cornerPoint plus
                // srcRot*up*radius. The target therefore sweeps a quarter circle while its
                // rotation slerps 90 degrees about z.
                float rotAngle = Mathf.Lerp(0, Mathf.PI / 2, _trackTimer);
                float cos = Mathf.Cos(rotAngle);
                float sin = Mathf.Sin(rotAngle);

                // _rotation still holds the previous straight edge here; backward travel starts
                // from that edge rotated -90 degrees and ends on _rotation.
                if (isInversed) {
                    dstRot = _rotation;
                    srcRot = Quaternion.AngleAxis(-90, Vector3.forward) * _rotation;
                } else {
                    srcRot = _rotation;
                    dstRot = Quaternion.AngleAxis(90, Vector3.forward) * _rotation;
                }
                cornerPoint = isInversed ? _dst : _src;
                Vector3 position = cornerPoint + srcRot * (Vector3.right * (1 - sin) * cornerRadius);
                position += srcRot * (Vector3.up * (1 - cos) * cornerRadius);
                if (transform != null) {
                    if (!_disableRotation) {
                        transform.localRotation = Quaternion.Slerp(srcRot, dstRot, _trackTimer);
                    }
                    transform.localPosition = position;
                }

                do {
                    if (_isDestroyed) {
                        yield break;
                    }
                    yield return new WaitForFixedUpdate();
                } while (Cooldown());
                if (_speedChanged) {
                    cornerDurationInverse = 1 / (Mathf.PI / 2 * cornerRadius / _speed);
                    isInversed = _speed < 0;
                    // Direction flipped inside a corner: the indices step the other way, and
                    // _rotation is taken from the old ends before they are overwritten. The start
                    // and end rotations then swap roles.
                    if (prevInversion != isInversed) {
                        _currentPoint = _track.GetNextIndex(_currentPoint, isInversed);
                        _nextIndex = _track.GetNextIndex(_nextIndex, isInversed);

                        _rotation = Track.GetRotation(_src, _dst);
                        _src = points[_currentPoint];
                        _dst = points[_nextIndex];

                        cornerPoint = isInversed ? _dst : _src;
                        if (isInversed) {
                            dstRot = _rotation;
                            srcRot = Quaternion.AngleAxis(-90, Vector3.forward) * _rotation;

                            progressionCheck = CheckInversedProgression01;
                        } else {
                            srcRot = _rotation;
                            dstRot = Quaternion.AngleAxis(90, Vector3.forward) * _rotation;
                            progressionCheck = CheckProgression01;
                        }
                    }

                    _speedChanged = false;
                }
                prevInversion = isInversed;
                _trackTimer += Time.deltaTime * cornerDurationInverse;
            }

            // Leaving the corner: the new edge's rotation and offset ends are set up, and progress
            // restarts at 0 or 1, as at the start.
            _rotation = Track.GetRotation(_src, _dst);
            if (transform != null && !_disableRotation) {
                transform.localRotation = _rotation;
            }

            localRight = _rotation * right;
            _src -= localRight;
            _dst += localRight;

            durationInverse = ComputeDurationInverse(_src, _dst, _speed);
            _trackTimer = isInversed ? 1 : 0;
            if (_isDestroyed) {
                yield break;
            }
        }
    }
    /// <summary>
    /// Shrinks the target to zero scale over tpInTime, stays invisible for tpDuration, teleports
    /// once at the end of that hold, then grows back over tpOutTime. It yields once per frame, and
    /// any pending hit cooldown or speed change waits until it returns.
    /// </summary>
    private IEnumerator ApplyTpPhase(Vector3[] points) {

        float t = 0.0f;
        float alpha = 1f;
        while (this != null && t < _tpBossPhase.tpDatas.tpInTime) {
            alpha = 1f - t / _tpBossPhase.tpDatas.tpInTime;
            this.transform.localScale = new Vector3(alpha, alpha, 1f);
            t += Time.deltaTime;
            yield return null;
        }
        if (this == null) {
            yield break;
        }
        this.transform.localScale = new Vector3(0f, 0f, 0f);
        bool hasTp = false;
        t = 0f;
        while (this != null && t < _tpBossPhase.tpDatas.tpDuration) {
            t += Time.deltaTime;
            // The check follows the increment, so it fires on the last pass of the loop, right
            // after the hold time is used up.
            if (t > _tpBossPhase.tpDatas.tpDuration && !hasTp) {
                TPTarget(points);
                hasTp = true;
            }
            yield return null;
        }
        if (this == null) {
            yield break;
        }
        t = 0f;
        while (this != null && t < _tpBossPhase.tpDatas.tpOutTime) {
            alpha = t / _tpBossPhase.tpDatas.tpOutTime;
            this.transform.localScale = new Vector3(alpha, alpha, 1f);
            t += Time.deltaTime;
            yield return null;
        }
        if (this != null) {
            this.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Teleport types other than OppositeTp and RandomTp leave the target where it is.
    /// </summary>
    private void TPTarget(Vector3[] points) {
        switch (_tpBossPhase.tpDatas.tpType) {
            case TpData.TpType.OppositeTp:
                HandleOppositeTP(points);
                break;
            case TpData.TpType.RandomTp:
                HandleRandomTP(points);

                break;
        }
    }

    /// <summary>
    /// Moves the target to the mirrored place on the track. In the straight phase both indices
    /// shift by half the point count, so with 4 points edge 0→1 becomes 2→3. Progress is kept,
    /// placing the target at the same fraction along the opposite edge.
    /// </summary>
    private void HandleOppositeTP(Vector3[] points) {
        if (_isInLinePhase) {
            _currentPoint = (_currentPoint + points.Length / 2) % points.Length;
            _nextIndex = (_nextIndex + points.Length / 2) % points.Length;
            _src = points[_currentPoint];
            _dst = points[_nextIndex];
            _rotation = Track.GetRotation(_src, _dst);
            Vector3 localRight = _rotation * Vector3.right * _track.cornerRadius;
            _src -= localRight;
            _dst += localRight;
            this.transform.localPosition = Vector3.Lerp(_src, _dst, _trackTimer);
            this.transform.localRotation = _disableRotation ? Quaternion.identity : _rotation;
        } else {
            // In a corner the indices shift by one less, the incoming edge's rotation is taken,
            // and then one step in the travel direction lands on the corner. For example, going
            // forward with 4 points, corner 1 moves to 2 and then to 3.
            _currentPoint = (_currentPoint + points.Length / 2 - 1) % points.Length;
            _nextIndex = (_nextIndex + points.Length / 2 - 1) % points.Length;
            _src = points[_currentPoint];
            _dst = points[_nextIndex];
            _rotation = Track.GetRotation(_src, _dst);
            
            bool isInversed = _speed < 0;

            _currentPoint = _track.GetNextIndex(_currentPoint, isInversed);
            _nextIndex = _track.GetNextIndex(_nextIndex, isInversed);

            _src = points[_currentPoint];
            _dst = points[_nextIndex];
            Quaternion dstRot;
            Quaternion srcRot;
            if (isInversed) {
                dstRot = _rotation;
                srcRot = Quaternion.AngleAxis(-90, Vector3.forward) * _rotation;

            } else {
                srcRot = _rotation;
                dstRot = Quaternion.AngleAxis(90, Vector3.forward) * _rotation;
            }
            Vector3 cornerPoint = isInversed ? _dst : _src;
            float rotAngle = Mathf.Lerp(0, Mathf.PI / 2, _trackTimer);
            float cos = Mathf.Cos(rotAngle);
            float sin = Mathf.Sin(rotAngle);
            Vector3 position = cornerPoint + srcRot * (Vector3.right * (1 - sin) * _track.cornerRadius);
            position += srcRot * (Vector3.up * (1 - cos) * _track.cornerRadius);
            if (transform != null) {
                if (!_disableRotation) {
                    transform.localRotation = Quaternion.Slerp(srcRot, dstRot, _trackTimer);
                }
                transform.localPosition = position;

            }

        }
    }

    /// <summary>
    /// Makes the same moves as HandleOppositeTP, but with a random index shift in 0..Length-1 and a
    /// random progress in 0..1; a shift of 0 keeps the current edge or corner.
    /// </summary>
    private void HandleRandomTP(Vector3[] points) {
        int randomOffset = UnityEngine.Random.Range(0, points.Length);

        if (_isInLinePhase) {
            _currentPoint = (_currentPoint + randomOffset) % points.Length;
            _nextIndex = (_nextIndex + randomOffset) % points.Length;
            _src = points[_currentPoint];
            _dst = points[_nextIndex];
            _rotation = Track.GetRotation(_src, _dst);
            Vector3 localRight = _rotation * Vector3.right * _track.cornerRadius;
            _src -= localRight;
            _dst += localRight;
            _trackTimer = UnityEngine.Random.Range(0, 1f);

            this.transform.localPosition = Vector3.Lerp(_src, _dst, _trackTimer);
            this.transform.localRotation = _disableRotation ? Quaternion.identity : _rotation;
        } else {
            _currentPoint = (_currentPoint + randomOffset) % points.Length;
            _nextIndex = (_nextIndex + randomOffset) % points.Length;
            _src = points[_currentPoint];
            _dst = points[_nextIndex];
            _rotation = Track.GetRotation(_src, _dst);

            bool isInversed = _speed < 0;

            _currentPoint = _track.GetNextIndex(_currentPoint, isInversed);
            _nextIndex = _track.GetNextIndex(_nextIndex, isInversed);

            _src = points[_currentPoint];
            _dst = points[_nextIndex];
            Quaternion dstRot;
            Quaternion srcRot;
            if (isInversed) {
                dstRot = _rotation;
                srcRot = Quaternion.AngleAxis(-90, Vector3.forward) * _rotation;

            } else {
                srcRot = _rotation;
                dstRot = Quaternion.AngleAxis(90, Vector3.forward) * _rotation;
            }
            Vector3 cornerPoint = isInversed ? _dst : _src;
            _trackTimer = UnityEngine.Random.Range(0, 1f);
            float rotAngle = Mathf.Lerp(0, Mathf.PI / 2, _trackTimer);
            float cos = Mathf.Cos(rotAngle);
            float sin = Mathf.Sin(rotAngle);
            Vector3 position = cornerPoint + srcRot * (Vector3.right * (1 - sin) * _track.cornerRadius);
            position += srcRot * (Vector3.up * (1 - cos) * _track.cornerRadius);
            if (transform != null) {
                if (!_disableRotation) {
                    transform.localRotation = Quaternion.Slerp(srcRot, dstRot, _trackTimer);
                }
                transform.localPosition = position;
            }
        }
    }

    /// <summary>
    /// Returns speed over distance. A speed of 0 gives 0, so the target holds still; a negative
    /// speed gives a negative rate.
    /// </summary>
    private static float ComputeDurationInverse(Vector3 src, Vector3 dst, float unitsPerSecond) {
        float distance = Vector3.Distance(src, dst);
        return 1 / (distance / unitsPerSecond);
    }

    /// <summary>
    /// Subscribes to bullet collisions and restores the intact look and hit state, so a re-enabled
    /// target can be hit again.
    /// </summary>
    private void OnEnable() {
        Bullet.onCollision += OnCollisionBullet;
        _isHit = false;

        SetTarget(false);
        _isDestroyed = false;
    }

    private void OnDisable() {
        Bullet.onCollision -= OnCollisionBullet;

    }

    /// <summary>
    /// The target argument is not checked, so each enabled target reacts to every bullet event. A
    /// miss picks FIRST_SHOOT_MISS for the very first bullet, SECOND_MISS_IN_A_ROW after another
    /// miss, and MISS otherwise. A target hit while hp is above zero picks FIRST_SHOOT_HIT,
    /// FIRST_HIT, SECOND_HIT_IN_A_ROW or HIT, in that priority. Other hit types show nothing but
    /// still count as the last type.
    /// </summary>
    private void OnCollisionBullet(Bullet.HitType hitType, HitTargetInfo target) {
        if (hitType == Bullet.HitType.Missed) {            
            if (_firstShoot) {
                TriggerEmote(BossEmoteState.FIRST_SHOOT_MISS);
            }else if (_lastBulletHitType == Bullet.HitType.Missed) {
                TriggerEmote(BossEmoteState.SECOND_MISS_IN_A_ROW);
            }else {
                TriggerEmote(BossEmoteState.MISS);
            }
        }            
        else if (hitType == Bullet.HitType.Target) {
            if (_hp>0) {

                if (firstHit && _firstShoot) {

                    TriggerEmote(BossEmoteState.FIRST_SHOOT_HIT);
                } else if (firstHit) {
                    TriggerEmote(BossEmoteState.FIRST_HIT);
                } else if (_lastBulletHitType == Bullet.HitType.Target) {
                    TriggerEmote(BossEmoteState.SECOND_HIT_IN_A_ROW);
                }else {
                    TriggerEmote(BossEmoteState.HIT);
                }
                firstHit = false;

            }
            // A target hit resets the idle timer even when no emote is shown.
            currentSecondsWaiting = 0;
        }

        _lastBulletHitType = hitType;
        _firstShoot = false;
    }

    /// <summary>
    /// Returns false while a previous hit's cooldown is running; otherwise counts the hit and
    /// returns true. _isHit is cleared only by Cooldown in the movement coroutine or by OnEnable.
    /// Once the target is destroyed that coroutine stops, so later calls keep returning false.
    /// </summary>
    public virtual bool Hit(Rigidbody2D rigibodyHitter) {
        if (_isHit) {
            return false;
        }

        _isHit = true;

        --_hp;

        Vibration.Haptic(Haptic.FeedbackMode.MEDIUM, true);

        InvokeOnHitEvent();

        // Add CoolDown for the collider
        _cooldown = 0.1f;

        // Sound & VFX

        if (_hp <= 0) {

            // With no pieces the object is removed at once; otherwise the pieces are scattered and
            // the object is removed 3 s later.
            if (_piecesDestroyed == null || _piecesDestroyed.Count == 0) {
                Destroy(gameObject);
            } else {
                SetTarget(true, rigibodyHitter);
            }

            _isDestroyed = true;

            SoundManager.instance.PlaySfx(_destroyedSound, true, 1f, false, true);

        }

        // Particles spawn for every accepted hit, fatal or not.
        if(_particles!= null) {
            Instantiate(_particles, this.transform.position, Quaternion.identity);
        }

        return true;
    }

    
    private void Update()
    {
        currentSecondsWaiting += Time.deltaTime;

        if(currentSecondsWaiting > this.numberSecondsWaitingEmote)
        {
            TriggerEmote(BossEmoteState.WAITING);
        }

    }

    EmoteBoss currentEmoteDisplayed;

    /// <summary>
    /// Spawns a new emote when none is showing or the current one is marked toDestroy. While one is
    /// showing, MISS, FIRST_SHOOT_MISS and WAITING are dropped, and other states reuse the existing
    /// emote.
    /// </summary>
    private void TriggerEmote(BossEmoteState state)
    {
        if (_emotePrefab != null) {
            if (currentEmoteDisplayed == null || currentEmoteDisplayed.toDestroy) {
                currentEmoteDisplayed = Instantiate(_emotePrefab);
            }else if (state == BossEmoteState.MISS || state == BossEmoteState.FIRST_SHOOT_MISS || state == BossEmoteState.WAITING) {

                // This early return skips the idle-timer reset below, so a dropped WAITING emote
                // is retried on each Update until the current emote is gone.
                return;
            }

            if (currentEmoteDisplayed != null && this.transform!=null) {
                currentEmoteDisplayed.IntializeEmote(state, this.transform, _disableRotation);
            }
        }

            // Reset even when _emotePrefab is null, so WAITING fires at most about every 10 s.
            currentSecondsWaiting = 0;
    }

    protected void InvokeOnHitEvent() {
        onHit?.Invoke(this);
    }

    public void SetTrack(Track track, int initialPoint, float initialT, float targetSpeed, Gun player) {
        _track = track;
        // _track must be assigned first, because the coroutine reads it before its first yield.
        MainProcess.instance.StartCoroutine(TrackProgression(initialPoint, initialT, targetSpeed, player));
    }

    public void SetHp(int hp) {
        _hp = hp;
    }

    #region Destruction
    [Header("Destruction")]
    [SerializeField] private List<GameObject> _piecesDestroyed;

    [SerializeField]
    public Transform bulletEditor;


    /// <summary>
    /// Piece scatter tuning: each axis of the direction is scaled by 1±randomMultiplier and shifted
    /// by ±randomOffset. Impulse strength is multiplier±multiplierRandom; for example, 10±4 gives 6
    /// to 14.
    /// </summary>
    [SerializeField] public float randomMultiplier = 0.5f ;
    [SerializeField] public float randomOffset = 0.4f ;
    [SerializeField] public float multiplier = 10f ;
    [SerializeField] public float multiplierRandom = 4f ;


    /// <summary>
    /// Per-frame spin of each piece in degrees, drawn once in ±angleRandom.
    /// </summary>
    [SerializeField] public float angleRandom = 4f ;
    Transform parentDestroyed;
    /// <summary>
    /// false restores the intact target; true breaks it apart away from the hitter's side.
    /// </summary>
    public void SetTarget(bool hitten, Rigidbody2D rigibodyHitter = null) {
        if (!hitten) {
            ResetTarget();
        }else {
            DestroyTarget(rigibodyHitter);
        }
    }

    public void ResetTarget() {
        if (_target != null) {
            _target.enabled = true;
        }
        if(_collider!= null) {
            _collider.enabled = true;
        }
        // Pieces go back, hidden, under their original parent with their local pose reset.
        foreach (GameObject obj in _piecesDestroyed) {
            obj.SetActive(false);
            obj.transform.SetParent(parentDestroyed);
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Hides the sprite, turns off the collider and detaches from the track so the remains stay
    /// where they are; outside editor mode the object is removed after 3 s.
    /// </summary>
    public void DestroyTarget(Vector3 positionHitter, bool editor = false) {
        if (_target != null) {
            _target.enabled = false;

        }
        if (_collider != null) {
            _collider.enabled = false;

        }
        transform.SetParent(null);
        if (!editor) {
            Destroy(gameObject, 3);
        }
        // Pieces fly along the direction from the point (0, 1.5, 0) toward the hitter.
        Vector3 dir = (positionHitter - new Vector3(0, 1.5f, 0)).normalized;
        foreach (GameObject obj in _piecesDestroyed) {
            obj.SetActive(true);
            // The pose is reset while the piece is still a child of the target, so it starts at
            // the target's position.
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;

            Vector2 vectorBullet = new Vector2(
                dir.x * UnityEngine.Random.Range(1 - randomMultiplier, 1 + randomMultiplier) + UnityEngine.Random.Range(-randomOffset, randomOffset),
                dir.y * UnityEngine.Random.Range(1 - randomMultiplier, 1 + randomMultiplier) + UnityEngine.Random.Range(-randomOffset, randomOffset)).normalized;

            obj.GetComponent<Rigidbody2D>().AddForce(vectorBullet * (multiplier + UnityEngine.Random.Range(-multiplierRandom, multiplierRandom)), ForceMode2D.Impulse);

            // The spin runs on this target, so outside editor mode it stops when the target is
            // destroyed at 3 s, before its 5 s run ends.
            StartCoroutine(RotatePieceRandom(obj.transform));

            obj.transform.SetParent(null);
            if (!editor) {
                Destroy(obj.gameObject, 3);
            }
        }
    }
    public void DestroyTarget(Rigidbody2D rigibodyHitter) {
        DestroyTarget(rigibodyHitter.transform.position, false);
    }

    /// <summary>
    /// Waits one frame, then each frame turns the piece by the same random angle for 5 s.
    /// </summary>
    IEnumerator RotatePieceRandom(Transform piece) {
        yield return null;
        float duration = 5;
        float randomTicks = UnityEngine.Random.Range(-angleRandom, angleRandom);
        float currentDuration = 0;
        while (currentDuration < duration) {
            currentDuration += Time.deltaTime;
            piece.Rotate(piece.forward, randomTicks);
            yield return null;
        }
    }


    #endregion


}
