/*
 * Claims every pending achievement reward at once through the progression manager, passes the
 * reward to the static onClaim listeners, then refreshes the page through OnFocused; it also
 * exposes the coin spawn position.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGAchievementsPage : AchievementsPage
{
    [SerializeField]
    private Transform _coinSpawn;

    protected override void OnClaim()
    {
        var reward = ProgressionManager.instance.ClaimAllAchievements();
        if (onClaim != null)
        {
            onClaim(reward);
        }
        OnFocused();
    }

    public Vector3 GetCoinOriginalPosition()
    {
        return _coinSpawn.position;
    }

    public static event Action<ProgressionReward> onClaim;
}
