/*
 * A wheel whose rewards are removed as they are won, so spins after one Clear never repeat a
 * reward. Clear refills _currentRewards with every currency reward, the first XP reward and one
 * more slot: a random locked skin, the only locked skin, or the second XP reward once all skins
 * are unlocked. OnSpin draws a weighted index and removes that entry. GetAvailableRewards returns
 * that same list, so callers see it shrink. _currentRewards starts as null, so Clear must run
 * before the first spin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    [CreateAssetMenu(fileName = "ShrinkingFortuneWheel", menuName = "Fortune Wheel/Shrinking Fortune Wheel", order = 1)]
    public class ShrinkingFortuneWheel : FortuneWheel
    {
        [SerializeField] protected CurrencyFortuneWheelReward[] _currencyRewards;
        /// <summary>
        /// At least one entry is always read, and index 1 is read when no skin is locked.
        /// </summary>
        [SerializeField] protected XpFortuneWheelReward[] _xpRewards;
        [SerializeField] protected List<SkinFortuneWheelReward> _skinRewards;

        protected List<FortuneWheelReward> _currentRewards;
        protected HashSet<int> _pickedIndices = new HashSet<int>();

        public override void Clear()
        {
            base.Clear();

            FillRewards();
        }

        public override IList<FortuneWheelReward> GetAvailableRewards()
        {
            return _currentRewards;
        }

        protected virtual void FillRewards()
        {
            if (_currentRewards == null)
            {
                _currentRewards = new List<FortuneWheelReward>();
            }

            // The existing list is reused, so a reference taken earlier from GetAvailableRewards
            // stays current.
            _currentRewards.Clear();

            // Get Coin rewards
            foreach (CurrencyFortuneWheelReward reward in _currencyRewards)
            {
                _currentRewards.Add(reward);
            }

            // Get Xp reward 1
            _currentRewards.Add(_xpRewards[0]);

            // Get a random skin reward not yet unlocked
            List<int> notUnlockedSkinIndices = new List<int>();
            for (int i = 0; i < _skinRewards.Count; ++i)
            {
                if (!_skinRewards[i].isSkinUnlocked)
                {
                    notUnlockedSkinIndices.Add(i);
                }
            }

            if (notUnlockedSkinIndices.Count > 1)
            {
                // randomly add a skin among the remaining ones, making sure that there is no duplication
                _pickedIndices.Clear();
                // ri picks uniformly among the locked skins' positions and is turned into a
                // _skinRewards index below.
                int ri = Random.Range(0, notUnlockedSkinIndices.Count);
                while (_pickedIndices.Contains(ri))
                    ri = Random.Range(0, notUnlockedSkinIndices.Count);
                _pickedIndices.Add(ri);

                _currentRewards.Add(_skinRewards[notUnlockedSkinIndices[ri]]);
            }
            else if (notUnlockedSkinIndices.Count == 1)
            {
                // no need to randomize, there is only 1 sikn remaining
                _currentRewards.Add(_skinRewards[notUnlockedSkinIndices[0]]);
            }
            else
            {
                // Add Xp reward 2 (alway give xp)
                _currentRewards.Add(_xpRewards[1]);
            }
        }

        protected override FortuneWheelReward OnSpin()
        {
            int index;
            // Each reward's configured weight is used as it is.
            WeightedPicker.Pick(_currentRewards, (int i, IList<FortuneWheelReward> rewards)=> { return rewards[i].weight; }, out index);

            FortuneWheelReward result = _currentRewards[index];
            // Removal shrinks the list, so the next spin draws from the rewards that remain.
            _currentRewards.RemoveAt(index);
            return result;
        }
    }
}
