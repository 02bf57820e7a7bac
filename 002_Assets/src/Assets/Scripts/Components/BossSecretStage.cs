/*
 * Decides whether a secret boss stage can be met and builds the text telling the player how far
 * they are from meeting it. Both public methods switch on the same unlock condition and read the
 * same inspector data. For most conditions arg holds a numeric threshold; for the equipped-gun
 * condition it holds a skin id, and typeGun and rarity serve the type-and-rarity case. Progress is
 * read from the ProgressionManager and SkinManager singletons at each call, so results follow the
 * current save state and nothing is cached. Counting conditions pass when the player's value is at
 * least the threshold, and until then the description shows the gap.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName = "BossSecretStage", menuName = "SG/Boss Secret Stage", order = 2)]
public class BossSecretStage : BossStage
{
    [Header("Unlock condition")]
    public UnlockConditionBossSecret thisBossUnlockCondition;
    public SkinRarity rarity;
    public GunType typeGun;

    [Header("Unlock condition arguments")]
    public string arg = "none";
    [Header("Others")]
    [SerializeField] private LocalizationKey keyLocaBoss = LocalizationKey.None;
    /// <summary>
    /// Text shown instead once a counting condition is already satisfied.
    /// </summary>
    [SerializeField] private LocalizationKey readyToBeEncounteredLocalizationKey = LocalizationKey.BossSecret_BossSecretReadyToDiscover;

    /// <summary>
    /// Returns true when current progress satisfies the configured condition. The skin is read only
    /// by the two equipped-gun conditions, and any condition value without a case below yields
    /// false.
    /// </summary>
    public bool IsThisBossMeetable(SGSkinData skin)
    {
        switch (thisBossUnlockCondition)
        {
            case UnlockConditionBossSecret.NONE:
                {
                    // Logs the localized boss name on every call.
                    Debug.Log("No Condition boss " + LocalizationManager.instance.GetLocalizedString(bossNameKey));
                    return true;
                }
            case UnlockConditionBossSecret.LEVEL:
                {
                    int levelToReach = int.Parse(arg);
                    // Inclusive comparison: with arg "5", a player at level 5 already qualifies.
                    return levelToReach <= ProgressionManager.instance.GetLevel();
                }
            case UnlockConditionBossSecret.NUMBER_GUNS_UNLOCKED:
                {
                    int nbGunUnlockedToReach = int.Parse(arg);
                    return nbGunUnlockedToReach <= SkinManager.instance.GetAllUnlockedSkinsCount();
                }
            case UnlockConditionBossSecret.GUN_EQUIPPED:
                {
                    // Exact, case-sensitive string match against the skin's id.
                    return arg == skin.id;
                }
            case UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED:
                {
                    // Both must hold: the skin's gun type collection includes typeGun, and its
                    // rarity equals rarity exactly.
                    return skin.gunData.thisGunType.Contains(typeGun) && rarity == skin.Rarity;
                }
            case UnlockConditionBossSecret.NUMBER_BOSS_DEFEATED:
                {
                    // The progression of the achievement with this id is used as the number of
                    // bosses defeated.
                    var boss = ProgressionManager.instance.GetAchievement("DefeatBosses");
                    int bossesKilled = ProgressionManager.instance.GetAchievementProgression(boss);
                    int nbBossToReach = int.Parse(arg);
                    return nbBossToReach <= bossesKilled;
                }
            case UnlockConditionBossSecret.NUMBER_GAME_PLAYED:
                {
                    var achievement = ProgressionManager.instance.GetAchievement("PlayGames");
                    int gamesPlayed = ProgressionManager.instance.GetAchievementProgression(achievement);
                    int nbGamesToReach = int.Parse(arg);
                    return nbGamesToReach <= gamesPlayed;
                }
            case UnlockConditionBossSecret.HIGHSCORE:
                {
                    // The Highscore achievement's progression is used as the best score, compared
                    // inclusively with arg.
                    var highscore = ProgressionManager.instance.GetAchievement("Highscore");
                    int doneHighscore = ProgressionManager.instance.GetAchievementProgression(highscore);
                    int highscoreToReach = int.Parse(arg);
                    return highscoreToReach <= doneHighscore;
                }
            case UnlockConditionBossSecret.NUMBER_MISSIONS_DONE:
                {
                    var achievement = ProgressionManager.instance.GetAchievement("CompleteMissions");
                    int missionsDone = ProgressionManager.instance.GetAchievementProgression(achievement);
                    int nbMissionsToReach = int.Parse(arg);
                    return nbMissionsToReach <= missionsDone;
                }
            case UnlockConditionBossSecret.NUMBER_ACHIEVEMENTS_DONE:
                {
                    // Counts claimed achievement levels, not achievements. Each level of each
                    // achievement adds one if it is claimed and either reached by current
                    // progression or skipped.
                    int nbAchievementsClaimed = 0;
                    for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; ++i)
                    {
                        var achievementData = ProgressionManager.instance.Data.Achievements[i];
                        var currentProgression = ProgressionManager.instance.GetAchievementProgression(achievementData);
                        for (int j = 0; j < achievementData.Levels.Length; ++j)
                        {
                            // Example: objectives 10, 50 and 100 with progression 60, where levels
                            // 0 and 1 are claimed, add 2. Level 2 adds one only if it is both
                            // skipped and claimed.
                            if (currentProgression >= achievementData.Levels[j].Objective || ProgressionManager.instance.GetAchievementSkipped(achievementData, j))
                            {
                                if (ProgressionManager.instance.GetAchievementClaimed(achievementData, j))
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
        // Reached only for condition values without a case above.
        return false;
    }

    /// <summary>
    /// Builds the player-facing hint for this boss. For the counting conditions it uses the same
    /// thresholds and comparisons as IsThisBossMeetable, so the ready text appears exactly when
    /// that method would return true.
    /// </summary>
    public string GetUnlockConditionDescription()
    {
        switch (thisBossUnlockCondition)
        {
            case UnlockConditionBossSecret.NONE:
                {
                    // A boss without a condition gets no hint.
                    return string.Empty;
                }
            case UnlockConditionBossSecret.GUN_EQUIPPED:
            case UnlockConditionBossSecret.GUN_TYPE_RARITY_EQUIPED:
                {
                    // Equipped-gun conditions show the plain localized text, with no progress
                    // number.
                    return LocalizationManager.instance.GetLocalizedString(keyLocaBoss);
                }
            case UnlockConditionBossSecret.NUMBER_BOSS_DEFEATED:
                {
                    var boss = ProgressionManager.instance.GetAchievement("DefeatBosses");
                    int bossesKilled = ProgressionManager.instance.GetAchievementProgression(boss);

                    int nbBossToReach = int.Parse(arg);
                    // Example: with arg "10" and 7 bosses defeated, the remaining 3 is formatted
                    // into the text; at 10 or more defeated, the ready text is shown.
                    if (nbBossToReach > bossesKilled)
                    {
                        return string.Format(LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbBossToReach - bossesKilled);
                    }
                    else
                    {
                        return LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }

                }
            case UnlockConditionBossSecret.NUMBER_GAME_PLAYED:
                {
                    var achievement = ProgressionManager.instance.GetAchievement("PlayGames");
                    int gamesPlayed = ProgressionManager.instance.GetAchievementProgression(achievement);

                    int nbGamesToReach = int.Parse(arg);
                    if (nbGamesToReach > gamesPlayed)
                    {
                        return string.Format(LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbGamesToReach - gamesPlayed);
                    }
                    else
                    {
                        return LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }

                }
            case UnlockConditionBossSecret.NUMBER_GUNS_UNLOCKED:
                {
                    int nbGunUnlockedToReach = int.Parse(arg);
                    int nbGunUnlocked = SkinManager.instance.GetAllUnlockedSkinsCount();
                    // Remaining count is measured against all unlocked skins as reported by
                    // SkinManager.
                    if (nbGunUnlockedToReach > nbGunUnlocked)
                    {
                        return string.Format(LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbGunUnlockedToReach - nbGunUnlocked);
                    }
                    else
                    {
                        return LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            case UnlockConditionBossSecret.NUMBER_MISSIONS_DONE:
                {
                    var achievement = ProgressionManager.instance.GetAchievement("CompleteMissions");
                    int missionsDone = ProgressionManager.instance.GetAchievementProgression(achievement);

                    int nbMissionsToReach = int.Parse(arg);
                    if (nbMissionsToReach > missionsDone)
                    {
                        return string.Format(LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbMissionsToReach - missionsDone);
                    }
                    else
                    {
                        return LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            case UnlockConditionBossSecret.NUMBER_ACHIEVEMENTS_DONE:
                {
                    int nbAchievementsClaimed = 0;
                    for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; ++i)
                    {
                        var achievementData = ProgressionManager.instance.Data.Achievements[i];
                        var currentProgression = ProgressionManager.instance.GetAchievementProgression(achievementData);
                        for (int j = 0; j < achievementData.Levels.Length; ++j)
                        {
                            if (currentProgression >= achievementData.Levels[j].Objective || ProgressionManager.instance.GetAchievementSkipped(achievementData, j))
                            {
                                if (ProgressionManager.instance.GetAchievementClaimed(achievementData, j))
                                {

                                    nbAchievementsClaimed += 1;
                                }
                            }
                        }
                    }
                    int nbAchievementsDoneToReach = int.Parse(arg);
                    // Uses the same claimed-level count as IsThisBossMeetable. Both loops must
                    // stay in step, or the hint and the unlock check disagree.
                    if (nbAchievementsDoneToReach > nbAchievementsClaimed)
                    {
                        return string.Format(LocalizationManager.instance.GetLocalizedString(keyLocaBoss), nbAchievementsDoneToReach - nbAchievementsClaimed);
                    }
                    else
                    {
                        return LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            case UnlockConditionBossSecret.LEVEL:
                {
                    int levelToReach = int.Parse(arg);
                    int currentLevel = ProgressionManager.instance.GetLevel();
                    if (levelToReach > currentLevel)
                    {
                        // Unlike the other counting conditions, the level and highscore hints pass
                        // the target itself rather than the gap: arg "12" at level 9 shows 12, not
                        // 3.
                        return string.Format(LocalizationManager.instance.GetLocalizedString(keyLocaBoss), levelToReach);
                    }
                    else
                    {
                        return LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            case UnlockConditionBossSecret.HIGHSCORE:
                {
                    var highscore = ProgressionManager.instance.GetAchievement("Highscore");
                    int doneHighscore = ProgressionManager.instance.GetAchievementProgression(highscore);
                    int highscoreToReach = int.Parse(arg);
                    if (highscoreToReach > doneHighscore)
                    {
                        return string.Format(LocalizationManager.instance.GetLocalizedString(keyLocaBoss), highscoreToReach);
                    }
                    else
                    {
                        return LocalizationManager.instance.GetLocalizedString(readyToBeEncounteredLocalizationKey);
                    }
                }
            default:
                {
                    // Any other condition value formats the raw arg string into the text.
                    return string.Format(LocalizationManager.instance.GetLocalizedString(keyLocaBoss), arg);
                }
        }
    }

}
