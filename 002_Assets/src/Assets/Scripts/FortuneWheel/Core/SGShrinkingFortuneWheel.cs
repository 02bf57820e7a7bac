/*
 * A game-specific shrinking wheel that scripts the very first lucky spin and reweights skins.
 * FillRewards adds the currency rewards, the first XP reward and one more reward: the configured
 * first skin while the isFirstSpin PlayerPrefs key is absent, otherwise a random locked skin, or
 * the second XP reward when no skin is locked. OnSpin counts the LaunchLuckyWheel achievement,
 * removes the chosen reward from the list and hands it back at once. Its Claim runs four seconds
 * later through a coroutine on MainProcess.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName = "SGShrinkingFortuneWheel", menuName = "SG/Fortune Wheel/Shrinking Fortune Wheel")]
public class SGShrinkingFortuneWheel : ShrinkingFortuneWheel
{
    private const string FIRST_SPIN_KEY = "isFirstSpin";

    [SerializeField] private SkinFortuneWheelReward _firstSkinToBeUnlocked;
    [SerializeField] private float _skinProbabilityOnSecondSpin = 8f;

    protected override FortuneWheelReward OnSpin()
    {
        SGAchievements.Increment(SGAchievements.AchievementType.LaunchLuckyWheel, 1);

        int index = 0;
        // The forced pick needs three remaining rewards, no stored key and an SG skin reward. The
        // key is written when the skin is found, so this branch can succeed only once per saved
        // PlayerPrefs.
        if (_currentRewards.Count == 3 && !PlayerPrefs.HasKey(FIRST_SPIN_KEY) && _currentRewards.Exists(r => r is SGSkinFortuneWheelReward))
        {
            // The very first spin always lands on the skin
            for (int i = 0; i < _currentRewards.Count; ++i)
            {
                // The as-cast matches only SGSkinFortuneWheelReward, not the base
                // SkinFortuneWheelReward.
                if ((_currentRewards[i] as SGSkinFortuneWheelReward) != null)
                {
                    index = i;
                    PlayerPrefs.SetInt(FIRST_SPIN_KEY, 1);
                    break;
                }
            }
        }
        else
        {
            WeightedPicker.Pick(_currentRewards, WeightAdjustment, out index);
        }

        FortuneWheelReward result = _currentRewards[index];
        _currentRewards.RemoveAt(index);
        // MainProcess hosts the delay because this ScriptableObject cannot start coroutines
        // itself.
        MainProcess.instance.StartCoroutine(DelayedClaim(result));
        return result;
    }

    protected override void FillRewards()
    {
        if (_currentRewards == null)
        {
            _currentRewards = new List<FortuneWheelReward>();
        }

        _currentRewards.Clear();

        // Get Coin rewards
        foreach (CurrencyFortuneWheelReward reward in _currencyRewards)
        {
            _currentRewards.Add(reward);
        }

        // Get Xp reward 1
        _currentRewards.Add(_xpRewards[0]);

        List<int> notUnlockedSkinIndices = new List<int>();
        // The predefined skin is offered only before the first-spin key exists and while that skin
        // is still locked.
        if (!PlayerPrefs.HasKey(FIRST_SPIN_KEY) && _firstSkinToBeUnlocked != null && !_firstSkinToBeUnlocked.isSkinUnlocked)
        {
            // First spin offers the predefined skin
            _currentRewards.Add(_firstSkinToBeUnlocked);
        }
        else
        {
            // Get a random skin reward not yet unlocked
            for (int i = 0; i < _skinRewards.Count; ++i)
            {
                if (!_skinRewards[i].isSkinUnlocked)
                {
                    notUnlockedSkinIndices.Add(i);
                }
            }

            if (notUnlockedSkinIndices.Count > 1)
            {
                _pickedIndices.Clear();
                // ri indexes notUnlockedSkinIndices and is mapped back to a _skinRewards slot
                // below.
                int ri = Random.Range(0, notUnlockedSkinIndices.Count);
                while (_pickedIndices.Contains(ri))
                    ri = Random.Range(0, notUnlockedSkinIndices.Count);
                _pickedIndices.Add(ri);

                _currentRewards.Add(_skinRewards[notUnlockedSkinIndices[ri]]);
            }
            else if (notUnlockedSkinIndices.Count == 1)
            {
                _currentRewards.Add(_skinRewards[notUnlockedSkinIndices[0]]);
            }
            else
            {
                // With every skin unlocked, the second XP reward fills the slot, so _xpRewards
                // needs at least two entries.
                _currentRewards.Add(_xpRewards[1]);
            }
        }
    }

    private float WeightAdjustment(int i, IList<FortuneWheelReward> rewards)
    {
        // With three rewards left, the skin weight is derived from the others
        if (rewards.Count == 3 && (rewards[i] as SGSkinFortuneWheelReward) != null)
        {
            float otherWeights = 0f;
            for (int j = 0; j < rewards.Count; ++j)
            {
                if (i != j)
                {
                    otherWeights += rewards[j].weight;
                }
            }

            // Example: two other rewards of weight 1 each and a setting of 8 give the skin a
            // weight of 0.25, which is a chance of about 11% (0.25 / 2.25).
            return otherWeights / _skinProbabilityOnSecondSpin;
        }

        // Outside the three-reward skin case, the reward's own weight is used unchanged.
        return rewards[i].weight;
    }

    private IEnumerator DelayedClaim(FortuneWheelReward reward)
    {
        yield return new WaitForSeconds(4f);
        reward.Claim();
    }
}
