/*
 * Fills one mission row from values a caller supplies. It switches between two views: an unclaimed
 * view with objective text, progress bar, reward and optional skip button, and a claimed view.
 * Callers fetch the skip button and coin icon position from it, and push the countdown text to it
 * each second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class MissionItem : MonoBehaviour
{
    #region  [SerializeField Variables]
    [SerializeField] private Text _objective;
    [SerializeField] private Button _skipBtn;
    [SerializeField] private GameObject _skipGameObject;
    [SerializeField] private MissionFillBar _fillBar;
    [SerializeField] private GameObject _checkIcon;
    [SerializeField] private Image _rewardBackground;
    [SerializeField] private Text _rewardText;
    [SerializeField] private Color _uncompletedColor;
    [SerializeField] private Color _completedColor = Color.white;
    [SerializeField] private GameObject _notClaimedObject;
    [SerializeField] private GameObject _claimedObject;
    [SerializeField] private Text _timeRemainingAmount;
    [SerializeField] private Image _coinImg;
    #endregion

    #region [Public Methods]

    public Button skipButton()
    {
        return _skipBtn;
    }

    /// <summary>
    /// A claimed mission only swaps to the claimed view. Objective, bar and reward fields keep
    /// whatever an earlier call set.
    /// </summary>
    public void Set(LocalizationKey objective, int current, int complete, bool isClaimed, bool isSkippable, int reward)
    {
        if (!isClaimed)
        {
            _notClaimedObject.SetActive(true);
            _claimedObject.SetActive(false);

            string description;
            if (complete == 1)
            {
                // For an objective of exactly 1, the key named after the objective plus "Singular"
                // is used. That enum member must exist, because Enum.Parse throws otherwise. A
                // null string for it falls back to the plain key.
                string singularDescription = LocalizationManager.instance.GetLocalizedString((LocalizationKey)Enum.Parse(typeof(LocalizationKey), (objective + "Singular")));
                if (singularDescription != null)
                    description = singularDescription;
                else
                    description = LocalizationManager.instance.GetLocalizedString(objective);
            }
            else
                description = LocalizationManager.instance.GetLocalizedString(objective);
            // The localized text gets the objective count as its {0} argument.
            _objective.text = string.Format(description, complete);

            _fillBar.gameObject.SetActive(true);
            // Clamping keeps both the bar and the completion test in range. For example, current 7
            // with complete 5 becomes 5, so isComplete is true, the skip button hides and the
            // check icon shows.
            current = Mathf.Min(current, complete);
            _fillBar.SetFill(current, complete);

            _rewardText.text = reward.ToString();

            bool isComplete = current == complete;

            if (isSkippable)
                _skipGameObject.SetActive(!isComplete);
            else
                _skipGameObject.SetActive(false);
            _checkIcon.SetActive(isComplete);
            _rewardBackground.color = isComplete ? _completedColor : _uncompletedColor;
        }
        else
        {
            _notClaimedObject.SetActive(false);
            _claimedObject.SetActive(true);
        }
    }

    public void RefreshRemainingTime(TimeSpan remainingTime)
    {
        // Hours is the 0–23 part of the span, so whole days never appear: 1 day 2 h 5 min 9 s
        // shows as 02:05:09.
        _timeRemainingAmount.text = $"{remainingTime.Hours:00}:{remainingTime.Minutes:00}:{remainingTime.Seconds:00}";
    }

    public Vector3 GetCoinIconPosition()
    {
        return _coinImg.transform.position;
    }

    #endregion
}
