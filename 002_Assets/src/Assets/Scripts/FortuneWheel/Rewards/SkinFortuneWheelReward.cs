/*
 * A skin reward. isSkinUnlocked reads the skin's own state, which the shrinking wheels use to skip
 * skins already owned. Claim plays the sound and unlocks the skin through SkinManager.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "SkinFortuneWheelReward", menuName = "Fortune Wheel/Skin Reward", order = 1)]
    public class SkinFortuneWheelReward : FortuneWheelReward
    {
        [SerializeField] protected SkinData _skin;

        public bool isSkinUnlocked { get => _skin.isUnlocked; }
        public SkinData skin { get => _skin; }

        public override void Claim()
        {
            base.Claim();
            SkinManager.instance.UnlockSkin(_skin, true);
        }
    }
}
