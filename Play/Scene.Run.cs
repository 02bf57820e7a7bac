/*
 * Builds the run's half of the scene: the managers object and its data, the cameras and
 * background, the gun body, the track, every gun skin with its bullets, the stage and boss pools,
 * the progression data, and MainProcess with its two modes. BuildRun drives it in an order the
 * code depends on. BuildManagers comes first because later steps call GetComponent on managers.
 * gunSkins is filled before any Skin(id) lookup. mode is created before BuildStages sets its
 * pools. BuildStages creates coinIcon, which the reward builders read afterwards. The static
 * fields declared here are the state the other partial builders share.
 */
using System;
using System.IO;
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

namespace SpinnyGun.Play
{
    /// <summary>
    /// The run's part of the scene: the managers, MainProcess and its modes, the cameras, the gun, the track, the prefabs
    /// and the data assets (stages, bosses, gun skins, progression).
    /// Geometry: the track's corners are at (±2.5, ±2.5) around the gun; a target sits on a side, its collider running along it.
    /// The gun rests pointing at +x, so a run's first tap goes straight into the target every stage pool puts at the middle of the
    /// right side (minSpawn = maxSpawn = 0.5); then it turns counter-clockwise at _baseSpinSpeed plus the recoil of each shot.
    /// The track's trigger box is 1 unit wider than the targets' path on every side: a bullet meets a target before it leaves it.
    /// </summary>
    static partial class Scene
    {
        /// <summary>
        /// The play mode (id 1). BuildStages gives it its music, pools, emote prefab and boss
        /// wheel.
        /// </summary>
        internal static SpinnyGunMode mode;
        internal static Gun gun;
        internal static Track track;
        /// <summary>Its _bossDisplayer is the boss page's big boss (StageStaging._bossScript).</summary>
        internal static StageStaging staging;
        /// <summary>
        /// A single GameObject carries every manager component, and the other builders reach them
        /// through GetComponent on it.
        /// </summary>
        internal static GameObject managers;
        /// <summary>
        /// Filled by BuildGunSkins in the order the skins are listed. Skin(id) searches it.
        /// </summary>
        internal static SGSkinData[] gunSkins;
        /// <summary>The coin that flies from the boss's fortune wheel to the coin counter.</summary>
        internal static RectTransform coinIcon;

        /// <summary>
        /// The side of the square track in world units. Both the track's _size and its trigger box
        /// are derived from it.
        /// </summary>
        const float TrackSize = 5f;
        /// <summary>
        /// Bullets share PlayerLayer with the gun (BulletPrefab sets it), target prefabs use
        /// TargetLayer, and the track uses TrackLayer.
        /// </summary>
        const int PlayerLayer = 8, TargetLayer = 9, TrackLayer = 10;

        /// <summary>
        /// This adds a SpriteRenderer child with art from SceneKit. Gun skins reuse that same
        /// sprite as their icon.
        /// </summary>
        static SpriteRenderer SpriteChild(string name, Transform parent)
        {
            var renderer = SceneKit.Add<SpriteRenderer>(name, parent);
            renderer.sprite = SceneKit.Art();
            return renderer;
        }

        /// <summary>
        /// Particle prefabs get their lifetime through ParticlesDestroyer.overrideDuration: 0.3 s
        /// for the muzzle flash and 0.5 s for target bursts.
        /// </summary>
        static GameObject Particles(string name, float duration)
        {
            var particles = SceneKit.Prefab(name, typeof(ParticleSystem), typeof(ParticlesDestroyer));
            particles.GetComponent<ParticlesDestroyer>().overrideDuration = duration;
            return particles;
        }

        static void BuildRun()
        {
            // Must come first. Every later step, including skin, progression and boss setup, calls
            // GetComponent on managers and would hit a null otherwise.
            BuildManagers();

            var cameras = SceneKit.Obj("Cameras");
            var mainCamera = SceneKit.Add<Camera>("Main Camera", cameras.transform);
            mainCamera.tag = "MainCamera";
            mainCamera.orthographicSize = 5f;
            // At z = -10 the camera sits in front of the play objects at z = 0 and the background
            // at z = 5.
            mainCamera.transform.position = new Vector3(0f, 0f, -10f);
            // The gun camera sits at the same spot, and CameraSizeCopier is pointed at the main
            // camera so both cameras keep one size.
            var gunCamera = SceneKit.Obj("GunCamera", cameras.transform, typeof(Camera), typeof(CameraSizeCopier));
            gunCamera.transform.position = new Vector3(0f, 0f, -10f);
            gunCamera.GetComponent<CameraSizeCopier>().Set("_cameraToCopy", mainCamera);

            var background = SceneKit.Obj("Background", null, typeof(SpriteRenderer), typeof(FeverModeEffects));
            background.transform.position = new Vector3(0f, 0f, 5f);
            background.GetComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null);
            // Fever mode gets one lightning particle system, a linear shaking curve and red as the
            // final rail colour.
            background.GetComponent<FeverModeEffects>()
                .Set("lightningsParticleSystems", new[] { SceneKit.Add<ParticleSystem>("Lightning", background.transform) })
                .Set("_shakingCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("_finalRailColor", Color.red);

            var gunObject = SceneKit.Obj("Gun", null, typeof(Rigidbody2D), typeof(Gun));
            gunObject.tag = "Player";
            gunObject.layer = PlayerLayer;
            var body = gunObject.GetComponent<Rigidbody2D>();
            // With gravityScale 0 the gun stays at the centre under 2D physics, and the inertia of
            // 10 sets how far a given torque turns it.
            body.gravityScale = 0f;
            body.inertia = 10f;
            gun = gunObject.GetComponent<Gun>().Set("_baseSpinSpeed", 120f);

            track = SceneKit.Obj("Track", null, typeof(BoxCollider2D), typeof(Track)).GetComponent<Track>()
                .Set("_size", new Vector2(TrackSize, TrackSize)).Set("_cornerRadius", 0.5f);
            track.gameObject.layer = TrackLayer;
            var trackBox = track.GetComponent<BoxCollider2D>();
            // As a trigger the box reports overlaps without pushing anything. At 5 + 2 = 7 units
            // it reaches 3.5 from the centre, against the targets' path at 2.5.
            trackBox.isTrigger = true;
            trackBox.size = new Vector2(TrackSize + 2f, TrackSize + 2f);
            SpriteChild("Rail", track.transform);

            staging = SceneKit.Add<StageStaging>("StageStaging");

            // gunSkins must be set before the Skin("pistol") and Skin("bow") lookups that follow.
            gunSkins = BuildGunSkins();
            managers.GetComponent<SkinManager>()
                .Set("_usedSkins", gunSkins.Cast<SkinData>().ToArray())
                .Set("_defaultUnlockedSkins", new SkinData[] { Skin("pistol") });
            managers.GetComponent<ProgressionManager>().skinsToUnlock = new[]
            {
                new ProgressionManager.XpSkin { skin = Skin("bow"), levelToUnlock = 3 },
            };

            // The home mode has id 0 and the play mode id 1, and MainProcess receives them in that
            // same order.
            var homeMode = SceneKit.Asset<Mode>("HomeMode");
            homeMode.id = 0;
            mode = SceneKit.Asset<SpinnyGunMode>("SpinnyGunMode");
            mode.id = 1;
            // Runs after mode and gunSkins exist, because it sets mode's fields and looks up the
            // grappler skin.
            BuildStages();
            SceneKit.Add<MainProcess>("MainProcess").Set("_modes", new Mode[] { homeMode, mode });
        }

        static void BuildManagers()
        {
            // Thirteen manager components live on one object, so any GetComponent<...> on managers
            // for these types finds its component.
            managers = SceneKit.Obj("Managers", null, typeof(StatsManager), typeof(SoundManager), typeof(LocalizationManager),
                typeof(ProgressionManager), typeof(GameOverManager), typeof(AdsManager), typeof(SkinManager), typeof(RarityManager),
                typeof(BossManager), typeof(GameServicesManager), typeof(UIAnimationsManager), typeof(LevelBadgeManager),
                typeof(ViralityManager));
            // This must match the tag that BuildRun gives the main camera.
            managers.GetComponent<ViralityManager>().Set("_captureCameraTag", "MainCamera");
            var root = managers.transform;

            managers.GetComponent<SoundManager>()
                .Set("_sfxSource", new[] { SceneKit.Add<AudioSource>("Sfx", root), SceneKit.Add<AudioSource>("Sfx2", root) }.ToList())
                .Set("_musicSource", SceneKit.Add<AudioSource>("Music", root))
                .Set("_sfxs", new[] { "button", "unlock", "tick_gacha", "BossVictorySound" }.Select(SceneKit.Clip).ToArray());

            // The table is read from Localization.csv in the application's base directory. If the
            // file is absent, the fallback "key,en" is a header-only table whose single language
            // column matches the only supported language, "en".
            var csv = Path.Combine(AppContext.BaseDirectory, "Localization.csv");
            managers.GetComponent<LocalizationManager>()
                .Set("_csv", new TextAsset(File.Exists(csv) ? File.ReadAllText(csv) : "key,en"))
                .Set("_supportedLanguages", new[] { new Language { languageCode = "en", systemLanguage = SystemLanguage.English } });

            managers.GetComponent<ProgressionManager>().Data = BuildProgression();

            // One entry per skin rarity, each with the colour and name key used for it.
            managers.GetComponent<RarityManager>().Set("_rarityProperties", new[]
            {
                new RarityManager.SkinRarityProperties { rarity = SkinRarity.Common, color = Color.white, localizationKey = LocalizationKey.RARITY_COMMON },
                new RarityManager.SkinRarityProperties { rarity = SkinRarity.Rare, color = Color.blue, localizationKey = LocalizationKey.RARITY_RARE },
                new RarityManager.SkinRarityProperties { rarity = SkinRarity.Epic, color = new Color(0.6f, 0.2f, 0.8f), localizationKey = LocalizationKey.RARITY_EPIC },
                new RarityManager.SkinRarityProperties { rarity = SkinRarity.Legendary, color = Color.yellow, localizationKey = LocalizationKey.RARITY_LEGENDARY },
            });

            // Boss rarities map to difficulty levels 0, 2, 4 and 100, with XP rewards of 20, 40,
            // 60 and 100.
            managers.GetComponent<BossManager>().Set("_rarityProperties", new[]
            {
                new BossRarityProperties { rarity = SkinRarity.Common, difficultyLevel = 0, xpReward = 20 },
                new BossRarityProperties { rarity = SkinRarity.Rare, difficultyLevel = 2, xpReward = 40 },
                new BossRarityProperties { rarity = SkinRarity.Epic, difficultyLevel = 4, xpReward = 60 },
                new BossRarityProperties { rarity = SkinRarity.Legendary, difficultyLevel = 100, xpReward = 100 },
            });

            // The auto-report name must equal the name of an entry in _leaderboards, here "Score".
            managers.GetComponent<GameServicesManager>()
                .Set("_leaderboards", new[] { new Leaderboard { name = "Score", gameCenterId = "score", gpgsId = "CgkIscore" } })
                .Set("_autoReportLeaderboardName", "Score");

            // Three level badges, unlocking at player levels 0, 5 and 10. Each has its own art
            // sprite and is coloured white.
            managers.GetComponent<LevelBadgeManager>().Set("_levelBadges", new[] { 0, 5, 10 }
                .Select(level => new LevelBadgeManager.LevelBadge { levelToUnlock = level, badge = SceneKit.Art(), color = Color.white }).ToArray());
        }

        /// <summary>
        /// First throws InvalidOperationException when no skin has the id, and
        /// ArgumentNullException while gunSkins is still null. Any caller needs BuildGunSkins to
        /// have run first.
        /// </summary>
        static SGSkinData Skin(string id) => gunSkins.First(skin => skin.id == id);

        /// <summary>One skin per gun class (and per way the plain GunData fires), each with its gun prefab and bullets.</summary>
        static SGSkinData[] BuildGunSkins()
        {
            // A single impact effect prefab is shared by every bullet prefab.
            var impact = SceneKit.Prefab("ImpactEffect", typeof(ImpactEffect)).GetComponent<ImpactEffect>();
            var bullet = BulletPrefab<Bullet>("Bullet", impact);
            var feverBullet = BulletPrefab<Bullet>("FeverBullet", impact);
            var giftBullet = BulletPrefab<GiftBullet>("GiftBullet", impact);
            // The Animator is added by hand because the gift bullet is the only bullet that needs
            // one. It must exist before the GetComponent on the next line.
            giftBullet.gameObject.AddComponent<Animator>();
            giftBullet.Set("_animator", giftBullet.GetComponent<Animator>());
            var nerfBullet = BulletPrefab<NerfBullet>("NerfBullet", impact);
            var onomatopoeia = SceneKit.Prefab("Onomatopoeia", typeof(SpriteRenderer), typeof(OnomatopoeiaItem));
            nerfBullet.Set("_trailRenderers", new[] { SceneKit.Add<TrailRenderer>("Trail", nerfBullet.transform) })
                .Set("_hitSpawningSprites", new[] { SceneKit.Art(), SceneKit.Art() })
                .Set("_onomatopeiaItem", onomatopoeia.GetComponent<SpriteRenderer>());
            // The muzzle flash is shared by all guns. The flamethrower replaces it with the Flame
            // prefab in its extra step.
            var muzzleFlash = Particles("MuzzleFlash", 0.3f);
            var flame = SceneKit.Prefab("Flame", typeof(ParticleSystem));

            // order is captured by Make and incremented on every call. The array initializer
            // evaluates in order, so the skins get orders 0 to 12 as listed: pistol 0,
            // flamethrower 12.
            int order = 0;
            // Make builds a gun prefab of type T and its skin asset. Its defaults are rpm -1, fire
            // force 10, one pellet and no spread.
            SGSkinData Make<T>(string id, LocalizationKey name, SkinRarity rarity, string pool, Bullet shot, int capacity, int rpm = -1,
                float fireForce = 10f, int pellets = 1, float spread = 0f, Action<T> extra = null) where T : GunData
            {
                var data = SceneKit.Prefab("Gun_" + id, typeof(T)).GetComponent<T>();
                var sprite = SpriteChild("Sprite", data.transform);
                var muzzle = SceneKit.Obj("Muzzle", data.transform);
                // The muzzle sits 0.5 units along local +x, the direction the gun rests pointing,
                // so shots leave from its front.
                muzzle.transform.localPosition = new Vector3(0.5f, 0f, 0f);
                data.Set("_muzzle", muzzle.transform).Set("_bullet", shot).Set("_capacity", capacity).Set("_rpm", rpm)
                    .Set("_fireForce", fireForce).Set("_pellets", pellets).Set("_spreadAngle", spread).Set("_angularDrag", 2f)
                    .Set("_muzzleParticles", muzzleFlash).Set("_fireSound", SceneKit.Clip(id + "_fire")).Set("_reloadSound", SceneKit.Clip(id + "_reload"))
                    .Set("_useBullets", rpm <= 0);
                // The field is looked up on T. This lookup returns a private field only if T
                // declares it, so only gun classes where it is found get the complete sprite.
                if (typeof(T).GetField("_completeGunSprite", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null)
                    data.Set("_completeGunSprite", sprite.sprite);
                // extra runs after the common fields, so it can overwrite them. The flamethrower,
                // for example, clears _fireSound and replaces _muzzleParticles.
                extra?.Invoke(data);
                var skin = SceneKit.Asset<SGSkinData>(id);
                skin.id = id;
                skin.category = "Gun";
                skin.pool = pool;
                skin.order = order++;
                skin.displayNameKey = name;
                skin.Rarity = rarity;
                skin.gunData = data;
                skin.sprite = sprite.sprite;
                // The displayed fire rate is the rpm when positive, otherwise 60. So pistol shows
                // 60 and machinegun shows 600.
                skin.fireRate = rpm > 0 ? rpm : 60f;
                return skin;
            }

            // Skins fall into three pools: "Default" (common, rare, epic), "Secret" and "Premium".
            // The rarity and the pool are given independently for each skin.
            return new[]
            {
                Make<GunData>("pistol", LocalizationKey.SGGuns_Pistol, SkinRarity.Common, "Default", bullet, 5,
                    extra: g => g.Set("_feverBullet", feverBullet).Set("_taptics", new[] { new GunHaptic { feedbackMode = Haptic.FeedbackMode.LIGHT } })),
                Make<GunData>("machinegun", LocalizationKey.SGGuns_MachineGun, SkinRarity.Common, "Default", bullet, 20, rpm: 600, fireForce: 2f),
                Make<GunData>("shotgun", LocalizationKey.SGGuns_Shotgun, SkinRarity.Rare, "Default", bullet, 4, pellets: 5, spread: 30f, fireForce: 15f),
                Make<CrossbowGunData>("crossbow", LocalizationKey.SGGuns_Crossbow, SkinRarity.Rare, "Default", bullet, 5),
                Make<KnifeGunData>("knife", LocalizationKey.SGGuns_Kunai, SkinRarity.Rare, "Default", bullet, 6),
                Make<CanonGunData>("cannon", LocalizationKey.SGGuns_Cannon, SkinRarity.Epic, "Default", bullet, 3, fireForce: 20f,
                    extra: g => g.Set("_wickParticles", new[] { SceneKit.Add<ParticleSystem>("Wick", g.transform) })
                        .Set("_taptics", new[] { new GunHaptic { feedbackMode = Haptic.FeedbackMode.HEAVY, delay = 0.1f } })),
                Make<TromblonGunData>("tromblon", LocalizationKey.SGGuns_PirateGun, SkinRarity.Epic, "Default", bullet, 3, pellets: 4, spread: 25f, fireForce: 15f),
                Make<BowGunData>("bow", LocalizationKey.SGGuns_Bow, SkinRarity.Secret, "Secret", bullet, 4,
                    extra: g => g.Set("_bowArrow", SpriteChild("Arrow", g.transform)).Set("_normalArrowSprite", SceneKit.Art()).Set("_feverModeArrowSprite", SceneKit.Art())),
                Make<GrapplerGunData>("grappler", LocalizationKey.SGGuns_Grappler, SkinRarity.Secret, "Secret", bullet, 5,
                    extra: g => g.Set("_ammoSpriteRenderer", SpriteChild("Hook", g.transform))
                        .Set("_shootingParticleSystems", new[] { SceneKit.Add<ParticleSystem>("Rope", g.transform) })),
                Make<GunData>("giftshotgun", LocalizationKey.SGGuns_GiftShotgun, SkinRarity.Secret, "Secret", giftBullet, 4, pellets: 3, spread: 20f),
                Make<GunData>("nerfgun", LocalizationKey.SGGuns_NerfGun, SkinRarity.Secret, "Secret", nerfBullet, 6),
                Make<MiniGunData>("minigun", LocalizationKey.SGGuns_Minigun, SkinRarity.Premium, "Premium", bullet, 60, rpm: 1200, fireForce: 1f,
                    extra: g => g.Set("_firingMuzzles", new[] { -0.1f, 0f, 0.1f }.Select(y =>
                    {
                        // The minigun has three barrels at y = -0.1, 0 and 0.1. Each sits at the
                        // same 0.5 forward offset as the single muzzle.
                        var barrel = SceneKit.Obj("Barrel", g.transform);
                        barrel.transform.localPosition = new Vector3(0.5f, y, 0f);
                        return barrel.transform;
                    }).ToArray())),
                Make<GunData>("flamethrower", LocalizationKey.SGGuns_Flamethrower, SkinRarity.Premium, "Premium", bullet, 0, rpm: 600, fireForce: 1f,
                    extra: g => g.Set("_fireSound", null).Set("_fireSoundStart", SceneKit.Clip("flame_start")).Set("_fireSoundLoop", SceneKit.Clip("flame_loop"))
                        .Set("_fireSoundEnd", SceneKit.Clip("flame_end")).Set("_oneShotFX", false).Set("_muzzleParticles", flame)),
            };
        }

        /// <summary>
        /// Bullets use the gun's PlayerLayer and have zero gravity, so they fly straight. The
        /// impact clip is named after the prefab, e.g. "NerfBullet_impact".
        /// </summary>
        static T BulletPrefab<T>(string name, ImpactEffect impact) where T : Bullet
        {
            var go = SceneKit.Prefab(name, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(T));
            go.layer = PlayerLayer;
            var body = go.GetComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.3f);
            return go.GetComponent<T>().Set("_rigidBody", body).Set("_impactEffect", impact).Set("_impactSound", SceneKit.Clip(name + "_impact"));
        }

        /// <summary>
        /// The collider is as wide as the target along its side and 0.3 deep. Only bosses get an
        /// Animator. The burst prefab and sound are named after the target, e.g. "TargetBurst" and
        /// "Target_destroyed".
        /// </summary>
        static Target TargetPrefab(string name, float width, bool ally = false, bool boss = false, int hp = 1)
        {
            var go = SceneKit.Prefab(name, typeof(BoxCollider2D), typeof(Target));
            go.layer = TargetLayer;
            go.GetComponent<BoxCollider2D>().size = new Vector2(width, 0.3f);
            if (boss)
                go.AddComponent<Animator>();
            return go.GetComponent<Target>().Set("_isAlly", ally).Set("_isBoss", boss).Set("_hp", hp)
                .Set("_target", SpriteChild("Sprite", go.transform)).Set("_particles", Particles(name + "Burst", 0.5f).GetComponent<ParticleSystem>())
                .Set("_destroyedSound", SceneKit.Clip(name + "_destroyed"));
        }

        /// <summary>
        /// Every place becomes one target fixed at that fraction of its side, because minSpawn
        /// equals maxSpawn. For example, At(target, 0.2f, 0.8f) gives two targets at 20% and 80%
        /// along the side.
        /// </summary>
        static SpawnableTarget[] At(Target prefab, params float[] places)
            => places.Select(t => new SpawnableTarget { prefab = prefab, minSpawn = t, maxSpawn = t }).ToArray();

        /// <summary>
        /// The right side is required. The other sides default to empty arrays, so a stage never
        /// holds a null side.
        /// </summary>
        static T StageAsset<T>(string name, float speed, SpawnableTarget[] right, SpawnableTarget[] top = null,
            SpawnableTarget[] left = null, SpawnableTarget[] bottom = null) where T : Stage
        {
            var stage = SceneKit.Asset<T>(name);
            stage.speed = speed;
            stage.rightTargets = right;
            stage.topTargets = top ?? new SpawnableTarget[0];
            stage.leftTargets = left ?? new SpawnableTarget[0];
            stage.bottomTargets = bottom ?? new SpawnableTarget[0];
            return stage;
        }

        /// <summary>
        /// minStage is stored on the pool as given; the pools below use 0, 3 and 6, and 0 and 2 for
        /// the bosses.
        /// </summary>
        static StagePool Pool(string name, uint minStage, params Stage[] stages)
        {
            var pool = SceneKit.Asset<StagePool>(name);
            pool.minStage = minStage;
            pool.stages = stages;
            return pool;
        }

        /// <summary>An override of the pool: its stages replace the boss of the given boss count, after enough game overs.</summary>
        static void Override(StagePool pool, int bossCount, int gameOvers, int percentage)
            => pool.overridingPools = new[]
            {
                new StagePoolOverride { stageOverrided = bossCount, numberGameOverBeforeOverriding = gameOvers, percentage = percentage },
            };

        /// <summary>
        /// tp is true only when a teleport type is passed. tpDatas is filled either way, falling
        /// back to OppositeTp, with 0.3 + 0.4 + 0.3 = 1 s of teleport timing. Phases last 2 to 3 s
        /// by default.
        /// </summary>
        static BossPhase Phase(float speed, float min = 2f, float max = 3f, TpData.TpType? teleport = null)
            => new BossPhase
            {
                minDuration = min, maxDuration = max, speed = speed, tp = teleport.HasValue,
                tpDatas = new TpData { tpType = teleport ?? TpData.TpType.OppositeTp, tpInTime = 0.3f, tpDuration = 0.4f, tpOutTime = 0.3f },
            };

        /// <summary>
        /// Every boss is a speed-1 stage with one target in the middle of the right side, named
        /// "Boss_" plus its id. It runs five phases: 0.8, 1.6, 1 with an opposite teleport, -1.2,
        /// and -1 with a random teleport.
        /// </summary>
        static T Boss<T>(string id, LocalizationKey name, Target prefab) where T : BossStage
        {
            var boss = StageAsset<T>("Boss_" + id, 1f, At(prefab, 0.5f));
            boss.id = id;
            boss.bossNameKey = name;
            boss.inverseOnHit = true;
            boss.phases = new[]
            {
                Phase(0.8f), Phase(1.6f), Phase(1f, teleport: TpData.TpType.OppositeTp), Phase(-1.2f), Phase(-1f, teleport: TpData.TpType.RandomTp),
            };
            return boss;
        }

        /// <summary>
        /// Stage pools: stages 1-2 from the first, 3-4 (with an ally) from the second, 6 on from the third; a boss every 5th stage,
        /// the boss pools stepping up with the bosses met; nine secret bosses, one per unlock condition, none met by a new player.
        /// </summary>
        static void BuildStages()
        {
            // Plain targets and allies share the 1.2 width and differ only in the ally flag.
            var target = TargetPrefab("Target", 1.2f);
            var ally = TargetPrefab("Ally", 1.2f, ally: true);

            // The easy stages move at speed 0.3 with two targets each: the right one plus one on
            // top or on the left.
            var easy = Pool("Pool_Easy", 0,
                StageAsset<Stage>("Stage_1A", 0.3f, At(target, 0.5f), top: At(target, 0.5f)),
                StageAsset<Stage>("Stage_1B", 0.3f, At(target, 0.5f), left: At(target, 0.5f)));
            // The medium stages use all four sides at speed 0.4, with an ally on exactly one of
            // them.
            var medium = Pool("Pool_Medium", 3,
                StageAsset<Stage>("Stage_2A", 0.4f, At(target, 0.5f), top: At(target, 0.5f), left: At(target, 0.5f), bottom: At(ally, 0.5f)),
                StageAsset<Stage>("Stage_2B", 0.4f, At(target, 0.5f), top: At(ally, 0.5f), left: At(target, 0.5f), bottom: At(target, 0.5f)));
            // The hard stages move at 0.6 or 0.8 and put two targets on one side, at 0.2 and 0.8.
            var hard = Pool("Pool_Hard", 6,
                StageAsset<Stage>("Stage_3A", 0.6f, At(target, 0.5f), top: At(target, 0.2f, 0.8f), left: At(ally, 0.5f), bottom: At(target, 0.5f)),
                StageAsset<Stage>("Stage_3B", 0.6f, At(target, 0.5f), top: At(target, 0.5f), left: At(target, 0.5f), bottom: At(target, 0.2f, 0.8f)),
                StageAsset<Stage>("Stage_3C", 0.8f, At(target, 0.5f), top: At(ally, 0.5f), left: At(target, 0.2f, 0.8f), bottom: At(ally, 0.5f)));
            // Only Stage_3C (index 2) may swap its top/bottom and left/right sides. The chained
            // assignment sets both flags to true.
            hard.stages[2].canSwapTopBottom = hard.stages[2].canSwapLeftRight = true;

            // Boss targets are wider (1.4) and take several hits: 3 for common bosses, 4 for rare
            // and secret ones.
            var bossTarget = TargetPrefab("BossTarget", 1.4f, boss: true, hp: 3);
            var bigBossTarget = TargetPrefab("BigBossTarget", 1.4f, boss: true, hp: 4);
            var commonBosses = Pool("Bosses_Common", 0,
                Boss<BossStage>("CoolDuck", LocalizationKey.SGBosses_CoolDuck, bossTarget),
                Boss<BossStage>("MingyCat", LocalizationKey.SGBosses_MingyCat, bossTarget));
            var rareBosses = Pool("Bosses_Rare", 2,
                Boss<BossStage>("CrazyClock", LocalizationKey.SGBosses_CrazyClock, bigBossTarget),
                Boss<BossStage>("DonBrocco", LocalizationKey.SGBosses_DonBrocco, bigBossTarget));
            // Boss count 1 is replaced by a stage from the rare pool after 3 game overs, with
            // percentage 100.
            Override(rareBosses, 1, 3, 100);

            // Each row holds the unlock condition, its argument as a string, the boss name key,
            // and the hint key shown for it.
            var secrets = new (UnlockConditionBossSecret condition, string arg, LocalizationKey name, LocalizationKey hint)[]
            {
                (UnlockConditionBossSecret.LEVEL, "2", LocalizationKey.SGBosses_Golem, LocalizationKey.BossSecret_BossSecretReachLevel),
                (UnlockConditionBossSecret.NUMBER_GUNS_UNLOCKED, "3", LocalizationKey.SGBosses_Kraken, LocalizationKey.BossSecret_BossSecretUnlockGuns),
                (UnlockConditionBossSecret.GUN_EQUIPPED, "giftshotgun", LocalizationKey.SGBosses_Zombie, LocalizationKey.BossSecret_BossSecretPlayWithGiftGun),
                (UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED, "none", LocalizationKey.SGBosses_Dragon, LocalizationKey.BossSecret_BossSecretPlayWithEpicSniper),
                (UnlockConditionBossSecret.NUMBER_BOSS_DEFEATED, "2", LocalizationKey.SGBosses_Pumpkin, LocalizationKey.BossSecret_BossSecretNumberBossDefeated),
                (UnlockConditionBossSecret.NUMBER_GAME_PLAYED, "3", LocalizationKey.SGBosses_Snowman, LocalizationKey.BossSecret_BossSecretNumberGamePlayed),
                (UnlockConditionBossSecret.HIGHSCORE, "100", LocalizationKey.SGBosses_Robot, LocalizationKey.BossSecret_BossSecretPlayHighscore),
                (UnlockConditionBossSecret.NUMBER_MISSIONS_DONE, "1", LocalizationKey.SGBosses_Knight, LocalizationKey.BossSecret_BossSecretPlayNumberMissionsDone),
                (UnlockConditionBossSecret.NUMBER_ACHIEVEMENTS_DONE, "1", LocalizationKey.SGBosses_Crown, LocalizationKey.BossSecret_BossSecretPlayNumberTrophiesDone),
            };
            var secretBosses = secrets.Select(s =>
            {
                // The boss id is the key's enum name without the "SGBosses_" prefix, e.g.
                // SGBosses_Golem gives "Golem" and the asset "Boss_Golem". Every name in the table
                // carries that prefix, which Substring needs.
                var boss = Boss<BossSecretStage>(s.name.ToString().Substring("SGBosses_".Length), s.name, bigBossTarget);
                boss.thisBossUnlockCondition = s.condition;
                boss.arg = s.arg;
                // Every secret boss is epic and uses the four-hit big boss target.
                boss.rarity = SkinRarity.Epic;
                boss.Set("keyLocaBoss", s.hint);
                return boss;
            }).ToArray();

            var emote = SceneKit.Prefab("EmoteBoss", typeof(SpriteRenderer), typeof(EmoteBoss)).GetComponent<EmoteBoss>();
            // One sprite per BossEmoteState value, so the array length follows the enum.
            emote.Set("_bubble", emote.GetComponent<SpriteRenderer>())
                .Set("_emotes", Enum.GetValues(typeof(BossEmoteState)).Cast<object>().Select(_ => SceneKit.Art()).ToArray());

            // coinIcon is created here and read later by the lucky wheel and the score share
            // button. BuildStages has to run before those builders.
            coinIcon = (RectTransform)SceneKit.Prefab("CoinIcon", typeof(RectTransform), typeof(UnityEngine.UI.Image)).transform;
            var wheel = SceneKit.Asset<MultipliedCurrencyWheel>("BossWheel");
            SGMultipliableCurrencyWheelReward Reward(int coins, int multiplier)
            {
                // Assets are named by their role: "x2" for a multiplier, "10 coins" for a coin
                // amount. The unused amount is stored as 0.
                var reward = SceneKit.Asset<SGMultipliableCurrencyWheelReward>(multiplier > 0 ? "x" + multiplier : coins + " coins");
                reward.currencyAmount = coins;
                reward.multiplierAmount = multiplier;
                return reward.Set("prefabToSpawn", coinIcon).Set("initialPosition", AnimationSpotsEnum.Center)
                    .Set("destination", AnimationSpotsEnum.Currency);
            }
            // Four coin rewards and three multipliers, matching the four Coins slices and three
            // Multiplier slices of the boss wheel view.
            wheel.Set("_currencyRewards", new MultipliableCurrencyWheelReward[] { Reward(10, 0), Reward(20, 0), Reward(30, 0), Reward(50, 0) })
                .Set("_multiplierRewards", new MultipliableCurrencyWheelReward[] { Reward(0, 2), Reward(0, 3), Reward(0, 5) });

            mode.Set("_music", SceneKit.Clip("Music")).Set("_stagePools", new[] { easy, medium, hard }).Set("_bossPools", new[] { commonBosses, rareBosses })
                .Set("_emoteBossPrefab", emote).Set("_superSecretBossPools", secretBosses).Set("_fortuneWheel", wheel);

            // The grappler skin unlocks once 2 bosses have been killed.
            managers.GetComponent<BossManager>().Set("_gunsToUnlock", new[] { new BossGun { gun = Skin("grappler"), bossCountToKill = 2 } });
        }

        /// <summary>
        /// Every level i (from 0) rewards 20 × (i + 1) and 10 × (i + 1) XP. So objectives 5, 20 and
        /// 50 carry rewards 20, 40, 60 and XP 10, 20, 30.
        /// </summary>
        static T Achievement<T>(string name, LocalizationKey description, params int[] objectives) where T : AchievementData
        {
            var data = SceneKit.Asset<T>(name);
            data.Name = name;
            data.Description = description;
            data.Levels = objectives.Select((objective, i) => new AchievementLevel
            {
                Objective = objective, Reward = 20 * (i + 1), XPReward = 10 * (i + 1),
            }).ToArray();
            return data;
        }

        /// <summary>Missions and achievements under the names the game counts them by, and ten player levels.</summary>
        static ProgressionData BuildProgression()
        {
            // Because the params objectives follow the two optional flags, every call must pass
            // both bools positionally; otherwise the first objective would be read as a bool.
            MissionData Mission(string name, LocalizationKey description, bool firstDay = false, bool inARun = false, params int[] objectives)
            {
                var mission = Achievement<MissionData>(name, description, objectives);
                mission.FirstDayMission = firstDay;
                // The run-scoped missions, those with "InARun" in their name or inARun true, are
                // the ones reset on launch.
                mission.ResetOnLaunch = inARun;
                mission.Skippable = true;
                return mission;
            }

            var data = SceneKit.Asset<ProgressionData>("ProgressionData");
            // Fifteen missions. The first three are first-day missions, and six are reset on
            // launch.
            data.Missions = new[]
            {
                Mission("PlayGames", LocalizationKey.SpinnyGunMissions_PlayGames, true, false, 3, 5, 10),
                Mission("ShootEnemyTargets", LocalizationKey.SpinnyGunMissions_KillEnemyTarget, true, false, 10, 30, 60),
                Mission("ReachStage", LocalizationKey.SpinnyGunMissions_ReachStage, true, false, 3, 5, 8),
                Mission("ShootBullets", LocalizationKey.SpinnyGunMissions_ShootBullets, false, false, 20, 50, 100),
                Mission("CollectCoins", LocalizationKey.SpinnyGunMissions_CollectCoins, false, false, 10, 30, 60),
                Mission("CollectCoinsInARun", LocalizationKey.SpinnyGunMissions_CollectCoinsInARun, false, true, 5, 10, 20),
                Mission("DefeatBosses", LocalizationKey.SpinnyGunMissions_DefeatBosses, false, false, 1, 2, 3),
                Mission("DefeatBossesInARun", LocalizationKey.SpinnyGunMissions_KillBossesInARun, false, true, 1, 2),
                Mission("ShootEnemyTargetsInARun", LocalizationKey.SpinnyGunMissions_KillYellowTargetInARun, false, true, 5, 10, 15),
                Mission("FinishStagesInARowWithoutMissingAShot", LocalizationKey.SpinnyGunMissions_FinishStageInRowWithoutMissingShot, false, true, 2, 3, 4),
                Mission("PlayWithDifferentGuns", LocalizationKey.SpinnyGunMissions_PlayWithDifferentGuns, false, false, 2, 3),
                Mission("UnlockGuns", LocalizationKey.SpinnyGunMissions_UnlockGuns, false, false, 1, 2),
                Mission("ReachScore", LocalizationKey.SpinnyGunMissions_ReachScore, false, true, 20, 50, 100),
                Mission("ReachShotstreak", LocalizationKey.SpinnyGunMissions_ReachShotstreak, false, true, 3, 5, 8),
                Mission("LaunchLuckyWheel", LocalizationKey.SpinnyGunMissions_LaunchLuckyWheel, false, false, 1, 2),
            };
            data.GlobalReward = new GlobalMissionReward
            {
                RewardType = GlobalMissionRewardType.Fixed, Multiplier = 1f, Rewards = new[] { new ProgressionReward(50, 20) },
            };
            // Eleven achievements, each with three objective levels.
            data.Achievements = new[]
            {
                Achievement<AchievementData>("PlayGames", LocalizationKey.SpinnyGunMissions_PlayGames, 5, 20, 50),
                Achievement<AchievementData>("ShootEnemyTargets", LocalizationKey.SpinnyGunMissions_KillEnemyTarget, 20, 100, 500),
                Achievement<AchievementData>("ShootBullets", LocalizationKey.SpinnyGunMissions_ShootBullets, 50, 200, 1000),
                Achievement<AchievementData>("CollectCoins", LocalizationKey.SpinnyGunMissions_CollectCoins, 50, 200, 1000),
                Achievement<AchievementData>("DefeatBosses", LocalizationKey.SpinnyGunMissions_DefeatBosses, 1, 5, 20),
                Achievement<AchievementData>("UnlockGuns", LocalizationKey.SpinnyGunMissions_UnlockGuns, 2, 5, 10),
                Achievement<AchievementData>("LaunchLuckyWheel", LocalizationKey.SpinnyGunAchievements_LaunchLuckyWheel, 3, 10, 30),
                Achievement<AchievementData>("NbShotstreak", LocalizationKey.SpinnyGunAchievements_NbShotstreak, 5, 20, 100),
                Achievement<AchievementData>("ReachShotstreak", LocalizationKey.SpinnyGunAchievements_ReachShotstreak, 5, 10, 20),
                Achievement<AchievementData>("Highscore", LocalizationKey.SpinnyGunAchievements_Highscore, 50, 200, 500),
                Achievement<AchievementData>("CompleteMissions", LocalizationKey.SpinnyGunAchievements_CompleteMissions, 3, 10, 30),
            };
            data.HasLevels = true;
            // Ten levels needing 50, 100, … 500 XP. The title key is Level_1 plus i, so the ten
            // level keys must be consecutive values of LocalizationKey.
            data.PlayerLevels = Enumerable.Range(0, 10).Select(i => new PlayerLevel
            {
                XP = 50 * (i + 1), TitleKey = LocalizationKey.BallzRushGame_Level_1 + i,
            }).ToArray();
            data.CurrencyRewardPerLevel = 50;
            return data;
        }
    }
}
