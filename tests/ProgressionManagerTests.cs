/*
 * Tests how ProgressionManager loads saved progress and checks it against its data. Scene builds a
 * ProgressionData with the first one to three missions and a PlayGames achievement of one to three
 * levels, then attaches it to a Managers object. Tests start the kit with that scene, change
 * progress and quit. They then start again on the same prefs file with different data and check
 * what survived.
 */
using System;
using System.Linq;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

namespace SpinnyGun.Tests
{
    public class ProgressionManagerTests
    {
        static T Progression<T>(string name, int levels) where T : AchievementData
        {
            var data = ScriptableObject.CreateInstance<T>();
            data.Name = data.name = name;
            // Objectives are taken in order from 5, 10 and 20. For example, levels 2 gives
            // objectives 5 and 10.
            data.Levels = new[] { 5, 10, 20 }.Take(levels).Select(objective => new AchievementLevel { Objective = objective }).ToArray();
            data.FirstDayMission = true;
            return data;
        }

        /// <summary>Three missions a day out of the first given ones, all dealt on the first day; one achievement with the given number of levels.</summary>
        static Action Scene(int missions, int levels = 3) => () =>
        {
            var data = ScriptableObject.CreateInstance<ProgressionData>();
            data.Missions = new[] { "PlayGames", "ReachStage", "ShootBullets" }.Take(missions).Select(name => Progression<MissionData>(name, 1)).ToArray();
            data.DoMissionsOverride = true;
            data.Achievements = new[] { Progression<AchievementData>("PlayGames", levels) };
            var managers = new GameObject("Managers");
            // The object is inactive while the component is added, so its Awake runs only at
            // SetActive(true), after Data is assigned.
            managers.SetActive(false);
            managers.AddComponent<ProgressionManager>().Data = data;
            managers.SetActive(true);
        };

        /// <summary>
        /// Looked up on every use, so it reads from whichever ProgressionManager.instance is
        /// current after a restart.
        /// </summary>
        static AchievementData achievement => ProgressionManager.instance.GetAchievement("PlayGames");

        [Fact]
        public void AStartWithTooFewMissionsKeepsTheSavedProgress()
        {
            // One prefs file is shared by all three starts.
            var prefs = Kit.NewPrefsFile();
            Kit.Start(Scene(3), prefs);
            // Saves progress of 5 under the full three-mission scene.
            ProgressionManager.instance.IncrementAchievement(achievement, 5);
            StandIn.Quit();

            Kit.Start(Scene(2), prefs);
            // With only two missions the manager stays uninitialized.
            Assert.False(ProgressionManager.instance.IsInitialized);
            StandIn.Quit();

            // Back with three missions, the saved 5 must still be there, so the two-mission start
            // did not overwrite it.
            Kit.Start(Scene(3), prefs);
            Assert.Equal(5, ProgressionManager.instance.GetAchievementProgression(achievement));
        }

        [Fact]
        public void ANewDayDealsMissionsWhenTooFewDifferFromYesterdays()
        {
            Kit.Start(Scene(3));
            // Moving the day offset forward and then checking deals a new day. There are only
            // three missions, so too few differ from yesterday's, and still no dealt slot may be
            // null.
            ProgressionManager.instance.IncrementMissionDayOffset();
            ProgressionManager.instance.CheckMissionDay();
            Assert.DoesNotContain(null, ProgressionManager.instance.GetCachedDailyMissions());
        }

        [Fact]
        public void AchievementLevelsRemovedSinceTheSaveLeaveTheOthersSkipped()
        {
            var prefs = Kit.NewPrefsFile();
            Kit.Start(Scene(3), prefs);
            ProgressionManager.instance.SkipAchievement(achievement, 0);
            StandIn.Quit();

            // The same achievement now has only two levels, and level 0's saved skip must still
            // hold.
            Kit.Start(Scene(3, 2), prefs);
            Assert.True(ProgressionManager.instance.GetAchievementSkipped(achievement, 0));
        }
    }
}
