public static class SGAchievements {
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
    
    
    public static void Increment(SGAchievements.AchievementType missionType, int amount = 1) {
        switch (missionType) {
                case SGAchievements.AchievementType.Bosses:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("DefeatBosses", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("DefeatBosses", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("DefeatBossesInARun", amount);
                    break;
                case SGAchievements.AchievementType.Bullets:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("ShootBullets", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("ShootBullets", amount);
                    break;
                case SGAchievements.AchievementType.Coins:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("CollectCoins", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("CollectCoins", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("CollectCoinsInARun", amount);
                    break;
                case SGAchievements.AchievementType.EnemyTargets:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("ShootEnemyTargets", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("ShootEnemyTargets", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("ShootEnemyTargetsInARun", amount);
                    break;
                case SGAchievements.AchievementType.Games:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("PlayGames", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("PlayGames", amount);
                    break;
                case SGAchievements.AchievementType.Stages:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("FinishStagesInARowWithoutMissingAShot", amount);
                    break;
                case SGAchievements.AchievementType.DifferentGuns:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("PlayWithDifferentGuns", amount);
                    break;
                case SGAchievements.AchievementType.UnlockSkin:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("UnlockGuns", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("UnlockGuns", amount);
                    break;
                case SGAchievements.AchievementType.ReachScore:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("ReachScore", amount);
                    break;
                case SGAchievements.AchievementType.ReachShotstreak:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("ReachShotstreak", amount);
                    break;
                case SGAchievements.AchievementType.DoShotstreak:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("NbShotstreak", amount);
                    break;
                case SGAchievements.AchievementType.DoMissions:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("CompleteMissions", amount);
                    break;
                case SGAchievements.AchievementType.LaunchLuckyWheel:
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementMission("LaunchLuckyWheel", amount);
                    TORDATRA.TelbetorStarterKit.SingletonMB<TORDATRA.TelbetorStarterKit.ProgressionManager>.instance.IncrementAchievement("LaunchLuckyWheel", amount);
                    break;
            }
    }
}
