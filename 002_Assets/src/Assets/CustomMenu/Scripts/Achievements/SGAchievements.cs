/*
 * Routes each gameplay event type to one or more progression counters, each named by a string key,
 * on the ProgressionManager singleton. Depending on the event, the amount feeds a mission counter,
 * an achievement counter, a per-run mission counter, or a mix of these. Callers pass only an enum
 * value and an optional amount, and nothing is stored here.
 */
using TORDATRA.TelbetorStarterKit;

public static class SGAchievements {
    /// <summary>
    /// Each value selects a fixed set of mission and achievement keys in Increment, and every value
    /// has its own case there.
    /// </summary>
    public enum AchievementType {
        Coins,
        Bullets,
        Bosses,
        EnemyTargets,
        Stages,
        Games,
        DifferentGuns,
        UnlockSkin,
        ReachScore,
        ReachShotstreak,
        DoShotstreak,
        DoMissions,
        LaunchLuckyWheel
    }
    
    
    /// <summary>
    /// Passes amount through unchanged with no range check, so zero or negative amounts reach the
    /// progression counters as given. A value outside the enum matches no case and does nothing.
    /// </summary>
    public static void Increment(AchievementType missionType, int amount = 1) {
        switch (missionType) {
                // Bosses, Coins and EnemyTargets each feed three counters: a mission, an
                // achievement with the same key, and a mission suffixed InARun.
                case AchievementType.Bosses:
                    ProgressionManager.instance.IncrementMission("DefeatBosses", amount);
                    ProgressionManager.instance.IncrementAchievement("DefeatBosses", amount);
                    ProgressionManager.instance.IncrementMission("DefeatBossesInARun", amount);
                    break;
                case AchievementType.Bullets:
                    ProgressionManager.instance.IncrementMission("ShootBullets", amount);
                    ProgressionManager.instance.IncrementAchievement("ShootBullets", amount);
                    break;
                case AchievementType.Coins:
                    ProgressionManager.instance.IncrementMission("CollectCoins", amount);
                    ProgressionManager.instance.IncrementAchievement("CollectCoins", amount);
                    ProgressionManager.instance.IncrementMission("CollectCoinsInARun", amount);
                    break;
                case AchievementType.EnemyTargets:
                    ProgressionManager.instance.IncrementMission("ShootEnemyTargets", amount);
                    ProgressionManager.instance.IncrementAchievement("ShootEnemyTargets", amount);
                    ProgressionManager.instance.IncrementMission("ShootEnemyTargetsInARun", amount);
                    break;
                case AchievementType.Games:
                    ProgressionManager.instance.IncrementMission("PlayGames", amount);
                    ProgressionManager.instance.IncrementAchievement("PlayGames", amount);
                    break;
                // Stages feeds only the no-miss streak mission and has no achievement counterpart.
                case AchievementType.Stages:
                    ProgressionManager.instance.IncrementMission("FinishStagesInARowWithoutMissingAShot", amount);
                    break;
                case AchievementType.DifferentGuns:
                    ProgressionManager.instance.IncrementMission("PlayWithDifferentGuns", amount);
                    break;
                case AchievementType.UnlockSkin:
                    ProgressionManager.instance.IncrementMission("UnlockGuns", amount);
                    ProgressionManager.instance.IncrementAchievement("UnlockGuns", amount);
                    break;
                case AchievementType.ReachScore:
                    ProgressionManager.instance.IncrementMission("ReachScore", amount);
                    break;
                case AchievementType.ReachShotstreak:
                    ProgressionManager.instance.IncrementMission("ReachShotstreak", amount);
                    break;
                // The achievement key here is NbShotstreak, not the enum name, so a rename on
                // either side must be matched in ProgressionManager's data.
                case AchievementType.DoShotstreak:
                    ProgressionManager.instance.IncrementAchievement("NbShotstreak", amount);
                    break;
                // DoMissions feeds only an achievement, so completing missions never increments
                // another mission.
                case AchievementType.DoMissions:
                    ProgressionManager.instance.IncrementAchievement("CompleteMissions", amount);
                    break;
                case AchievementType.LaunchLuckyWheel:
                    ProgressionManager.instance.IncrementMission("LaunchLuckyWheel", amount);
                    ProgressionManager.instance.IncrementAchievement("LaunchLuckyWheel", amount);
                    break;
            }
    }
}
