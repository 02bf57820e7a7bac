/*
 * Builds the menu's pages at runtime and wires them. BuildPages places a PageView beside the XP
 * view, adds the achievements, missions, home and boss pages under it with ids equal to their
 * footer indices, and makes the home page the first one shown. It then moves the footer under the
 * pages, binds its five buttons, and adds the toast view, the achievement notice and the level
 * popups. Each reference is written into a component's serialized field through Set, which names
 * the field as a string, so each name must match a field of that component.
 */
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

namespace SpinnyGun.Play
{
    static partial class Scene
    {
        /// <summary>The menu's pages; a page's id is the index of its footer button (SGPageIndex, GameOverView's home index 2).</summary>
        internal static PageView pageView;
        /// <summary>Its _dailyGiftButton and _fortuneWheelButton (siblings under "HomeButtons") come with the rewards (BuildRewards).</summary>
        internal static SGHomePage homePage;
        /// <summary>The gun unlocked popup (boss gun, level gun, gacha...); its "ShareGunButton" is an SGSkinShareButton.</summary>
        internal static SGSkinPopup skinPopup;

        /// <summary>
        /// Ids follow the footer's tab order below: Trophies 0, Missions 1, Play 2, Guns 3, Bosses
        /// 4. Guns' 3 is SGPageIndex.INVENTORY_PAGE, so none of these pages takes it.
        /// </summary>
        const int AchievementsPageId = 0, MissionsPageId = 1, HomePageId = 2, BossPageId = 4;

        /// <summary>The page view and its pages, the footer, the XP and level popups, the gun popup, the achievement notice.</summary>
        static void BuildPages()
        {
            // Beside the SGXpView, which looks for it among its parent's children (SGXpView.cs:119).
            pageView = Ui<PageView>("PageView", canvas.GetComponentInChildren<SGXpView>(true).transform.parent);
            // The pages are made children of the PageView because PageView.OnInitialize finds its
            // pages with GetComponentsInChildren, then initializes and hides each one.
            var pages = pageView.transform;
            BuildAchievementsPage(pages);
            BuildMissionsPage(pages);
            BuildHomePage(pages);
            BuildBossPage(pages);
            // PageView.OnOpen focuses _pageOnNextOpen when it is set, otherwise its current page,
            // which is still null before the first open; without this, the first open would pass
            // null to Focus.
            pageView.Set("_pageOnNextOpen", homePage);

            // The footer goes with the pages: hidden in a run, as GameOverView's search among inactive children implies.
            var footer = canvas.GetComponentInChildren<FooterButtonManager>(true);
            // With worldPositionStays false, the footer keeps its local layout under the new
            // parent. As a child of the PageView, it is hidden and shown with that view's
            // GameObject.
            footer.transform.SetParent(pages, false);
            // FooterButtonManager passes a click to PageView.OnButtonFooterClicked, which only
            // records the page for the next open, and then sets the mode to NONE.
            footer.Set("_pageView", pageView);
            var tabs = new[]
            {
                ("FooterTrophies", LocalizationKey.Menu_Trophies), ("FooterMissions", LocalizationKey.Menu_Missions),
                ("FooterPlay", LocalizationKey.Menu_Play), ("FooterGuns", LocalizationKey.SGMenu_Guns), ("FooterBosses", LocalizationKey.SGMenu_Bosses),
            };
            // Each button gets a localized Label child and a listener that calls OnButtonClicked
            // with its array index. For example, FooterGuns passes 3, and the page with id 3 is
            // shown at the next open; if no page has that id, Array.Find gives null and OnOpen
            // keeps the current page.
            for (int i = 0; i < tabs.Length; i++)
                Localized("Label", SceneKit.Button(tabs[i].Item1, footer.transform, footer, "OnButtonClicked", i).transform, tabs[i].Item2);

            // The toast view sits directly on the canvas, outside the pages, so it is not hidden
            // along with the menu.
            var noticeView = Ui<NoticeView>("NoticeView", canvas);
            noticeView.Set("_text", SceneKit.Label("Notice", noticeView.transform));
            // Starting inactive makes View.Initialize record isOpen as false. The first
            // NoticeView.EnqueueNotice then opens the view and starts its coroutine; while the
            // view counts as open, EnqueueNotice only adds to the queue.
            noticeView.gameObject.SetActive(false);
            SceneKit.Add<AchievementNotice>("AchievementNotice", canvas).Set("_noticeView", noticeView);

            BuildLevelPopups();
        }

        /// <summary>
        /// Adds a LocalizedText child with its _localizationKey set; used for titles and button
        /// labels.
        /// </summary>
        static LocalizedText Localized(string name, Transform parent, LocalizationKey key)
            => Ui<LocalizedText>(name, parent).Set("_localizationKey", key);

        static MissionFillBar FillBar(string name, Transform parent)
        {
            var bar = Ui<MissionFillBar>(name, parent);
            // Builds a progress bar as a MissionFillBar with a Fill image and a Progress label
            // under it.
            return bar.Set("_fill", SceneKit.Ui<Image>("Fill", bar.transform)).Set("_progressText", SceneKit.Label("Progress", bar.transform));
        }

        static void BuildHomePage(Transform pages)
        {
            homePage = Ui<SGHomePage>("HomePage", pages);
            homePage.id = HomePageId;
            var t = homePage.transform;
            // The gun fires while a finger is down on the screen's middle.
            SceneKit.TouchArea("GunTouchArea", t, homePage, "OnPointerDownGun", "OnPointerUpGun");
            SceneKit.Ui("HomeButtons", t);
            // The premium button's click calls OnPremiumButtonClicked, and its GameObject is given
            // to the page as _premiumBtn.
            homePage.Set("_premiumBtn", SceneKit.Button("HomePremiumButton", t, homePage, "OnPremiumButtonClicked").gameObject);
        }

        static void BuildMissionsPage(Transform pages)
        {
            var page = Ui<SGMissionPage>("SGMissionPage", pages);
            page.id = MissionsPageId;
            var t = page.transform;
            Localized("Title", t, LocalizationKey.BallzRushChallenges_Missions);

            // The mission item template holds two alternative subtrees, NotClaimed and Claimed,
            // wired as _notClaimedObject and _claimedObject. The time-left label is a sibling of
            // both and sits inside neither.
            var item = SceneKit.Prefab("MissionItem", typeof(RectTransform), typeof(MissionItem));
            var it = item.transform;
            var open = SceneKit.Ui("NotClaimed", it);
            var objective = SceneKit.Label("Objective", open);
            var fillBar = FillBar("FillBar", open);
            var reward = SceneKit.Ui<Image>("Reward", open);
            var skip = SceneKit.Ui("Skip", open);
            var skipButton = SceneKit.Button("SkipButton", skip);
            Localized("SkipText", skipButton.transform, LocalizationKey.BallzRushChallenges_Skip);
            var claimed = SceneKit.Ui("Claimed", it);
            Localized("ClaimedText", claimed, LocalizationKey.BallzRushChallenges_Claimed);
            item.GetComponent<MissionItem>()
                .Set("_objective", objective)
                .Set("_fillBar", fillBar)
                .Set("_skipGameObject", skip.gameObject)
                .Set("_skipBtn", skipButton)
                .Set("_checkIcon", SceneKit.Ui("Check", open).gameObject)
                .Set("_rewardBackground", reward)
                .Set("_rewardText", SceneKit.Label("Coins", reward.transform))
                .Set("_coinImg", SceneKit.Ui<Image>("Coin", reward.transform))
                .Set("_uncompletedColor", Color.gray)
                .Set("_notClaimedObject", open.gameObject)
                .Set("_claimedObject", claimed.gameObject)
                .Set("_timeRemainingAmount", SceneKit.Label("TimeLeft", it));

            // The bonus mission has its own bar, XP label and Claimed child; its coin image goes
            // to the page as _globalRewardCoinImg below.
            var bonus = Ui<MissionBonus>("MissionBonus", t);
            Localized("BonusTitle", bonus.transform, LocalizationKey.BallzRushChallenges_MissionBonus);
            var bonusClaimed = SceneKit.Ui("BonusClaimed", bonus.transform);
            Localized("BonusClaimedText", bonusClaimed, LocalizationKey.BallzRushChallenges_Claimed);
            var bonusReward = SceneKit.Label("BonusXp", bonus.transform);
            bonus.Set("_fillBar", FillBar("BonusBar", bonus.transform)).Set("_rewardText", bonusReward).Set("_claimedObject", bonusClaimed.gameObject);

            // The extra type argument adds a CanvasGroup beside the Button.
            var claim = Ui<Button>("ClaimButton", t, typeof(CanvasGroup));
            Localized("ClaimText", claim.transform, LocalizationKey.COMMON_CLAIM);
            var newMissions = SceneKit.Button("NewMissionsButton", t);
            Localized("NewMissionsText", newMissions.transform, LocalizationKey.SpinnyGunMissions_NewMissions);
            page.Set("_missionsLayout", SceneKit.Ui("Missions", t))
                .Set("_missionItemPrefab", item.GetComponent<MissionItem>())
                .Set("_bonusMission", bonus)
                .Set("_claimButton", claim)
                .Set("_newMissionsButton", newMissions)
                .Set("_globalRewardCoinImg", SceneKit.Ui<Image>("BonusCoin", bonus.transform));
        }

        static void BuildAchievementsPage(Transform pages)
        {
            var page = Ui<SGAchievementsPage>("SGAchievementsPage", pages);
            page.id = AchievementsPageId;
            var t = page.transform;
            Localized("Title", t, LocalizationKey.BallzRushAchievements_Achievements);

            // The achievement item template holds a description, a progress bar, coin and XP
            // labels, a skip button and a Claimed child.
            var item = SceneKit.Prefab("AchievementItem", typeof(RectTransform), typeof(AchievementItem));
            var it = item.transform;
            item.GetComponent<AchievementItem>()
                .Set("_description", SceneKit.Label("Description", it))
                .Set("_fillBar", FillBar("FillBar", it))
                .Set("_rewardText", SceneKit.Label("Coins", it))
                .Set("_xpRewardText", SceneKit.Label("Xp", it));
            var skip = SceneKit.Button("SkipButton", it);
            Localized("SkipText", skip.transform, LocalizationKey.BallzRushChallenges_Skip);
            var claimed = SceneKit.Ui("Claimed", it);
            Localized("ClaimedText", claimed, LocalizationKey.BallzRushChallenges_Claimed);
            item.GetComponent<AchievementItem>().Set("_skipButton", skip).Set("_claimedObject", claimed.gameObject);

            // Both the InProgress and the Completed sections sit in this container, which the page
            // receives as _movingSections.
            var sections = SceneKit.Ui("Sections", t);
            sections.sizeDelta = new Vector2(1080f, 1200f);
            var completed = SceneKit.Ui("CompletedSection", sections);
            var inProgressTab = SceneKit.Button("InProgressTab", t);
            Localized("InProgressText", inProgressTab.transform, LocalizationKey.BallzRushAchievements_InProgress);
            var completedTab = SceneKit.Button("CompletedTab", t);
            Localized("CompletedText", completedTab.transform, LocalizationKey.BallzRushAchievements_Completed);
            var claim = Ui<Button>("ClaimAllButton", t, typeof(CanvasGroup));
            Localized("ClaimText", claim.transform, LocalizationKey.COMMON_CLAIM);
            var allDone = SceneKit.Ui("AllCompleted", t);
            Localized("AllCompletedText", allDone, LocalizationKey.SpinnyGunAchievements_AllAchievementCompleted);
            // _claimButtonCanvas is the CanvasGroup that Ui added with the claim button.
            page.Set("_claimButton", claim)
                .Set("_claimButtonCanvas", claim.GetComponent<CanvasGroup>())
                .Set("_movingSections", sections)
                .Set("_completedSection", completed)
                .Set("_inProgressContainer", SceneKit.Ui("InProgress", SceneKit.Ui("InProgressSection", sections)))
                .Set("_completedContainer", SceneKit.Ui("Completed", completed))
                .Set("_totalAchievementText", SceneKit.Label("Total", t))
                .Set("_inProgressButton", inProgressTab)
                .Set("_completedButton", completedTab)
                .Set("_tabSelector", SceneKit.Ui("TabSelector", t))
                .Set("_achievementItemPrefab", item.GetComponent<AchievementItem>())
                .Set("_allAchievementsCompleted", allDone.gameObject)
                .Set("_textColorWhenSelected", Color.yellow)
                .Set("_coinSpawn", SceneKit.Ui("CoinSpawn", t));
        }

        /// <summary>A boss in the list (or the big one): name and lives once beaten, a question mark (and the secret's hint) before.</summary>
        static SGSimpleBossDisplayer BossDisplayer(GameObject go)
        {
            var t = go.transform;
            var questionMark = SceneKit.Ui("QuestionMark", t);
            SceneKit.Label("QuestionMarkText", questionMark, "?");
            return go.GetComponent<SGSimpleBossDisplayer>()
                .Set("_bossName", SceneKit.Label("BossName", t))
                .Set("_unlockSecretBossText", SceneKit.Label("SecretHint", t))
                .Set("_questionMark", questionMark.gameObject)
                .Set("_bossLifeImagesContainer", SceneKit.Ui("Lives", t))
                .Set("_bossOneLifeImageTemplate", SceneKit.Prefab("BossLife", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
        }

        static void BuildBossPage(Transform pages)
        {
            var page = Ui<SGBossPage>("SGBossPage", pages);
            page.id = BossPageId;
            var t = page.transform;
            Localized("Title", t, LocalizationKey.SGMenu_Bosses);

            var selected = BossDisplayer(Ui<SGSimpleBossDisplayer>("SelectedBoss", t).gameObject);
            // Clicking the selected boss calls OnClickBoss on the page.
            SceneKit.Button("SelectedBossButton", selected.transform, page, "OnClickBoss");
            // The same displayer instance goes to staging as _bossDisplayer and to the page as
            // _bossSelected.
            staging.Set("_bossDisplayer", selected);

            var template = SceneKit.Prefab("BossItem", typeof(RectTransform), typeof(SGSimpleBossDisplayer), typeof(Button));
            // A persistent listener is stored with the Button and copied along with the template,
            // so each boss item made from it calls OnClick on its own displayer.
            template.GetComponent<Button>().onClick.AddPersistentListener(BossDisplayer(template), "OnClick");

            var list = Ui<ScrollRect>("BossList", t);
            list.content = SceneKit.Ui("Content", list.transform);
            // Creates one container per rarity, named like RareBosses, each with a Bosses child
            // and a localized title. ToList runs the Select now, so the containers are created
            // once here rather than on each enumeration.
            var containers = new[] { SkinRarity.Common, SkinRarity.Rare, SkinRarity.Epic, SkinRarity.Legendary }.Select(rarity =>
            {
                var container = Ui<BossRarityContainer>(rarity + "Bosses", list.content);
                container.bossRarity = rarity;
                container._bossContainer = SceneKit.Ui("Bosses", container.transform);
                Localized("RarityTitle", container.transform, RarityKey(rarity));
                return container;
            }).ToList();

            // The claim button's click goes to OnClickClaim as a persistent listener, and its
            // CanvasGroup goes to _claimCanvas.
            var claim = Ui<Button>("ClaimBossGunButton", t, typeof(CanvasGroup));
            claim.onClick.AddPersistentListener(page, "OnClickClaim");
            Localized("ClaimText", claim.transform, LocalizationKey.COMMON_CLAIM);
            // The progress image also parents the BossesBeaten label.
            var progress = SceneKit.Ui<Image>("BossGunProgress", t);
            var completedBar = SceneKit.Ui("AllBossGunsUnlocked", t);
            page.Set("_itemSelection", SceneKit.Ui("Selection", t))
                .Set("_bossSelected", selected)
                .Set("_bossContainers", containers)
                .Set("_bossTemplate", template)
                .Set("_unlockableGun", SceneKit.Ui<Image>("BossGun", t))
                .Set("_completedBar", completedBar.gameObject)
                .Set("_inProgresText", SceneKit.Label("BossesBeaten", progress.transform))
                .Set("_inProgressImage", progress)
                .Set("_claimCanvas", claim.GetComponent<CanvasGroup>())
                .Set("_scrollRect", list);
        }

        /// <summary>
        /// Maps Rare, Epic and Legendary to their keys; any other value, Common included, gets
        /// RARITY_COMMON.
        /// </summary>
        static LocalizationKey RarityKey(SkinRarity rarity)
            => rarity == SkinRarity.Rare ? LocalizationKey.RARITY_RARE : rarity == SkinRarity.Epic ? LocalizationKey.RARITY_EPIC
                : rarity == SkinRarity.Legendary ? LocalizationKey.RARITY_LEGENDARY : LocalizationKey.RARITY_COMMON;

        /// <summary>Under the PopupView, each with its frame: the level-up and level recap popups, and the gun unlocked popup.</summary>
        static void BuildLevelPopups()
        {
            var level = Framed<SGLevelPopup>("LevelPopup");
            var lt = level.transform;
            // All of the level popup's fields sit under one LevelUp child, which is also passed as
            // _sgLevelUpGameObject.
            var levelUp = SceneKit.Ui("LevelUp", lt);
            level.Set("_levelNumber", SceneKit.Label("LevelNumber", levelUp))
                .Set("_levelText", SceneKit.Label("LevelTitle", levelUp))
                .Set("_gunImage", SceneKit.Ui<Image>("UnlockedGun", levelUp))
                .Set("_badgeIcon", SceneKit.Ui<Image>("Badge", levelUp))
                .Set("_levelUpTitle", LocalizationKey.SpinnyGunXp_LevelUp)
                .Set("_sgLevelUpGameObject", levelUp.gameObject);

            var recap = Framed<SGLevelRecapPopup>("LevelRecapPopup");
            // The recap item template carries a single GunAtLevel label, wired as _levelNumber.
            var item = SceneKit.Prefab("LevelRecapItem", typeof(RectTransform), typeof(SGLevelRecapItem));
            var levelText = SceneKit.Label("GunAtLevel", item.transform);
            item.GetComponent<SGLevelRecapItem>().Set("_levelNumber", levelText);
            var items = SceneKit.Ui("GunsToCome", recap.transform);
            items.gameObject.SetActive(false);
            recap.Set("_itemsParent", items)
                .Set("_sgLevelRecapItem", item.GetComponent<SGLevelRecapItem>())
                .Set("_levelRecapTitle", LocalizationKey.SpinnyGunXp_LevelUpRecapTitle)
                .Set("_allSkinsUnlockTitle", LocalizationKey.SpinnyGunXp_MoreComingSoon);

            skinPopup = Framed<SGSkinPopup>("SkinPopup");
            var st = skinPopup.transform;
            // The share button gets an SGSkinShareButton and starts hidden; the popup receives
            // both the GameObject and the component.
            var share = SceneKit.Button("ShareGunButton", st);
            share.gameObject.AddComponent<SGSkinShareButton>();
            share.gameObject.SetActive(false);
            var background = SceneKit.Ui<Image>("GunBackground", st);
            background.gameObject.SetActive(false);
            skinPopup.Set("_image", SceneKit.Ui<Image>("Gun", SceneKit.Ui("GunHolder", st)))
                .Set("_gunBackground", background)
                .Set("_shareButton", share.gameObject)
                .Set("_sgSkinShareButton", share.GetComponent<SGSkinShareButton>());
        }
    }
}
