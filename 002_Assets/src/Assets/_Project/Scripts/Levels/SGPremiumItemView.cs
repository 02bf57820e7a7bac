using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using TORDATRA.TelbetorStarterKit.InApp;

/// <summary>
/// A premium gun of the inventory: while locked, pressing it opens its try popup (a gun to buy or unlock with videos)
/// or the VIP offer (one of the two VIP guns).
/// </summary>
public class SGPremiumItemView : SkinItemView
{
    [SerializeField] private Text _priceText;

    private SkinItem _item;
    private IapManager _iapManager;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnPressed);
        // The price shown is the store's once its products are loaded.
        _iapManager = SingletonMB<IapManager>.instance;
        _iapManager.onProductsLoaded += RefreshLockStatus;
    }

    private void OnDestroy()
    {
        if (_iapManager != null)
        {
            _iapManager.onProductsLoaded -= RefreshLockStatus;
        }
    }

    /// <summary>
    /// Shows one of the VIP guns: the first one, else the second.
    /// </summary>
    public void Init(SGVipItem item, bool first)
    {
        _item = item;
        Init(first ? item.skin : item.skin2);
    }

    public void Init(SkinItem item)
    {
        _item = item;
        Init(item.skin);
    }

    public override void RefreshLockStatus()
    {
        base.RefreshLockStatus();
        _priceText.gameObject.SetActive(!data.isUnlocked);
        _priceText.text = _item.GetPriceString();
    }

    private void OnPressed()
    {
        if (data.isUnlocked)
        {
            return;
        }

        var gunItem = _item as SGPremiumGunItem;
        if (gunItem != null)
        {
            PopupView.GetPopup<SGPremiumSkinTestPopup>().SetParameters(gunItem, this);
            PopupView.ShowPopup<SGPremiumSkinTestPopup>();
        }
        else
        {
            PopupView.ShowPopup<SGPremiumPopup>();
        }
    }
}
