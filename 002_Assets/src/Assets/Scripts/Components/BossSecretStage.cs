using UnityEngine;

[CreateAssetMenu(fileName = "BossSecretStage", menuName = "SG/Boss Secret Stage", order = 2)]
public class BossSecretStage : BossStage
{
    [Header("Unlock condition")]
    public UnlockConditionBossSecret thisBossUnlockCondition;
    public TORDATRA.TelbetorStarterKit.SkinRarity rarity;
    public GunType typeGun;

    [Header("Unlock condition arguments")]
    public string arg = "none";
    [Header("Others")]
    [SerializeField] private LocalizationKey keyLocaBoss = (LocalizationKey)(-1);
    [SerializeField] private LocalizationKey readyToBeEncounteredLocalizationKey = (LocalizationKey)1313;

    public bool IsThisBossMeetable(SGSkinData skin)
    {
        switch (thisBossUnlockCondition)
        {
            case UnlockConditionBossSecret.NONE:
                {
                    Debug.Log("No Condition boss " + TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(bossNameKey));
                    return true;
                }
            case UnlockConditionBossSecret.LEVEL:
                {
                    int levelToReach = int.Parse(arg);
                    return levelToReach <= TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetLevel();
                }
            case UnlockConditionBossSecret.NUMBER_GUNS_UNLOCKED:
                {
                    int nbGunUnlockedToReach = int.Parse(arg);
                    return nbGunUnlockedToReach <= TORDATRA.TelbetorStarterKit.SkinManager.instance.GetAllUnlockedSkinsCount();
                }
            case UnlockConditionBossSecret.GUN_EQUIPPED:
                {
                    return arg == skin.id;
                }
            case UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED:
                {
                    return skin.gunData.thisGunType.Contains(typeGun) && rarity == skin.Rarity;
                }
            case UnlockConditionBossSecret.NUMBER_BOSS_DEFEATED:
                {
                    var boss = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievement("DefeatBosses");
                    int bossesKilled = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(boss);
                    int nbBossToReach = int.Parse(arg);
                    return nbBossToReach <= bossesKilled;
                }
            case UnlockConditionBossSecret.NUMBER_GAME_PLAYED:
                {
                    var boss = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievement("PlayGames");
                    int bossesKilled = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(boss);
                    int nbBossToReach = int.Parse(arg);
                    return nbBossToReach <= bossesKilled;
                }
            case UnlockConditionBossSecret.HIGHSCORE:
                {
                    var boss = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievement("Highscore");
                    int bossesKilled = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(boss);
                    int nbBossToReach = int.Parse(arg);
                    return nbBossToReach <= bossesKilled;
                }
            case UnlockConditionBossSecret.NUMBER_MISSIONS_DONE:
                {
                    var boss = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievement("CompleteMissions");
                    int bossesKilled = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(boss);
                    int nbBossToReach = int.Parse(arg);
                    return nbBossToReach <= bossesKilled;
                }
            case UnlockConditionBossSecret.NUMBER_ACHIEVEMENTS_DONE:
                {
                    int nbAchievementsClaimed = 0;
                    for (int i = 0; i < TORDATRA.TelbetorStarterKit.ProgressionManager.instance.Data.Achievements.Length; ++i)
                    {
                        var achievementData = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.Data.Achievements[i];
                        var currentProgression = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(achievementData);
                        for (int j = 0; j < achievementData.Levels.Length; ++j)
                        {
                            if (currentProgression >= achievementData.Levels[j].Objective || TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementSkipped(achievementData, j))
                            {
                                if (TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementClaimed(achievementData, j))
                                {

                                    nbAchievementsClaimed += 1;
                                }
                            }
                        }
                    }
                    int nbAchievementsDoneToReach = int.Parse(arg);
                    return nbAchievementsDoneToReach <= nbAchievementsClaimed;
                }
        }
        return false;
    }

    public string GetUnlockConditionDescription()
    {
        switch (thisBossUnlockCondition)
        {
            case UnlockConditionBossSecret.NONE:
                {
                    return string.Empty;
                }
            case UnlockConditionBossSecret.GUN_EQUIPPED:
            case UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED:
                {
                    return TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss);
                }
            case UnlockConditionBossSecret.NUMBER_BOSS_DEFEATED:
                {
                    var boss = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievement("DefeatBosses");
                    int bossesKilled = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(boss);

                    int nbBossToReach = int.Parse(arg);
                    if (nbBossToReach > bossesKilled)
                    {
                        return string.Format(TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbBossToReach - bossesKilled);
                    }
                    else
                    {
                        return TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }

                }
            case UnlockConditionBossSecret.NUMBER_GAME_PLAYED:
                {
                    var boss = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievement("PlayGames");
                    int bossesKilled = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(boss);

                    int nbBossToReach = int.Parse(arg);
                    if (nbBossToReach > bossesKilled)
                    {
                        return string.Format(TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbBossToReach - bossesKilled);
                    }
                    else
                    {
                        return TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }

                }
            case UnlockConditionBossSecret.NUMBER_GUNS_UNLOCKED:
                {
                    int nbGunUnlockedToReach = int.Parse(arg);
                    int nbGunUnlocked = TORDATRA.TelbetorStarterKit.SkinManager.instance.GetAllUnlockedSkinsCount();
                    if (nbGunUnlockedToReach > nbGunUnlocked)
                    {
                        return string.Format(TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbGunUnlockedToReach - nbGunUnlocked);
                    }
                    else
                    {
                        return TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            case UnlockConditionBossSecret.NUMBER_MISSIONS_DONE:
                {
                    var boss = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievement("CompleteMissions");
                    int bossesKilled = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(boss);

                    int nbBossToReach = int.Parse(arg);
                    if (nbBossToReach > bossesKilled)
                    {
                        return string.Format(TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbBossToReach - bossesKilled);
                    }
                    else
                    {
                        return TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            case UnlockConditionBossSecret.NUMBER_ACHIEVEMENTS_DONE:
                {
                    int nbAchievementsClaimed = 0;
                    for (int i = 0; i < TORDATRA.TelbetorStarterKit.ProgressionManager.instance.Data.Achievements.Length; ++i)
                    {
                        var achievementData = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.Data.Achievements[i];
                        var currentProgression = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(achievementData);
                        for (int j = 0; j < achievementData.Levels.Length; ++j)
                        {
                            if (currentProgression >= achievementData.Levels[j].Objective || TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementSkipped(achievementData, j))
                            {
                                if (TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementClaimed(achievementData, j))
                                {

                                    nbAchievementsClaimed += 1;
                                }
                            }
                        }
                    }
                    int nbAchievementsDoneToReach = int.Parse(arg);
                    if (nbAchievementsDoneToReach > nbAchievementsClaimed)
                    {
                        return string.Format(TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbAchievementsDoneToReach - nbAchievementsClaimed);
                    }
                    else
                    {
                        return TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            case UnlockConditionBossSecret.LEVEL:
                {
                    int levelToReach = int.Parse(arg);
                    int currentLevel = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetLevel();
                    if (levelToReach > currentLevel)
                    {
                        return string.Format(TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss), levelToReach);
                    }
                    else
                    {
                        return TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            case UnlockConditionBossSecret.HIGHSCORE:
                {
                    var highscore = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievement("Highscore");
                    int doneHighscore = TORDATRA.TelbetorStarterKit.ProgressionManager.instance.GetAchievementProgression(highscore);
                    int highscoreToReach = int.Parse(arg);
                    if (highscoreToReach > doneHighscore)
                    {
                        return string.Format(TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss), highscoreToReach);
                    }
                    else
                    {
                        return TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            default:
                {
                    return string.Format(TORDATRA.TelbetorStarterKit.LocalizationManager.instance.GetLocalizedString(keyLocaBoss), arg);
                }
        }
    }

}
