/*
 * Fills one achievement row from the values given to Set. It adds no listener to its skip button
 * and only hands it out through skipButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// One level of an achievement: its objective, progress and rewards; a skipped level counts as reached.
/// </summary>
public class AchievementItem : MonoBehaviour
{
    [SerializeField] private Text _description;
    [SerializeField] private MissionFillBar _fillBar;
    [SerializeField] private Text _rewardText;
    [SerializeField] private Text _xpRewardText;
    [SerializeField] private Button _skipButton;
    [SerializeField] private GameObject _claimedObject;

    public Button skipButton()
    {
        return _skipButton;
    }

    public void Set(LocalizationKey description, int progression, int objective, bool isClaimed, int degreeReward, int xpReward, bool isSkipped)
    {
        // With an objective of 1, an enum key named as the description plus Singular is used when
        // one exists; the objective then fills the text's {0}.
        if (objective == 1 && Enum.TryParse(description + "Singular", out LocalizationKey singular))
            description = singular;
        _description.text = string.Format(LocalizationManager.instance.GetLocalizedString(description), objective);

        // Progress shown is capped at the objective: progress 7 of 5 shows 5/5.
        int current = isSkipped ? objective : Mathf.Min(progression, objective);
        _fillBar.SetFill(current, objective);
        _rewardText.text = degreeReward.ToString();
        _xpRewardText.text = xpReward.ToString();

        // Skip only while unclaimed and short of the objective, so a skipped level hides it.
        _skipButton.gameObject.SetActive(!isClaimed && current < objective);
        _claimedObject.SetActive(isClaimed);
    }
}
