using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// The VIP subscription: while the store says it is valid, the player owns two VIP guns and gets a coin reward once a day.
/// </summary>
[CreateAssetMenu(fileName = "VipItem", menuName = "Shop/SG VIP Item")]
public class SGVipItem : SkinItem
{
    private const string LAST_REWARD_DAY_KEY = "last_subscription_reward";
    private const string LAST_REWARD_YEAR_KEY = "year_subscription_reward";

    /// <summary>The second VIP gun (the first one is <see cref="SkinItem.skin"/>).</summary>
    public SkinData skin2;

    private static bool _isSubscribed;
    private static bool _shouldReceiveSubscriptionReward;
    private static string _subscriptionID;

    public static bool isSubscribed
    {
        get { return _isSubscribed; }
    }

    /// <summary>Whether today's VIP reward is still to be given (as of the last <see cref="CheckSubscriptionReward"/>).</summary>
    public static bool shouldReceiveSubscriptionReward
    {
        get { return _shouldReceiveSubscriptionReward; }
    }

    public static string subscriptionID
    {
        get { return _subscriptionID; }
    }

    public override ShopItemType GetItemType()
    {
        return ShopItemType.Subscription;
    }

    protected override void OnBought()
    {
        SetSubscribed(true);
    }

    public override void OnCheckSubscription(bool isValid)
    {
        SetSubscribed(isValid);
    }

    private void SetSubscribed(bool subscribed)
    {
        _subscriptionID = iapId;
        _isSubscribed = subscribed;
        if (subscribed)
        {
            SingletonMB<SkinManager>.instance.UnlockSkin(skin, true);
            SingletonMB<SkinManager>.instance.UnlockSkin(skin2, true);
        }

        CheckSubscriptionReward();
    }

    /// <summary>
    /// Updates <see cref="shouldReceiveSubscriptionReward"/>: a subscriber gets one reward a day.
    /// </summary>
    public static void CheckSubscriptionReward()
    {
        _shouldReceiveSubscriptionReward = _isSubscribed && (PlayerPrefs.GetInt(LAST_REWARD_DAY_KEY, 0) != DateTime.Today.DayOfYear
            || PlayerPrefs.GetInt(LAST_REWARD_YEAR_KEY, 0) != DateTime.Today.Year);
    }

    /// <summary>
    /// Records that today's VIP reward was given.
    /// </summary>
    public static void HasReceiveDailySubscriptionReward()
    {
        PlayerPrefs.SetInt(LAST_REWARD_DAY_KEY, DateTime.Today.DayOfYear);
        PlayerPrefs.SetInt(LAST_REWARD_YEAR_KEY, DateTime.Today.Year);
        _shouldReceiveSubscriptionReward = false;
    }
}
