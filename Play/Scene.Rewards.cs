/*
 * Builds the reward side of the home screen: the boss's fortune wheel view, the lucky wheel and
 * the daily gift (each an asset, a popup and a home button), the share buttons, the settings panel
 * and the texts of the local notifications. BuildRewards is the entry point and calls the other
 * builders one after another. They share the partial class's static state: homePage, canvas and
 * skinPopup for placement, managers for components, coinIcon for the flying-coin animations, and
 * Skin(id) for gun lookups. Because of that, the run's build must already have filled gunSkins,
 * coinIcon and managers before BuildRewards runs.
 */
using System;
using System.Linq;
using System.Reflection;
using CaldeLin;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

namespace SpinnyGun.Play
{
    static partial class Scene
    {
        /// <summary>The wheels, the daily gift, the rewarded-video and share buttons, notifications, settings.</summary>
        static void BuildRewards()
        {
            BuildBossWheel();
            // The lucky-wheel and daily-gift buttons, and the score share button, are parented
            // under this row; Transform.Find returns null when no child of that name exists.
            var home = homePage.transform.Find("HomeButtons");
            // Each builder returns the button it put on the home row, and the home page stores
            // that button in its own field. The popup argument is the object the builder fills
            // with the wheel or the calendar.
            homePage.Set("_fortuneWheelButton", BuildLuckyWheel(Framed<UnlimitedFortuneWheelPopup>("LuckyWheelPopup"), home))
                .Set("_dailyGiftButton", BuildDailyGift(Framed<SGDailyGiftPopup>("DailyGiftPopup"), home));
            // This must run after the game-over view, the gun popup and the inventory page exist
            // under the canvas, because BuildShareButtons searches for them instead of creating
            // them.
            BuildShareButtons(home);
            // Settings get the page's own transform rather than the HomeButtons row, so both the
            // panel and the button that opens it sit directly on the home page.
            BuildSettings(homePage.transform);

            // Three reminders, each a title and description key pair: missions, the daily gift and
            // the wheel of chance. The wheel of chance is the shrinking lucky wheel built in
            // BuildLuckyWheel.
            SceneKit.Add<LocalNotificationManager>("LocalNotifications")
                .Set("_missionTitle", LocalizationKey.SpinnyGunNotifications_MissionsNotifTitle)
                .Set("_missionDescription", LocalizationKey.SpinnyGunNotifications_MissionsNotifDescription)
                .Set("_dailyGiftTitle", LocalizationKey.SpinnyGunNotifications_DailyGiftNotifTitle)
                .Set("_dailyGiftDescription", LocalizationKey.SpinnyGunNotifications_DailyGiftNotifDescription)
                .Set("_shrinkingWheelTitle", LocalizationKey.SpinnyGunNotifications_WheelOfChanceNotifTitle)
                .Set("_shrinkingWheelDescription", LocalizationKey.SpinnyGunNotifications_WheelOfChanceNotifDescription);
        }

        /// <summary>The boss's fortune wheel (SGBossView opens it after every 4th boss): coins on the small wheel, a multiplier on the large one.</summary>
        static void BuildBossWheel()
        {
            // The extra Canvas component gives the wheel view a canvas of its own inside the main
            // canvas.
            var view = Ui<SGFortuneWheelView>("FortuneWheelView", canvas, typeof(Canvas));
            var t = view.transform;
            var wheel = Ui<MultipliedCurrencyWheelObject>("BossWheel", t);
            var smallWheel = Ui<Image>("SmallWheel", wheel.transform);
            // The slices are parented to each wheel's "Rotating" child, not to the wheel image, so
            // only that child and its slices turn when the wheel spins.
            var smallPart = SceneKit.Ui("Rotating", smallWheel.transform);
            var largeWheel = Ui<Image>("LargeWheel", wheel.transform);
            var largePart = SceneKit.Ui("Rotating", largeWheel.transform);
            // Each slice is an image with a "Value" label on it. It returns the GameObject because
            // the wheel keeps its slices as GameObject arrays.
            GameObject Slice(string name, Transform parent)
            {
                var slice = Ui<Image>(name, parent);
                SceneKit.Label("Value", slice.transform);
                return slice.gameObject;
            }
            // There are four coin slices (Coins1 to Coins4) and three multiplier slices
            // (Multiplier1 to Multiplier3). This matches the four currency rewards (10, 20, 30,
            // 50) and the three multipliers (x2, x3, x5) that BuildStages gives the boss wheel
            // asset, so keep both counts in step when changing either.
            wheel.Set("_currencies", Enumerable.Range(1, 4).Select(i => Slice("Coins" + i, smallPart)).ToArray())
                .Set("_multipliers", Enumerable.Range(1, 3).Select(i => Slice("Multiplier" + i, largePart)).ToArray())
                .Set("_smallWheelRotatingPart", smallPart).Set("_largeWheelRotatingPart", largePart)
                .Set("_smallWheelImg", smallWheel).Set("_largeWheelImg", largeWheel)
                .Set("_rotationCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

            // The view's fields are public, so they are assigned directly here rather than through
            // Set.
            view.fortuneWheelUi = wheel;
            view.spinButton = SceneKit.Button("WheelSpinButton", t);
            Localized("SpinText", view.spinButton.transform, LocalizationKey.SpinnyGunWheels_Spin);
            view.videoButton = SceneKit.Button("WheelVideoButton", t);
            Localized("VideoText", view.videoButton.transform, LocalizationKey.SpinnyGunWheels_BonusSpin);
            view.claimButton = SceneKit.Button("WheelClaimButton", t);
            // Unlike the spin and video buttons, the claim button gets a plain label with no
            // localization key here.
            view.claimButtonText = SceneKit.Label("ClaimText", view.claimButton.transform);
            // The view starts hidden until it is opened after a boss.
            view.gameObject.SetActive(false);
        }

        /// <summary>
        /// The lucky wheel: its asset (two coin slices, an XP slice and a gun, a slice fewer after each spin), its container
        /// (a free spin every 6 hours, or one for a video), the popup that spins it and the home button that opens it.
        /// </summary>
        static SGUnlimitedFortuneWheelButton BuildLuckyWheel(UnlimitedFortuneWheelPopup popup, Transform home)
        {
            // This is the XP counterpart of coinIcon. XP slices fly this icon from the centre to
            // the XP spot.
            var xpIcon = (RectTransform)SceneKit.Prefab("XpIcon", typeof(RectTransform), typeof(Image)).transform;
            // Every currency and XP slice is built the same way: a named asset with a weight, an
            // amount, an icon, and an animation from the centre to the given spot. Smaller prizes
            // get more weight: 50 coins weigh 3 against 100 coins at 2, and 20 XP weighs 2 against
            // 50 XP at 1.
            T Reward<T>(string name, float weight, int amount, RectTransform icon, AnimationSpotsEnum destination) where T : FortuneWheelReward
                => SceneKit.Asset<T>(name).Set("_weight", weight).Set("_amount", amount).Set("prefabToSpawn", icon)
                    .Set("initialPosition", AnimationSpotsEnum.Center).Set("destination", destination);
            // The asset is named "Wheel_" plus the id, e.g. "Wheel_knife". The id must match a
            // skin id from BuildGunSkins, or Skin's First throws.
            SGSkinFortuneWheelReward Gun(string id) => SceneKit.Asset<SGSkinFortuneWheelReward>("Wheel_" + id).Set("_skin", Skin(id));

            // All four guns offered, and tromblon as the first one to be won, are skins created in
            // BuildGunSkins.
            var wheel = SceneKit.Asset<SGShrinkingFortuneWheel>("LuckyWheel")
                .Set("_currencyRewards", new CurrencyFortuneWheelReward[]
                {
                    Reward<SGCurrencyFortuneWheelReward>("Wheel_50coins", 3f, 50, coinIcon, AnimationSpotsEnum.Currency),
                    Reward<SGCurrencyFortuneWheelReward>("Wheel_100coins", 2f, 100, coinIcon, AnimationSpotsEnum.Currency),
                })
                .Set("_xpRewards", new XpFortuneWheelReward[]
                {
                    Reward<SGXpFortuneWheelReward>("Wheel_20xp", 2f, 20, xpIcon, AnimationSpotsEnum.Xp),
                    Reward<SGXpFortuneWheelReward>("Wheel_50xp", 1f, 50, xpIcon, AnimationSpotsEnum.Xp),
                })
                .Set("_skinRewards", new[] { "shotgun", "crossbow", "knife", "cannon" }.Select(id => (SkinFortuneWheelReward)Gun(id)).ToList())
                .Set("_firstSkinToBeUnlocked", Gun("tromblon"));
            // 360 is the free-spin interval that the summary gives as 6 hours (6 × 60 minutes).
            // The home button reads this container, not the popup.
            var container = SceneKit.Asset<UnlimitedFortuneWheelContainer>("LuckyWheelContainer")
                .Set("_fortuneWheel", wheel).Set("_freeSpinInterval", 360);

            var t = popup.transform;
            var wheelObject = Ui<ShrinkingFortuneWheelObject>("LuckyWheel", t);
            var rotating = SceneKit.Ui("Wheel", wheelObject.transform);
            // ShrinkingFortuneWheelObject.PieProperty is protected: the editor fills it, here reflection does.
            var pieType = typeof(ShrinkingFortuneWheelObject).GetNestedType("PieProperty", BindingFlags.NonPublic);
            // Four pies, one for each slice the wheel starts with (two coin slices, one XP slice
            // and one gun). Each pie has its own background, ring and reward item.
            var pies = Array.CreateInstance(pieType, 4);
            for (int i = 0; i < pies.Length; i++)
            {
                var pie = SceneKit.Ui("Slice" + (i + 1), rotating);
                var item = Ui<FortuneWheelRewardItem>("Reward", pie);
                // Each reward item holds an icon, an amount label and a separate gun image, for
                // currency/XP slices and gun slices respectively.
                item.Set("_icon", Ui<Image>("Icon", item.transform)).Set("_text", SceneKit.Label("Amount", item.transform))
                    .Set("_skinIcon", Ui<Image>("Gun", item.transform));
                // Activator.CreateInstance finds only a public constructor whose parameters accept
                // these four arguments in this order: pie, background, item, ring. Otherwise it
                // throws MissingMethodException.
                pies.SetValue(Activator.CreateInstance(pieType, pie, Ui<Image>("Background", pie), item, Ui<Image>("Ring", pie)), i);
            }
            // The tip is a child of the wheel object, not of the rotating "Wheel", so it stays
            // fixed while the pies turn under it.
            wheelObject.Set("_pieProperties", pies).Set("_wheel", rotating).Set("_tip", SceneKit.Ui("Tip", wheelObject.transform))
                .Set("_rotationCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

            // A single spin button carries both label sets: the free-spin text and the video-spin
            // text. The popup receives each set separately so it can tell the two modes apart.
            var spin = Ui<Button>("LuckySpinButton", t, typeof(CanvasGroup));
            var free = Localized("FreeSpin", spin.transform, LocalizationKey.SpinnyGunWheels_Spin);
            var video = Localized("VideoSpin", spin.transform, LocalizationKey.SpinnyGunWheels_BonusSpin);
            // The timer group holds a fixed "next free spin in" caption and the TimeLeft label
            // that the popup fills.
            var timer = Ui<CanvasGroup>("Timer", t);
            Localized("NextFreeSpin", timer.transform, LocalizationKey.SpinnyGunWheels_NextFreeSpinIn);
            popup.Set("_fortuneWheelObject", wheelObject).Set("_spinbutton", spin)
                .Set("_spinUIElementsButton", free.gameObject).Set("_rewardedSpinUIElementsButton", video.gameObject)
                .Set("_timer", timer).Set("_timerText", SceneKit.Label("TimeLeft", timer.transform))
                .Set("_autoSpinAfterRewardedAds", true).Set("_titleLocalizationKey", LocalizationKey.SpinnyGunWheels_Spin);

            // The home button is wired to the container and its SpinNow ready key, not to the
            // popup. Its label text comes from the container's state.
            var button = Ui<SGUnlimitedFortuneWheelButton>("LuckyWheelButton", home);
            return button.Set("_fortuneWheelContainer", container).Set("_readyKey", LocalizationKey.SpinnyGunWheels_SpinNow)
                .Set("_text", SceneKit.Label("LuckyWheelText", button.transform));
        }

        /// <summary>
        /// The daily gift: a week's calendar (a secret gun on the first claim, then its coins; coins on the other days),
        /// its popup with one item a day, and the home button that opens it.
        /// </summary>
        static SGDailyGiftButton BuildDailyGift(SGDailyGiftPopup popup, Transform home)
        {
            // The secret gift unlocks the nerfgun skin and carries an amount of 50, which is the
            // coins the summary says follow its first claim.
            var secretGun = SceneKit.Asset<SGSecretGiftReward>("DailyGift_SecretGun").Set("_amount", 50);
            secretGun.skinToUnlock = Skin("nerfgun");
            var gift = SceneKit.Asset<DailyGift>("DailyGift");
            // This makes seven rewards, one for each day of the week. Index 0 is the secret gun,
            // then coins 75, 100, 150, 200, 300 and 500 in assets named "DailyGift_75" through
            // "DailyGift_500".
            gift.dailyGiftRewards = new DailyGiftReward[] { secretGun }.Concat(new[] { 75, 100, 150, 200, 300, 500 }.Select(coins =>
            {
                var reward = SceneKit.Asset<CurrencyReward>("DailyGift_" + coins);
                reward.amount = coins;
                return (DailyGiftReward)reward;
            })).ToArray();

            // One item prefab is given to the popup as _dailyGiftItemPrefab and laid out under the
            // Calendar object, one item per day.
            var item = SceneKit.Prefab("DailyGiftItem", typeof(RectTransform), typeof(Image), typeof(SGDailyGiftItem)).GetComponent<SGDailyGiftItem>();
            var t = item.transform;
            // Each item has two alternative groups: "Reward" with the coin amount and icon, and
            // "SecretGun" with the localized secret-gun text.
            var amount = SceneKit.Ui("Reward", t);
            var secret = SceneKit.Ui("SecretGun", t);
            item.Set("_dayText", SceneKit.Label("Day", t))
                .Set("_formatLocalizationId", LocalizationKey.BallzRushDaily_DailyGiftDay)
                .Set("_rewardAmount", amount.gameObject)
                .Set("_currencyText", SceneKit.Label("Coins", amount))
                .Set("_coinIcone", Ui<Image>("CoinIcon", amount))
                .Set("_secretGunObject", secret.gameObject)
                .Set("_secretGunText", Localized("SecretGunText", secret, LocalizationKey.SpinnyGunDailyGift_SecretGun));

            var calendar = SceneKit.Ui("Calendar", popup.transform);
            // The popup and the home button are handed the same DailyGift asset, so both read one
            // calendar state.
            popup.Set("_dailyGift", gift).Set("_dailyGiftItemPrefab", item).Set("_verticalLayoutGroup", calendar)
                .Set("_titleTextId", LocalizationKey.BallzRushDaily_DailyGift)
                .Set("_descriptionTextId", LocalizationKey.BallzRushDaily_DailyGiftDetails)
                .Set("_buttonTextId", LocalizationKey.BallzRushDaily_ClaimNow)
                .Set("_closeButtonTextId", LocalizationKey.Popup_Close)
                .Set("_notReadyDescriptionText", LocalizationKey.SpinnyGunDailyGift_ComeBackInXTimes);

            var button = Ui<SGDailyGiftButton>("DailyGiftButton", home);
            // Unlike the lucky-wheel button, this button's _text is a LocalizedText component, not
            // a plain label.
            return button.Set("_dailyGift", gift).Set("_readyKey", LocalizationKey.SpinnyGunDailyGift_GiftReady)
                .Set("_text", Ui<LocalizedText>("DailyGiftText", button.transform));
        }

        /// <summary>
        /// Sharing: the best score from home (a one-time coin bonus), the game from the game-over screen, and the texts of the
        /// gun share buttons that the gun popup and the inventory hold.
        /// </summary>
        static void BuildShareButtons(Transform home)
        {
            // This key is stored as an int, unlike the LocalizationKey values passed everywhere
            // else in this file.
            managers.GetComponent<ViralityManager>().Set("_scoreShareLocaleId", (int)LocalizationKey.Common_ShareText);

            // Sharing the score from home spawns coinIcon at the centre and flies it to the
            // currency counter, which shows the coin bonus.
            Ui<SGHomePageScoreShareButton>("ScoreShareButton", home)
                .Set("_prefabToSpawn", coinIcon)
                .Set("_initialPosition", AnimationSpotsEnum.Center)
                .Set("_destination", AnimationSpotsEnum.Currency);

            // Passing true lets the search include inactive objects. If no SGGameOverView exists
            // under the canvas yet, gameOver is null and the next line throws.
            var gameOver = canvas.GetComponentInChildren<SGGameOverView>(true);
            Ui<ShareButton>("LevelShareButton", gameOver.transform)
                .Set("_shareLocalizationKey", LocalizationKey.SGShare_LevelShare);

            // The gun popup and the inventory page each already hold an SGSkinShareButton. Only
            // their texts differ: one shares an unlocked skin, the other the current skin.
            skinPopup.GetComponentInChildren<SGSkinShareButton>(true).Set("_shareLocalizationKey", LocalizationKey.SGShare_UnlockSkinShare);
            canvas.GetComponentInChildren<SGInventoryPage>(true).GetComponentInChildren<SGSkinShareButton>(true)
                .Set("_shareLocalizationKey", LocalizationKey.SGShare_CurrentSkinShare);
        }

        /// <summary>
        /// The settings panel that the home's settings button opens: sound toggles, rating, privacy; the layout centres its
        /// last button on a line of its own when the count of shown buttons is odd.
        /// </summary>
        static void BuildSettings(Transform home)
        {
            // The panel is created inactive at the end of this method and is shown only by the
            // SettingsButton.
            var settings = Ui<SettingsLayout>("Settings", home);
            var t = settings.transform;
            var grid = SceneKit.Ui("Grid", t);
            var sound = managers.GetComponent<SoundManager>();
            // The grid gets five buttons: music, sound effects, rate, privacy and restore
            // purchases. Each is wired by name to a method on its target.
            SceneKit.Button("MusicButton", grid, sound, "ToggleMusic");
            SceneKit.Button("SfxButton", grid, sound, "ToggleSfx");
            var rate = SceneKit.Button("RateButton", grid, managers.GetComponent<ViralityManager>(), "OpenStorePage");
            Localized("RateText", rate.transform, LocalizationKey.Common_Rate);
            // The privacy button is built from PrivateTermsButton plus a Button. Its OpenLink
            // listener is added as a persistent listener on the next line rather than through
            // SceneKit.Button.
            var privacy = Ui<PrivateTermsButton>("PrivacyButton", grid, typeof(Button))
                .Set("link", "https://www.example.com/spinnygun/privacy-policy");
            privacy.GetComponent<Button>().onClick.AddPersistentListener(privacy, "OpenLink");
            Localized("PrivacyText", privacy.transform, LocalizationKey.Common_Gdpr);
            var restore = SceneKit.Button("RestoreButton", grid, managers.GetComponent<TORDATRA.TelbetorStarterKit.InApp.IapManager>(), "RestorePurchases");
            Localized("RestoreText", restore.transform, LocalizationKey.Common_RestorePurchase);
            // LastLine is the empty row where the layout moves _lastButtonToCenter, here the
            // privacy button, when an odd number of buttons is shown.
            var lastLine = SceneKit.Ui("LastLine", grid);
            settings.Set("_gridLayout", grid).Set("_lastLine", lastLine).Set("_lastButtonToCenter", privacy.transform);
            // Closing and opening both call SetActive on the panel's GameObject, with false and
            // true respectively. This keeps the panel's state entirely in its active flag.
            SceneKit.Button("CloseSettingsButton", t, settings.gameObject, "SetActive", false);
            settings.gameObject.SetActive(false);

            var open = SceneKit.Button("SettingsButton", home, settings.gameObject, "SetActive", true);
            Localized("SettingsText", open.transform, LocalizationKey.Common_Settings);
        }
    }
}
