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

    private AchievementData[] _missionAchievementDatas;

    private int _dayID;

    private bool _isFocused;

    #region [Virtual Methods]
    protected override void OnInitialize()
    {
        base.OnInitialize();
        MainProcess.onModeChanged += OnModeChanged;
        _missionItems = new MissionItem[SingletonMB<ProgressionManager>.instance.MissionsPerDay];
        for (int i = 0; i < _missionItems.Length; i++)
        {
            _missionItems[i] = Instantiate(_missionItemPrefab, _missionsLayout);
            int indice = i;
            _missionItems[i].skipButton().onClick.AddListener(() =>
            {
                OnSkipItem(indice);
            });
        }

        _claimButton.onClick.AddListener(OnClaimButton);
        _newMissionsButton.onClick.AddListener(OnNewMissionsButton);

        _dayID = SingletonMB<ProgressionManager>.instance.GetDailyMissionID();

        SingletonMB<AdsManager>.instance.FetchRewardedVideo();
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
        if (SingletonMB<ProgressionManager>.instance.HasClaimableMissions() || SingletonMB<ProgressionManager>.instance.GetNotClaimedMissionsNumber() != 0)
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

    private IEnumerator RemainingTimeCoroutine()
    {
        if (!_isFocused)
        {
            yield break;
        }

        TimeSpan remainingTime = SingletonMB<ProgressionManager>.instance.GetTimeBeforeNextDailyMission();

        int dayID = SingletonMB<ProgressionManager>.instance.GetDailyMissionID();

        if (_dayID != dayID)
        {
            _dayID = dayID;
            if (SingletonMB<ProgressionManager>.instance.HasClaimableMissions())
            {
                SingletonMB<ProgressionManager>.instance.ClaimAllMissions();
                SingletonMB<ProgressionManager>.instance.ClaimMissionGlobalReward();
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
        if (!SingletonMB<AdsManager>.instance.ShowRewardedVideo(result =>
        {
            if (result)
            {
                AchievementData[] dailyMissions = SingletonMB<ProgressionManager>.instance.GetCachedDailyMissions();
                SingletonMB<ProgressionManager>.instance.SkipMission((MissionData)dailyMissions[dailyMissionNumber]);
                _missionItems[dailyMissionNumber].Set((LocalizationKey)(-1), 0, 0, true, false, 0);
                Refresh();
            }
        }))
        {
            SingletonMB<AdsManager>.instance.ShowVideoErrorPopup();
        }
    }

    protected virtual void OnSkipSoftlaunch()
    {
    }

    protected virtual void Refresh()
    {
        int missionCompleted = 0;
        SingletonMB<ProgressionManager>.instance.CheckMissionDay();
        AchievementData[] _missionAchievementDatas = SingletonMB<ProgressionManager>.instance.GetCachedDailyMissions();

        for (int i = 0; i < _missionItems.Length; i++)
        {
            MissionData data = (MissionData)_missionAchievementDatas[i];

            LocalizationKey description = data.Description;
            int progression = SingletonMB<ProgressionManager>.instance.GetMissionProgression(data);
            int objective = SingletonMB<ProgressionManager>.instance.GetMissionObjective(data);
            bool isClaimed = SingletonMB<ProgressionManager>.instance.GetMissionClaimed(data);
            bool isSkippable = data.Skippable;
            int degreeReward = SingletonMB<ProgressionManager>.instance.GetMissionReward(data);
            
            _missionItems[i].Set(description, progression, objective, isClaimed, isSkippable, degreeReward);

            if (isClaimed)
                missionCompleted++;
        }

        int bonusReward = SingletonMB<ProgressionManager>.instance.GetGlobalMissionReward().CurrencyReward;
        bool isGlobalClaimed = SingletonMB<ProgressionManager>.instance.GetMissionGlobalClaim();

        _bonusMission.Set(missionCompleted, _missionItems.Length, isGlobalClaimed, bonusReward);
    }

    private void OnClaimButton()
    {
        if (!SingletonMB<ProgressionManager>.instance.HasClaimableMissions())
        {
            return;
        }

        if (!SingletonMB<ProgressionManager>.instance.ClaimAllMissions())
        {
            SingletonMB<ProgressionManager>.instance.ClaimMissionGlobalReward();
        }

        Refresh();

        CheckIfAllMissionCompleted();
    }

    private void OnNewMissionsButton()
    {
        if (!SingletonMB<AdsManager>.instance.ShowRewardedVideo(result =>
        {
            if (result)
            {
                SingletonMB<ProgressionManager>.instance.IncrementMissionDayOffset();
                Refresh();
                CheckIfAllMissionCompleted();
            }
        }))
        {
            SingletonMB<AdsManager>.instance.ShowVideoErrorPopup();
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
        MainProcess.onModeChanged -= OnModeChanged;
    }
    #endregion
}
