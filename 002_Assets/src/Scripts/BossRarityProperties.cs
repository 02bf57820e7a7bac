using System;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// A boss rarity: the difficulty level (boss pool minStage) from which a boss has it, and the XP it gives.
/// </summary>
[Serializable]
public class BossRarityProperties
{
    /// <summary>
    /// One entry per rarity; difficultyLevel is where that rarity starts.
    /// </summary>
    public SkinRarity rarity;
    public int difficultyLevel;
    public int xpReward;
}
