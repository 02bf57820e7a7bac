/*
 * A settings asset with no logic of its own: other code reads its arrays and flags, and the Header
 * attributes only group the fields in the Inspector.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Everything the ProgressionManager plays with: daily missions, achievements and player levels.
    /// </summary>
    [CreateAssetMenu(fileName = "ProgressionData", menuName = "Progression/Progression Data")]
    public class ProgressionData : ScriptableObject
    {
        [Header("Daily Missions")]
        public MissionData[] Missions;
        [Tooltip("Without override, an unclaimed mission stays in the next day's set with its progression.")]
        public bool DoMissionsOverride;
        /// <summary>
        /// GlobalMissionReward is a Serializable class, so its fields are edited inline in this
        /// asset.
        /// </summary>
        public GlobalMissionReward GlobalReward;

        [Header("Achievements")]
        public AchievementData[] Achievements;

        [Header("Player Levels")]
        public bool HasLevels;
        public PlayerLevel[] PlayerLevels;
        public int CurrencyRewardPerLevel;
    }
}
