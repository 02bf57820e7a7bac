/*
 * Offers the subscription purchase and chains the popups that follow it. OnInitialize looks up the
 * shop item by id and wires the subscribe button, and OnShow formats the price and reward texts. A
 * successful purchase focuses the inventory page and queues a skin popup for the item's first
 * skin. After that, popup-close events drive each step: a second skin popup, then the currency
 * gift popup when the item reports that a subscription reward is due. Each handler unsubscribes
 * itself first, so it runs once per registration.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGPremiumPopup : Popup
{
    [SerializeField] protected string _shopItemId;
    [SerializeField] private GameObject subscriptionGameObject = null;
    [SerializeField] private Button _buttonSubscription = null;
    [SerializeField] protected LocalizedText _mainButtonTextContainer;
    [SerializeField] protected LocalizedText _privacyTermTextContainer;
    [SerializeField] protected Text __fourthBulletPointTextContainer;
    [SerializeField] private LocalizationKey _closeButtonLocalizationKey = default;
    [SerializeField] private SGSubscriptionReward _subscriptionReward = null;
    private SGVipItem _shopItem;
    private PageView _pageView;

    protected override void OnInitialize()
    {
        _shopItem = ShopManager.instance.GetItem<SGVipItem>(_shopItemId);
        this._buttonSubscription.onClick.AddListener(OnBuyButton);
    }
    /// <summary>
    /// The localized strings are format templates. The price fills {0} in both, and the reward
    /// amount fills {1} in the privacy text. For an amount of 100, the fourth bullet reads "+100".
    /// </summary>
    public void FormatTexts()
    {
        _mainButtonTextContainer.text = string.Format(_mainButtonTextContainer.GetLocalizedString(), _shopItem.GetPriceString());

        var productID = SGVipItem.subscriptionID;
        _privacyTermTextContainer.text = string.Format(_privacyTermTextContainer.GetLocalizedString(), _shopItem.GetPriceString(), _subscriptionReward.amount);

        __fourthBulletPointTextContainer.text = string.Format("+{0}", _subscriptionReward.amount);
    }

    protected override void OnShow()
    {
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(_closeButtonLocalizationKey);

        SetUIElementsActive(false, false, true, false);
        subscriptionGameObject.SetActive(true);

        FormatTexts();
    }

    public override void OnClose()
    {
        subscriptionGameObject.SetActive(false);
    }

    private void OnBuyButton()
    {
        _shopItem.Buy(PurchaseCallback, true);
    }

    private void PurchaseCallback(bool result)
    {
        if (result)
        {
            FocusShopPage();

            var popup = PopupView.GetPopup<SGSkinPopup>();
            popup.SetParameters(_shopItem.skin);
            PopupView.QueuePopup(popup);

            // The next popup-close event raised by PopupView starts the second-skin step.
            PopupView.onPopupClose += OnCloseFirstSkinPopup;
        }
    }

    private void FocusShopPage()
    {
        // The page view is cached after the first lookup. FindObjectOfType returns only active
        // objects, so in the fallback branch an inactive page view is found among the root's
        // children, including inactive ones. That branch switches pages through the footer and
        // resets the game mode instead of calling Focus.
        if (_pageView == null)
        {
            _pageView = FindObjectOfType<PageView>();
        }

        if (_pageView != null && _pageView.gameObject.activeInHierarchy)
        {
            _pageView.Focus("SGInventoryPage");
        }
        else
        {
            if(_pageView == null)
            {
                _pageView = this.transform.root.GetComponentInChildren<PageView>(true);
            }

            _pageView.OnButtonFooterClicked((int)SGPageIndex.INVENTORY_PAGE);
            MainProcess.instance.SetMode(GameModeIndex.NONE);
        }
    }

    private void OnCloseFirstSkinPopup()
    {
        //deativate event
        PopupView.onPopupClose -= OnCloseFirstSkinPopup;

        //leg the time to popup to close and effect to be trigered
        MainProcess.instance.StartCoroutine(DelayedSkinPopup());
    }

    private IEnumerator DelayedSkinPopup()
    {
        //wait a bit
        yield return null;

        var skinPopup = PopupView.GetPopup<SGSkinPopup>();
        skinPopup.SetParameters(_shopItem.skin2);
        PopupView.ShowPopup<SGSkinPopup>();

        //wait a bit
        yield return null;
        // Subscribing a frame after ShowPopup means popup closes raised during those frames do not
        // reach OnCloseSkinPopup.
        PopupView.onPopupClose += OnCloseSkinPopup;
    }

    private IEnumerator DelayedCurrencyPopup()
    {
        //wait a bit
        yield return null;

        PopupView.ShowPopup<SGSubscriptionGiftPopup>();

        //wait a bit
        yield return null;
        PopupView.onPopupClose += OnCloseSkinPopup;
    }

    private void OnCloseSkinPopup()
    {
        PopupView.onPopupClose -= OnCloseSkinPopup;

        if (SGVipItem.shouldReceiveSubscriptionReward)
        {
            MainProcess.instance.StartCoroutine(DelayedCurrencyPopup());
        }

        // The second skin is set as selected whether or not the currency popup follows.
        SkinManager.instance.SetSelectedSkin(_shopItem.skin2);
    }
}
