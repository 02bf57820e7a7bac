using System;

/// <summary>
/// A gun the boss page unlocks once enough more bosses are beaten.
/// </summary>
[Serializable]
public class BossGun
{
    public SGSkinData gun;
    /// <summary>
    /// Number of further boss kills needed before this gun unlocks.
    /// </summary>
    public int bossCountToKill;
}
