/*
 * Coin shop that builds its item list once and routes each tap by item type. Init instantiates one
 * view per configured item, skipping the no-ads item if it is already bought and otherwise
 * remembering it, so that a later OnShow can remove it after purchase. A currency purchase queues
 * the currency popup with the bought amount, raises onCoinsBought when that popup shows, and then
 * queues the shop again. A no-ads purchase or a rewarded video queues the shop again directly.
 */
using System;
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGShopPopup : Popup
{
    [SerializeField] private ShopItemData[] _items = default;
    [SerializeField] private GameObject prefabIAPItem = null;
    [SerializeField] private Sprite _backgroundImage = null;

    private ShopItemsContainer _shopItemsContainer;

    [SerializeField] private GameObject _shopSpecificGameObject = default;

    [SerializeField] private LocalizationKey _closebuttonLocalizationKey = default;
    [SerializeField] private LocalizationKey _coinPopupTitleLocalizationKey = default;

    private GameObject _noAdsItem;
    private int _buyingCoinsAmount;
    /// <summary>
    /// Init builds the views only on the first OnShow; later shows reuse them.
    /// </summary>
    private bool _isInitialized = false;

    public static event Action<int> onCoinsBought;

    private void Init()
    {
        if (_isInitialized)
            return;

        _shopItemsContainer = _shopSpecificGameObject.GetComponent<ShopItemsContainer>();

        foreach (var item in _items)
        {
            if (item.type == ShopItemType.NoAds && AdsManager.instance.hasBoughtNoAds)
            {
                continue;
            }

            var itemGO = Instantiate(prefabIAPItem, _shopItemsContainer.containerItems);
            var itemView = itemGO.GetComponent<SGShopItemView>();
            itemView.SetData(item, OnClickedItem, _backgroundImage);
            _shopItemsContainer.items.Add(itemView);

            if (item.type == ShopItemType.NoAds)
            {
                _noAdsItem = itemGO;
            }
        }

        _isInitialized = true;
    }

    private void OnClickedItem(ShopItemData itemData)
    {
        if (itemData.type == ShopItemType.Currency)
        {
            var shopItem = ShopManager.instance.GetItem<CurrencyItem>(itemData.shopItemId);
            // The amount is stored before buying because both the currency popup and onCoinsBought
            // read it after the callback returns.
            _buyingCoinsAmount = shopItem.amount;
            shopItem.Buy(OnCoinsBought, true);
        }
        else if (itemData.type == ShopItemType.NoAds)
        {
            ShopItem shopItem = ShopManager.instance.GetItem(itemData.shopItemId);
            shopItem.Buy(Queue, true);
        }
        else if (itemData.type == ShopItemType.RewardedVideo)
        {
            AdsManager.instance.ShowCurrencyRewardedVideo(Queue);
        }
    }

    private void OnCoinsBought(bool result)
    {
        if (!result)
        {
            // On failure, the shop goes back into the queue without any currency popup.
            Queue(false);
            return;
        }

        StartCoroutine(QueueCurrencyPopup());
    }

    private IEnumerator QueueCurrencyPopup()
    {
        yield return null;
        var popupCurrency = PopupView.GetPopup<CurrencyPopup>();
        popupCurrency.SetAmount(_buyingCoinsAmount);
        PopupView.QueuePopup(popupCurrency);

        // The next popup-show event calls OnCurrencyPopupShow, which unsubscribes itself first so
        // that it runs once.
        PopupView.onPopupShow += OnCurrencyPopupShow;
    }

    private void OnCurrencyPopupShow()
    {
        PopupView.onPopupShow -= OnCurrencyPopupShow;

        if (onCoinsBought != null)
            onCoinsBought(_buyingCoinsAmount);

        Queue(true);
    }

    /// <summary>
    /// The result is ignored, so the shop is queued again one frame later whether or not the
    /// purchase or video succeeded.
    /// </summary>
    private void Queue(bool result)
    {
        StartCoroutine(QueueInternal());
    }

    private IEnumerator QueueInternal()
    {
        yield return null;
        PopupView.QueuePopup(this);
    }

    protected override void OnShow()
    {
        Init();

        // A no-ads view created on an earlier show is destroyed here once no-ads has been bought.
        if (_noAdsItem != null && AdsManager.instance.hasBoughtNoAds)
        {
            Destroy(_noAdsItem);
            _noAdsItem = null;
        }

        _shopSpecificGameObject.SetActive(true);

        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(_coinPopupTitleLocalizationKey);
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(_closebuttonLocalizationKey);

        SetUIElementsActive(true, false, true, false);
    }

    public override void OnClose()
    {
        base.OnClose();
        _shopSpecificGameObject.SetActive(false);
    }
}
