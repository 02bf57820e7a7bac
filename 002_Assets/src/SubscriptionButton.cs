/*
 * Awake wires the click to buy the shop item named by subscriptionShopItemId and caches the parent
 * PageView. The virtual result callback returns on failure and does nothing else, so subclasses
 * extend it.
 */
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SubscriptionButton : ButtonController
{
	public string subscriptionShopItemId;
	protected PageView _pageView;

	protected override void Awake()
	{
		base.Awake();
		_button.onClick.AddListener(SubscriptionButtonCallback);
		_pageView = GetComponentInParent<PageView>();
	}

	private void SubscriptionButtonCallback()
	{
		var item = SingletonMB<ShopManager>.instance.GetItem(subscriptionShopItemId);
		item.Buy(SuccessfullSubscriptionCallback, true);
	}

	protected virtual void SuccessfullSubscriptionCallback(bool result)
	{
		if(!result)
        {
			return;
        }
	}
}
