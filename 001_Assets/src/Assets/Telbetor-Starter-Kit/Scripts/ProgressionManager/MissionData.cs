using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// A daily mission: its current level's objective and rewards, one level further each time it is claimed.
    /// </summary>
    [CreateAssetMenu(fileName = "Mission", menuName = "Progression/Mission")]
    public class MissionData : AchievementData
    {
        [Tooltip("Can be completed by watching a rewarded video.")]
        public bool Skippable;
    }
}
