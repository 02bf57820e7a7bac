/*
 * Describes a boss stage asset: its phases, plus boss hit points and sprite taken from the first
 * target prefab flagged as a boss. UpdateBossInfo must run before bossHp or bossSprite are read,
 * since both keep their previous values (initially defaults) until it finds a boss.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct BossPhase{
    public float minDuration;
    public float maxDuration;
    public float speed;
    public bool tp;
    public TpData tpDatas;

    /// <summary>
    /// Picks a random length for this phase. Unity's float Random.Range includes both ends, so min
    /// 2 and max 4 give a value from 2 to 4.
    /// </summary>
    public float GetDuration()
    {
        return UnityEngine.Random.Range(minDuration, maxDuration);
    }
}

[CreateAssetMenu(fileName = "BossStage", menuName = "SG/Boss Stage", order = 1)]
public class BossStage : Stage
{
    public string id;
    public LocalizationKey bossNameKey;
    public bool inverseOnHit;
    public BossPhase[] phases;
    public Sprite overrideSprite;

    public int bossHp { get; private set; }
    public Sprite bossSprite { get; private set; }

    /// <summary>
    /// Searches the bottom, right, top and left target lists in that order and keeps the first boss
    /// prefab. With no match it logs an error and leaves bossHp and bossSprite unchanged.
    /// </summary>
    public void UpdateBossInfo ()
    {
        // check targets until a boss is found 
        Target bossTarget = GetBossTarget(bottomTargets);
        if (bossTarget == null)
        {
            bossTarget = GetBossTarget(rightTargets);
        }
        if (bossTarget == null)
        {
            bossTarget = GetBossTarget(topTargets);
        }
        if (bossTarget == null)
        {
            bossTarget = GetBossTarget(leftTargets);
        }

        if (bossTarget == null)
        {
            Debug.LogError("This boss stage does not have a Boss Target.", this);
            return;
        }

        bossHp = bossTarget.hp;

        if (overrideSprite != null)
        {
            bossSprite = overrideSprite;
        }
        else
        {
            // Without an override sprite, uses the sprite of the first SpriteRenderer found in the
            // boss prefab's hierarchy.
            bossSprite = bossTarget.GetComponentInChildren<SpriteRenderer>().sprite;
        }
    }

    /// <summary>
    /// Returns the first non-null prefab marked isBoss, or null for a null array or one with no
    /// boss.
    /// </summary>
    Target GetBossTarget(SpawnableTarget[] targets)
    {
        if (targets == null)
        {
            return null;
        }

        foreach (var target in targets)
        {
            if (target.prefab != null && target.prefab.isBoss)
            {
                return target.prefab;
            }
        }

        return null;
    }
}
