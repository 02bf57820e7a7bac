/*
 * Lists every achievement level as a reusable row, split into a completed tab for claimed levels
 * and an in-progress tab for all others. One row is created per level at initialization. Each
 * focus re-sorts the levels, rebinds the rows in sorted order and moves them between the two
 * containers. The tabs slide one shared panel sideways, and the panel's x position is also how the
 * code tells which tab is showing. Claim-all and rewarded-video skips go through
 * ProgressionManager, then redraw rows or the claim button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TORDATRA.TelbetorStarterKit;

public class AchievementsPage : Page
{
    #region [Variables]

    /// <summary>
    /// Applied to the selected tab button's x and y. The other button is reset to scale 1.
    /// </summary>
    [SerializeField] protected float _tabsScaleWhenSelected = 1.05f;

    [SerializeField] protected Button _claimButton;
    [SerializeField] protected CanvasGroup _claimButtonCanvas;

    [SerializeField] protected RectTransform _movingSections;
    [SerializeField] protected RectTransform _completedSection;

    [SerializeField] protected Transform _inProgressContainer;
    [SerializeField] protected Transform _completedContainer;

    [SerializeField] private Text _totalAchievementText;
    /// <summary>
    /// Counts levels summed over all achievements, not achievements. It sizes the row array and is
    /// the denominator of the header counter.
    /// </summary>
    private int _totalNumberOfAchievements;
    /// <summary>
    /// Number of claimed levels, reset and recounted on every reorder.
    /// </summary>
    private int _currentlyDoneAchievements;

    [SerializeField] protected Button _inProgressButton;
    [SerializeField] protected Button _completedButton;
    [SerializeField] protected RectTransform _tabSelector;

    protected AchievementItem[] _achievementItems;

    [SerializeField] protected AchievementItem _achievementItemPrefab;
    [SerializeField] protected GameObject _allAchievementsCompleted;

    protected Text _inProgressTabText;
    protected Text _completedTabText;

    [SerializeField] protected Color _textColorWhenSelected;
    #endregion

    #region [Structs]
    /// <summary>
    /// Pairs an achievement with one level index and a sort key. The key is the fraction of the
    /// objective reached for unfinished levels, and 100 for reached or skipped ones, so those sort
    /// above any fraction.
    /// </summary>
    private struct SortAchievementStruct
    {
        public AchievementData data;
        public int level;
        public float progression;

        public SortAchievementStruct(AchievementData _data, int _level, float _progression)
        {
            data = _data;
            level = _level;
            progression = _progression;
        }
    }
    #endregion

    [SerializeField] protected string _soundName = "button";

    #region [Virtual Methods]

    protected override void OnInitialize()
    {
        InitAchievements();

        _inProgressButton.onClick.AddListener(SwitchToInProgressTab);
        _completedButton.onClick.AddListener(SwitchToCompletedTab);
        _inProgressButton.onClick.AddListener(() => SoundManager.instance.PlaySfx("button"));
        _completedButton.onClick.AddListener(() => SoundManager.instance.PlaySfx("button"));

        _claimButton.onClick.AddListener(OnClaim);

        // The tab labels are cached here. AdaptTabsButtons colours them, so OnFocused depends on
        // this having run first.
        _inProgressTabText = _inProgressButton.GetComponentInChildren<Text>();
        _completedTabText = _completedButton.GetComponentInChildren<Text>();

        // Requests a rewarded video ahead of time so a skip can show one without waiting.
        AdsManager.instance.FetchRewardedVideo();
    }

    protected virtual void InitAchievements()
    {
        // For example, two achievements with 3 and 2 levels give 5 rows.
        for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; i++)
            _totalNumberOfAchievements += ProgressionManager.instance.Data.Achievements[i].Levels.Length;

        _achievementItems = new AchievementItem[_totalNumberOfAchievements];

        for (int i = 0; i < _achievementItems.Length; i++)
            _achievementItems[i] = Instantiate(_achievementItemPrefab, _inProgressContainer);
    }

    protected override void OnFocused()
    {
        // The completed section is made as wide as the sliding panel, which matches the -width
        // offset that MoveTab slides to.
        _completedSection.sizeDelta = new Vector2(_movingSections.rect.width, _completedSection.sizeDelta.y);
        _inProgressContainer.localPosition = new Vector3(_inProgressContainer.localPosition.x, 0, _inProgressContainer.localPosition.z);
        _completedContainer.localPosition = new Vector3(_completedContainer.localPosition.x, 0, _completedContainer.localPosition.z);

        // A panel x of zero or more means the in-progress tab is showing.
        bool isInProgressTabActive = _movingSections.localPosition.x >= 0;
        AdaptTabsButtons(isInProgressTabActive);

        // Must run before the counter text and the empty check below, since it recomputes the
        // count and moves rows between containers.
        ReorderAchievementsByCompletion();

        _totalAchievementText.text = $"{_currentlyDoneAchievements}/{_totalNumberOfAchievements}";

        if (ProgressionManager.instance.HasClaimableAchievements())
        {
            _claimButtonCanvas.interactable = true;
            _claimButtonCanvas.alpha = 1f;
        }
        else
        {
            _claimButtonCanvas.interactable = false;
            _claimButtonCanvas.alpha = 0.5f;
        }

        // If every row has moved to the completed container, the in-progress container is empty
        // and the all-done message shows.
        if (_inProgressContainer.childCount == 0)
        {
            _allAchievementsCompleted.SetActive(true);
        }
        else
        {
            _allAchievementsCompleted.SetActive(false);
        }

        // Focus always ends on the in-progress tab. MoveTab returns at once if that tab is already
        // showing.
        SwitchToInProgressTab();
    }

    /// <summary>
    /// A level counts as done if the shared progression reaches its objective or it was skipped.
    /// Done and claimed levels go to completed; everything else stays in progress with its sort
    /// key. Rows are then filled completed first, at indices 0 to n-1, then in progress. The two
    /// lists together hold one entry per level, so every row is bound exactly once.
    /// </summary>
    private void ReorderAchievementsByCompletion()
    {
        List<SortAchievementStruct> globalCompleted = new List<SortAchievementStruct>();
        List<SortAchievementStruct> inProgressAchievements = new List<SortAchievementStruct>();
        _currentlyDoneAchievements = 0;

        for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; i++)
        {
            AchievementData achievementData = ProgressionManager.instance.Data.Achievements[i];
            // Progression is one value per achievement, compared against each level's objective in
            // turn.
            int progression = ProgressionManager.instance.GetAchievementProgression(achievementData);

            for (int j = 0; j < achievementData.Levels.Length; j++)
            {
                if (progression >= achievementData.Levels[j].Objective || ProgressionManager.instance.GetAchievementSkipped(achievementData, j))
                {
                    if (ProgressionManager.instance.GetAchievementClaimed(achievementData, j))
                    {
                        globalCompleted.Add(new SortAchievementStruct(achievementData, j, 100));
                        _currentlyDoneAchievements++;
                    }
                    else
                        inProgressAchievements.Add(new SortAchievementStruct(achievementData, j, 100));
                }
                else
                    inProgressAchievements.Add(new SortAchievementStruct(achievementData, j, (float)progression / achievementData.Levels[j].Objective));
            }
        }

        globalCompleted.Sort(SortAchievementByLevel);
        inProgressAchievements.Sort(SortAchievementByProgression);

        int itemsArrayIndex = 0;
        for (int i = 0; i < globalCompleted.Count; i++)
        {
            LocalizationKey description = ProgressionManager.instance.GetAchievementDescription(globalCompleted[i].data);
            int progression = ProgressionManager.instance.GetAchievementProgression(globalCompleted[i].data);
            int objective = ProgressionManager.instance.GetAchievementObjective(globalCompleted[i].data, globalCompleted[i].level);
            bool isClaimed = ProgressionManager.instance.GetAchievementClaimed(globalCompleted[i].data, globalCompleted[i].level);
            int degreeReward = ProgressionManager.instance.GetAchievementReward(globalCompleted[i].data, globalCompleted[i].level);
            int xpReward = ProgressionManager.instance.GetAchievementXPReward(globalCompleted[i].data, globalCompleted[i].level);
            bool isSkipped = ProgressionManager.instance.GetAchievementSkipped(globalCompleted[i].data, globalCompleted[i].level);

            _achievementItems[itemsArrayIndex].Set(description, progression, objective, isClaimed, degreeReward, xpReward, isSkipped);

            // SetParent appends a moved row as the last child. A row already in the container is
            // placed at index i instead, so its order matches the sorted list.
            if (_achievementItems[itemsArrayIndex].transform.parent != _completedContainer)
                _achievementItems[itemsArrayIndex].transform.SetParent(_completedContainer);
            else
                _achievementItems[itemsArrayIndex].transform.SetSiblingIndex(i);
            itemsArrayIndex++;
        }

        for (int i = 0; i < inProgressAchievements.Count; i++)
        {
            LocalizationKey description = ProgressionManager.instance.GetAchievementDescription(inProgressAchievements[i].data);
            int progression = ProgressionManager.instance.GetAchievementProgression(inProgressAchievements[i].data);
            int objective = ProgressionManager.instance.GetAchievementObjective(inProgressAchievements[i].data, inProgressAchievements[i].level);
            bool isClaimed = ProgressionManager.instance.GetAchievementClaimed(inProgressAchievements[i].data, inProgressAchievements[i].level);
            int degreeReward = ProgressionManager.instance.GetAchievementReward(inProgressAchievements[i].data, inProgressAchievements[i].level);
            int xpReward = ProgressionManager.instance.GetAchievementXPReward(inProgressAchievements[i].data, inProgressAchievements[i].level);
            bool isSkipped = ProgressionManager.instance.GetAchievementSkipped(inProgressAchievements[i].data, inProgressAchievements[i].level);

            _achievementItems[itemsArrayIndex].Set(description, progression, objective, isClaimed, degreeReward, xpReward, isSkipped);

            int itemIndex = itemsArrayIndex;
            int achievementIndex = i;
            // The row-to-level mapping changes on each reorder, so old listeners are cleared
            // before rebinding. itemIndex and achievementIndex copy the loop values so each
            // closure keeps its own.
            _achievementItems[itemsArrayIndex].skipButton().onClick.RemoveAllListeners();
            _achievementItems[itemsArrayIndex].skipButton().onClick.AddListener(() => { OnSkipItem(_achievementItems[itemIndex], inProgressAchievements[achievementIndex].data, inProgressAchievements[achievementIndex].level); });
            _achievementItems[itemsArrayIndex].skipButton().onClick.AddListener(() => SoundManager.instance.PlaySfx(_soundName));

            if (_achievementItems[itemsArrayIndex].transform.parent != _inProgressContainer)
                _achievementItems[itemsArrayIndex].transform.SetParent(_inProgressContainer);
            else
                _achievementItems[itemsArrayIndex].transform.SetSiblingIndex(i);
            itemsArrayIndex++;
        }
    }

    /// <summary>
    /// Returns 1 when a has less progression, so higher progression comes first. Ties fall back to
    /// level order.
    /// </summary>
    private int SortAchievementByProgression(SortAchievementStruct a, SortAchievementStruct b)
    {
        if (a.progression < b.progression)
            return 1;
        else if (a.progression == b.progression)
            return SortAchievementByLevel(a, b);
        return -1;
    }

    /// <summary>
    /// Sorts by ascending level index, then alphabetically by localized description.
    /// </summary>
    private int SortAchievementByLevel(SortAchievementStruct a, SortAchievementStruct b)
    {
        if (a.level < b.level)
            return -1;
        else if (a.level == b.level)
            return string.Compare(LocalizationManager.instance.GetLocalizedString(a.data.Description), LocalizationManager.instance.GetLocalizedString(b.data.Description));
        return 1;
    }

    private void SwitchToCompletedTab()
    {
        StartCoroutine(MoveTab(false));
        _completedContainer.localPosition = new Vector3(_completedContainer.localPosition.x, 0, _completedContainer.localPosition.z);
    }

    private void SwitchToInProgressTab()
    {
        StartCoroutine(MoveTab(true));
        _inProgressContainer.localPosition = new Vector3(_inProgressContainer.localPosition.x, 0, _inProgressContainer.localPosition.z);
    }

    private void AdaptTabsButtons(bool isInProgressTabActive)
    {
        if (isInProgressTabActive)
        {
            _inProgressButton.transform.localScale = new Vector3(_tabsScaleWhenSelected, _tabsScaleWhenSelected, 1);
            _completedButton.transform.localScale = new Vector3(1, 1, 1);
            _inProgressTabText.color = _textColorWhenSelected;
            _completedTabText.color = Color.white;
        }
        else
        {
            _inProgressButton.transform.localScale = new Vector3(1, 1, 1);
            _completedButton.transform.localScale = new Vector3(_tabsScaleWhenSelected, _tabsScaleWhenSelected, 1);
            _inProgressTabText.color = Color.white;
            _completedTabText.color = _textColorWhenSelected;
        }
    }

    /// <summary>
    /// The target is 0 when the panel sits left of zero (completed showing), otherwise -width. The
    /// coroutine returns if the panel is already on the requested tab. Each frame lerps from the
    /// current position with t rising by unscaled time / 0.3, so the slide eases out, runs even at
    /// time scale 0, and then snaps exactly to the target.
    /// </summary>
    protected virtual IEnumerator MoveTab(bool goToInProgress)
    {
        Vector2 viewportPosition = _movingSections.localPosition;
        float viewportTarget = viewportPosition.x < 0 ? 0 : -_movingSections.rect.width;
        if (viewportTarget == 0 && !goToInProgress)
            yield break;
        else if (viewportTarget < 0 && goToInProgress)
            yield break;

        AdaptTabsButtons(goToInProgress);

        for (float t = 0; t < 1 - Mathf.Epsilon; t += Time.unscaledDeltaTime / 0.3f)
        {
            viewportPosition.x = Mathf.Lerp(viewportPosition.x, viewportTarget, t);
            _movingSections.localPosition = viewportPosition;
            yield return null;
        }

        viewportPosition.x = viewportTarget;
        _movingSections.localPosition = viewportPosition;
    }

    /// <summary>
    /// Re-running OnFocused after claiming re-sorts rows, updates the counter and dims the claim
    /// button when nothing is left to claim.
    /// </summary>
    protected virtual void OnClaim()
    {
        ProgressionManager.instance.ClaimAllAchievements();
        OnFocused();
    }

    protected void OnSkipItem(AchievementItem achievementItem, AchievementData data, int level)
    {
        // A false return means no video could start, so the error popup shows. Otherwise the
        // callback receives whether the video paid out.
        if (!AdsManager.instance.ShowRewardedVideo(result =>
        {
            if (result)
            {
                ProgressionManager.instance.SkipAchievement(data, level);

                LocalizationKey description = ProgressionManager.instance.GetAchievementDescription(data);
                int progression = ProgressionManager.instance.GetAchievementProgression(data);
                int objective = ProgressionManager.instance.GetAchievementObjective(data, level);
                bool isClaimed = ProgressionManager.instance.GetAchievementClaimed(data, level);
                int degreeReward = ProgressionManager.instance.GetAchievementReward(data, level);
                int xpReward = ProgressionManager.instance.GetAchievementXPReward(data, level);
                bool isSkipped = ProgressionManager.instance.GetAchievementSkipped(data, level);

                // Objective is passed as the progression so the bar shows full. The row keeps its
                // place until the next focus re-sorts.
                achievementItem.Set(description, objective, objective, isClaimed, degreeReward, xpReward, isSkipped);

                // A skipped level counts as done, so the claim button is enabled without asking
                // ProgressionManager.
                _claimButtonCanvas.interactable = true;
                _claimButtonCanvas.alpha = 1;
            }
        }))
        {
            AdsManager.instance.ShowVideoErrorPopup();
        }
    }
    #endregion
}
