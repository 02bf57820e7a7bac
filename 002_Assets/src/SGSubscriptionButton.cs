/*
 * Overrides the subscription callback only to forward it unchanged to SubscriptionButton.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGSubscriptionButton : SubscriptionButton
{
    protected override void SuccessfullSubscriptionCallback(bool result)
    {
        base.SuccessfullSubscriptionCallback(result);
    }
}
