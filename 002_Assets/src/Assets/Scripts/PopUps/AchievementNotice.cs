/*
 * Listens for passed achievement levels and queues a two-line notice. The first line is a
 * completion heading, the second the achievement's description with the objective count filled in.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class AchievementNotice : Notice
{
    protected override void OnAwake()
    {
        ProgressionManager.onAchievementLevelPassed += OnAchievementLevelPassed;
    }

    private void OnAchievementLevelPassed(AchievementData achievementData, int objective)
    {
        LocalizationKey descriptionKey;
        // An objective of 1 uses the description key plus "Singular". That member must exist, or
        // Enum.Parse throws.
        if (objective == 1)
            descriptionKey = (LocalizationKey)Enum.Parse(typeof(LocalizationKey), (achievementData.Description + "Singular"));
        else
            descriptionKey = achievementData.Description;

        string description = string.Format(LocalizationManager.instance.GetLocalizedString(descriptionKey), objective);
        string displayedText = $"{LocalizationManager.instance.GetLocalizedString(LocalizationKey.AchievementComplete)}\n{description}";
        _noticeView.EnqueueNotice(displayedText, this);
    }
}
