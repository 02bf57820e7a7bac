/*
 * Maps a player level to a badge by scanning the serialized list from its end and returning the
 * last entry whose unlock level is reached, or a default badge when none is.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class LevelBadgeManager : SingletonMB<LevelBadgeManager>
{
    [Serializable]
    public struct LevelBadge
    {
        public int levelToUnlock;
        public Sprite badge;
        public Color color;
    }

    [SerializeField]
    private LevelBadge[] _levelBadges;

    public LevelBadge GetBadgeFromLevel(int level)
    {
        // The scan assumes ascending levelToUnlock: with thresholds 1, 5 and 10, level 7 stops on
        // the 5 entry.
        for (int i = _levelBadges.Length-1; i >= 0; --i)
        {
            if (level >= _levelBadges[i].levelToUnlock)
            {
                return _levelBadges[i];
            }
        }

        return new LevelBadge();
    }

    public LevelBadge[] GetLevelBadges()
    {
        return _levelBadges;
    }
}
