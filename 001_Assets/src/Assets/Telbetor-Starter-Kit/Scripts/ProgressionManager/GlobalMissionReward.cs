using System;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The bonus for claiming every daily mission: the day's missions' rewards times the multiplier (Additive),
    /// or one of the rewards (Fixed: the first, Loop: in turn, Random).
    /// </summary>
    [Serializable]
    public class GlobalMissionReward
    {
        public GlobalMissionRewardType RewardType;
        public float Multiplier = 1f;
        public ProgressionReward[] Rewards;
    }
}
