using System.IO;
using System.Linq;
using System.Reflection;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class PagesTests
    {
        /// <summary>
        /// One short run: a single hit, then emptying the gun, after which six seconds pass before
        /// the game-over view's back button is clicked.
        /// </summary>
        static void PlayARunAndGoHome(Player player)
        {
            player.Play();
            player.Hit();
            player.EmptyTheGun();
            player.Do("wait 6", "click SGGameOverView.OnBackButton");
        }

        [Fact]
        public void TheHomePageOpensAtStartAndItsGunFiresOnATap()
        {
            var prefs = Kit.NewPrefsFile();
            // Seeded with nine earlier game overs; after the one run below,
            // Rating_Times_Displayed_Save must read 1.
            File.WriteAllText(prefs, "{\"ints\":{\"NumberOfGameOvers\":9,\"Rating_GameOver_Save\":9}}");
            using var player = new Player(prefs);
            Assert.Contains("[PageView]", player.Do("show"));
            player.Do("tap");
            Assert.NotEmpty(Object.FindObjectsOfType<Bullet>());
            PlayARunAndGoHome(player);
            Assert.Equal(1, PlayerPrefs.GetInt("Rating_Times_Displayed_Save"));
            ViralityManager.instance.SetDataFromPlayerPref(ViralityManager.DatasPlayerPrefs.Days, 3);
            Assert.Equal(3, ViralityManager.instance.GetDataFromPlayerPref(ViralityManager.DatasPlayerPrefs.Days));
            // Reads the private static delegate field by reflection; the home page must be
            // subscribed exactly once, even after a run and the return home.
            var onModeChanged = (System.Delegate)typeof(MainProcess).GetField("onModeChanged", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Single(onModeChanged.GetInvocationList(), handler => handler.Target is SGHomePage);
        }

        [Fact]
        public void TheHomePageAwakesBeforeTheGunIsThere()
        {
            // Disabled, the page only awakes: its OnEnable refreshes buttons that this scene leaves out.
            Kit.Start(() => new GameObject("HomePage").AddComponent<SGHomePage>().enabled = false);
        }

        [Fact]
        public void TheFooterMovesBetweenThePages()
        {
            using var player = new Player();
            Assert.Contains("Daily missions", player.Do("press FooterMissions", "show"));
            Assert.Contains("BossesBeaten", player.Do("press FooterBosses", "show"));
            // Without a new press, the Bosses page from the previous step stays, so the missions
            // text is gone.
            Assert.DoesNotContain("Daily missions", player.Do("show"));
        }

        [Fact]
        public void MissionsProgressFromPlayAndAreClaimedSkippedAndRenewed()
        {
            using var player = new Player();
            PlayARunAndGoHome(player);
            var missions = player.Do("press FooterMissions", "show");
            Assert.Contains("Play 3 games", missions);
            Assert.Contains("Progress: 1/3", missions);
            int coins = StatsManager.instance.currency, xp = PlayerPrefs.GetInt("Level_XP_");
            // Skip, then Claim, completes and claims one mission; the waits give each step time to
            // finish.
            player.Do("press SkipButton", "wait 1", "press ClaimButton", "wait 2");
            Assert.True(StatsManager.instance.currency > coins);
            Assert.True(PlayerPrefs.GetInt("Level_XP_") > xp);
            // Two more skip-claim rounds, so all three missions are claimed, after which the main
            // ClaimButton must show Claimed and pay coins.
            player.Do("press SkipButton", "wait 1", "press ClaimButton", "wait 2", "press SkipButton", "wait 1", "press ClaimButton", "wait 2");
            coins = StatsManager.instance.currency;
            Assert.Contains("Claimed", player.Do("press ClaimButton", "wait 2", "press MainButton", "show"));
            Assert.True(StatsManager.instance.currency > coins);
            // Renewal goes through a rewarded video and replaces the missions, so the Play 3 games
            // one is gone.
            var renewed = player.Do("press NewMissionsButton", "wait 1", "show");
            Assert.Contains("[Ads] rewarded video watched", renewed);
            Assert.DoesNotContain("Play 3 games", renewed);
            player.Do("pause");
            Assert.Equal(0, NotificationManager.Scheduled[0].Delay.Days);
        }

        [Fact]
        public void TheDifferentGunsMissionCountsTheFirstGunOnTheNextStart()
        {
            var prefs = Kit.NewPrefsFile();
            using (var player = new Player(prefs))
            {
                // Each pass clears a day: three skip-claim rounds, the main claim and a renewal,
                // until the different-guns mission is drawn; 30 passes bound the loop so a mission
                // that never comes fails the test.
                for (int day = 0; !ProgressionManager.instance.IsDailyMission("PlayWithDifferentGuns"); day++)
                {
                    Assert.True(day < 30);
                    player.Do("press FooterMissions");
                    for (int i = 0; i < 3; i++)
                        player.Do("press SkipButton", "wait 1", "press ClaimButton", "wait 3", "press MainButton");
                    player.Do("press ClaimButton", "wait 3", "press MainButton", "press NewMissionsButton", "wait 1");
                }
                player.Do("quit");
            }
            // A second Player on the same file restarts from the saved state.
            using (var player = new Player(prefs))
            {
                Assert.Empty(StandIn.exceptions);
                // The first run after the restart must count its gun, so the mission reads 1/2
                // after one run.
                player.Do("press MainButton", "wait 1", "press MainButton", "press FooterPlay");
                PlayARunAndGoHome(player);
                Assert.Contains("Progress: 1/2", player.Do("press FooterMissions", "show"));
            }
        }

        [Fact]
        public void AchievementsProgressFromPlayShowTheirToastAndClaimAllPays()
        {
            using var player = new Player();
            player.Play();
            string shown = "";
            // Hits until a streak of five, keeping every screen, since the toast may show in any
            // one of them.
            while (player.mode.streakCount < 5)
            {
                player.Hit();
                shown += player.Do("show");
            }
            Assert.Contains("Trophy complete!", shown);
            player.EmptyTheGun();
            player.Do("wait 6", "click SGGameOverView.OnBackButton");
            Assert.Contains("Shoot 50 bullets", player.Do("press FooterTrophies", "show"));
            int coins = StatsManager.instance.currency;
            player.Do("press ClaimAllButton", "wait 1");
            Assert.True(StatsManager.instance.currency > coins);
        }

        [Fact]
        public void XpFromClaimsLevelsUpAndTheRecapListsTheGunsToCome()
        {
            var prefs = Kit.NewPrefsFile();
            // Starts at 25 XP; the test expects the single claim below to raise the level.
            File.WriteAllText(prefs, "{\"ints\":{\"Level_XP_\":25}}");
            using var player = new Player(prefs);
            int level = ProgressionManager.instance.GetLevel();
            player.Do("press FooterMissions");
            for (int i = 0; i < 3; i++)
                player.Do("press SkipButton", "wait 1");
            var show = player.Do("press ClaimButton", "wait 3", "show");
            Assert.True(ProgressionManager.instance.GetLevel() > level);
            Assert.Contains("(SGLevelPopup)", show);
            Assert.Contains("Level up!", show);
            // The popup's coin line must match the currency after the claim has paid.
            Assert.Contains($"Coins: {StatsManager.instance.currency}", show);
            show = player.Do("press MainButton", "press ClaimButton", "wait 3", "show");
            Assert.Contains($"Coins: {StatsManager.instance.currency}", show);
            Assert.Contains("(SGLevelRecapPopup)", player.Do("press MainButton", "press MainButton", "press XpButton", "show"));
        }

        [Fact]
        public void TheBossPageShowsTheBeatenBossAndTheScoreReachesTheLeaderboard()
        {
            using var player = new Player();
            player.Play();
            player.ReachStage(5);
            player.ClearStage();
            player.EmptyTheGun();
            var output = player.Do("wait 8", "click SGGameOverView.OnBackButton", "press FooterBosses", "show");
            Assert.Contains("ReportScore:", player.output);
            Assert.Contains("BossesBeaten: 1/", output);
        }

        [Fact]
        public void TheBossPageSelectsTheEasiestBossWhenTheFirstRarityHasNone()
        {
            using var player = new Player();
            // Bosses of the rare pool alone: the common container, first on the page, stays empty.
            player.mode.Set("_bossPools", player.mode.GetBossPools().Skip(1).ToArray());
            var common = Object.FindObjectsOfType<BossRarityContainer>().Single(c => c.bossRarity == SkinRarity.Common)._bossContainer;
            // DestroyImmediate, unlike Destroy in Unity, removes the child at once, so childCount
            // falls and the loop ends.
            while (common.childCount > 0)
                Object.DestroyImmediate(common.GetChild(0).gameObject);
            // Repopulates with the common container empty; the selection must fall on CrazyClock
            // from the next rarity.
            Object.FindObjectOfType<SGBossPage>().PopulateItems();
            Assert.Equal("CrazyClock", SGBossPage._currentSelectedBoss.stageBoss.id);
        }
    
        [Fact]
        public void TheBossGunIsClaimedOnceEnoughBossesAreBeaten()
        {
            var prefs = Kit.NewPrefsFile();
            File.WriteAllText(prefs, "{\"ints\":{\"BOSS_FOUGHT_CoolDuck\":1}}");
            using (var player = new Player(prefs))
            {
                Assert.Contains("BossesBeaten: 1/2", player.Do("press FooterBosses", "show"));
                // With one of two bosses beaten the page has no claim button, and clicking its
                // handler reports that instead.
                Assert.Contains("No button for SGBossPage.OnClickClaim", player.Do("click SGBossPage.OnClickClaim"));
            }
            // The first Player is disposed by now, so the file can be rewritten with a second
            // beaten boss before the next start.
            File.WriteAllText(prefs, "{\"ints\":{\"BOSS_FOUGHT_CoolDuck\":1,\"BOSS_FOUGHT_MingyCat\":1}}");
            using (var player = new Player(prefs))
            {
                Assert.Contains("BossesBeaten: 2/2", player.Do("press FooterBosses", "show"));
                player.Do("click SGBossPage.OnClickClaim", "wait 1");
                // Claiming must unlock the grappler skin in the save itself.
                Assert.True(SkinManager.IsSkinUnlockedInSave(SkinManager.instance.GetSkin<SGSkinData>("grappler")));
            }
        }
    }
}
