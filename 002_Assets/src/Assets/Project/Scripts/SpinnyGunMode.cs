/*
 * Runs one spinning-gun play session. It picks each stage's target layout from pools, counts the
 * hits reported by bullet events, and decides how each stage ends. The handlers registered in
 * OnInitialize feed shared counters: every fire event adds a pending result, and every bullet
 * collision removes one and updates the streak, fever mode, score and currency. ResolveStageEnd
 * starts a coroutine that waits until no results are pending, then either advances with
 * SetNextStage or requests game over, which may first offer a save-me prompt. On boss stages a
 * phase coroutine drives target speed. PlayerPrefs keep the best stage, the fortune wheel boss
 * count and the played-gun list.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TORDATRA.TelbetorStarterKit;

/// <summary>
/// The asset menu entry lets designers create this mode as an asset; the serialized fields below
/// are its tuning values.
/// </summary>
[CreateAssetMenu(fileName = "SpinnyGunMode", menuName = "SG/DefaultMode",  order = 1)]
public class SpinnyGunMode : GameMode<SpinnyGunMode>
{
    /// <summary>
    /// With instant replay, the gun's local rotation is reset to identity before switching modes;
    /// otherwise the base mode is entered. The switch goes through MainProcess, whose onModeChanged
    /// event this class also handles.
    /// </summary>
    public void Clear(bool isInstantReplay = false)
    {
        _player.Clear();
        if (isInstantReplay)
        {
            _player.transform.localRotation = Quaternion.identity;
            MainProcess.instance.SetMode(MainProcess.InGameModes.InstantReplay);
        }
        else
            MainProcess.instance.SetMode(MainProcess.InGameModes.Base);
    }

    /// <summary>
    /// Subscribes the static event handlers that drive the session, then caches the scene's Track
    /// and the Gun on the object tagged Player, so both must exist in the scene when this runs.
    /// </summary>
    protected override void OnInitialize()
    {
        Bullet.onCollision += Bullet_onCollision;
        Gun.onInGameFire += Gun_onInGameFire;
        MainProcess.onModeChanged += MainProcess_onModeChanged;
        Target.onHit += Target_onHit;

        _track = FindObjectOfType<Track>();
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();

        spawnedTargets = new List<Target>();

        LoadPlayedGunsPref();

        // Replaces the serialized reference with an instantiated copy, so the Spin, Clear and
        // GetAvailableRewards calls below act on that copy.
        _fortuneWheel = Instantiate(_fortuneWheel);
    }

    /// <summary>
    /// Each boss hit flips the direction flag, so two hits restore the original direction. The hit
    /// flag tells ApplyBossPhases to reapply the speed in the middle of a phase.
    /// </summary>
    private void Target_onHit(Target target)
    {
        if (target.isBoss)
        {
            _bossHitFlag = true;
            _isSpeedInversed = !_isSpeedInversed;
        }
    }

    [SerializeField]
    private AudioClip _music;

    [SerializeField]
    private StagePool[] _stagePools = null;
    [SerializeField]
    private StagePool[] _bossPools = null;

    /// <summary>
    /// CheckFortuneWheel makes the wheel available once this many bosses have been beaten.
    /// </summary>
    [SerializeField]
    private int _numberBossToGetFortuneWheel = 4;

    /// <summary>
    /// Every stage whose number is a multiple of this is a boss stage; with 5, stages 5, 10, 15 and
    /// so on are boss stages.
    /// </summary>
    [SerializeField]
    private int _bossStageInterval = 5;

    [SerializeField]
    private int _bossReward = 5;

    /// <summary>
    /// ShouldSaveMe offers save-me only once the stage count reaches this value.
    /// </summary>
    [SerializeField]
    private int _saveMeMinStage = 4;

    [SerializeField]
    private EmoteBoss _emoteBossPrefab;

    public BossSecretStage[] GetSecretBossPools()
    {
        return _superSecretBossPools;
    }

    public StagePool[] GetBossPools()
    {
        return _bossPools;
    }

    public bool hasBeenSavedWithSaveMe { get; private set; }

    public int streakCount { get { return _streakCount; } }
    public bool isInFeverMode { get { return _isInFeverMode; } }
    public int bossRewardScore { get { return _bossRewardScore; } }
    public int fieverModeEnterCap { get { return _fieverModeEnterCap; } }
    public int maxShotstreakScoreReward { get { return _maxShotstreakScoreReward; } }

    /// <summary>
    /// Freezes scaled time while the save-me prompt is shown; OnSaved and OnGameOver set it back to
    /// 1.
    /// </summary>
    protected override void OnSaveMePrompted()
    {
        Time.timeScale = 0;
    }

    /// <summary>
    /// Reloads the gun and re-enables firing, which ResolveStageEnd and RequestGameOver had turned
    /// off.
    /// </summary>
    protected override void OnSaved()
    {
        Time.timeScale = 1;
        _player.Reload(0);
        _player.canFire(true);

    }

    /// <summary>
    /// Leaving this mode clears the gun. Entering it drops the invulnerability flag, so the first
    /// miss of a new session is not excused by an old streak.
    /// </summary>
    private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
    {
        if (newMode != this && previousMode == this)
            _player.Clear();

        if (newMode == this)
        {
            _streakshotInvulnerability = false;
        }
    }

    public bool isPlaying { get; private set; }

    /// <summary>
    /// Indexes of stages already used from the current normal and boss pools, plus the Stage
    /// objects already used from hard overriding pools; they stop stages from repeating until each
    /// set is cleared.
    /// </summary>
    private HashSet<int> _pickedStages = new HashSet<int>();
    private HashSet<int> _pickedBossStages = new HashSet<int>();
    private HashSet<Stage> _pickedBossStagesOverriding = new HashSet<Stage>();

    [SerializeField]
    private float _streakshotInvulnerabilityDuration = 2f;
    /// <summary>
    /// Counted down by StreakshotInvulnerabilityCoroutine and pushed back to the full duration by
    /// each hit while invulnerability is active.
    /// </summary>
    private float _streakshotInvulnerabilityTimer = 2f;
    private Coroutine _bossPhaseCoroutine = null;
    private BossStage _currentBoss;

    [SerializeField]
    private int _bossRewardScore = 20;

    [SerializeField]
    private int _fieverModeEnterCap = 3;

    [SerializeField]
    private int _maxShotstreakScoreReward = 10;

    public int numberBossToGetFortuneWheel
    {
        get
        {
            return _numberBossToGetFortuneWheel;
        }
    }

    /// <summary>
    /// Adds one pending result per fire event, whatever firedBulletCount is. Bullet_onCollision
    /// removes one per collision, and ResolveStageEndCoroutine waits until the count reaches zero.
    /// </summary>
    private void Gun_onInGameFire(int firedBulletCount)
    {
        _expectedHitResults++;
        if (_player != null && _player.equippedGun != null && _player.equippedGun.useBullets)
            SGAchievements.Increment(SGAchievements.AchievementType.Bullets, 1);
    }

    /// <summary>
    /// Multi-pellet guns that hit an ally are never offered save-me. Otherwise save-me needs the
    /// base check, an uncleared stage, and a stage count of at least _saveMeMinStage; with a
    /// minimum of 4, stage 3 returns false.
    /// </summary>
    protected override bool ShouldSaveMe()
    {
        if (_player.equippedGun.pellets > 1 && _currentResolutionCheck == StageEndResolution.WrongTarget)
            return false;

        return base.ShouldSaveMe() && _currentHitCount < _currentTargetCount && _stageCount >= _saveMeMinStage;
    }

    /// <summary>
    /// The enum's order ranks the outcomes: None &lt; NoAmmo &lt; StageComplete &lt; WrongTarget.
    /// An outcome that does not outrank the current one is ignored. Only the first outcome starts
    /// the coroutine; later ones just raise the value it reads when it finishes. For example,
    /// NoAmmo followed by WrongTarget ends the game with WrongTarget.
    /// </summary>
    private void ResolveStageEnd(StageEndResolution resolution)
    {
        if (resolution <= _currentResolutionCheck)
            return;

        _player.canFire(false);

        if (_currentResolutionCheck == StageEndResolution.None)
        {
            _currentResolutionCheck = resolution;
            _process.StartCoroutine(ResolveStageEndCoroutine());
        }
        else
            _currentResolutionCheck = resolution;
    }

    /// <summary>
    /// Waiting lets bullets still in flight change the outcome before it is acted on, for example a
    /// last shot that clears the stage after NoAmmo was raised.
    /// </summary>
    private IEnumerator ResolveStageEndCoroutine()
    {
        while (_expectedHitResults > 0)
            yield return null;

        if (_currentResolutionCheck != StageEndResolution.StageComplete)
            RequestGameOver();
        else
        {
            // A beaten boss is recorded, counted toward the fortune wheel, and rewarded with
            // _bossRewardScore points.
            if (_isBossStage)
            {
                if (_currentBoss != null)
                {
                    BossManager.instance.SetBossAsFought(_currentBoss, beaten: true);
                    CheckFortuneWheel();
                }
                else
                    Debug.LogError("No boss but boss stage ?");

                StatsManager.instance.AddScore(_bossRewardScore);

                SGAchievements.Increment(SGAchievements.AchievementType.ReachScore, _bossRewardScore);
            }

            _player.StopSpin(stopVelocity: false);
            SetNextStage();
        }

        // Reset only after SetNextStage has run, so the next stage can resolve again.
        _currentResolutionCheck = StageEndResolution.None;
    }

    /// <summary>
    /// Once _isCheckingGameOver is set, repeated requests do nothing. GameOverManager uses the
    /// ShouldSaveMe delegate to choose between a delayed save-me prompt and ending right away.
    /// </summary>
    protected override void RequestGameOver()
    {
        if (_isCheckingGameOver)
            return;

        _player.canFire(false);

        _isCheckingGameOver = true;

        GameOverManager gameOverManager = GameOverManager.instance;
        if (gameOverManager.ShouldSaveMe(ShouldSaveMe))
        {
            hasBeenSavedWithSaveMe = true;
            _process.StartCoroutine(DelayedSaveMeTimer(1.6f));
        }
        else
        {
            hasBeenSavedWithSaveMe = false;
            End();
        }
    }

    public delegate void OnStreak(int streakCount, HitTargetInfo target);
    public static event OnStreak onStreak;
    public static event System.Action onPlayInitialization;
    public static event System.Action<int> onEnterFieverMode;
    public static event System.Action<int> onExitFieverMode;

    /// <summary>
    /// isBossHard is true only when SetNextStage took the stage from an overriding boss pool.
    /// </summary>
    public delegate void OnStageChanged(int stage, bool isBoss, bool isBossHard = false);
    public static event OnStageChanged onStageChanged;

    public static event System.Action<float> onBeforeSaveMeTimer;

    /// <summary>
    /// The wait runs on scaled time before the freeze in OnSaveMePrompted. The save-me timer then
    /// gets Save and End as its two outcomes.
    /// </summary>
    private IEnumerator DelayedSaveMeTimer(float waitTime)
    {
        if (onBeforeSaveMeTimer != null)
            onBeforeSaveMeTimer(waitTime);

        for (float t = 0; t < waitTime; t += Time.deltaTime)
            yield return null;

        GameOverManager.instance.StartSaveMeTimer(Save, End);
        OnSaveMePrompted();
    }

    /// <summary>
    /// Hits that land during the countdown reset the timer. With a 2 second duration and a hit at
    /// 1.5 seconds, invulnerability lasts until 3.5 seconds.
    /// </summary>
    private IEnumerator StreakshotInvulnerabilityCoroutine()
    {
        _streakshotInvulnerabilityTimer = _streakshotInvulnerabilityDuration;
        while (_streakshotInvulnerabilityTimer > 0f)
        {
            _streakshotInvulnerabilityTimer -= Time.deltaTime;
            yield return null;
        }
        _streakshotInvulnerability = false;
    }

    private void Bullet_onCollision(Bullet.HitType hitType, HitTargetInfo target)
    {
        // Each collision settles one pending result from Gun_onInGameFire.
        _expectedHitResults--;

        // Hitting an ally drops the streak and fever mode and zeroes the pending count, so the end
        // coroutine does not wait for other bullets. WrongTarget outranks every other outcome.
        if (hitType == Bullet.HitType.Ally)
        {
            if (onExitFieverMode != null)
                onExitFieverMode(_streakCount);
            _streakCount = 0;
            _isInFeverMode = false;
            _expectedHitResults = 0;
            ResolveStageEnd(StageEndResolution.WrongTarget);
            return;
        }
        else if (hitType == Bullet.HitType.Missed)
        {
            // A miss breaks the streak unless invulnerability is active. Guns with an rpm of -1
            // never start invulnerability, so for them every miss breaks the streak.
            if (_player.equippedGun.rpm == -1.0f || !_streakshotInvulnerability)
            {
                if (_isInFeverMode)
                {
                    if (onExitFieverMode != null)
                        onExitFieverMode(_streakCount);
                    _isInFeverMode = false;
                }
                _streakCount = 0;
                ProgressionManager.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");
            }

            // This mission resets on every miss, invulnerable or not.
            ProgressionManager.instance.ResetMissionIfObjectiveNotReached("FinishStagesInARowWithoutMissingAShot");

            // Running out of ammo on a miss ends the stage as NoAmmo.
            if (_player.ammo == 0)
            {
                if (_isInFeverMode)
                {
                    if (onExitFieverMode != null)
                        onExitFieverMode(_streakCount);
                    _isInFeverMode = false;
                }

                _streakCount = 0;
                ProgressionManager.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");
                ResolveStageEnd(StageEndResolution.NoAmmo);
            }
        }
        else if (hitType == Bullet.HitType.Target)
        {
            // Only a target whose hp has reached zero counts toward clearing the stage, but every
            // hit raises the streak.
            if (target.hp <= 0)
                _currentHitCount++;
            _streakCount++;

            if (_player.equippedGun.rpm != -1.0f)
            {
                if (_streakshotInvulnerability == false)
                {
                    _streakshotInvulnerability = true;
                    MainProcess.instance.StartCoroutine(StreakshotInvulnerabilityCoroutine());
                }
                else
                {
                    _streakshotInvulnerabilityTimer = _streakshotInvulnerabilityDuration;
                }
            }

            ProgressionManager.instance.SetAchievementProgression("ReachShotstreak", _streakCount);
            // Matches exactly 2, so each streak counts once for this achievement.
            if (_streakCount == 2)
                SGAchievements.Increment(SGAchievements.AchievementType.DoShotstreak, 1);

            // onEnterFieverMode is raised on every hit while the streak is at or above the cap.
            // With a cap of 3, hits 3, 4 and 5 each raise it.
            if (_streakCount >= _fieverModeEnterCap)
            {
                _isInFeverMode = true;
                if (onEnterFieverMode != null)
                    onEnterFieverMode(_streakCount);
            }
            // Points per hit equal the streak, capped: a streak of 12 with a cap of 10 scores 10.
            if (_streakCount > _maxShotstreakScoreReward)
            {
                StatsManager.instance.AddScore(_maxShotstreakScoreReward);
                SGAchievements.Increment(SGAchievements.AchievementType.ReachScore, _maxShotstreakScoreReward);
            }
            else
            {
                StatsManager.instance.AddScore(_streakCount);
                SGAchievements.Increment(SGAchievements.AchievementType.ReachScore, _streakCount);
            }
            SGAchievements.Increment(SGAchievements.AchievementType.ReachShotstreak, 1);

            // On normal stages, every hit from the second in a streak onward earns one coin.
            if (_streakCount > 1 && _isBossStage == false)
            {
                StatsManager.instance.AddCurrency(1, shouldPreventUpdateDisplay: false);

                SGAchievements.Increment(SGAchievements.AchievementType.Coins, 1);
            }

            // On boss stages, the boss reward is paid only when the hit leaves the target at
            // exactly zero hp.
            if (_isBossStage == false)
                SGAchievements.Increment(SGAchievements.AchievementType.EnemyTargets, 1);
            else if (target.hp == 0)
            {
                StatsManager.instance.AddCurrency(_bossReward, shouldPreventUpdateDisplay: false);
                SGAchievements.Increment(SGAchievements.AchievementType.Coins, _bossReward);
                SGAchievements.Increment(SGAchievements.AchievementType.Bosses, 1);
            }

            if (onStreak != null)
                onStreak(_streakCount, target);

            // The stage is cleared when destroyed targets equal the non-ally count from
            // SetNextStage. Otherwise an empty magazine ends it as NoAmmo.
            if (_currentHitCount == _currentTargetCount)
                ResolveStageEnd(StageEndResolution.StageComplete);
            else if (_player.ammo == 0)
            {
                if (_isInFeverMode)
                {
                    if (onExitFieverMode != null)
                        onExitFieverMode(_streakCount);
                    _isInFeverMode = false;
                }

                _streakCount = 0;
                ResolveStageEnd(StageEndResolution.NoAmmo);
            }
        }
    }

    /// <summary>
    /// Resets the per-session state. SetNextStage increments the stage count first, so the first
    /// stage is 1.
    /// </summary>
    protected override void OnPlay()
    {
        isPlaying = true;

        if (onPlayInitialization != null)
            onPlayInitialization();

        _stageCount = _stagePoolIndex = _bossPoolIndex = 0;
        _isBossStage = false;
        _pickedStages.Clear();
        _pickedBossStages.Clear();
        _pickedBossStagesOverriding.Clear();
        _currentResolutionCheck = StageEndResolution.None;

        _player.gameObject.SetActive(true);

        SetNextStage();

        InitialMissionProgression();

        AdsManager.instance.ResetTimerInterstitial(reset: true);

        // _musicFlag is never reset, so the music starts only once for this mode object.
        if (_musicFlag==false)
        {
            _musicFlag = true;
            SoundManager.instance.PlayMusic(_music, null);
        }

        isFortuneWheelAvailable = false;
    }

    /// <summary>
    /// Starts the spin for a stage SetNextStage has already prepared. The boss coroutine handle is
    /// kept so SetNextStage can stop it.
    /// </summary>
    public void StartStage()
    {
        _player.StartSpin();

        if (_isBossStage)
        {
            _bossPhaseCoroutine = _process.StartCoroutine(ApplyBossPhases(_currentBoss));
        }
    }

    /// <summary>
    /// Stops the previous boss phases, destroys the old targets and reloads the gun, then picks and
    /// spawns the next stage.
    /// </summary>
    private void SetNextStage()
    {
        if (_bossPhaseCoroutine != null)
            _process.StopCoroutine(_bossPhaseCoroutine);

        _isSpeedInversed = false;
        _bossHitFlag = false;

        _currentHitCount = 0;
        for (int i = 0; i < spawnedTargets.Count; ++i)
            if (spawnedTargets[i] != null)
                GameObject.Destroy(spawnedTargets[i].gameObject);
        spawnedTargets.Clear();

        _expectedHitResults = 0;
        _player.Reload(0);

        System.GC.Collect();

        _stageCount++;

        SGAchievements.Increment(SGAchievements.AchievementType.Stages, 1);

        ProgressionManager.instance.SetMissionProgression("ReachStage", _stageCount);

        // With an interval of 5, stage 10 gives 10 % 5 == 0, a boss stage.
        _isBossStage = (_stageCount % _bossStageInterval) == 0;

        bool isBossStageHard = false;
        bool hasBeenOverrided = false;
        Stage stage = null;
        if (_isBossStage)
        {
            // Secret bosses not yet beaten and meetable with the selected gun skin are picked
            // first, with a _probabilityPercentFirstDiscoverSecretBoss percent chance.
            var currentGun = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;

            bool isNewBossAvailableToDiscover = false;
            List<BossSecretStage> possibleBossAvailable = new List<BossSecretStage>();
            foreach (var c in _superSecretBossPools)
            {
                if (!BossManager.instance.GetIfBossHasBeenBeaten(c.id) && c.IsThisBossMeetable(currentGun))
                {
                    possibleBossAvailable.Add(c);
                    isNewBossAvailableToDiscover = true;
                }
            }
            if (isNewBossAvailableToDiscover)
            {
                if (_probabilityPercentFirstDiscoverSecretBoss > UnityEngine.Random.Range(0f, 100f))
                {
                    hasBeenOverrided = true;
                    int index = UnityEngine.Random.Range(0, possibleBossAvailable.Count);
                    stage = possibleBossAvailable[index];
                }
            }

            // Failing that, a _probabilityPercentSecretBoss percent roll picks any secret boss
            // that is beaten or meetable.
            if (!hasBeenOverrided && _probabilityPercentSecretBoss > UnityEngine.Random.Range(0f, 100f))
            {
                List<BossSecretStage> possibleBoss = new List<BossSecretStage>();

                foreach (var c in _superSecretBossPools)
                {
                    if (BossManager.instance.GetIfBossHasBeenBeaten(c.id) || c.IsThisBossMeetable(currentGun))
                            possibleBoss.Add(c);
                }

                if (possibleBoss.Count > 0)
                {
                    hasBeenOverrided = true;
                    int index = UnityEngine.Random.Range(0, possibleBoss.Count);
                    stage = possibleBoss[index];
                }
            }
        }
        if (hasBeenOverrided == false)
        {
            StagePool pool;
            HashSet<int> set;

            // bossCount is the stage count divided by the interval, so at stage 10 with an
            // interval of 5, n is 2. Boss pools compare minStage and stageOverrided against this
            // count, not the stage number.
            int n = bossCount;
            if (_isBossStage == false)
            {
                // The pool advances at most one step per call. The picked set is cleared because
                // its indexes belonged to the previous pool.
                if (_stagePoolIndex < _stagePools.Length - 1)
                {
                    if (_stageCount >= _stagePools[_stagePoolIndex + 1].minStage)
                    {
                        ++_stagePoolIndex;
                        _pickedStages.Clear();
                    }
                }
                pool = _stagePools[_stagePoolIndex];
                set = _pickedStages;
            }
            else
            {
                if (_bossPoolIndex < _bossPools.Length - 1)
                {
                    if (n >= _bossPools[_bossPoolIndex + 1].minStage)
                    {
                        ++_bossPoolIndex;
                        _pickedBossStages.Clear();
                    }
                }

                pool = _bossPools[_bossPoolIndex];

                set = _pickedBossStages;

                // Each override entry for this boss number, once enough game overs have happened,
                // rolls an integer from 0 to 99. A pool is added once per passing entry, so
                // several passing entries raise its odds.
                List<StagePool> overridingBossPools = new List<StagePool>();

                var gameOverCount = GameOverManager.GetNumberOfGameOvers();

                foreach (var p in _bossPools)
                {
                    foreach(var o in p.overridingPools)
                    {
                        if(o.stageOverrided == n && o.numberGameOverBeforeOverriding <= gameOverCount)
                        {
                            var rand = UnityEngine.Random.Range(0, 100);
                            if(rand <= o.percentage)
                            {
                                overridingBossPools.Add(p);
                            }
                        }
                    }
                }

                // A pool chosen here makes the stage hard and replaces the regular boss pool.
                if(overridingBossPools.Count > 0)
                {
                    pool = overridingBossPools[UnityEngine.Random.Range(0, overridingBossPools.Count)];
                    isBossStageHard = true;
                }
            }

            // Once every stage of the pool has been used, the pool starts over.
            if (set.Count >= pool.stages.Length)
                set.Clear();

            int index = -1;
            int idlist = -1;

            // Stages are drawn at random from a candidate list that pairs each stage with its pool
            // index. Candidates already used by index, or as hard overrides, are removed and the
            // draw repeats.
            List<KeyValuePair<int, Stage>> readyToLoad = new List<KeyValuePair<int, Stage>>();

            for (int i = 0; i < pool.stages.Length; i++)
            {
                readyToLoad.Add(new KeyValuePair<int, Stage>(i, pool.stages[i]));
            }

            bool stageFound = false;
            while (!stageFound)
            {
                idlist = UnityEngine.Random.Range(0, readyToLoad.Count);
                index = readyToLoad[idlist].Key;

                if (set.Contains(index))
                {
                    readyToLoad.RemoveAt(idlist);
                }
                else if (_pickedBossStagesOverriding.Contains(readyToLoad[idlist].Value))
                {
                    readyToLoad.RemoveAt(idlist);
                }
                else
                {
                    stageFound = true;
                }

                // When no candidates remain, the override set is cleared first, then the index
                // set, and the list is refilled. If both are already empty, the method logs an
                // error and returns before spawning targets.
                if (!stageFound && readyToLoad.Count == 0)
                {
                    if (_pickedBossStagesOverriding.Count > 0)
                        _pickedBossStagesOverriding.Clear();
                    else if (set.Count > 0)
                        set.Clear();
                    else
                    {
                        Debug.LogError("INFINITE LOOP");
                        return;
                    }


                    readyToLoad.Clear();
                    for (int i = 0; i < pool.stages.Length; i++)
                    {
                        readyToLoad.Add(new KeyValuePair<int, Stage>(i, pool.stages[i]));
                    }
                }
            }

            // idlist still points at the accepted candidate from the last draw.
            stage = readyToLoad[idlist].Value;

            // Hard picks are stored as Stage objects, because their indexes belong to the
            // overriding pool, not to the set's pool.
            if (isBossStageHard)
                _pickedBossStagesOverriding.Add(stage);
            else
                set.Add(index);
        }

        // _currentBoss stays null on normal stages, and also when the chosen stage is not a
        // BossStage.
        _currentBoss = _isBossStage ? stage as BossStage : null;
        if (_currentBoss != null)
            _currentBoss.UpdateBossInfo();

        _track.gameObject.SetActive(true);
        if (stage == null)
            UnityEngine.Debug.LogError("Error track " + hasBeenOverrided + " " + _currentBoss);
        else
            _track.SpawnTargets(stage, spawnedTargets);

        // Allies are left out of the target count. Only boss targets get the emote prefab; the
        // others have it cleared.
        _currentTargetCount = 0;
        for (int i = 0; i < spawnedTargets.Count; ++i)
        {
            if (!spawnedTargets[i].isAlly)
                ++_currentTargetCount;

            if (spawnedTargets[i].isBoss)
            {
                spawnedTargets[i]._emotePrefab = _emoteBossPrefab;
            }
            else
            {
                spawnedTargets[i]._emotePrefab = null;
            }
        }

        if (onStageChanged != null)
            onStageChanged(_stageCount, _isBossStage, isBossStageHard);
    }

    /// <summary>
    /// With no phases defined, a single phase of 1 to 2 seconds at the stage's own speed is
    /// assigned to bossStage itself. The phases then cycle while the boss stage lasts.
    /// </summary>
    private IEnumerator ApplyBossPhases(BossStage bossStage)
    {
        if (bossStage.phases == null || bossStage.phases.Length == 0)
            bossStage.phases = new BossPhase[] { new BossPhase() { minDuration = 1f, maxDuration = 2f, speed = bossStage.speed } };

        int i = 0;
        while (_isBossStage)
        {
            var phase = bossStage.phases[i];
            // The sign flips only when the stage allows inversion on hit and an odd number of boss
            // hits has occurred.
            var speed = _isSpeedInversed && bossStage.inverseOnHit ? -phase.speed : phase.speed;
            _track.ApplySpeedToTargets(speed);

            if (phase.tp)
            {
                _track.BeginTpPhaseToTargets(phase);

                // A teleport phase lasts exactly its in, hold and out times, with no speed
                // blending.
                var duration = phase.tpDatas.tpInTime + phase.tpDatas.tpDuration + phase.tpDatas.tpOutTime;
                for (float t = duration; t >= 0f; t -= Time.deltaTime)
                    yield return null;
            } 
            else
            {
                _track.ClearTpPhaseToTargets();

                var duration = phase.GetDuration();
                for (float t = duration; t >= 0f; t -= Time.deltaTime)
                {
                    // A boss hit mid-phase reapplies the current phase speed with the new
                    // direction.
                    if (_bossHitFlag)
                    {
                        _bossHitFlag = false;
                        speed = _isSpeedInversed && bossStage.inverseOnHit ? -phase.speed : phase.speed;
                        _track.ApplySpeedToTargets(speed);
                    }
                    else if (t <= 0.5f)
                    {
                        var next = i + 1 >= bossStage.phases.Length ? bossStage.phases[0].speed : bossStage.phases[i + 1].speed;
                        if (_isSpeedInversed && bossStage.inverseOnHit)
                            next *= -1;

                        var lerpedSpeed = Mathf.Lerp(next, speed, t / 0.5f);
                        _track.ApplySpeedToTargets(lerpedSpeed);
                    }
                    
                    yield return null;
                }
            }

            i++;
            if (i >= bossStage.phases.Length)
                i = 0;
        }
    }

    /// <summary>
    /// Restores time scale in case save-me froze it, clears the targets, records the best stage and
    /// re-enables firing for the next session.
    /// </summary>
    protected override void OnGameOver(bool isNewBestScore)
    {
        Time.timeScale = 1;
        _player.StopSpin(stopVelocity: true);

        for (int i = 0; i < spawnedTargets.Count; ++i)
            if (spawnedTargets[i] != null)
                GameObject.Destroy(spawnedTargets[i].gameObject);
        spawnedTargets.Clear();

        bestStage = _stageCount;

        SavePlayedGunsPref();

        ProgressionManager.instance.GameEnded();

        isPlaying = false;

        _player.canFire(true);
    }

    /// <summary>
    /// These getters read _currentBoss, which SetNextStage sets only on boss stages, so callers
    /// need a current boss.
    /// </summary>
    public int GetCurrentBossLife()
    {
        return _currentBoss.bossHp;
    }

    public LocalizationKey GetCurrentBossNameKey()
    {
        return _currentBoss.bossNameKey;
    }

    public string GetCurrentBossId()
    {
        return _currentBoss.id;
    }


    public Sprite GetCurrentBossSprite()
    {
        return _currentBoss.bossSprite;
    }

    public int currentStage { get { return _stageCount; } }
    /// <summary>
    /// The setter writes only higher values: with 12 stored, setting 9 changes nothing.
    /// </summary>
    public int bestStage
    {
        get
        {
            return PlayerPrefs.GetInt("stage", 0);
        }
        set
        {
            if (value > bestStage)
                PlayerPrefs.SetInt("stage", value);
        }
    }

    public List<Target> spawnedTargets { get; private set; }

    /// <summary>
    /// Integer division: stage 14 with an interval of 5 gives 2.
    /// </summary>
    public int bossCount { get { return _stageCount / _bossStageInterval; } }
    public int bossStageInterval { get { return _bossStageInterval; } }
    public int bossReward { get { return _bossReward; } }

    protected override void OnPause()
    {
        base.OnPause();
    }

    protected override void OnContinue()
    {
        base.OnContinue();
    }

    /// <summary>
    /// Percent chances, each compared against Random.Range(0f, 100f) in SetNextStage.
    /// </summary>
    [SerializeField]
    float _probabilityPercentSecretBoss = 5f;
    [SerializeField]
    float _probabilityPercentFirstDiscoverSecretBoss = 40f;

    [Header("Super secret bosses")]
    [SerializeField]
    private BossSecretStage[] _superSecretBossPools;

    [SerializeField]
    private MultipliedCurrencyWheel _fortuneWheel;

    public bool isFortuneWheelAvailable { get; private set; }
    public MultipliedCurrencyWheel fortuneWheel { get { return _fortuneWheel; } }

    public IList<FortuneWheelReward> GetCurrentFortuneWheelRewards()
    {
        return _fortuneWheel.GetAvailableRewards();
    }

    /// <summary>
    /// Spinning uses up the availability that CheckFortuneWheel granted.
    /// </summary>
    public FortuneWheelReward SpinFortuneWheel()
    {
        isFortuneWheelAvailable = false;

        return _fortuneWheel.Spin();
    }

    /// <summary>
    /// The stored count wraps so it stays between 1 and the target. With a target of 4, a stored 3
    /// becomes 4, which makes the wheel available and stores 4. The next beaten boss wraps 4 to 0,
    /// giving 1.
    /// </summary>
    private void CheckFortuneWheel()
    {
        const string MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY = "fortuneWheelBossCount";
        int bossKilled = PlayerPrefs.GetInt(MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY, 0);
        if (bossKilled >= _numberBossToGetFortuneWheel)
            bossKilled = bossKilled % _numberBossToGetFortuneWheel;

        bossKilled++;

        if (bossKilled >= _numberBossToGetFortuneWheel)
        {
            isFortuneWheelAvailable = true;
            _fortuneWheel.Clear();
        }

        PlayerPrefs.SetInt(MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY, bossKilled);
    }

    /// <summary>
    /// Returns the raw stored count, which equals the target right after the wheel is earned.
    /// </summary>
    public int GetNumberBossKilledFortuneWheel()
    {
        const string MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY = "fortuneWheelBossCount";
        return PlayerPrefs.GetInt(MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY, 0);
    }

    #region Debug
    /// <summary>
    /// Calls to these methods are compiled only in the editor or in development builds.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void Debug_SetFortuneWheelNextBoss()
    {
        const string MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY = "fortuneWheelBossCount";
        // Storing one less than the target makes the next beaten boss earn the wheel.
        PlayerPrefs.SetInt(MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY, _numberBossToGetFortuneWheel - 1);
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void Debug_BossEveryStage()
    {
        _bossStageInterval = 2;
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void Debug_OnlySecretBosses()
    {
        this._probabilityPercentSecretBoss = 100;
    }
    #endregion

    private const string _mission_playedGunsKey = "Mission_PlayedGunsKey";
    /// <summary>
    /// Gun skin ids played during the daily mission, saved as a single '|'-joined string.
    /// </summary>
    private List<string> _mission_playedWithGuns = new List<string>();

    /// <summary>
    /// Runs at every OnPlay. While the daily gun mission is active, each new gun skin id is added
    /// once and counted. Otherwise the list is emptied.
    /// </summary>
    private void InitialMissionProgression()
    {
        ProgressionManager.instance.GameStarted();

        SGAchievements.Increment(SGAchievements.AchievementType.Games, 1);

        ProgressionManager.instance.ResetMissionIfObjectiveNotReached("FinishStagesInARowWithoutMissingAShot");
        ProgressionManager.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");

        if(ProgressionManager.instance.IsDailyMission("PlayWithDifferentGuns"))
        {
            var selectedGunSkinId = (SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData).id;

            if (_mission_playedWithGuns.IndexOf(selectedGunSkinId) < 0)
            {
                _mission_playedWithGuns.Add(selectedGunSkinId);
                SGAchievements.Increment(SGAchievements.AchievementType.DifferentGuns, 1);
            }
        }
        else
        {
            _mission_playedWithGuns.Clear();
        }
    }

    private void SavePlayedGunsPref()
    {
        string names = string.Join("|", _mission_playedWithGuns.ToArray());
        PlayerPrefs.SetString(_mission_playedGunsKey, names);
    }

    /// <summary>
    /// Loads only while the daily mission is active; otherwise the in-memory list is kept.
    /// </summary>
    private void LoadPlayedGunsPref()
    {
        if (ProgressionManager.instance.IsDailyMission("PlayWithDifferentGuns"))
        {
            var names = PlayerPrefs.GetString(_mission_playedGunsKey, "");
            var array = names.Split('|');
            _mission_playedWithGuns = new List<string>(array);
        }
    }

    /// <summary>
    /// _currentHitCount holds destroyed targets and _currentTargetCount non-ally targets for the
    /// current stage.
    /// </summary>
    private int _currentHitCount;
    private int _currentTargetCount;
    private int _stageCount;
    private int _stagePoolIndex, _bossPoolIndex;
    private int _streakCount;
    private bool _streakshotInvulnerability = false;

    private int _expectedHitResults = 0;

    private Gun _player;
    private Track _track;

    /// <summary>
    /// ResolveStageEnd depends on this declaration order to rank outcomes.
    /// </summary>
    enum StageEndResolution { None, NoAmmo, StageComplete, WrongTarget }
    private StageEndResolution _currentResolutionCheck = StageEndResolution.None;

    private bool _isBossStage;
    private bool _musicFlag;
    /// <summary>
    /// Both flags are reset by SetNextStage. The hit flag is set by Target_onHit and consumed by
    /// ApplyBossPhases.
    /// </summary>
    private bool _isSpeedInversed;
    private bool _bossHitFlag;
    private bool _isInFeverMode;
}
