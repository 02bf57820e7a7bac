/*
 * The base asset for wheel rewards. weight, 1 by default, feeds the weighted picks, and Claim
 * plays the optional claim sound. Subclasses add the actual grant to Claim.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public abstract class FortuneWheelReward : ScriptableObject
    {
        [SerializeField] protected float _weight = 1f;
        [SerializeField] private AudioClip _claimedRewardAudioClip;

        public float weight { get => _weight; }

        public virtual void Claim()
        {
            if (_claimedRewardAudioClip != null)
            {
                SoundManager.instance.PlaySfx(_claimedRewardAudioClip, true, 1f, false, true);
            }
        }
    }
}
