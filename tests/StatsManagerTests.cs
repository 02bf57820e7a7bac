/*
 * Checks StatsManager's best-score rule and that currency survives a restart on one prefs file,
 * with the manager added directly to a new GameObject.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class StatsManagerTests
    {
        static void Scene() => new GameObject("Managers", typeof(StatsManager));

        [Fact]
        public void BestScoreIsKeptOnlyWhenBeaten()
        {
            Kit.Start(Scene);
            var stats = StatsManager.instance;
            stats.AddScore(3);
            // The call without an argument is expected to add one, giving 4 before the best score
            // is updated.
            stats.AddScore();
            Assert.True(stats.UpdateBestScore());
            stats.ResetCurrentScore();
            stats.AddScore(2);
            // 2 does not beat the stored best of 4, so the best stays 4 while the current score is
            // 2.
            Assert.False(stats.UpdateBestScore());
            Assert.Equal(2, stats.currentScore);
            Assert.Equal(4, stats.bestScore);
        }

        [Fact]
        public void CoinsAreKeptAcrossARestart()
        {
            var prefs = Kit.NewPrefsFile();
            Kit.Start(Scene, prefs);
            // A fresh prefs file starts at 380 coins; adding 20 must read back as 400 after the
            // restart below.
            Assert.Equal(380, StatsManager.instance.currency);
            StatsManager.instance.AddCurrency(20);
            StandIn.Pause(true);
            StandIn.Quit();

            Kit.Start(Scene, prefs);
            Assert.Equal(400, StatsManager.instance.currency);
        }
    }
}
