/*
 * Gun skin inventory page that builds an item view for each skin, grouped by rarity containers
 * plus a premium shop section, and previews the selected skin on the in-scene Gun. OnInitialize
 * finds the Gun and picks the starting item, then subscribes to mode, currency and skin-unlock
 * events, which OnDestroy removes. _previousSelectedItem is the last unlocked item the player
 * picked, while _selectedItem is the one being previewed, which may be locked. Hiding, focusing or
 * quitting puts _previousSelectedItem back as the selected skin, so a locked preview never stays
 * applied. The reward button animator beats when gacha cannot be rolled and locked skins remain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public sealed class SGInventoryPage : InventoryPage
{
    #region Types

    /// <summary>
    /// Links a skin pool and rarity to the Transform that receives the item views. The parent's own
    /// parent holds the LocalizedText heading, which is coloured by rarity.
    /// </summary>
    [System.Serializable] public struct SkinContainer
    {
        public string poolName;
        public SkinRarity rarity;
        public Transform parent;
    }

    #endregion



    #region Properties

    /// <summary>
    /// Stays true until OnInitialize finishes. While it is true, OnSkinSelected swaps a locked item
    /// for the previous unlocked one.
    /// </summary>
    private bool _initializing = true;
    

    #endregion


    #region Fields

    [SerializeField] private SkinContainer[] _containers = default;
    [SerializeField] private SkinContainer _premiumContainer = default;
    [SerializeField] private SGPremiumItemView _premiumItemView = default;
    [SerializeField] private GameObject _gunDescription = default;
    [SerializeField] private Text _weaponName = default;
    [SerializeField] private Text _ammoCount = default;
    [SerializeField] private LocalizationKey _ammoCountLocalizationKey = default;
    [SerializeField] private LocalizationKey _infinityAmmoCountLocalizationKey = default;
    [SerializeField] [FormerlySerializedAs("_powerAmount")] private Text _fireRate = default;
    [SerializeField] private LocalizationKey _fireRateLocalizationKey = default;
    [SerializeField] private GameObject _infinityAmmoText = default;
    [SerializeField] private string[] _premiumGunShopIds = default;

    /// <summary>
    /// Pool name used for gacha availability and locked-skin counts.
    /// </summary>
    private const string _gunGatchaPoolName = "Default";

    private Gun _player;
    private SkinItemView _previousSelectedItem;
    private SkinItemView _selectedItem;
    
    [SerializeField]
    private Animator _rewardedButtonBumpAnimator = default;

    [SerializeField] private Text _gunUnlockCondition;

    [SerializeField] private SGSkinShareButton _skinShareBtn = default;
    #endregion



    #region Methods

    protected override void OnInitialize()
    {
        base.OnInitialize();
        // Needs an active object tagged "Player" with a Gun component. Otherwise
        // FindGameObjectWithTag returns null and this line throws.
        _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
        _previousSelectedItem = InitPreviousSelectedItem();
        _selectedItem = _previousSelectedItem;
        // Applies the starting skin so the shown gun matches the selection.
        SkinManager.instance.SetSelectedSkin(_selectedItem.data);
        _gunUnlockCondition.gameObject.SetActive(false);
        _initializing = false;
        
        MainProcess.onModeChanged += MainProcess_onModeChanged;
        StatsManager.onCurrencyChanged += UpdateRewardButtonAnimator;
        SkinManager.onSkinUnlocked += UpdateRewardButtonAnimator;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MainProcess.onModeChanged -= MainProcess_onModeChanged;
        StatsManager.onCurrencyChanged -= UpdateRewardButtonAnimator;
        SkinManager.onSkinUnlocked -= UpdateRewardButtonAnimator;
    }

    /// <summary>
    /// Empty override, so any base Start logic does not run for this page.
    /// </summary>
    protected override void Start()
    {
    }

    /// <summary>
    /// Restores the last unlocked skin so a locked skin under preview is not left selected on quit.
    /// </summary>
    private void OnApplicationQuit()
    {
        SkinManager.instance.SetSelectedSkin(_previousSelectedItem.data);
    }

    /// <summary>
    /// Reads the selected skin for this page's category and falls back to the first default skin
    /// when that one is locked. It then returns the child SkinItemView whose data equals it, or
    /// null when no child matches.
    /// </summary>
    private SkinItemView InitPreviousSelectedItem()
    {
        SkinData selectedItemData = SkinManager.instance.GetSelectedSkin(_category);
        if(!selectedItemData.isUnlocked)
        {
            if(SkinManager.instance.GetDefaultSkins().Length < 1)
            {
                Debug.LogError("Error : no default skins defined.");
            }
            selectedItemData = SkinManager.instance.GetDefaultSkins()[0];
        }

        SkinItemView[] skinItems = GetComponentsInChildren<SkinItemView>();
        
        foreach (SkinItemView skin in skinItems) 
        {
            if (skin.data == selectedItemData) 
            {
                return skin;
            }
        }
        return null;
    }

    /// <summary>
    /// Going from mode 1 to mode 2 opens the page view on this page. Leaving mode 2 stops the gun
    /// firing.
    /// </summary>
    private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
    {
        if (newMode.id == 2 && previousMode.id == 1)
        {
            pageView.SetPageOnNextOpen(id);
            pageView.Open();
        }
        else if (previousMode.id == 2 && _player)
        {
            _player.StopFiring();                
        }
    }

    /// <summary>
    /// For each container, copies the pool's skins, sorts them, colours the heading and creates a
    /// view for each skin of that container's rarity. It then adds the premium shop items.
    /// </summary>
    protected override void OnPopulateWithItems()
    {
        foreach (SkinContainer container in _containers)
        {
            SkinItemView defaultSkinItem = null;
            List<SkinData> skins = new List<SkinData>(SkinManager.instance.GetSkins(container.poolName));
            // Ascending by order. For example, orders 3, 1, 2 become 1, 2, 3.
            skins.Sort((SkinData x, SkinData y) =>
            {
                return x.order - y.order;
            });
            container.parent.parent.GetComponentInChildren<LocalizedText>().color = RarityManager.instance.GetRarityColor(container.rarity);
            foreach (SkinData skin in skins)
            {
                // Skins that do not implement IRarityClassifiable are never skipped, so they
                // appear in every container that uses this pool.
                if (skin is IRarityClassifiable && ((IRarityClassifiable)skin).GetRarity() != container.rarity)
                {
                    continue;
                }
                
                SkinItemView skinItem = Instantiate(_skinItemPrefab);
                
                // Passing false keeps the prefab's local layout values instead of its world
                // position.
                skinItem.transform.SetParent(container.parent, false);

                if (SkinManager.instance.IsDefault(skin))
                {
                    defaultSkinItem = skinItem;
                }
                
                skinItem.Init(skin);
            }

			// If a container has several default skins, the last one created is moved to the
			// front.
			if(defaultSkinItem != null)
			{
				defaultSkinItem.transform.SetAsFirstSibling();
			}
        }

        _premiumContainer.parent.parent.GetComponentInChildren<LocalizedText>().color = RarityManager.instance.GetRarityColor(_premiumContainer.rarity);
        // An SGVipItem gets two views, initialised with true and then false. Any other shop item
        // gets one view.
        foreach (string shopId in _premiumGunShopIds)
        {
            SkinItem skin = ShopManager.instance.GetItem<SkinItem>(shopId);
            if (skin as SGVipItem != null)
            {
                SGPremiumItemView skinItem = Instantiate(_premiumItemView);
                skinItem.transform.SetParent(_premiumContainer.parent, false);
                skinItem.Init((SGVipItem)skin, true);
                skinItem = Instantiate(_premiumItemView);
                skinItem.transform.SetParent(_premiumContainer.parent, false);
                skinItem.Init((SGVipItem)skin, false);
            }
            else
            {
                SGPremiumItemView skinItem = Instantiate(_premiumItemView);
                skinItem.transform.SetParent(_premiumContainer.parent, false);
                skinItem.Init(skin);
            }
        }
        
    }
    
    /// <summary>
    /// Parks the highlight under the item's first child Image at local zero to take its position.
    /// It then moves the highlight to the item's parent as the first sibling, keeping that world
    /// position, so it draws behind the item views. The base method then scrolls to it.
    /// </summary>
    private void CenterOnItem(SkinItemView item)
    {
        _itemSelection.SetParent(item.GetComponentInChildren<Image>().transform);
        _itemSelection.SetAsLastSibling();
        _itemSelection.localPosition = Vector3.zero;
        _itemSelection.SetParent(item.transform.parent);
        _itemSelection.SetAsFirstSibling();
        if (_itemSelection != null && _scrollRect != null)
        {
            base.CenterOnItem(_itemSelection);
        }
    }

    protected override void OnHide()
    {
        CenterOnItem(_previousSelectedItem);
        SkinManager.instance.SetSelectedSkin(_previousSelectedItem.data);
    }

    protected override void OnFocused()
    {
        CenterOnItem(_previousSelectedItem);
        SkinManager.instance.SetSelectedSkin(_previousSelectedItem.data);
        if (_rewardedButtonBumpAnimator.isActiveAndEnabled)
        {
            // Beats only when gacha cannot be rolled and at least one skin in the pool is still
            // locked.
            _rewardedButtonBumpAnimator.SetBool("ShouldBeat", !SkinManager.instance.CanRollGacha(_gunGatchaPoolName)
                                                          && SkinManager.instance.GetLockedSkinsCount(_gunGatchaPoolName) > 0);
        }
    }

    /// <summary>
    /// Signature matches onCurrencyChanged; the amount is ignored and the same beat condition is
    /// recomputed.
    /// </summary>
    private void UpdateRewardButtonAnimator(int currency)
    {
        if (_rewardedButtonBumpAnimator.isActiveAndEnabled)
        {
            _rewardedButtonBumpAnimator.SetBool("ShouldBeat", !SkinManager.instance.CanRollGacha(_gunGatchaPoolName)
                                                              && SkinManager.instance.GetLockedSkinsCount(_gunGatchaPoolName) > 0);
        }
    }

    /// <summary>
    /// Signature matches onSkinUnlocked; the arguments are ignored.
    /// </summary>
    private void UpdateRewardButtonAnimator(SkinData unlockedSkin, bool isGacha)
    {
        if (_rewardedButtonBumpAnimator.isActiveAndEnabled)
        {
            _rewardedButtonBumpAnimator.SetBool("ShouldBeat", !SkinManager.instance.CanRollGacha(_gunGatchaPoolName)
                                                              && SkinManager.instance.GetLockedSkinsCount(_gunGatchaPoolName) > 0);
        }
    }



    /// <summary>
    /// Stops firing, and remembers the item as the fallback only when it is unlocked.
    /// </summary>
    protected override void OnSkinSelected(SkinItemView item)
    {
        if (_player)
        {
            _player.StopFiring();
        }
        
        if(item.data.isUnlocked)
        {
            _previousSelectedItem = item;
        }

        // Only during initialisation is a locked item replaced. After that, locked items can be
        // previewed.
        if (_initializing && !item.data.isUnlocked)
        {
            if (_previousSelectedItem == null)
            {
                _previousSelectedItem = InitPreviousSelectedItem();
            }
            item = _previousSelectedItem;
        }
        _selectedItem = item;
        
        item.RefreshLockStatus();

        // Same highlight move as CenterOnItem, but without scrolling.
        _itemSelection.SetParent(item.GetComponentInChildren<Image>().transform);
        _itemSelection.SetAsLastSibling();
        _itemSelection.localPosition = Vector3.zero;
        _itemSelection.SetParent(item.transform.parent);
        _itemSelection.SetAsFirstSibling();

        // The gun stats and labels below are read through SGSkinData.
        SGSkinData skin = item.data as SGSkinData;
        _skinShareBtn.SetParameters(skin);
        _weaponName.text = LocalizationManager.instance.GetLocalizedString(skin.displayNameKey);
        // A capacity of 0 means infinite ammo and shows the infinity label and text.
        if (skin.gunData.capacity == 0)
        {
            _ammoCount.text = LocalizationManager.instance.GetLocalizedString(_infinityAmmoCountLocalizationKey);
            _infinityAmmoText.SetActive(true);
        }
        else
        {
            _ammoCount.text = string.Format( LocalizationManager.instance.GetLocalizedString(_ammoCountLocalizationKey), skin.gunData.capacity);
            if (_infinityAmmoText.activeSelf) _infinityAmmoText.SetActive(false);
        }
        
        // Stats stay hidden for locked skins unless they are Premium.
        _gunDescription.SetActive(item.data.isUnlocked || ((SGSkinData)_selectedItem.data).Rarity == SkinRarity.Premium);
        if(!item.data.isUnlocked && _player && ((SGSkinData)_selectedItem.data).Rarity != SkinRarity.Premium)
        {
            SpriteRenderer[] playerSprites = _player.GetComponentsInChildren<SpriteRenderer>();
            //Darken player sprite if player doesn't unlock the item yet
            foreach(SpriteRenderer sprite in playerSprites)
            {
                sprite.color = Color.black;
            }
        }

        // For a locked Legendary skin, the first unlock argument is parsed as the required boss
        // count. If 5 are required and 3 have been fought, the condition text is formatted with 2.
        // Once enough bosses have been fought, the boss gate text is shown instead.
        if (skin.Rarity == SkinRarity.Legendary && !skin.isUnlocked)
        {
            _gunUnlockCondition.gameObject.SetActive(true);
            if (skin.unlockConditionArguments != null && skin.unlockConditionArguments.Length > 0)
            {
                int bossCountUnlock = int.Parse(skin.unlockConditionArguments[0]);
                int foughtBosses = SGBossPage.numberFoughtBosses;

                if (bossCountUnlock > foughtBosses)
                {
                    _gunUnlockCondition.text = string.Format(
                        LocalizationManager.instance.GetLocalizedString(skin.unlockConditionKey),
                        bossCountUnlock - foughtBosses);
                }
                else
                {
                    _gunUnlockCondition.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.BossGateShowdown);
                }
            }
            else
            {
                _gunUnlockCondition.text = LocalizationManager.instance.GetLocalizedString(skin.unlockConditionKey);    
            }
        }
        else
        {
            _gunUnlockCondition.gameObject.SetActive(false);
        }

        // Fire rate is filled into the localized format for every skin, locked or not.
        _fireRate.text = string.Format(LocalizationManager.instance.GetLocalizedString(_fireRateLocalizationKey), skin.fireRate);

	}

    public void OnPointerDownGun()
    {
        // Firing the preview gun is allowed only for unlocked or Premium skins.
        if (_selectedItem.data.isUnlocked || ((SGSkinData)_selectedItem.data).Rarity == SkinRarity.Premium)
        {
            _player.OverrideGunShot();
        }
    }

    public void OnPointerUpGun()
    {
        _player.StopFiring();
    }
    #endregion
}
