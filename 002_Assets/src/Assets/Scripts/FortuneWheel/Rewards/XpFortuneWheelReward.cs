/*
 * An XP reward. Claim plays the optional sound through the base class, then adds the fixed _amount
 * of XP through ProgressionManager.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "XpFortuneWheelReward", menuName = "Fortune Wheel/XP Reward", order = 1)]
    public class XpFortuneWheelReward : FortuneWheelReward
    {
        [SerializeField] protected int _amount;

        public int amount { get => _amount; }

        public override void Claim()
        {
            base.Claim();
            ProgressionManager.instance.AddXp(_amount);
        }
    }
}
