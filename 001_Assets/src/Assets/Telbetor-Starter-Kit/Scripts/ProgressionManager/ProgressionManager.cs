/*
 * Tracks a player's daily missions, achievements and XP level. Mission and achievement state lives
 * in one serializable struct stored as JSON in PlayerPrefs, while XP, the first and second day
 * flags and a debug counter sit in their own PlayerPrefs keys. Each day is numbered by the whole
 * days elapsed since a fixed origin instant. Its MissionsPerDay missions come from a deterministic
 * hash of that day number, the slot and a per-slot offset, so a past day's set can be rebuilt
 * instead of stored. Init loads or creates the data, repairs it against the configured assets and
 * builds today's set. IncrementMission and ApplyMissionScore first roll the state over through
 * CheckMissionDay when the day number has changed. All claims pay out through
 * ApplyProgressionReward, which adds currency and XP, raises level-up events and unlocks level
 * skins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Public mission and achievement members read _inGameData and the lookups built in Init
    /// without checking IsInitialized; only ApplyMissionScore and SaveJSON look at that flag, so
    /// other calls made after a failed Init work on empty state.
    /// </summary>
    public sealed class ProgressionManager : SingletonMB<ProgressionManager>
    {
        [Header("Daily Missions")]
        public int                  MissionsPerDay = 3;
        public                      ProgressionData Data;
        /// <summary>
        /// Day numbers count whole days from this instant, so its time of day is the clock time at
        /// which GetDailyMissionID moves to the next number.
        /// </summary>
        [SerializeField] private    DateTime _originDateTime = new DateTime(2000, 1, 1, 15, 0, 0, DateTimeKind.Utc);
        
        
            //Gamedata
        private                     GameData _inGameData;
        /// <summary>
        /// Per-slot flag set by ResetMissionsProgression when the slot's mission was left unclaimed
        /// and must carry over, so GetDailyMissions rebuilds it without the distinctness checks.
        /// </summary>
        private                     bool[] _isOldMissionSet;
        /// <summary>
        /// Indexes into Data.Missions of missions the next generation must avoid; -1 marks an empty
        /// entry and never matches a real index.
        /// </summary>
        private                     int[] _previousMissionIndex;
        /// <summary>
        /// Name-to-asset lookup for missions, filled in Init; string overloads go through it and
        /// log a warning for unknown names, except SetMissionProgression(string), which indexes it
        /// directly.
        /// </summary>
        private                     Dictionary<string, AchievementData> _missionDictionary;
        /// <summary>
        /// PlayerPrefs flags that step the player through a first day (fixed first-day missions), a
        /// second day (which avoids those missions) and then normal generation; CheckDayKeys
        /// advances them.
        /// </summary>
        private const               string isFirstDayKey = "isFirstDayKey";
        private const               string isSecondDayKey = "isSecondDayKey";
        
        
        //events
        public static 
            event Action<AchievementData> onMissionIncremented;
        
        public static 
            event Action<AchievementData> onMissionClaimed;

        public static
            event Action<GlobalMissionReward> onGlobalMissionClaimed;

        public static
            event Action<AchievementData> onMissionSkipped;

        public static
            event Action onGameEnded;

        public static
            event Action onDayChanged;

        
        /// <summary>
        /// Name-to-asset lookup for achievements; its string overloads index it directly, so an
        /// unknown name throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, AchievementData> _achievementDictionary;

        public static
            event Action<AchievementData, int> onAchievementLevelPassed;

        public static
            event Action onAchievementsClaimed;

        public static
            event Action onAchievementSkipped;

        public static
            event Action<int> onPlayerLevelUp;

        public static
            event Action<int> onXpIncremented;

        public static
            event Action<SkinData> onXPSkinUnlocked;

        /// <summary>
        /// Set only at the end of a complete Init; SaveJSON uses it to decide whether it must load
        /// or create data before writing.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Root of the saved JSON. Because _inGameData is a field of this struct type, writes such
        /// as _inGameData.MissionDay = x change the stored value in place; copying it to a local
        /// first would change only the copy.
        /// </summary>
        [Serializable]
        private struct GameData
        {
            /// <summary>
            /// Day number the current mission set belongs to; CheckMissionDay compares it with
            /// GetDailyMissionID to detect a new day.
            /// </summary>
            public int          MissionDay;
            /// <summary>
            /// Per-slot value subtracted from the hash seed; generation retries decrement it and
            /// carry-overs increment it, and it is saved so the same set can be rebuilt later.
            /// </summary>
            public int[]        MissionGenerationOffset;
            /// <summary>
            /// Whole days added to DateTime.Now before computing day numbers; raised by
            /// IncrementMissionDayOffset and saved with the rest.
            /// </summary>
            public int          MissionDayOffset;
            /// <summary>
            /// Cached set for the current day, written by GetDailyMissions when it builds today's
            /// set and by the first-day branch.
            /// </summary>
            public AchievementData[] DailyMissions;
            public MissionDictionary MissionsDictionary;
            public bool GlobalMissionClaimed;
            /// <summary>
            /// Count of global rewards claimed so far; the Loop reward type uses it to pick the
            /// next entry.
            /// </summary>
            public int GlobalClaimCount;
            public AchievementDictionary AchievementsDictionary;

            /// <summary>
            /// Builds fresh state with one Mission entry per configured mission and one Achievement
            /// entry per configured achievement, keyed by Name.
            /// </summary>
            public GameData(AchievementData[] missions, int nbrDailyMissions, AchievementData[] achievements)
            {
                MissionDay = 0;
                MissionGenerationOffset = new int[nbrDailyMissions];
                MissionDayOffset = 0;
                // Slots stay null until GetDailyMissions fills them.
                DailyMissions = new AchievementData[nbrDailyMissions];
                MissionsDictionary = new MissionDictionary();
                for (int i = 0; i < missions.Length; i++)
                {
                    MissionsDictionary.Add(missions[i].Name, new Mission());
                }
                GlobalMissionClaimed = false;
                GlobalClaimCount = 0;
                AchievementsDictionary = new AchievementDictionary();
                for (int i = 0; i < achievements.Length; i++)
                {
                    // Claimed and Skipped arrays are sized to the achievement's level count so
                    // they index in step with achievement.Levels.
                    AchievementsDictionary.Add(achievements[i].Name, new Achievement(achievements[i].Levels.Length));
                }
            }

            [Serializable]
            public class MissionDictionary : SerializableDictionary<string, Mission>
            {
            }

            [Serializable]
            public class AchievementDictionary : SerializableDictionary<string, Achievement>
            {
            }

            /// <summary>
            /// Saved state for one mission asset, whether or not it is in today's set. Level
            /// indexes the asset's Levels and wraps to 0 after the last one at rollover;
            /// Progression counts toward that level's Objective.
            /// </summary>
            [Serializable]
            public class Mission
            {
                public bool Claimed;
                public int Level;
                public int Progression;

                public Mission()
                {
                    Claimed = false;
                    Level = 0;
                    Progression = 0;
                }
            }

            /// <summary>
            /// One Progression value is shared by all levels; level i counts as reached once
            /// Progression is at least Levels[i].Objective.
            /// </summary>
            [Serializable]
            public class Achievement
            {
                public int Progression;
                public Claimed Claimed;
                public Skipped Skipped;
             
                public Achievement(int nbrLevels)
                {
                    Progression = 0;
                    Claimed = new Claimed(nbrLevels);
                    Skipped = new Skipped(nbrLevels);
                }
            }

            /// <summary>
            /// A true entry makes that level claimable by ClaimAchievement whatever the
            /// progression.
            /// </summary>
            [Serializable]
            public class Skipped
            {
                public bool[] Levels;

                public Skipped(int nbrLevels)
                {
                    Levels = new bool[nbrLevels];
                }
            }
            
            /// <summary>
            /// A true entry means the level's reward has been paid and its level-passed event will
            /// not fire again.
            /// </summary>
            [Serializable]
            public class Claimed
            {
                public bool[] Levels;

                public Claimed(int nbrLevels)
                {
                    Levels = new bool[nbrLevels];
                }
            }
        }
       
        /// <summary>
        /// With these attributes, calls to this method are compiled out unless DEVELOPMENT_BUILD or
        /// UNITY_EDITOR is defined. The counter is stored in PlayerPrefs and starts at 1 on first
        /// use.
        /// </summary>
        [System.Diagnostics.Conditional ("DEVELOPMENT_BUILD")]
        [System.Diagnostics.Conditional ("UNITY_EDITOR")]
        public void Debug_IncrementDebugOffset()
        {
            if (!PlayerPrefs.HasKey(debugOffsetKey))
            {
                PlayerPrefs.SetInt(debugOffsetKey, 1);
            }
            else
            {
                int savedOffset = PlayerPrefs.GetInt(debugOffsetKey);
                PlayerPrefs.SetInt(debugOffsetKey, savedOffset + 1);
            }
        }

        /// <summary>
        /// Returns 0 when the counter was never set; this method has no Conditional attribute, so
        /// it exists in every build.
        /// </summary>
        public int GetDebugOffset()
        {
            return PlayerPrefs.GetInt(debugOffsetKey, 0);
        }
        
        [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public void Debug_IncrementXp(int amount)
        {
            // Routes through ApplyProgressionReward so level-ups, per-level currency and skin
            // unlocks happen as for earned XP; CurrencyReward keeps its default.
            ProgressionReward reward = new ProgressionReward {
                XpReward = amount};
            ApplyProgressionReward(reward);
        }

        /// <summary>
        /// Runs Init once when the singleton wakes, so the manager is ready before other scripts'
        /// Start calls.
        /// </summary>
        protected override void OnAwake()
        {
            Init();
        }

        /// <summary>
        /// Order matters here. Saved or fresh data must exist and be repaired before the slot
        /// arrays and name lookups are built. Those lookups must exist before today's set is
        /// generated, and the rollover check needs all of them.
        /// </summary>
        private void Init()
        {
            //Data == null ?
            if (Data == null)
            {
                // Returns with IsInitialized still false; ApplyMissionScore then does nothing, and
                // SaveJSON would try to load or build data on its own.
                Debug.LogWarning(
                    "No Progression Data set on ProgressionManager. Unable to initialize Achievements and Missions.");
                return;
            }

            //Not enough missions ?
            if (Data.Missions.Length < MissionsPerDay)
            {
                // Init stops here because the generation loop needs at least one distinct mission
                // per slot.
                Debug.LogWarning("Not enough missions in Progression Data. Need " + MissionsPerDay.ToString());
                return;
            }

            //GameData
            bool loadJSON = ImportJSON();
            if (loadJSON == false)
            {
                // No save yet, so fresh state is built and stamped with today's day number, so
                // CheckMissionDay sees no change and skips a rollover; the first-day flag then
                // selects first-day missions.
                _inGameData = new GameData(Data.Missions, MissionsPerDay, Data.Achievements);
                _inGameData.MissionDay = GetDailyMissionID();
                PlayerPrefs.SetInt(isFirstDayKey, 1);
            }

            // Repairs loaded data whose shape no longer matches the configuration, such as a
            // changed MissionsPerDay, new missions or achievements, or changed level counts.
            CheckJSON();
            _isOldMissionSet = new bool[MissionsPerDay];
            _previousMissionIndex = new int[MissionsPerDay];
            for (int i = 0; i < MissionsPerDay; i++)
            {
                _previousMissionIndex[i] = -1;
            }

            _missionDictionary = new Dictionary<string, AchievementData>(Data.Missions.Length);
            _achievementDictionary = new Dictionary<string, AchievementData>();
            for (int i = 0; i < Data.Missions.Length; i++)
            {
                // Assignment rather than Add, so with duplicate names the later asset wins the
                // lookup.
                _missionDictionary[Data.Missions[i].Name] = Data.Missions[i];
            }

            for (int i = 0; i < Data.Achievements.Length; i++)
            {
                _achievementDictionary[Data.Achievements[i].Name] = Data.Achievements[i];
            }

            // Builds and caches today's set from the stored offsets; if the saved day number is
            // older, CheckMissionDay then rolls the state over and rebuilds it.
            GetDailyMissions();
            CheckMissionDay();
            IsInitialized = true;
        }

            #region MISSIONS
            
            //APPLICATION
            private void OnApplicationQuit()
            {
                // Scores are applied before saving so the clamped and reset progress is what gets
                // written.
                ApplyMissionScore();
                ApplyAchievementScore();
                SaveJSON();
            }

            private void OnApplicationPause(bool pause)
            {
                // Only the pause transition saves; resuming writes nothing.
                if (pause)
                {
                    SaveJSON();
                }
            }

            //GAME STATE
            public void GameStarted()
            {
            }

            //Checks progression levels, applies Mission & achievements scores
            public void GameEnded()
            {
                // Mission progress is clamped and reset-on-launch missions are zeroed before
                // listeners of onGameEnded read the state.
                ApplyMissionScore();
                ApplyAchievementScore();
                onGameEnded?.Invoke();
            }

            //In-game
            //Increment mission by its name
            public void IncrementMission(string missionName, int amount)
            {
                // Unknown names are logged and ignored instead of throwing.
                if (!_missionDictionary.ContainsKey(missionName))
                {
                    Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
                    return;
                }

                IncrementMission(_missionDictionary[missionName], amount);
            }

            //Increment mission by ref
            public void IncrementMission(AchievementData mission, int amount)
            {
                // Rolls over first, so progress made after the day has changed counts toward the
                // new set, not the old one.
                CheckMissionDay();
                // Disabled missions and missions outside today's set are ignored silently.
                if (!mission.Enabled) return;
                if (IsDailyMission(mission))
                {
                    int newMissionProgression = _inGameData.MissionsDictionary[mission.Name].Progression;
                    int missionLevel = _inGameData.MissionsDictionary[mission.Name].Level;
                    // Level is assumed to be a valid index into mission.Levels;
                    // ResetMissionsProgression keeps it in range by wrapping.
                    int missionObjective = mission.Levels[missionLevel].Objective;
                    //if claimable or claimed, do not update
                    if (_inGameData.MissionsDictionary[mission.Name].Claimed ||
                        newMissionProgression == missionObjective)
                        return;
                    //else increment
                    newMissionProgression += amount;
                    // The guard above tests for equality, so progress can pass the objective, for
                    // example 8 of 10 plus 5 gives 13; ApplyMissionScore later clamps it back to
                    // 10.
                    _inGameData.MissionsDictionary[mission.Name].Progression = newMissionProgression;
                    //VFX
                    InvokeIncrementMissionEvent(mission);
                }
            }
            
            //Sets progression to 0 if mission is a "reset on launch" one
            public void ResetMissionIfObjectiveNotReached(string missionName)
            {
                if (!_missionDictionary.ContainsKey(missionName))
                {
                    Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
                    return;
                }

                ResetMissionIfObjectiveNotReached(_missionDictionary[missionName]);
            }

            public void ResetMissionIfObjectiveNotReached(AchievementData mission)
            {
                // Works on any mission asset, daily or not, and does not roll over the day first.
                int missionLevel = _inGameData.MissionsDictionary[mission.Name].Level;

                if (_inGameData.MissionsDictionary[mission.Name].Progression < mission.Levels[missionLevel].Objective)
                    _inGameData.MissionsDictionary[mission.Name].Progression = 0;
            }

        //End of Game
        //Min(completedProgress, totalProgress)
        public void ApplyMissionScore()
        {
            // Does nothing before a successful Init; otherwise rolls over first so the clamping
            // acts on the current set.
            if (IsInitialized == false) return;
            CheckMissionDay();
            AchievementData[] missions = _inGameData.DailyMissions;
            for (int i = 0; i < missions.Length; i++)
            {
                int newMissionProgression = _inGameData.MissionsDictionary[missions[i].Name].Progression;
                int missionLevel = _inGameData.MissionsDictionary[missions[i].Name].Level;
                //Adapting progression to new levels
                newMissionProgression = Mathf.Min(missions[i].Levels[missionLevel].Objective, newMissionProgression);

                
                // Example with objective 10: progress 13 is stored as 10; a ResetOnLaunch mission
                // at 7 is stored as 0, while one that is not ResetOnLaunch keeps 7.
                if (missions[i].ResetOnLaunch && newMissionProgression < missions[i].Levels[missionLevel].Objective)
                {
                    _inGameData.MissionsDictionary[missions[i].Name].Progression = 0;
                }
                else
                {
                    _inGameData.MissionsDictionary[missions[i].Name].Progression = newMissionProgression;
                }
            }
        }
        //Game launch
        public void ResetOnLaunchMissions()
        {
            // Same reset rule as ApplyMissionScore, but progress at or above the objective is left
            // unclamped, and the day is not rolled over first.
            AchievementData[] missions = _inGameData.DailyMissions;
            for (int i = 0; i < missions.Length; i++)
            {
                int newMissionProgression = _inGameData.MissionsDictionary[missions[i].Name].Progression;
                int missionLevel = _inGameData.MissionsDictionary[missions[i].Name].Level;
                //Adapting progression to new levels
                newMissionProgression = Mathf.Min(missions[i].Levels[missionLevel].Objective, newMissionProgression);

                if (missions[i].ResetOnLaunch && newMissionProgression < missions[i].Levels[missionLevel].Objective)
                {
                    _inGameData.MissionsDictionary[missions[i].Name].Progression = 0;
                }
            }
        }
        //Checks if any mission is claimable
        public bool HasClaimableMissions()
        {
            // Claimed slots are counted so that, when no single mission is claimable, the global
            // reward can still be reported as available.
            AchievementData[] missions = _inGameData.DailyMissions;
            int missionsClaimedCount = 0;
            for (int i = 0; i < missions.Length; i++)
            {
                if (_inGameData.MissionsDictionary[missions[i].Name].Claimed)
                {
                    missionsClaimedCount++;
                    continue;
                }

                int missionLevel = _inGameData.MissionsDictionary[missions[i].Name].Level;
                int objective = missions[i].Levels[missionLevel].Objective;
                int progression = _inGameData.MissionsDictionary[missions[i].Name].Progression;
                // Returns early, so the claimed count is complete only when no unclaimed mission
                // has reached its objective.
                if (progression >= objective) return true;
            }

            // The global reward counts as claimable once every slot is claimed and it has not yet
            // been taken today.
            if (!_inGameData.GlobalMissionClaimed && missionsClaimedCount == MissionsPerDay)
            {
                return true;
            }

            return false;
        }

        //Get the number of not claimed missions
        public int GetNotClaimedMissionsNumber()
        {
            // Counts only slots of the cached set, so the result ranges from 0 to MissionsPerDay.
            AchievementData[] missions = _inGameData.DailyMissions;
            int missionsNotClaimedCount = 0;
            for (int i = 0; i < missions.Length; i++)
            {
                if (!_inGameData.MissionsDictionary[missions[i].Name].Claimed)
                    missionsNotClaimedCount++;
            }
            return missionsNotClaimedCount;
        }
        //Claim single mission
        public bool ClaimMission(AchievementData mission)
        {
            // Only missions in today's cached set can be claimed; anything else returns false
            // without change.
            if (IsDailyMission(mission))
            {
                bool claimed = _inGameData.MissionsDictionary[mission.Name].Claimed;
                //Already claimed
                if (claimed)
                {
                    return false;
                }

                int missionProgression = _inGameData.MissionsDictionary[mission.Name].Progression;
                int missionLevel = _inGameData.MissionsDictionary[mission.Name].Level;
                //Claimable
                if (missionProgression >= mission.Levels[missionLevel].Objective)
                {
                    // The claimed flag is set before the reward is applied and the event raised,
                    // so listeners already see the mission as claimed.
                    _inGameData.MissionsDictionary[mission.Name].Claimed = true;
                    var reward = new ProgressionReward
                    {
                        CurrencyReward = mission.Levels[missionLevel].Reward,
                        XpReward = mission.Levels[missionLevel].XPReward
                    };
                    ApplyProgressionReward(reward);
                    //VFX
                    InvokeClaimedMissionEvent(mission);
                    return true;
                }

                return false;
            }

            return false;
        }
        //Claim global reward
        public bool ClaimMissionGlobalReward()
        {
            // Returns true only when the reward was paid by this call; a second call on the same
            // day returns false.
            bool hasClaimedReward = false;
            AchievementData[] missions = _inGameData.DailyMissions;
            int missionsClaimedCount = 0;
            for (int i = 0; i < missions.Length; i++)
            {
                if (_inGameData.MissionsDictionary[missions[i].Name].Claimed)
                {
                    missionsClaimedCount++;
                }
            }

            // The reward is computed before GlobalClaimCount is incremented, so the Loop type uses
            // the count of earlier claims: with three entries the first claim uses index 0 and the
            // fifth uses index 1.
            if (missionsClaimedCount >= MissionsPerDay && !_inGameData.GlobalMissionClaimed)
            {
                ProgressionReward reward = GetGlobalMissionReward();
                ApplyProgressionReward(reward);
                _inGameData.GlobalMissionClaimed = true;
                _inGameData.GlobalClaimCount++;
                hasClaimedReward = true;
                InvokeClaimedGlobalMissionEvent(Data.GlobalReward);
            }

            return hasClaimedReward;
        }
        //Claim all missions
        public bool ClaimAllMissions()
        {
            // Claims every unclaimed slot that has reached its objective, paying each through
            // ApplyProgressionReward in slot order; it does not claim the global reward.
            bool hasRewarded = false;
            AchievementData[] missions = _inGameData.DailyMissions;
            int missionsClaimedCount = 0;
            for (int i = 0; i < missions.Length; i++)
            {
                if (_inGameData.MissionsDictionary[missions[i].Name].Claimed)
                {
                    missionsClaimedCount++;
                    continue;
                }

                int missionProgression = _inGameData.MissionsDictionary[missions[i].Name].Progression;
                int missionLevel = _inGameData.MissionsDictionary[missions[i].Name].Level;
                //Forcing Claim
                if (missionProgression >= missions[i].Levels[missionLevel].Objective)
                {
                    hasRewarded = true;
                    missionsClaimedCount++;
                    // Each mission is rewarded on its own, so level-ups can fire between rewards
                    // and an XP reward can span several levels.
                    _inGameData.MissionsDictionary[missions[i].Name].Claimed = true;
                    var reward = new ProgressionReward
                    {
                        CurrencyReward = missions[i].Levels[missionLevel].Reward,
                        XpReward = missions[i].Levels[missionLevel].XPReward
                    };
                    ApplyProgressionReward(reward);
                    //VFX
                    InvokeClaimedMissionEvent(missions[i]);
                }
            }

            return hasRewarded;
        }
        //skip mission
        public bool SkipMission(MissionData mission, Action callback = null)
        {
            // Skipping neither claims nor rewards; it only raises progress to the current level's
            // objective, so a later claim succeeds.
            if (_inGameData.MissionsDictionary[mission.Name].Claimed)
                return false;
            if (!mission.Skippable)
                return false;

            int missionLevel = _inGameData.MissionsDictionary[mission.Name].Level;
            int objective = mission.Levels[missionLevel].Objective;

            // The mission need not be in today's set and need not be enabled for this to take
            // effect.
            _inGameData.MissionsDictionary[mission.Name].Progression = objective;
            
            // The skip event is raised before the optional callback runs.
            InvokeSkippedMissionEvent(mission);
            callback?.Invoke();
            return true;
        }

        //Get global reward depending on type
        public ProgressionReward GetGlobalMissionReward()
        {
            // Picks the global reward according to the configured type; Fixed, Loop and Random
            // read from Data.GlobalReward.Rewards and expect it to have at least one entry.
            ProgressionReward aggregatedReward = new ProgressionReward();
            switch (Data.GlobalReward.RewardType)
            {
                case GlobalMissionRewardType.Additive:
                    int xpreward = 0;
                    int currencyreward = 0;
                    AchievementData[] missions = _inGameData.DailyMissions;
                    for (int i = 0; i < missions.Length; i++)
                    {
                        int missionLevel = _inGameData.MissionsDictionary[missions[i].Name].Level;
                        xpreward += missions[i].Levels[missionLevel].XPReward;
                        currencyreward += missions[i].Levels[missionLevel].Reward;
                    }
                    // Totals are scaled and rounded up: currency rewards 10, 20 and 25 with
                    // multiplier 1.5 give 55 × 1.5 = 82.5, stored as 83.
                    currencyreward = (int)Mathf.Ceil(currencyreward * Data.GlobalReward.Multiplier);
                    xpreward = (int)Mathf.Ceil(xpreward * Data.GlobalReward.Multiplier);
                    aggregatedReward.CurrencyReward = currencyreward;
                    aggregatedReward.XpReward = xpreward;
                    break;
                case GlobalMissionRewardType.Fixed:
                    aggregatedReward = Data.GlobalReward.Rewards[0];
                    break;
                case GlobalMissionRewardType.Loop:
                    int globalClaims = _inGameData.GlobalClaimCount;
                    // Cycles through the list: with three entries, claim counts 0, 1, 2, 3 map to
                    // indexes 0, 1, 2, 0.
                    int index = globalClaims%(Data.GlobalReward.Rewards.Length);
                    aggregatedReward = Data.GlobalReward.Rewards[index];
                    break;
                case GlobalMissionRewardType.Random:
                    // The integer overload of Random.Range excludes its upper bound, so every
                    // index in the list can be chosen.
                    int randomIndex = Random.Range(0, Data.GlobalReward.Rewards.Length);
                    aggregatedReward = Data.GlobalReward.Rewards[randomIndex];
                    break;
                default:
                    aggregatedReward.CurrencyReward = 0;
                    aggregatedReward.XpReward = 0;
                    break;
            }

            return aggregatedReward;
        }
        #region Daily Missions
        //Destroy & Generate daily missions
        public int GetDailyMissionID()
        {
            // Day number is the whole days between the origin and the shifted clock: 3.5 days
            // after the origin, TotalDays is -3.5, the cast truncates to -3 and Abs gives 3.
            DateTime currentDateTime = DateTime.Now.AddDays(_inGameData.MissionDayOffset);

            return Mathf.Abs((int)(_originDateTime - currentDateTime).TotalDays);
        }
        //Remaining time
        public TimeSpan GetTimeBeforeNextDailyMission()
        {
            // With the clock 3.5 days past the origin, the day number is 3, the next change is at
            // origin plus 4 days, and the result is 12 hours.
            DateTime currentDateTime = DateTime.Now.AddDays(_inGameData.MissionDayOffset);
            int dailyMissionID = GetDailyMissionID();
            return _originDateTime.AddDays(dailyMissionID + 1).Subtract(currentDateTime);
        }
        //DailyMission checker
        public bool IsDailyMission(string missionName)
        {
            // Unknown names log a warning and count as not daily.
            if (!_missionDictionary.ContainsKey(missionName))
            {
                Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
                return false;
            }

            return IsDailyMission(_missionDictionary[missionName]);
        }

        public bool IsDailyMission(AchievementData mission)
        {
            // Membership is tested with Array.IndexOf on the cached set, which compares asset
            // references through Equals rather than by name.
            return Array.IndexOf(_inGameData.DailyMissions, mission) >= 0;
        }
        /// <summary>
        /// Shifts the clock used for day numbers one day forward; the next CheckMissionDay sees a
        /// new day number and rolls the missions over.
        /// </summary>
        public void IncrementMissionDayOffset()
        {
            _inGameData.MissionDayOffset++;
        }

        private void InvokeIncrementMissionEvent(AchievementData mission)
        {
            onMissionIncremented?.Invoke(mission);
        }

        private void InvokeClaimedMissionEvent(AchievementData mission)
        {
            onMissionClaimed?.Invoke(mission);
        }

        private void InvokeClaimedGlobalMissionEvent(GlobalMissionReward missionReward)
        {
            onGlobalMissionClaimed?.Invoke(missionReward);
        }

        private void InvokeSkippedMissionEvent(AchievementData mission)
        {
            onMissionSkipped?.Invoke(mission);
        }

        /// <summary>
        /// Takes the first MissionsPerDay missions flagged FirstDayMission, in the order of
        /// Data.Missions.
        /// </summary>
        private AchievementData[] GetFirstDayMissions()
        {
            AchievementData[] firstDayMissions = new AchievementData[MissionsPerDay];
            int index = 0;
            for (int i = 0; i < Data.Missions.Length; i++)
            {
                if (Data.Missions[i].FirstDayMission)
                {
                    firstDayMissions[index] = Data.Missions[i];
                    index++;
                }

                // Stops scanning once all slots are filled, so extra flagged missions are ignored.
                if (index >= MissionsPerDay) break;
            }

            // With too few flagged missions all slots are refilled by the hash, using seed 5000 ×
            // slot minus that slot's offset, which skips the Enabled and distinctness checks.
            if (index < MissionsPerDay)
            {
                Debug.LogError("Not enough first day missions !");
                for (int i = 0; i < MissionsPerDay; i++)
                {
                    int id = FakeRandom(Mathf.Abs(5000 * i - _inGameData.MissionGenerationOffset[i]))%Data.Missions.Length;
                    firstDayMissions[i] = Data.Missions[id];
                }
            }

            return firstDayMissions;
        }
        //Used for first day missions in particulary
        private AchievementData[] GetDailyMissions(int day)
        {
            // Builds the set for a given day number. The first-day branch and the second-day
            // exclusions are applied first, then carried-over slots, then distinct, enabled and
            // not-recent missions for the remaining slots.
            int[] ids = new int[MissionsPerDay];
            //First day missions save / display
            //First Day
            //2nd Day
            //3rd Day and beyond
            if (day == _inGameData.MissionDay && PlayerPrefs.HasKey(isFirstDayKey) && PlayerPrefs.GetInt(isFirstDayKey, 0) == 1)
            {
                // On the first day, for the stored day number, the first-day set is cached and
                // returned without hashing.
                AchievementData[] firstDayMissions = GetFirstDayMissions();
                _inGameData.DailyMissions = firstDayMissions;
                return firstDayMissions;
            }

            if (PlayerPrefs.HasKey(isSecondDayKey) && PlayerPrefs.GetInt(isSecondDayKey, 0) == 1)
            {
                // On the second day the first-day missions go into _previousMissionIndex,
                // replacing what CheckMissionDay stored, so today's new slots avoid repeating
                // them.
                AchievementData[] firstDayMissions = GetFirstDayMissions();
                for (int i = 0; i < MissionsPerDay; i++)
                {
                    _previousMissionIndex[i] =
                        Array.IndexOf(Data.Missions, firstDayMissions[i]);
                }
            }

            for (int i = 0; i < MissionsPerDay; i++)
            {
                ids[i] = -1;
                // A carried-over slot rebuilds its old mission. ResetMissionsProgression raised
                // the offset by 1 and the day number rose by 1, so the seed does not change.
                // Example: day 10 with offset 0 gives seed 10 + 5000 × slot; day 11 with offset 1
                // gives the same seed, when the new day directly follows the stored one.
                if (_isOldMissionSet[i])
                {
                    int id = FakeRandom(Mathf.Abs(day + 5000 * i - _inGameData.MissionGenerationOffset[i]))% Data.Missions.Length;
                    ids[i] = id;
                }
            }

            // A single attempt counter shared by all slots, so the 1000-attempt cap covers the
            // whole set rather than each slot.
            int infiniteLoopController = 0;
            for (int i = 0; i < MissionsPerDay; i++)
            {
                while (ids[i] < 0)
                {
                    // Example for day 12, slot 1, offset 0: seed 12 + 5000 − 0 = 5012, hashed by
                    // FakeRandom and reduced modulo the mission count to a valid index.
                    int id = FakeRandom(Mathf.Abs(day + 5000 * i - _inGameData.MissionGenerationOffset[i])) %
                             Data.Missions.Length;
                    // A candidate is accepted only if no earlier slot holds it, it was not in the
                    // avoided list, and it is enabled; ids still holds -1 for unfilled slots,
                    // which never matches.
                    if (Array.IndexOf(ids, id) < 0 && Array.IndexOf(_previousMissionIndex, id) < 0 &&
                        Data.Missions[id].Enabled)
                    {
                        ids[i] = id;
                    }
                    else
                    {
                        // Rejection lowers this slot's offset, which changes the seed for the next
                        // try; the change is saved, so rebuilding the same day later gives the
                        // same choice at once.
                        _inGameData.MissionGenerationOffset[i]--;
                    }

                    infiniteLoopController++;
                    if (infiniteLoopController > 1000)
                    {
                        Debug.LogError("Infinite loop in progression manager : not enough missions defined");
                        // Past the cap the last candidate is kept even if it repeats or is
                        // disabled, so the set is always filled.
                        ids[i] = id;
                        break;
                    }
                }
            }

            AchievementData[] dailyMissions = new AchievementData[MissionsPerDay];
            for (int i = 0; i < MissionsPerDay; i++)
            {
                dailyMissions[i] = Data.Missions[ids[i]];
            }

            // Only today's set is cached; rebuilding a past day for comparison leaves
            // DailyMissions untouched.
            if (day == GetDailyMissionID())
            {
                _inGameData.DailyMissions = dailyMissions;
            }
           
            return dailyMissions;
        }

        //in Game start (startfrom0)
        public void CheckMissionDay()
        {
            // Compares the stored day number with the clock and does nothing when they match.
            int displayedDay = GetDailyMissionID();
            if (_inGameData.MissionDay != displayedDay)
            {
                // Must run before MissionDay changes, because it and the next line rebuild the
                // previous day's set from the stored day number and offsets.
                ResetMissionsProgression();
                //Store generation for previous missions
                AchievementData[] previousMissions = GetDailyMissions(_inGameData.MissionDay);
                for (int i = 0; i < MissionsPerDay; i++)
                {
                    // The previous day's missions are recorded so that new slots for today avoid
                    // them; carried-over slots bypass this check.
                    _previousMissionIndex[i] = Array.IndexOf(Data.Missions, previousMissions[i]);
                }

                _inGameData.MissionDay = displayedDay;
                // Day flags advance only on a real day change, so the first-day set lasts exactly
                // one day number.
                CheckDayKeys();
                // Generates and caches the new set before onDayChanged, so listeners read the new
                // missions.
                GetDailyMissions();
                if (onDayChanged != null) onDayChanged();
            }
        }

        /// <summary>
        /// Applies the end-of-day rules to the previous day's set. A claimed slot resets its
        /// progress, moves to the next level and gets a new mission. An unclaimed slot either
        /// carries over or, when DoMissionsOverride is set, is cleared and replaced.
        /// </summary>
        private void ResetMissionsProgression()
        {
            AchievementData[] missions = GetDailyMissions(_inGameData.MissionDay);
            
            //Unclaimed ? generate new mission
            for (int i = 0; i < MissionsPerDay; i++)
            {
                _isOldMissionSet[i] = false;
                if (_inGameData.MissionsDictionary[missions[i].Name].Claimed)
                {
                    _inGameData.MissionsDictionary[missions[i].Name].Progression = 0;
                    int missionLevel = _inGameData.MissionsDictionary[missions[i].Name].Level;
                    // Levels cycle: a mission with 3 levels goes 0, 1, 2 and then back to 0.
                    if (missionLevel < missions[i].Levels.Length - 1)
                        _inGameData.MissionsDictionary[missions[i].Name].Level = missionLevel + 1;
                    else
                        _inGameData.MissionsDictionary[missions[i].Name].Level = 0;
                    //rewarded level managment
                    _inGameData.MissionsDictionary[missions[i].Name].Claimed = false;
                }
                //not claimed
                else
                {
                    if (!Data.DoMissionsOverride)
                    {
                        // Marks the slot to keep its mission, and raises the offset by 1 so the
                        // seed stays the same after the day number rises by 1.
                        _isOldMissionSet[i] = true;
                        _inGameData.MissionGenerationOffset[i]++;
                    }
                    else
                    {
                        // With override on, the unclaimed mission's progress is dropped and the
                        // slot gets a new mission, since _isOldMissionSet stays false.
                        _inGameData.MissionsDictionary[missions[i].Name].Progression = 0;
                        _inGameData.MissionsDictionary[missions[i].Name].Claimed = false;
                    }
                }
            }
            // The global reward becomes available again for the new set.
            _inGameData.GlobalMissionClaimed = false;
        }
        
        /// <summary>
        /// Steps the flags: first day set, then second day set, then cleared to 0; with neither
        /// flag set it does nothing.
        /// </summary>
        private void CheckDayKeys()
        {
            if (PlayerPrefs.GetInt(isFirstDayKey, 0) == 1)
            {
                PlayerPrefs.SetInt(isFirstDayKey, 0);
                PlayerPrefs.SetInt(isSecondDayKey, 1);
            }
            else if (PlayerPrefs.HasKey(isSecondDayKey))
            {
                PlayerPrefs.SetInt(isSecondDayKey, 0);
            }
        }
        public bool GetMissionClaimed(AchievementData mission)
        {
            return _inGameData.MissionsDictionary[mission.Name].Claimed;
        }

        /// <summary>
        /// Reward of the mission's current level; the getters below likewise read the saved level
        /// and progress by asset name.
        /// </summary>
        public int GetMissionReward(AchievementData mission)
        {
            int missionLevel = _inGameData.MissionsDictionary[mission.Name].Level;
            return mission.Levels[missionLevel].Reward;
        }

        public int GetMissionLevel(AchievementData mission)
        {
            return _inGameData.MissionsDictionary[mission.Name].Level;
        }

        public int GetMissionProgression(AchievementData mission)
        {
            return _inGameData.MissionsDictionary[mission.Name].Progression;
        }
        //set
        public void SetMissionProgression(string mission, int progression)
        {
            // Unlike the other string overloads, this one indexes the lookup directly, so an
            // unknown name throws KeyNotFoundException.
            SetMissionProgression(_missionDictionary[mission], progression);
        }

        public void SetMissionProgression(AchievementData mission, int progression)
        {
            // Unlike IncrementMission this can lower progress, and the value is capped at the
            // objective: setting 15 against objective 10 stores 10.
            if (IsDailyMission(mission))
            {
                int newMissionProgression = _inGameData.MissionsDictionary[mission.Name].Progression;
                int missionLevel = _inGameData.MissionsDictionary[mission.Name].Level;
                // Same guard as IncrementMission: a claimed mission, or one sitting exactly at its
                // objective, is left as it is.
                int missionObjective = mission.Levels[missionLevel].Objective;
                //if claimable or claimed, do not update
                if (_inGameData.MissionsDictionary[mission.Name].Claimed ||
                    newMissionProgression == missionObjective)
                    return;
                //else increment
                _inGameData.MissionsDictionary[mission.Name].Progression = Mathf.Min(progression, missionObjective);
                
                //VFX
                InvokeIncrementMissionEvent(mission);
            }
        }
        
        /// <summary>
        /// Returns the slot position in today's cached set, or -1 when the mission is not in it or
        /// the set has never been allocated.
        /// </summary>
        public int GetDailyMissionIndex(AchievementData mission)
        {
            if (_inGameData.DailyMissions == null)
            {
                Debug.LogError("Daily missions not initialized");
                return -1;
            }
            return Array.IndexOf(_inGameData.DailyMissions, mission);
        }
        public bool GetMissionGlobalClaim()
        {
            return _inGameData.GlobalMissionClaimed;
        }
        /// <summary>
        /// Regenerates today's set rather than reading the cache, which can change and save
        /// per-slot offsets through the retry loop.
        /// </summary>
        public AchievementData[] GetDailyMissions()
        {
            return GetDailyMissions(GetDailyMissionID());
        }
        /// <summary>
        /// Returns the stored set without regenerating; slots can still be null if no set has been
        /// generated yet.
        /// </summary>
        public AchievementData[] GetCachedDailyMissions()
        {
            return _inGameData.DailyMissions;
        }
        
        public int GetMissionObjective(AchievementData mission)
        {
            int level = _inGameData.MissionsDictionary[mission.Name].Level;
            return mission.Levels[level].Objective;
        }

        public AchievementData GetMission(string missionName)
        {
            if (!_missionDictionary.ContainsKey(missionName))
            {
                Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
                return null;
            }
            return _missionDictionary[missionName];
        }
        public void SetMissionEnable(string missionName, bool enable)
        {
            if (!_missionDictionary.ContainsKey(missionName))
            {
                Debug.LogWarning("Daily Mission \"" + missionName + "\" does not exist");
                return;
            }
            // Changes the Enabled field on the shared mission asset itself, not on saved state.
            _missionDictionary[missionName].Enabled = enable;
            if (IsDailyMission(missionName) && !enable)
            {
                // Disabling a mission in today's set rebuilds the set; the retry loop rejects
                // disabled missions for slots that are not carried over.
                GetDailyMissions();
            }
        }
        #endregion
            
    #endregion
            
            #region Achievements
            //Achievements at the End of Game
        public void ApplyAchievementScore()
        {
        }
        
            //Achievements in game
        public void SetAchievementProgression(string name, int progression)
        {
            // Indexes the lookup directly, so an unknown name throws KeyNotFoundException.
            SetAchievementProgression(_achievementDictionary[name], progression);
        }

        void SetAchievementProgression(AchievementData achievement, int progression)
        {
            int lastProgression = _inGameData.AchievementsDictionary[achievement.Name].Progression;
            // Progress only moves forward: a value below the stored one is ignored.
            if (lastProgression > progression) return;
            _inGameData.AchievementsDictionary[achievement.Name].Progression = progression;
            // Raises the level-passed event for every unclaimed level crossed by this update. With
            // objectives 5, 10 and 20, going from 4 to 12 fires for 5 and 10, not 20.
            for (int i = 0; i < achievement.Levels.Length; i++)
            {
                //Checking if this achievement has not been achieved already, but achieved now
                if (!_inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[i] &&
                    lastProgression < achievement.Levels[i].Objective &&
                    _inGameData.AchievementsDictionary[achievement.Name].Progression >=
                    achievement.Levels[i].Objective)
                {
                    onAchievementLevelPassed?.Invoke(achievement, achievement.Levels[i].Objective);
                }
            }
        }

        public AchievementData GetAchievement(string name)
        {
            return _achievementDictionary[name];
        }

        public AchievementData[] GetAchievements()
        {
            return Data.Achievements;
        }

        public void IncrementAchievement(string name, int amount = 1)
        {
            IncrementAchievement(_achievementDictionary[name], amount);
        }

        /// <summary>
        /// Adds to the stored progress with no lower bound, so a negative amount lowers it; crossed
        /// levels raise events as in SetAchievementProgression.
        /// </summary>
        public void IncrementAchievement(AchievementData achievement, int amount = 1)
        {
            int lastProgression = _inGameData.AchievementsDictionary[achievement.Name].Progression;
            _inGameData.AchievementsDictionary[achievement.Name].Progression += amount;
            for (int i = 0; i < achievement.Levels.Length; i++)
            {
                //Checking if this achievement has not been achieved already, but achieved now
                if (!_inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[i] &&
                    lastProgression < achievement.Levels[i].Objective &&
                    _inGameData.AchievementsDictionary[achievement.Name].Progression >=
                    achievement.Levels[i].Objective)
                {
                    onAchievementLevelPassed?.Invoke(achievement, achievement.Levels[i].Objective);
                }
            }
        }

        /// <summary>
        /// True as soon as any unclaimed level is skipped or has been reached.
        /// </summary>
        public bool HasClaimableAchievements()
        {
            for (int i = 0; i < Data.Achievements.Length; i++)
            {
                for (int j = 0; j < Data.Achievements[i].Levels.Length; j++)
                {
                    if (!_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Claimed.Levels[j])
                    {
                        if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels[j])
                            return true;

                        int progression = _inGameData.AchievementsDictionary[Data.Achievements[i].Name].Progression;
                        int objective = Data.Achievements[i].Levels[j].Objective;
                        if (progression >= objective)
                            return true;
                    }
                }
            }

            return false;
        }

        public ProgressionReward ClaimAllAchievements()
        {
            ProgressionReward aggregatedReward = new ProgressionReward();
            for (int i = 0; i < Data.Achievements.Length; i++)
            {
                // Each achievement's levels are paid one at a time inside ClaimAchievement, so
                // level-ups and skin unlocks can fire during this loop.
                ProgressionReward reward = ClaimAchievement(Data.Achievements[i]);
                aggregatedReward.CurrencyReward += reward.CurrencyReward;
                aggregatedReward.XpReward += reward.XpReward;
            }
            // Raised even when nothing was claimed.
            onAchievementsClaimed?.Invoke();
            return aggregatedReward;
        }
        //skip achievement
        public bool SkipAchievement(AchievementData achievement, int level, Action callback=null)
        {
            // The level must be a valid index into the achievement's levels; an already claimed
            // level cannot be skipped.
            if (_inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[level])
                return false;

            // Skipping only marks the level; the reward is paid when it is later claimed.
            _inGameData.AchievementsDictionary[achievement.Name].Skipped.Levels[level] = true;

            // Here the callback runs before the event, the reverse of SkipMission.
            callback?.Invoke();
            onAchievementSkipped?.Invoke();
            return true;
        }
        /// <summary>
        /// Each unclaimed level that is reached or skipped is paid and marked claimed on its own,
        /// so levels can be claimed in any order and none twice.
        /// </summary>
        private ProgressionReward ClaimAchievement(AchievementData achievement)
        {
            ProgressionReward aggregatedReward = new ProgressionReward();
            for (int i = 0; i < achievement.Levels.Length; i++)
            {
                if (!_inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[i])
                {
                    int progression = _inGameData.AchievementsDictionary[achievement.Name].Progression;
                    int objective = achievement.Levels[i].Objective;
                    if (progression >= objective || _inGameData.AchievementsDictionary[achievement.Name].Skipped.Levels[i])
                    {
                        aggregatedReward.CurrencyReward += achievement.Levels[i].Reward;
                        aggregatedReward.XpReward += achievement.Levels[i].XPReward;
                        // Paid per level rather than once for the total, so each level's XP can
                        // trigger its own level-ups.
                        ApplyProgressionReward(
                            new ProgressionReward(achievement.Levels[i].Reward, achievement.Levels[i].XPReward));
                        _inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[i] = true;
                    }
                }
            }

            return aggregatedReward;
        }

        public bool GetAchievementClaimed(AchievementData achievement, int level)
        {
            return _inGameData.AchievementsDictionary[achievement.Name].Claimed.Levels[level];
        }

        public bool GetAchievementSkipped(AchievementData achievement, int level)
        {
            return _inGameData.AchievementsDictionary[achievement.Name].Skipped.Levels[level];
        }

        public int GetAchievementReward(AchievementData achievement, int level)
        {
            return achievement.Levels[level].Reward;
        }
        
        public int GetAchievementXPReward(AchievementData achievement, int level)
        {
            return achievement.Levels[level].XPReward;
        }
        
        public LocalizationKey GetAchievementDescription(AchievementData achievement)
        {
            return achievement.Description;
        }

        public int GetAchievementProgression(AchievementData achievement)
        {
            return _inGameData.AchievementsDictionary[achievement.Name].Progression;
        }

        public int GetAchievementObjective(AchievementData achievement, int level)
        {
            return achievement.Levels[level].Objective;
        }
        
        #region Player Level
        /// <summary>
        /// XP earned inside the current level. With level costs 100, 200 and 300 and 250 XP, the
        /// first 100 is passed and the remaining 150 is below the next 200, so it returns 150.
        /// </summary>
        public int GetLevelXP()
        {
            if (!Data.HasLevels) return 0;

            int currXp = GetXP();
            int passedLevelsXp = 0;
            for (int i = 0; i < Data.PlayerLevels.Length; i++)
            {
                int levelXP = Data.PlayerLevels[i].XP;
                if (currXp < passedLevelsXp + levelXP)
                    break;
                passedLevelsXp += levelXP;
            }

            return currXp - passedLevelsXp;
        }

        /// <summary>
        /// Levels start at 1 and each cost in PlayerLevels must be passed to rise. With costs 100,
        /// 200, 300: 250 XP reaches totals 100 but not 300, giving level 2.
        /// </summary>
        public int GetLevel()
        {
            if (!Data.HasLevels) return 0;

            int currXp = GetXP();
            int totalLevelXP = 0;
            int level = 1;
            for (int i = 0; i < Data.PlayerLevels.Length; i++)
            {
                totalLevelXP += Data.PlayerLevels[i].XP;
                if (currXp >= totalLevelXP)
                {
                    level++;
                }
                else break;
            }

            // Passing every cost would give one more than the table holds; with 700 XP the loop
            // reaches 4 and this caps it at 3.
            if (level > Data.PlayerLevels.Length) level = Data.PlayerLevels.Length;

            return level;
        }

        public string GetLevelTitle()
        {
            if (!Data.HasLevels) return string.Empty;
            // Levels are 1-based, so level 1 uses PlayerLevels[0]; GetLevel never returns 0 here
            // because HasLevels was checked.
            LocalizationKey titleKey = Data.PlayerLevels[GetLevel() - 1].TitleKey;
            return LocalizationManager.instance.GetLocalizedString(titleKey);
        }
        
        public string GetLevelTitle(int level)
        {
            if (!Data.HasLevels) return string.Empty;
            // The level must lie between 1 and the table length, since it is used directly as an
            // index after subtracting 1.
            LocalizationKey titleKey = Data.PlayerLevels[level - 1].TitleKey;
            return LocalizationManager.instance.GetLocalizedString(titleKey);
        }
        /// <summary>
        /// Total XP needed to reach a level, summing the costs of all lower levels. With costs 100,
        /// 200, 300: level 1 needs 0, level 3 needs 300, level 4 returns int.MaxValue.
        /// </summary>
        public int GetXpToLevel(int level)
        {
            int bonusXP = 0;
            if (level > Data.PlayerLevels.Length)
            {
                return int.MaxValue;
            }
            for (int i = 0; i < Data.PlayerLevels.Length; i++)
            {
                // A level of 0 or below never matches, so the loop ends and returns the sum of all
                // costs.
                if (i == level - 1)
                {
                    return bonusXP;
                }

                bonusXP += Data.PlayerLevels[i].XP;
            }

            return bonusXP;
        }

        #region level skin
        [Serializable]
        public struct XpSkin
        {
            public SkinData skin;
            public int levelToUnlock;
        }
        /// <summary>
        /// Skins granted on reaching a level; GetNextUnlockableSkin relies on their order in this
        /// array.
        /// </summary>
        public XpSkin[] skinsToUnlock;
        public SkinData GetNextUnlockableSkin()
        {
            int level = GetLevel();
            foreach (var xpskin in skinsToUnlock)
            {
                // Returns the first entry in array order whose level is still above the player's,
                // which is the nearest one only when entries are sorted by level.
                if (xpskin.levelToUnlock > level)
                {
                    return xpskin.skin;
                }

            }
            return null;

        }

        /// <summary>
        /// Distance in levels to the lowest-level skin not yet unlocked in the save; -1 when every
        /// listed skin is unlocked.
        /// </summary>
        public int GetLevelsBeforeNextUnlockableSkin()
        {
            int level = GetLevel();
            // 999 acts as a no-skin marker, so an entry with levelToUnlock of 999 or more also
            // leads to -1.
            int unlockedLevel = 999;
            foreach (var xpskin in skinsToUnlock)
            {
                if (xpskin.levelToUnlock < unlockedLevel && SkinManager.IsSkinUnlockedInSave(xpskin.skin) == false)
                {
                    unlockedLevel = xpskin.levelToUnlock;
                }
            }
            if (unlockedLevel >= 999)
                return -1;

            // Can be zero or negative when a skin at or below the current level is still locked.
            return unlockedLevel - level;
        }
        /// <summary>
        /// Unlocks every listed skin whose level has been reached and which the save still has
        /// locked, raising onXPSkinUnlocked once per skin.
        /// </summary>
        private bool CheckUnlockableSkin()
        {
            int level = GetLevel();
            bool unlocked = false;
            foreach (var xpskin in skinsToUnlock)
            {
                if (xpskin.levelToUnlock <= level)
                {
                    if (SkinManager.IsSkinUnlockedInSave(xpskin.skin) == false)
                    {
                        SkinManager.instance.UnlockSkin(xpskin.skin, false);
                        onXPSkinUnlocked?.Invoke(xpskin.skin);
                        unlocked = true;
                    }
                }

            }
            return unlocked;
        }
        #endregion
        /// <summary>
        /// Same path as Debug_IncrementXp but always compiled: XP only, with level-up events and
        /// skin unlocks.
        /// </summary>
        public void AddXp(int xpAmount)
        {
            ProgressionReward reward = new ProgressionReward();
            reward.XpReward = xpAmount;

            ApplyProgressionReward(reward);
        }
    #endregion
        #endregion
        
    #region Rewards
        /// <summary>
        /// Currency is added first. XP, level and the next threshold are read before XP is stored,
        /// and the loop then raises one level-up per threshold crossed.
        /// </summary>
        private void ApplyProgressionReward(ProgressionReward reward)
        {
            StatsManager.instance.AddCurrency(reward.CurrencyReward, true);
                int xp = GetXP();
                int currentLevel = GetLevel();
                int nextLevelXp = GetXpToLevel(currentLevel + 1);
                // XP is stored before the level-up loop, so CheckUnlockableSkin in NotifyLevelUp
                // already sees the new level.
                IncrementXP(reward.XpReward);
                // With costs 100, 200, 300, XP 90 and a reward of 250: 340 passes 100 (level 2
                // fires) and 300 (level 3 fires), and the loop stops because there is no level 4.
                while (xp + reward.XpReward >= nextLevelXp)
                {
                    NotifyLevelUp(currentLevel + 1);
                    currentLevel++;
                    // Stops after the last table level so GetXpToLevel is not asked about a level
                    // beyond it.
                    if (currentLevel + 1 > Data.PlayerLevels.Length) break;
                    nextLevelXp = GetXpToLevel(currentLevel + 1);
                }
        }

        private void NotifyLevelUp(int level)
        {
            // The skin check happens once per level reached, before that level's currency and
            // event.
            CheckUnlockableSkin();
            StatsManager.instance.AddCurrency(Data.CurrencyRewardPerLevel, false);
            onPlayerLevelUp?.Invoke(level);
        }
    #endregion

        #region Save

        /// <summary>
        /// PlayerPrefs key for the debug counter; kept apart from the JSON save so clearing that
        /// data does not reset it.
        /// </summary>
        const string debugOffsetKey ="DEBUG_OFFSET_KEY";
        const string JSONDataKey ="JSON_Data";
        
        /// <summary>
        /// Returns false when no save exists so the caller builds fresh data; otherwise replaces
        /// _inGameData wholesale with the parsed save.
        /// </summary>
        private bool ImportJSON()
        {
            if (!PlayerPrefs.HasKey(JSONDataKey))
            {
                return false;
            }

            _inGameData = JsonUtility.FromJson<GameData>(PlayerPrefs.GetString(JSONDataKey));
            // The missions dictionary's after-deserialize hook is invoked here on the freshly
            // parsed data, before any lookups are made on it.
            _inGameData.MissionsDictionary.OnAfterDeserialize();
            return true;
        }

        private void SaveJSON()
        {
            // A save before Init completed loads or creates data first, so it writes a complete
            // state instead of a default struct.
            if (!IsInitialized)
            {
                bool loadJSON = ImportJSON();
                if (loadJSON == false)
                {
                    _inGameData = new GameData(Data.Missions, MissionsPerDay, Data.Achievements);
                    _inGameData.MissionDay = GetDailyMissionID();
                    PlayerPrefs.SetInt(isFirstDayKey, 1);
                }

                CheckJSON();
            }

            // The missions dictionary's before-serialize hook is invoked right before JsonUtility
            // reads the struct.
            _inGameData.MissionsDictionary.OnBeforeSerialize();

            string toJson = JsonUtility.ToJson(_inGameData);
            PlayerPrefs.SetString(JSONDataKey, toJson);
        }
        /// <summary>
        /// Resets mission and achievement state in memory only; XP, the day flags and the saved
        /// JSON are untouched until the next SaveJSON.
        /// </summary>
        public void ClearJSON()
        {
            _inGameData = new GameData(Data.Missions, MissionsPerDay, Data.Achievements);
            _inGameData.MissionDay = GetDailyMissionID();
        }


        //In case there's some missing data we check it here
        private void CheckJSON()
        {
            // Saved per-slot arrays whose length differs from MissionsPerDay are replaced with
            // fresh zeroed or empty arrays rather than resized.
            if (_inGameData.MissionGenerationOffset == null ||
                _inGameData.MissionGenerationOffset.Length != MissionsPerDay)
            {
                _inGameData.MissionGenerationOffset = new int[MissionsPerDay];
            }

            if (_inGameData.DailyMissions == null ||
                _inGameData.DailyMissions.Length != MissionsPerDay)
            {
                _inGameData.DailyMissions = new AchievementData[MissionsPerDay];
            }

            // Missing dictionaries are rebuilt in full; otherwise only missing names are added,
            // and entries for names no longer configured stay in the save.
            if (_inGameData.MissionsDictionary == null)
            {
                _inGameData.MissionsDictionary = new GameData.MissionDictionary();
                for (int i = 0; i < Data.Missions.Length; i++)
                {
                    _inGameData.MissionsDictionary.Add(Data.Missions[i].Name, new GameData.Mission());
                }
            }
            else
            {
                //Check for missing Missions in missing dictionary
                for (int i = 0; i < Data.Missions.Length; i++)
                {
                    if (!_inGameData.MissionsDictionary.ContainsKey(Data.Missions[i].Name))
                    {
                        _inGameData.MissionsDictionary.Add(Data.Missions[i].Name, new GameData.Mission());
                    }
                }
            }
            
            
            if (_inGameData.AchievementsDictionary == null)
            {
                _inGameData.AchievementsDictionary = new GameData.AchievementDictionary();
                for (int i = 0; i < Data.Achievements.Length; i++)
                {
                    _inGameData.AchievementsDictionary.Add(Data.Achievements[i].Name, new GameData.Achievement(Data.Achievements[i].Levels.Length));
                }
            }
            else
            {
                for (int i = 0; i < Data.Achievements.Length; i++)
                {
                    if (!_inGameData.AchievementsDictionary.ContainsKey(Data.Achievements[i].Name))
                    {
                        _inGameData.AchievementsDictionary.Add(Data.Achievements[i].Name, new GameData.Achievement(Data.Achievements[i].Levels.Length));
                    }

                    // Older saves can lack the skipped flags, so an empty per-level array is
                    // created for them.
                    if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels == null)
                    {
                        _inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped = new GameData.Skipped(Data.Achievements[i].Levels.Length);
                    }

                    // Per-level flags are resized to the current level count and the existing
                    // prefix is kept. Saved [true, false] with 3 levels becomes [true, false,
                    // false]; with 4 saved and 2 configured, an error is logged and the first 2
                    // are kept.
                    if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Claimed.Levels.Length !=
                        Data.Achievements[i].Levels.Length)
                    {
                        if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Claimed.Levels.Length >
                            Data.Achievements[i].Levels.Length)
                        {
                            Debug.LogError("Error : <" + Data.Achievements[i].Name +
                                           "> achievement : some levels have been deleted");
                        }

                        //Deletion case
                        //Increment case
                        bool[] newLevels = new bool[Data.Achievements[i].Levels.Length];
                        Array.Copy(_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Claimed.Levels, newLevels,
                            Mathf.Min(newLevels.Length, _inGameData.AchievementsDictionary[Data.Achievements[i].Name].Claimed.Levels.Length));
                        _inGameData.AchievementsDictionary[Data.Achievements[i].Name].Claimed.Levels = newLevels;
                    }
                    if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels.Length !=
                        Data.Achievements[i].Levels.Length)
                    {
                        if (_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels.Length >
                            Data.Achievements[i].Levels.Length)
                        {
                            Debug.LogError("Error : <" + Data.Achievements[i].Name +
                                           "> achievement : some levels have been deleted");
                        }

                        //Deletion case
                        //Increment case
                        bool[] newLevels = new bool[Data.Achievements[i].Levels.Length];
                        Array.Copy(_inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels, newLevels,
                            Mathf.Min(newLevels.Length, _inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels.Length));
                        _inGameData.AchievementsDictionary[Data.Achievements[i].Name].Skipped.Levels = newLevels;
                    }
                }
            }
        }
        
        
        /// <summary>
        /// XP is kept under its own PlayerPrefs key, outside the JSON save.
        /// </summary>
        const string LevelsXPKey = "Level_XP_";
        private void IncrementXP(int value)
        {
            int currentXp = GetXP();
            // Stores the new total and reports that total to listeners, not the amount added.
            PlayerPrefs.SetInt(LevelsXPKey, currentXp + value);
            onXpIncremented?.Invoke(currentXp + value);
        }
        public int GetXP()
        {
            return PlayerPrefs.GetInt(LevelsXPKey, 0);
        }


        #region Misc

        /// <summary>
        /// Maps a seed to a non-negative integer: a cosine scaled by a fixed factor, rounded, then
        /// made absolute, so results stay at most about 12346 and a modulo gives a valid array
        /// index. The same seed gives the same result, which lets a day's set be rebuilt from its
        /// seed.
        /// </summary>
        int FakeRandom(int seed)
        {
            Vector2 hashFactors = new Vector2(23.140692f, 2.6651442f);
            Vector2 uv = new Vector2(seed, -seed);
            float fakeValue = Mathf.Cos(Vector2.Dot(uv, hashFactors)) * 12345.679f;
            return Mathf.Abs(Mathf.RoundToInt(fakeValue));
        }
        #endregion
        #endregion
    }
}
