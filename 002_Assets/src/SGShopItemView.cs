/*
 * Binds one shop entry to its view. SetData stores the data and click callback, then fills image,
 * price and content by item type, and OnClick hands the stored data to that callback.
 * Rewarded-video entries show a localized free label, the data's override sprite and the ad reward
 * amount. Other entries take their sprite and price from ShopManager's item. NoAds entries hide
 * the currency reward object and move the image's top edge.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;
using System;

public class SGShopItemView : MonoBehaviour
{
    [SerializeField] private Image thisItemImage;
    [SerializeField] private RectTransform _imageRectTransform;
    [SerializeField] private Text thisItemPriceText;
    [SerializeField] private GameObject _currencyRewardGameObject;
    [SerializeField] private Text thisItemContent;
    [SerializeField] private Image filterAlreadyBought;
    [SerializeField] private Image backgroundItem;
    
    public ProductDesc _thisItem;

    private Action<ShopItemData> _onClicked;
    private ShopItemData _data;

    [SerializeField] private LocalizationKey _freeLocalizationKey;

    public void OnClick()
    {
        // Does nothing until SetData has supplied a callback.
        _onClicked?.Invoke(_data);
    }
    
    public void SetData(ShopItemData data, Action<ShopItemData> onClicked, Sprite backgroundImage)
    {
        _data = data;
        _onClicked = onClicked;
        backgroundItem.sprite = backgroundImage;
        
        string priceStr;
        if (data.type == ShopItemType.RewardedVideo)
        {
            priceStr = LocalizationManager.instance.GetLocalizedString(_freeLocalizationKey);
            thisItemImage.sprite = data.spriteOverride;
            
            thisItemContent.text = AdsManager.instance.rewardedVideoCurrency.ToString();
        }
        else
        {
            // For types other than Currency and RewardedVideo, the content text keeps whatever it
            // held before.
            var item = ShopManager.instance.GetItem(data.shopItemId);
            thisItemImage.sprite = item.sprite;
            priceStr = item.GetPriceString();

            // USE THIS PART IF YOU WANT A SPECIFIC VALUE TO BE DISPLAYED (we get the value from amount).
            if (data.type == ShopItemType.Currency)
            {
                // Currency ids are expected to resolve to a CurrencyItem, and its amount is
                // displayed.
                var currencyItem = item as CurrencyItem;
                thisItemContent.text = currencyItem.amount.ToString();
            }
        }

        if (data.type == ShopItemType.NoAds)
        {
            _currencyRewardGameObject.SetActive(false);
            // The top edge of the image is inset by 20 units here and by 90 otherwise, so NoAds
            // images extend 70 units higher.
            _imageRectTransform.offsetMax = new Vector2(_imageRectTransform.offsetMax.x, -20);
        }
        else
        {
            _currencyRewardGameObject.SetActive(true);
            _imageRectTransform.offsetMax = new Vector2(_imageRectTransform.offsetMax.x, -90);
        }

        thisItemPriceText.text = priceStr;
        // SetData hides the already-bought filter whatever the item type.
        filterAlreadyBought.gameObject.SetActive(false);
    }

}
