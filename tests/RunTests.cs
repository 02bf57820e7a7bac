/*
 * Tests the core run: starting from home, hits and score, stage progression, the boss at stage
 * five, the save-me from stage four, fever mode from a hit streak, target pools per stage, secret
 * bosses, ally hits, pause, game over and replay, and best results after a restart. Each test
 * builds a Player, starts a run and uses Hit, Miss, ClearStage, ReachStage and EmptyTheGun. It
 * then checks SpinnyGunMode, StatsManager, GameOverManager and the printed screens. Some also
 * require StandIn.exceptions to stay empty.
 */
using System.IO;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class RunTests
    {
        [Fact]
        public void ARunStartsFromHomeAndHitsScore()
        {
            using var player = new Player();
            Assert.Contains("[SGHomeView]", player.Do("show"));
            player.Play();
            player.Hit();
            // One hit scores exactly one point.
            Assert.Equal(1, StatsManager.instance.currentScore);
            var show = player.Do("show");
            Assert.Contains("Stage: Stage 1", show);
            // 380 is the starting balance the shop tests also expect, so a single hit adds no
            // coins.
            Assert.Contains("Coins: 380", show);
            Assert.Empty(StandIn.exceptions);
        }

        [Fact]
        public void AClearedStageBringsTheNext()
        {
            using var player = new Player();
            player.Play();
            player.ClearStage();
            // The wait lets the next stage start before its number is read.
            player.Do("wait 2");
            Assert.Equal(2, player.mode.currentStage);
            Assert.Contains("Stage: Stage 2", player.Do("show"));
        }

        [Fact]
        public void TheFifthStageIsABossWorthScoreCoinsAndItsRecord()
        {
            using var player = new Player();
            player.Play();
            player.ReachStage(5);
            // Reaching stage 5 must spawn at least one boss target.
            Assert.Contains(player.mode.spawnedTargets, t => t.isBoss);
            // The boss id is read before the kill so its BOSS_FOUGHT_ key can be checked
            // afterwards.
            string boss = player.mode.GetCurrentBossId();
            int coins = StatsManager.instance.currency, score = StatsManager.instance.currentScore;
            player.ClearStage();
            Assert.Equal(1, PlayerPrefs.GetInt("BOSS_FOUGHT_" + boss));
            // Uses at-least checks, because hits on other targets during ClearStage also add score
            // and may add coins.
            Assert.True(StatsManager.instance.currentScore >= score + 20);
            Assert.True(StatsManager.instance.currency >= coins + 5);
            Assert.Empty(StandIn.exceptions);
        }

        [Fact]
        public void AMissFromStageFourOffersTheSaveMeOnce()
        {
            using var player = new Player();
            player.Play();
            player.ReachStage(4);
            // From stage 4 an empty gun opens the save-me instead of ending the run.
            player.EmptyTheGun();
            Assert.True(GameOverManager.instance.isDisplayingSaveMe);
            // Watching the video resumes play.
            player.Do("click GameOverManager.WatchVideoToContinue", "wait 2");
            Assert.True(player.mode.isPlaying);
            // Emptying the gun a second time reaches the game-over view with no save-me, so the
            // offer comes once per run.
            player.EmptyTheGun();
            player.Do("wait 3");
            Assert.False(GameOverManager.instance.isDisplayingSaveMe);
            Assert.Contains("[SGGameOverView]", player.Do("show"));
        }

        [Fact]
        public void AnEmptyGunBeforeStageFourEndsTheRun()
        {
            using var player = new Player();
            player.Play();
            player.EmptyTheGun();
            player.Do("wait 3");
            // At stage 1 an empty gun brings no save-me, and play stops.
            Assert.False(GameOverManager.instance.isDisplayingSaveMe);
            Assert.False(player.mode.isPlaying);
        }

        [Fact]
        public void HitsInARowBringFeverMode()
        {
            using var player = new Player();
            player.Play();
            // Before each hit, fever mode must still be off. Once the streak reaches
            // fieverModeEnterCap, it must be on.
            while (player.mode.streakCount < player.mode.fieverModeEnterCap)
            {
                Assert.False(player.mode.isInFeverMode);
                player.Hit();
            }
            Assert.True(player.mode.isInFeverMode);
            // A single miss ends fever mode and resets the streak to 0.
            player.Miss();
            Assert.False(player.mode.isInFeverMode);
            Assert.Equal(0, player.mode.streakCount);
        }

        [Fact]
        public void FeverModeRunsOnOnceTheBackgroundIsGone()
        {
            using var player = new Player();
            player.Play();
            // Destroys the FeverModeEffects object. Entering and leaving fever mode must then log
            // no coroutine error.
            Object.Destroy(Object.FindObjectOfType<FeverModeEffects>().gameObject);
            while (!player.mode.isInFeverMode)
                player.Hit();
            player.Miss();
            Assert.DoesNotContain("Coroutine couldn't be started", player.output);
        }

        [Fact]
        public void StagesStepUpThroughThePoolsByTheirMinimumStage()
        {
            using var player = new Player();
            player.Play();
            // Walks stages 1 to 6, checking the live targets of each before moving on. There must
            // be no allies on stages 1 and 2 and at least four targets on stage 6. The checks skip
            // stage 5, which is the boss.
            for (int stage = 1; stage <= 6; stage++)
            {
                if (stage != 5)
                {
                    // Filtered by _isDestroyed, because spawnedTargets can still hold destroyed
                    // targets.
                    var targets = player.mode.spawnedTargets.FindAll(t => !t._isDestroyed);
                    if (stage < 3)
                        Assert.DoesNotContain(targets, t => t.isAlly);
                    if (stage >= 6)
                        Assert.True(targets.Count >= 4, $"stage {stage} has {targets.Count} targets");
                }
                if (stage < 6)
                    player.ReachStage(stage + 1);
            }
        }

        [Fact]
        public void ASecretBossIsMetOnceItsUnlockConditionIsMet()
        {
            var prefs = Kit.NewPrefsFile();
            // 100 XP in the save, with seed 2, is the setup under which the stage-5 boss must come
            // from the secret pools.
            File.WriteAllText(prefs, "{\"ints\":{\"Level_XP_\":100}}");
            using var player = new Player(prefs, seed: 2);
            player.Play();
            player.ReachStage(5);
            Assert.Contains(player.mode.GetSecretBossPools(), boss => boss.id == player.mode.GetCurrentBossId());
        }

        [Fact]
        public void HittingAnAllyEndsTheRun()
        {
            using var player = new Player();
            player.Play();
            player.ReachStage(3);
            // Allies are not on every stage from 3 on, so stages are cleared until a live ally
            // shows.
            while (!player.mode.spawnedTargets.Exists(t => t.isAlly && !t._isDestroyed))
                player.ClearStage();
            player.Hit(ally: true);
            player.Do("wait 3");
            Assert.False(player.mode.isPlaying);
        }

        [Fact]
        public void TheBackButtonPausesAndContinueResumes()
        {
            using var player = new Player();
            player.Play();
            Assert.Contains("(SGPausePopup)", player.Do("click SGInGameView.OnBackButton", "show"));
            // The pause popup stops time, and MainButton in it restores timeScale to 1.
            Assert.Equal(0f, Time.timeScale);
            player.Do("press MainButton");
            Assert.Equal(1f, Time.timeScale);
            // Leaving the app mid-run and coming back shows the pause popup.
            player.Do("pause");
            Assert.Contains("(SGPausePopup)", player.Do("resume", "show"));
        }

        [Fact]
        public void TheGameOverShowsScoreBestAndStageAndReplayStartsANewRun()
        {
            using var player = new Player();
            player.Play();
            player.Hit();
            player.EmptyTheGun();
            var show = player.Do("wait 4", "show");
            Assert.Contains("[SGGameOverView]", show);
            Assert.Contains("Score: 1", show);
            Assert.Contains("Stage 1", show);
            // This screen has no button for the premium handler, and clicking it prints that.
            Assert.Contains("No button for SGGameOverView.OnPremiumButtonClicked", player.Do("click SGGameOverView.OnPremiumButtonClicked"));
            player.Do("press Replay", "wait 1.2");
            Assert.True(player.mode.isPlaying);
            Assert.Equal(0, StatsManager.instance.currentScore);
            // Two more game overs with replays, then a fourth. Across the accumulated screens
            // RemoveAds appears, and the cross-promo square ends up hidden.
            for (int over = 2; over <= 3; over++)
            {
                player.EmptyTheGun();
                show += player.Do("wait 6", "show", "press Replay", "wait 1.2");
            }
            player.EmptyTheGun();
            show += player.Do("wait 6", "show");
            Assert.Contains("RemoveAds", show);
            Assert.False(Object.FindObjectOfType<SGGameOverView>()._crossPromoSquare.gameObject.activeInHierarchy);
        }

        [Fact]
        public void AReplayWhileTheHeaderWaitsToComeBackKeepsItHiddenInTheRun()
        {
            using var player = new Player();
            player.Play();
            // Misses without EmptyTheGun's final wait, so the game-over waits are still pending
            // when Clear runs.
            while (player.gun.ammo > 0)
                player.Miss();
            // What Replay does, before the header's two seconds after the game over have passed
            // (as when the app was left during the game over screen, whose waits run on real time).
            player.mode.Clear(true);
            // Three seconds covers the header's delayed return, yet its CanvasGroup alpha must
            // still be 0 during the new run.
            player.Do("wait 3");
            Assert.True(player.mode.isPlaying);
            Assert.Equal(0f, Object.FindObjectOfType<SGHeader>().GetComponent<CanvasGroup>().alpha);
        }

        [Fact]
        public void BestScoreAndStageAreThereAfterARestart()
        {
            var prefs = Kit.NewPrefsFile();
            using (var player = new Player(prefs))
            {
                player.Play();
                // Reaches stage 2 and scores one hit there before ending the run, then quits so
                // the second Player reads the same file.
                player.ClearStage();
                player.Hit();
                player.EmptyTheGun();
                player.Do("wait 4", "quit");
            }
            using (var player = new Player(prefs))
            {
                var show = player.Do("show");
                // Both the best stage and the best score come back from the prefs file.
                Assert.Contains("BestStage: Stage 2", show);
                Assert.Contains("BestScore: Best: " + StatsManager.instance.bestScore, show);
                Assert.True(StatsManager.instance.bestScore > 0);
            }
        }
    }
}
