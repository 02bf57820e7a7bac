/*
 * Mission page that feeds claims and skin unlocks into SGAchievements, and turns the "UnlockGuns"
 * mission on or off depending on how many locked guns remain. Its Refresh fills the daily mission
 * rows, the bonus row and the claim button state from ProgressionManager. Event handlers are
 * attached in OnInitialize and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGMissionPage : MissionPage
{

    /// <summary>
    /// Refresh uses it to dim and disable the claim button.
    /// </summary>
    CanvasGroup _claimBtnCanvas; 

    [SerializeField]private Image _globalRewardCoinImg;

    void OnMissionClaimed(AchievementData mission)
    {
        SGAchievements.Increment(SGAchievements.AchievementType.DoMissions, 1);
    }

    void OnGlobalMissionClaimed(GlobalMissionReward globalMissionReward)
    {
        SGAchievements.Increment(SGAchievements.AchievementType.DoMissions, 1);
    }

    protected override void OnInitialize()
    {
        // Runs before base initialisation, so the UnlockGuns enable state is already set when it
        // executes.
        CheckUnlockedSkinsNumber();
        ProgressionManager.onMissionClaimed += OnMissionClaimed;
        ProgressionManager.onGlobalMissionClaimed += OnGlobalMissionClaimed;
        SkinManager.onSkinUnlocked += OnSkinUnlocked;
        base.OnInitialize();
        if(_claimButton != null)
        {
            _claimBtnCanvas = _claimButton.GetComponent<CanvasGroup>();
        }
        
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ProgressionManager.onMissionClaimed -= OnMissionClaimed;
        ProgressionManager.onGlobalMissionClaimed -= OnGlobalMissionClaimed;
        SkinManager.onSkinUnlocked -= OnSkinUnlocked;
    }
    
    void OnSkinUnlocked(SkinData unlockedSkin, bool isGacha)
    {
        SGAchievements.Increment(SGAchievements.AchievementType.UnlockSkin, 1);
    }
    protected override void OnFocused()
    {
        base.OnFocused();
        CheckUnlockedSkinsNumber();
    }

    /// <summary>
    /// Skins still needed are the objective at the current mission level minus progress. If the
    /// objective is 10 and progress is 4, 6 are needed. With only 5 locked "Default" skins the
    /// mission is disabled; with 6 or more it is enabled.
    /// </summary>
    void CheckUnlockedSkinsNumber()
    {
        AchievementData achievement = ProgressionManager.instance.GetMission("UnlockGuns");
        int achievementLevel = ProgressionManager.instance.GetMissionLevel(achievement);

        int skinsLeftToUnlock = achievement.Levels[achievementLevel].Objective - ProgressionManager.instance.GetMissionProgression(achievement);
        if (SkinManager.instance.GetLockedSkinsCount("Default") < skinsLeftToUnlock)
        {
            ProgressionManager.instance.SetMissionEnable("UnlockGuns", false);
        }
        else
        {
            ProgressionManager.instance.SetMissionEnable("UnlockGuns", true);
        }
    }
    protected override void Refresh()
    {
        int missionClaimedCount = 0;
        // Called before reading the cached missions so the daily list is current.
        ProgressionManager.instance.CheckMissionDay();
        AchievementData[] missions = ProgressionManager.instance.GetCachedDailyMissions();
        // Indexes missions by row, so the cached array needs at least as many entries as there are
        // rows.
        for (int i = 0; i < _missionItems.Length; i++)
        {
            MissionData mission = (MissionData)missions[i];
            LocalizationKey desription = mission.Description;
            int progression = ProgressionManager.instance.GetMissionProgression(mission);
            int objective = ProgressionManager.instance.GetMissionObjective(mission);
            bool claimed = ProgressionManager.instance.GetMissionClaimed(mission);
            bool skippable = mission.Skippable; 
            int xpAmount = ProgressionManager.instance.GetMissionReward(mission);
            _missionItems[i].Set(desription, progression, objective, claimed, skippable, xpAmount);
            if (claimed)
            {
                missionClaimedCount++;
            }
        }
        int globalReward = ProgressionManager.instance.GetGlobalMissionReward().XpReward;
        bool globalClaimed= ProgressionManager.instance.GetMissionGlobalClaim();
        // Bonus row gets the claimed count out of the total row count.
        _bonusMission.Set(missionClaimedCount, _missionItems.Length,globalClaimed, globalReward);

        // Full opacity and clickable when something is claimable, otherwise half opacity and not
        // clickable.
        if(ProgressionManager.instance.HasClaimableMissions())
        {
            _claimBtnCanvas.interactable = true;
            _claimBtnCanvas.alpha = 1;
        }
        else
        {
            _claimBtnCanvas.alpha = 0.5f;
            _claimBtnCanvas.interactable = false;
        }
    }

    /// <summary>
    /// World position of the coin icon in the row showing this daily mission.
    /// </summary>
    public Vector3 GetMissionPosition(AchievementData mission)
    {
        int index = ProgressionManager.instance.GetDailyMissionIndex(mission);
        return _missionItems[index].GetCoinIconPosition();
    }

    public Vector3 GetGlobalRewardCoinPosition()
    {
        return _globalRewardCoinImg.transform.position;
    }

    protected override void OnSkipSoftlaunch()
    {
        GameObject.FindObjectOfType<PageView>().Focus("HomePage");
    }

    protected override void OnModeChanged(Mode newMode, Mode previousMode)
    {
        // Going from mode 1 to mode 4 opens the page view on this page.
        if (newMode.id == 4 && previousMode.id == 1)
        {
            pageView.SetPageOnNextOpen(id);
            pageView.Open();
        }
    }
}
