/*
 * Shows the subscription currency reward. OnInitialize copies the reward asset's amount into the
 * base currency amount that Format uses, and OnShow fills the texts and shows the coin image.
 * Closing the popup grants the reward, calls SGVipItem.HasReceiveDailySubscriptionReward and hides
 * the coin image again.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGSubscriptionGiftPopup : CurrencyPopup
{
    [SerializeField] protected LocalizationKey _titleTextId;
    [SerializeField] private SGSubscriptionReward _subscriptionReward = null;
    [SerializeField] Image _coinImg = default;

    public SGSubscriptionReward SubscriptionReward()
    {
        return _subscriptionReward;
    }

    protected override void OnInitialize()
    {
        _currencyAmount = _subscriptionReward.amount;
    }

    protected override void OnShow()
    {
        _contentTextUI.text = Format();
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(_buttonTextId);
        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(_titleTextId);
        SetUIElementsActive(true, true, true, false);

        _coinImg.gameObject.SetActive(true);
    }

    public override void OnClose()
    {
        _subscriptionReward.GiveReward();

        SGVipItem.HasReceiveDailySubscriptionReward();

        _coinImg.gameObject.SetActive(false);
    }
}
