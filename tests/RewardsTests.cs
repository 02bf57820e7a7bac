/*
 * End-to-end tests of the reward paths. They cover the boss fortune wheel, the lucky wheel (free
 * spin, video spin and countdown), the daily gift calendar, ads and store outcomes at game over,
 * score and gun sharing, notifications on pause, and settings debug options. Most start from a
 * fresh file from Kit.NewPrefsFile, sometimes seeded by writing JSON into it or by editing a saved
 * tick value. They drive screens through Player commands and check printed text,
 * StatsManager.instance.currency and PlayerPrefs. Tests of what persists quit one Player and open
 * a second on the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class RewardsTests
    {
        [Fact]
        public void TheBossWheelAfterTheFourthBossPaysMultipliedCoinsAndAVideoGivesTheBonusSpin()
        {
            var prefs = Kit.NewPrefsFile();
            // Seeds the boss count at 3, so the boss cleared at stage 5 is the fourth.
            File.WriteAllText(prefs, "{\"ints\":{\"fortuneWheelBossCount\":3}}");
            using var player = new Player(prefs);
            player.Play();
            // Stage 5 holds the boss. Clearing it and waiting 7 seconds brings up the wheel view.
            player.ReachStage(5);
            player.ClearStage();
            player.Do("wait 7");
            Assert.Contains("[SGFortuneWheelView]", player.Do("show"));
            // Coins are read before spinning, so the claim has to raise them.
            int coins = StatsManager.instance.currency;
            player.Do("press WheelSpinButton", "wait 10");
            Assert.Contains("[Ads] rewarded video watched", player.Do("press WheelVideoButton", "wait 10"));
            player.Do("press WheelClaimButton", "wait 2");
            Assert.True(StatsManager.instance.currency > coins);
        }

        [Fact]
        public void TheLuckyWheelSpinsFreeThenWithAVideoShrinksAndWaitsForItsTimer()
        {
            var prefs = Kit.NewPrefsFile();
            using (var player = new Player(prefs))
            {
                // A free spin may pay coins or XP, so a rise in either passes.
                int coins = StatsManager.instance.currency, xp = PlayerPrefs.GetInt("Level_XP_");
                player.Do("press LuckyWheelButton", "press LuckySpinButton", "wait 14");
                Assert.True(StatsManager.instance.currency > coins || PlayerPrefs.GetInt("Level_XP_") > xp);
                // The second spin takes a rewarded video.
                Assert.Contains("[Ads] rewarded video watched", player.Do("press LuckySpinButton", "wait 14"));
                var timeLeft = new List<TimeSpan>();
                // Takes eight readings 0.25 s apart. The equality holds only if each parsed
                // TimeLeft is no larger than the one before, so the countdown must be running.
                for (int i = 0; i < 8; i++)
                    timeLeft.Add(TimeSpan.Parse(Regex.Match(player.Do("wait 0.25", "show"), @"TimeLeft: (\S+)").Groups[1].Value));
                Assert.Equal(timeLeft.OrderByDescending(t => t), timeLeft);
                // Quits before the second Player starts on the same prefs file.
                player.Do("quit");
            }
            using (var player = new Player(prefs))
            {
                // After the restart the wheel text shows a countdown whose hours are 00 to 09.
                Assert.Matches(@"LuckyWheelText: 0\d:\d\d:\d\d", player.Do("show"));
                // Sets the next free spin to the current tick count, so after a 1.1 s wait the
                // text reads Spin now!
                PlayerPrefs.SetString("nextFreeSpin", System.DateTime.UtcNow.Ticks.ToString());
                Assert.Contains("LuckyWheelText: Spin now!", player.Do("wait 1.1", "show"));
            }
        }

        [Fact]
        public void AFailedVideoGivesTheLuckyWheelNoSpin()
        {
            using var player = new Player();
            player.Do("press LuckyWheelButton", "press LuckySpinButton", "wait 14");
            // Only the next rewarded video fails. The press after it succeeds, which also shows
            // the failed press used up no spin.
            AdNetwork.failNextRewardedVideo = true;
            Assert.Contains("[Ads] rewarded video failed", player.Do("press LuckySpinButton", "wait 14"));
            Assert.Contains("[Ads] rewarded video watched", player.Do("press LuckySpinButton", "wait 14"));
        }

        /// <summary>
        /// Claims the first gift on a fresh prefs file and checks the calendar shows Day 1 and Day
        /// 7 and that the nerfgun skin is unlocked. It returns the file so tests can then age the
        /// claim.
        /// </summary>
        static string FirstGiftClaimed()
        {
            var prefs = Kit.NewPrefsFile();
            using (var player = new Player(prefs))
            {
                var calendar = player.Do("press DailyGiftButton", "show");
                Assert.Contains("Day 1", calendar);
                Assert.Contains("Day 7", calendar);
                player.Do("press MainButton", "wait 1", "quit");
                Assert.Equal(1, PlayerPrefs.GetInt("SKIN_nerfgun"));
            }
            return prefs;
        }

        static void MoveTheLastClaimBack(string prefs, int days)
        {
            var json = File.ReadAllText(prefs);
            // Reads the dailyGiftNextReward tick count, which is stored as a quoted string of
            // digits.
            var next = System.Text.RegularExpressions.Regex.Match(json, "\"dailyGiftNextReward\":\\s*\"(\\d+)\"").Groups[1].Value;
            // Subtracts whole days in ticks. For example, days 2 moves it back 2 * 864000000000
            // ticks. Replace swaps every occurrence of that digit string in the file.
            File.WriteAllText(prefs, json.Replace(next, (long.Parse(next) - days * System.TimeSpan.TicksPerDay).ToString()));
        }

        [Fact]
        public void TheDailyGiftGivesTheSecretGunFirstAndCoinsTheNextDay()
        {
            var prefs = FirstGiftClaimed();
            MoveTheLastClaimBack(prefs, 1);
            using var player = new Player(prefs);
            int coins = StatsManager.instance.currency;
            player.Do("press MainButton", "wait 1");
            // One day on, the next gift pays 75 coins.
            Assert.Equal(coins + 75, StatsManager.instance.currency);
        }

        [Fact]
        public void AMissedDayStartsTheCalendarAgain()
        {
            var prefs = FirstGiftClaimed();
            MoveTheLastClaimBack(prefs, 2);
            using var player = new Player(prefs);
            int coins = StatsManager.instance.currency;
            player.Do("press MainButton", "wait 1");
            // A two-day gap pays 50 coins and leaves dailyGiftStep at 0.
            Assert.Equal(coins + 50, StatsManager.instance.currency);
            Assert.Equal(0, PlayerPrefs.GetInt("dailyGiftStep"));
        }

        [Fact]
        public void RemoveAdsAsksTheStoreAndTheCoinsVideoPays()
        {
            using var player = new Player();
            player.Play();
            player.EmptyTheGun();
            // Replays, emptying the gun each time, until the game-over screen shows the button.
            // Since over runs from 1 while below 10, it gives up after nine replays.
            void PlayUntilAGameOverOffers(string button)
            {
                for (int over = 1; !player.Do("wait 6", "show").Contains(button) && over < 10; over++)
                {
                    player.Do("press Replay", "wait 1.2");
                    player.EmptyTheGun();
                }
            }
            PlayUntilAGameOverOffers("RemoveAds");
            string refused = player.Do("press RemoveAds", "wait 1", "show");
            // By default the store refuses, and the refusal message appears on screen as well as
            // in the log.
            Assert.Contains("[Store] 'remove_ads' not purchased", refused);
            Assert.Contains("The purchase could not be completed.", refused);

            player.Do("press MainButton", "wait 1");
            PlayUntilAGameOverOffers("GetCoins");
            int coins = StatsManager.instance.currency;
            player.Do("press GetCoins", "wait 2");
            // The coins video pays exactly AdsManager.instance.rewardedVideoCurrency.
            Assert.Equal(coins + AdsManager.instance.rewardedVideoCurrency, StatsManager.instance.currency);
        }

        [Fact]
        public void SharingTheScorePrintsItAndPaysTheFirstShareBonusOnce()
        {
            var prefs = Kit.NewPrefsFile();
            // Two starts that quit at once run on the same prefs file before the start under test.
            for (int start = 0; start < 2; start++)
                using (var player = new Player(prefs))
                    player.Do("quit");
            using (var player = new Player(prefs))
            {
                player.Do("press MainButton", "wait 1", "press MainButton", "press FooterPlay");
                int coins = StatsManager.instance.currency;
                Assert.Contains("[Share]", player.Do("press ScoreShareButton", "wait 4"));
                // The first share pays 100. The second leaves the balance at that same total.
                Assert.Equal(coins + 100, StatsManager.instance.currency);
                player.Do("press ScoreShareButton", "wait 4");
                Assert.Equal(coins + 100, StatsManager.instance.currency);
                Assert.Contains("the Pistol, a Common gun", player.Do("press FooterGuns", "press pistol", "press InventoryShareButton"));
                // With the share button's parameters set to null, pressing it must still print a
                // share line.
                GameObject.Find("InventoryShareButton").GetComponent<SGSkinShareButton>().SetParameters(null);
                Assert.Contains("[Share]", player.Do("press InventoryShareButton"));
            }
        }

        [Fact]
        public void LeavingTheAppSchedulesNotificationsAndComingBackCancelsThem()
        {
            using var player = new Player();
            player.Do("pause");
            // Pausing leaves notifications scheduled, and resuming empties the list.
            Assert.NotEmpty(NotificationManager.Scheduled);
            player.Do("resume");
            Assert.Empty(NotificationManager.Scheduled);
        }

        [Fact]
        public void TheSettingsLinkAndADebugOptionRun()
        {
            using var player = new Player();
            // Opening the terms link from settings prints an OpenURL line.
            Assert.Contains("OpenURL: ", player.Do("press SettingsButton", "click PrivateTermsButton.OpenLink"));
            int coins = StatsManager.instance.currency;
            player.Do("click SROptions.UnlimitedCurrency");
            // Each debug option must change state: coins rise, then 100 XP raises the level.
            Assert.True(StatsManager.instance.currency > coins);
            int level = ProgressionManager.instance.GetLevel();
            player.Do("click SROptions.Add100Xp");
            Assert.True(ProgressionManager.instance.GetLevel() > level);
        }
    }
}
