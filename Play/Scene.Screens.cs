/*
 * Builds the run's canvas in code under a ViewManager: the home, in-game, boss and game-over
 * views, the header's XP bar, the coin counter, the footer and the popup view, with serialized
 * fields filled by name through Set. Order matters. The canvas is stored for Framed before
 * BuildPopups runs, and the coin prefab is made before the game-over and currency views, which
 * share it. The header and currency builders return the RectTransforms that become
 * UIAnimationsManager's spots. Most views and panels are left inactive once built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

namespace SpinnyGun.Play
{
    static partial class Scene
    {
        /// <summary>The canvas: every view of a run, the header, the footer and the popups.</summary>
        static void BuildScreens()
        {
            // The canvas object carries both the ViewManager and a Canvas, sized 1080 by 1920 in
            // portrait.
            var canvas = Ui<ViewManager>("Canvas", null, typeof(Canvas)).transform;
            ((RectTransform)canvas).sizeDelta = new Vector2(1080f, 1920f);
            // Framed finds the PopupView under this static canvas, so it must be set before
            // BuildPopups runs.
            Scene.canvas = canvas;

            BuildHome(canvas);
            BuildInGame(canvas);
            BuildBoss(canvas);
            // One coin prefab serves both game-over video buttons and the currency view's own coin
            // animation.
            var coin = (RectTransform)SceneKit.Prefab("Coin", typeof(RectTransform), typeof(Image)).transform;
            BuildGameOver(canvas, coin);
            // The header returns its XP bar and the currency view its coin counter, so XP and coin
            // rewards fly to those.
            var xpSpot = BuildHeader(canvas);
            var coinSpot = BuildCurrency(canvas, coin);
            // In AnimationSpotsEnum's order: Center, Currency, Xp.
            managers.GetComponent<UIAnimationsManager>().Set("_spots", new[] { SceneKit.Ui("ScreenCenter", canvas), coinSpot, xpSpot });
            Ui<FlashScreen>("FlashScreen", canvas);
            SceneKit.Add<FooterButtonManager>("Footer", canvas);
            BuildPopups(canvas);
        }

        static T Ui<T>(string name, Transform parent, params Type[] more) where T : Component => SceneKit.Ui<T>(name, parent, more);

        static void BuildHome(Transform canvas)
        {
            var home = Ui<SGHomeView>("HomeView", canvas);
            SceneKit.Button("PlayButton", home.transform, mode, "Clear", false);
            var best = SceneKit.Ui("Best", home.transform);
            home.bestScore = SceneKit.Label("BestScore", best);
            home.bestStage = SceneKit.Label("BestStage", best);
            best.gameObject.SetActive(false);
            home.gameObject.SetActive(false);
        }

        static void BuildInGame(Transform canvas)
        {
            var game = Ui<SGInGameView>("InGameView", canvas, typeof(Canvas));
            var t = game.transform;
            game.stage = Ui<Text>("Stage", t, typeof(Animator));
            game.bestScoreGameObject = SceneKit.Ui("BestPanel", t).gameObject;
            game.bestScore = SceneKit.Label("Best", game.bestScoreGameObject.transform);
            game.message = SceneKit.Label("Message", t);
            game.ammoContainer = SceneKit.Ui("Ammo", t);
            game.ammoPrefab = SceneKit.Prefab("AmmoIcon", typeof(RectTransform), typeof(Image), typeof(Animator)).GetComponent<Animator>();
            game.scoreAdd = SceneKit.Prefab("ScoreAdd", typeof(RectTransform), typeof(Text), typeof(CanvasGroup)).GetComponent<Text>();
            SceneKit.Ui<Image>("Icon", game.scoreAdd.transform);
            var circles = SceneKit.Ui("StageCircles", t);
            game.stageCircle = SceneKit.Ui<Image>("StageCircle", circles);
            game.bossCircle = SceneKit.Ui("BossCircle", circles);
            circles.gameObject.SetActive(false);
            // The ammo bar's Animator is added to the bar object itself and kept as
            // animNoMoreAmmoBar.
            game.ammoBar = SceneKit.Ui("AmmoBar", t).gameObject;
            game.ammoBarFill = SceneKit.Ui<Image>("AmmoBarFill", game.ammoBar.transform);
            game.animNoMoreAmmoBar = game.ammoBar.AddComponent<Animator>();
            // Ammo bar colours by value, in ascending order: red at 0, yellow at 0.25, white at
            // 0.5.
            game.colorsBarAmmo = new List<FloatedColor>
            {
                new FloatedColor { value = 0f, color = Color.red },
                new FloatedColor { value = 0.25f, color = Color.yellow },
                new FloatedColor { value = 0.5f, color = Color.white },
            };
            game.feverColor = new Color(1f, 0.3f, 0.1f);
            game.originalFeverColor = Color.white;
            // Set returns its target, so the localization keys chain.
            game.Set("_shotstreakLocalizationKey", LocalizationKey.SGBossView_ShotstreakX)
                .Set("_stageXLocalizationKey", LocalizationKey.Game_StageX);
            SceneKit.Button("PauseButton", t, game, "OnBackButton");

            // The save-me panel sits inside the in-game view, but its fields and its two buttons
            // belong to the GameOverManager on the managers object.
            var saveMe = SceneKit.Ui("SaveMe", t);
            var gameOvers = managers.GetComponent<GameOverManager>();
            SceneKit.Label("SaveMeTitle", saveMe, "Continue?");
            gameOvers.Set("_saveMePanel", saveMe.gameObject).Set("_saveMeTimerText", SceneKit.Label("SaveMeTimer", saveMe));
            SceneKit.Button("WatchVideoButton", saveMe, gameOvers, "WatchVideoToContinue");
            SceneKit.Button("NoThanksButton", saveMe, gameOvers, "SkipSaveMe");
            game.gameObject.SetActive(false);
        }

        /// <summary>
        /// One builder for the XP bar, used by both the boss view and the header: a title label, a
        /// level label and the bar's own Animator.
        /// </summary>
        static PlayerXPBar XpBar(string name, Transform parent)
        {
            var bar = Ui<PlayerXPBar>(name, parent, typeof(Animator));
            return bar.Set("_title", SceneKit.Label("LevelTitle", bar.transform))
                .Set("_level", SceneKit.Label("Level", bar.transform))
                .Set("_barAnimator", bar.GetComponent<Animator>());
        }

        /// <summary>
        /// Spawns XP icons that fly to the given bar, with an ease-in-out initial trajectory from
        /// (0, 0) to (1, 1).
        /// </summary>
        static UISpawnAndMoveAnimation XpFlyIn(Transform parent, RectTransform destination)
            => Ui<UISpawnAndMoveAnimation>("XpFlyIn", parent)
                .Set("_prefabToSpawn", SceneKit.Prefab("XpIcon", typeof(RectTransform), typeof(Image)).transform)
                .Set("_destination", destination)
                .Set("_initialTrajectory", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

        static void BuildBoss(Transform canvas)
        {
            var boss = Ui<SGBossView>("BossView", canvas, typeof(Canvas), typeof(Animator));
            var t = boss.transform;
            boss.animator = boss.GetComponent<Animator>();
            boss.bossName = SceneKit.Label("BossName", t);
            boss.textBossHard = SceneKit.Label("BossRarity", t);
            // The Life image sits under a Lives holder and carries its own Animator.
            boss.life = Ui<Image>("Life", SceneKit.Ui("Lives", t), typeof(Animator));
            var xpBar = XpBar("XpBar", t);
            // The level-up and wheel-counter items start inactive; the boss view holds them and
            // their Animators through the fields set below.
            var levelUp = Ui<Animator>("LevelUp", t);
            levelUp.gameObject.SetActive(false);
            var wheel = Ui<Animator>("WheelCounter", t);
            wheel.gameObject.SetActive(false);
            // The boss view's XP bar gets its own fly-in, separate from the header's.
            boss.Set("_xpBar", xpBar)
                .Set("_xpAnimation", XpFlyIn(t, (RectTransform)xpBar.transform))
                .Set("_levelUpItem", levelUp.gameObject)
                .Set("_levelUpItemAnimator", levelUp)
                .Set("_fortuneWheelItem", wheel.gameObject)
                .Set("_fortuneWheelItemAnimator", wheel)
                .Set("_fortuneWheelItemFirstNumber", SceneKit.Label("BossesBeaten", wheel.transform))
                .Set("_fortuneWheelItemNextFirstNumber", SceneKit.Label("BossesBeatenNext", wheel.transform))
                .Set("_fortuneWheelItemTotalBossNumber", SceneKit.Label("BossesForWheel", wheel.transform));
            boss.gameObject.SetActive(false);
        }

        static void BuildGameOver(Transform canvas, RectTransform coin)
        {
            var over = Ui<SGGameOverView>("GameOverView", canvas);
            var t = over.transform;
            over.gameoverText = SceneKit.Label("GameOverText", t);
            over.banner = Ui<Animator>("Banner", t);
            ((RectTransform)over.banner.transform).sizeDelta = new Vector2(900f, 500f);
            over.stageText = SceneKit.Label("Stage", over.banner.transform);
            over.scoreText = SceneKit.Label("Score", over.banner.transform);
            over.bestScoreText = SceneKit.Label("Best", over.banner.transform);
            over.newBestScore = SceneKit.Ui("NewBest", over.banner.transform).gameObject;
            SceneKit.Label("NewBestText", over.newBestScore.transform, "New best!");
            over.newBestScore.SetActive(false);

            // The walk of the view: replayBtn.transform.parent.parent.parent.parent is the block of buttons.
            var buttons = SceneKit.Ui("Buttons", t);
            var row = SceneKit.Ui("Row", SceneKit.Ui("Panel", buttons));
            // Replay's parents, in turn, are ReplayHolder, Row, Panel and Buttons, which is the
            // four-step walk the view takes.
            over.replayBtn = SceneKit.Button("Replay", SceneKit.Ui("ReplayHolder", row));
            // Both video buttons fly coins from the screen centre to the counter; see
            // CoinsVideoButton.
            over.getCoinsBtn = CoinsVideoButton("GetCoins", row, coin);
            over.freeRewardBtn = CoinsVideoButton("FreeReward", row, coin);
            over.removeAdsBtn = SceneKit.Button("RemoveAds", row).gameObject;
            // RemoveAds becomes a subscription button bound to the RemoveAdsId shop item.
            over.removeAdsBtn.AddComponent<SubscriptionButton>().subscriptionShopItemId = RemoveAdsId;
            SceneKit.Button("HomeButton", row, over, "OnBackButton");
            // The premium button gets an Animator on its own object, which the view keeps as
            // premiumBtn.
            over.premiumBtn = SceneKit.Button("PremiumButton", t, over, "OnPremiumButtonClicked").gameObject.AddComponent<Animator>();
            over._crossPromoSquare = SceneKit.Add<CrossPromoSquare>("CrossPromo", t);
            over._crossPromoSquare.gameObject.SetActive(false);
            over.Set("_stageXLocalizationKey", LocalizationKey.Game_StageX)
                .Set("_outOfAmmoLocalizationKey", LocalizationKey.SGInGame_OutOfAmmo)
                .Set("_wrongTargetLocalizationKey", LocalizationKey.SGInGame_WrongTarget);
            over.gameObject.SetActive(false);
        }

        /// <summary>A rewarded video for coins, the coins flying from the middle of the screen to the counter.</summary>
        static GameObject CoinsVideoButton(string name, Transform parent, RectTransform coin)
        {
            var button = SceneKit.Button(name, parent).gameObject;
            // These AnimationSpotsEnum values name entries of UIAnimationsManager's _spots, which
            // BuildScreens fills so that Center is the ScreenCenter object and Currency is the
            // coin counter.
            button.AddComponent<SGRewardedVideoButton>()
                .Set("prefabToSpawn", coin)
                .Set("initialPosition", AnimationSpotsEnum.Center)
                .Set("destination", AnimationSpotsEnum.Currency);
            return button;
        }

        static RectTransform BuildHeader(Transform canvas)
        {
            var header = Ui<SGHeader>("Header", canvas, typeof(CanvasGroup));
            header.Set("_canvaGroup", header.GetComponent<CanvasGroup>());
            var xp = Ui<SGXpView>("XpView", header.transform, typeof(Canvas), typeof(CanvasGroup));
            var bar = XpBar("XpBar", xp.transform);
            xp.Set("_xpBar", bar)
                .Set("_xpAnimation", XpFlyIn(xp.transform, (RectTransform)bar.transform))
                .Set("_playerXpCanvas", xp.GetComponent<CanvasGroup>())
                .Set("_canvas", xp.GetComponent<Canvas>())
                .Set("_button", SceneKit.Button("XpButton", xp.transform));
            // The header's bar, not the boss view's, becomes the Xp spot.
            return (RectTransform)bar.transform;
        }

        static RectTransform BuildCurrency(Transform canvas, RectTransform coin)
        {
            var coins = Ui<SGCurrencyView>("CurrencyView", canvas, typeof(Canvas));
            var t = coins.transform;
            var counter = Ui<Text>("Coins", t, typeof(Animator));
            coins.Set("_currencyText", counter)
                .Set("_countAnimator", counter.GetComponent<Animator>())
                .Set("_coinButton", SceneKit.Button("CoinButton", t))
                .Set("_coinCanvas", SceneKit.Ui("CoinLayer", t))
                .Set("_coinPrefab", coin)
                .Set("_initialTrajectory", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f)))
                .Set("_coinMoveSpeed", 3500f);
            // The counter itself becomes the Currency spot that coin rewards fly to.
            return (RectTransform)counter.transform;
        }

        static void BuildPopups(Transform canvas)
        {
            var view = Ui<PopupView>("PopupView", canvas);
            // Framed gives the pause popup its title, content, main button and close button, under
            // the PopupView just made.
            var pause = Framed<SGPausePopup>("PausePopup");
            var pauseButtons = SceneKit.Ui("PauseButtons", pause.transform);
            var sound = managers.GetComponent<SoundManager>();
            // The music and SFX toggles call the SoundManager on the managers object.
            SceneKit.Button("MusicButton", pauseButtons, sound, "ToggleMusic");
            SceneKit.Button("SfxButton", pauseButtons, sound, "ToggleSfx");
            pause.Set("_pauseBtns", pauseButtons.gameObject);

            // The view stays inactive until a popup is shown, when PopupView.Show opens it.
            view.gameObject.SetActive(false);
        }
    }
}
