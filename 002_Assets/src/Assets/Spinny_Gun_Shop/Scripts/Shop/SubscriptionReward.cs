/*
 * A currency reward stored as a ScriptableObject asset. GiveReward adds the configured amount
 * through the stats manager and plays the configured sound if one is set. The abstract base only
 * requires an implementation of GiveReward.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName = "SubscriptionReward", menuName = "Subscription Reward/Currency", order = 1)]
public class SGSubscriptionReward : SubscriptionReward
{
    [SerializeField] private int _amount = default;

    [SerializeField] private string _sound = default;

    public int amount
    {
        get
        {
            return _amount;
        }
    }

    public override void GiveReward()
    {
        StatsManager.instance.AddCurrency(_amount, false);
        if (!string.IsNullOrEmpty(_sound))
        {
            SoundManager.instance.PlaySfx(_sound);
        }
    }
}

public abstract class SubscriptionReward : ScriptableObject
{
    public abstract void GiveReward();
}
