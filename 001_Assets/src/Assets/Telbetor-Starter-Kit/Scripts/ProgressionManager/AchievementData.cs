using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// An achievement: one progression, several levels to pass. The name is the key the game increments it by.
    /// </summary>
    [CreateAssetMenu(fileName = "Achievement", menuName = "Progression/Achievement")]
    public class AchievementData : ScriptableObject
    {
        public string Name;
        public LocalizationKey Description;
        public AchievementLevel[] Levels;
        public bool Enabled = true;
        [Tooltip("Progression not kept from one game to the next unless the objective is reached.")]
        public bool ResetOnLaunch;
        public bool FirstDayMission;
    }
}
