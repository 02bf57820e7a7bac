/*
 * Shows the day's missions, one reusable row per slot, plus a bonus for finishing them all.
 * Refresh rebinds the rows from ProgressionManager's cached daily missions.
 * CheckIfAllMissionCompleted then chooses between the claim button and a rewarded-video button for
 * new missions. While focused, a coroutine updates the countdown each second and, when the daily
 * mission ID changes, claims leftovers and redraws.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TORDATRA.TelbetorStarterKit;

public class MissionPage : Page
{
    #region [UI]
    [SerializeField] protected Button _claimButton;
    [SerializeField] protected Button _newMissionsButton;
    [SerializeField] protected MissionBonus _bonusMission;

    [SerializeField] private Transform _missionsLayout;
    [SerializeField] private MissionItem _missionItemPrefab;

    protected MissionItem[] _missionItems;
    #endregion

    private int _dayID;

    private bool _isFocused;

    #region [Virtual Methods]
    protected override void OnInitialize()
    {
        base.OnInitialize();
        MainProcess.onModeChanged += OnModeChanged;
        // Row i always shows cached daily mission i.
        _missionItems = new MissionItem[ProgressionManager.instance.MissionsPerDay];
        for (int i = 0; i < _missionItems.Length; i++)
        {
            _missionItems[i] = Instantiate(_missionItemPrefab, _missionsLayout);
            // Copies i so each skip listener keeps its own slot.
            int index = i;
            _missionItems[i].skipButton().onClick.AddListener(() =>
            {
                OnSkipItem(index);
            });
        }

        _claimButton.onClick.AddListener(OnClaimButton);
        _newMissionsButton.onClick.AddListener(OnNewMissionsButton);

        // The stored ID lets the timer coroutine notice a day change.
        _dayID = ProgressionManager.instance.GetDailyMissionID();

        AdsManager.instance.FetchRewardedVideo();
    }

    protected virtual void OnModeChanged(Mode newMode, Mode previousMode)
    {
    }

    protected override void OnFocused()
    {
        base.OnFocused();

        _isFocused = true;
        StartCoroutine(RemainingTimeCoroutine());
        
        Refresh();
        CheckIfAllMissionCompleted();
    }

    private void CheckIfAllMissionCompleted()
    {
        // The claim button stays while anything is claimable or unclaimed. Only when every mission
        // is claimed does the new-missions button appear.
        if (ProgressionManager.instance.HasClaimableMissions() || ProgressionManager.instance.GetNotClaimedMissionsNumber() != 0)
        {
            _claimButton.gameObject.SetActive(true);
            _newMissionsButton.gameObject.SetActive(false);
        }
        else
        {
            _claimButton.gameObject.SetActive(false);
            _newMissionsButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs once per second by starting a fresh copy of itself after each wait. OnHide clears
    /// _isFocused and calls StopAllCoroutines, which ends the chain.
    /// </summary>
    private IEnumerator RemainingTimeCoroutine()
    {
        if (!_isFocused)
        {
            yield break;
        }

        TimeSpan remainingTime = ProgressionManager.instance.GetTimeBeforeNextDailyMission();

        int dayID = ProgressionManager.instance.GetDailyMissionID();

        if (_dayID != dayID)
        {
            _dayID = dayID;
            // On a day change, the old day's claimable missions and the global reward are claimed
            // before the new missions are drawn.
            if (ProgressionManager.instance.HasClaimableMissions())
            {
                ProgressionManager.instance.ClaimAllMissions();
                ProgressionManager.instance.ClaimMissionGlobalReward();
            }
            Refresh();
            CheckIfAllMissionCompleted();
        }

        for (int i = 0; i < _missionItems.Length; i++)
        {
            _missionItems[i].RefreshRemainingTime(remainingTime);
        }

        yield return new WaitForSeconds(1f);
        StartCoroutine(RemainingTimeCoroutine());
    }

    private void OnSkipItem(int dailyMissionNumber)
    {
        if (!AdsManager.instance.ShowRewardedVideo(result =>
        {
            if (result)
            {
                AchievementData[] dailyMissions = ProgressionManager.instance.GetCachedDailyMissions();
                ProgressionManager.instance.SkipMission((MissionData)dailyMissions[dailyMissionNumber]);
                // Shows the row as claimed at once. Refresh then redraws every row and the bonus
                // from stored data.
                _missionItems[dailyMissionNumber].Set(LocalizationKey.None, 0, 0, true, false, 0);
                Refresh();
            }
        }))
        {
            AdsManager.instance.ShowVideoErrorPopup();
        }
    }

    protected virtual void OnSkipSoftlaunch()
    {
    }

    protected virtual void Refresh()
    {
        int missionCompleted = 0;
        // The day is checked before the cache is read. The cache must hold a MissionData for every
        // row, since each entry is cast.
        ProgressionManager.instance.CheckMissionDay();
        AchievementData[] dailyMissions = ProgressionManager.instance.GetCachedDailyMissions();

        for (int i = 0; i < _missionItems.Length; i++)
        {
            MissionData data = (MissionData)dailyMissions[i];

            LocalizationKey description = data.Description;
            int progression = ProgressionManager.instance.GetMissionProgression(data);
            int objective = ProgressionManager.instance.GetMissionObjective(data);
            bool isClaimed = ProgressionManager.instance.GetMissionClaimed(data);
            bool isSkippable = data.Skippable;
            int degreeReward = ProgressionManager.instance.GetMissionReward(data);
            
            _missionItems[i].Set(description, progression, objective, isClaimed, isSkippable, degreeReward);

            // The claimed count drives the bonus progress, for example 2 of 3.
            if (isClaimed)
                missionCompleted++;
        }

        int bonusReward = ProgressionManager.instance.GetGlobalMissionReward().CurrencyReward;
        bool isGlobalClaimed = ProgressionManager.instance.GetMissionGlobalClaim();

        _bonusMission.Set(missionCompleted, _missionItems.Length, isGlobalClaimed, bonusReward);
    }

    private void OnClaimButton()
    {
        if (!ProgressionManager.instance.HasClaimableMissions())
        {
            return;
        }

        // The global reward is claimed only when ClaimAllMissions returns false.
        if (!ProgressionManager.instance.ClaimAllMissions())
        {
            ProgressionManager.instance.ClaimMissionGlobalReward();
        }

        Refresh();

        CheckIfAllMissionCompleted();
    }

    private void OnNewMissionsButton()
    {
        if (!AdsManager.instance.ShowRewardedVideo(result =>
        {
            if (result)
            {
                // Advancing the mission day offset makes Refresh show a new set of missions.
                ProgressionManager.instance.IncrementMissionDayOffset();
                Refresh();
                CheckIfAllMissionCompleted();
            }
        }))
        {
            AdsManager.instance.ShowVideoErrorPopup();
        }
    }

    protected override void OnHide()
    {
        base.OnHide();
        _isFocused = false;
        StopAllCoroutines();
    }

    protected virtual void OnDestroy()
    {
        // The event is static, so unsubscribing stops it from calling a destroyed page.
        MainProcess.onModeChanged -= OnModeChanged;
    }
    #endregion
}
