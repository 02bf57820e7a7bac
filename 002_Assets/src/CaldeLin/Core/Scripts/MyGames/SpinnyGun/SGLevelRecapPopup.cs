using System;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGLevelRecapPopup : Popup
{
    [SerializeField]
    Transform _itemsParent;

    [SerializeField]
    SGLevelRecapItem _sgLevelRecapItem;

    [SerializeField]
    LocalizationKey _levelRecapTitle;

    [SerializeField]
    LocalizationKey _allSkinsUnlockTitle;

    protected override void OnShow()
    {
        base.OnShow();

        _titleTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_levelRecapTitle);
        _mainBtnText.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(LocalizationKey.CONTINUE);

        var haveItem = InstantiateItems();

        if (!haveItem)
        {
            _itemsParent.gameObject.SetActive(false);
            _contentTextUI.text = SingletonMB<LocalizationManager>.instance.GetLocalizedString(_allSkinsUnlockTitle);
        }
        else
        {
            _itemsParent.gameObject.SetActive(true);
        }

        base.SetUIElementsActive(true, !haveItem, true, false);
    }

    private bool InstantiateItems()
    {
        int currentLevel = SingletonMB<ProgressionManager>.instance.GetLevel();

        bool haveItem = false;

        for (int i = 0; i < SingletonMB<ProgressionManager>.instance.skinsToUnlock.Length; i++)
        {
            int tempLevel = SingletonMB<ProgressionManager>.instance.skinsToUnlock[i].levelToUnlock;

            if (currentLevel < tempLevel && !SingletonMB<ProgressionManager>.instance.skinsToUnlock[i].skin.isUnlocked)
            {
                haveItem = true;

                var badge = SingletonMB<LevelBadgeManager>.instance.GetBadgeFromLevel(tempLevel);

                var gunSprite = (SingletonMB<ProgressionManager>.instance.skinsToUnlock[i].skin as SGSkinData).sprite;

                var item = Instantiate(_sgLevelRecapItem, _itemsParent);

                var color = SingletonMB<RarityManager>.instance.GetRarityColor((SingletonMB<ProgressionManager>.instance.skinsToUnlock[i].skin as SGSkinData).Rarity);

                item.SetParameters(tempLevel, badge.badge, gunSprite, color);
            }
        }

        return haveItem;
    }

    private void CleanItems()
    {
        Transform[] transforms = new Transform[_itemsParent.childCount];

        for (int i = 0; i < _itemsParent.childCount; i++)
        {
            transforms[i] = _itemsParent.GetChild(i);
        }

        for (int i = 0; i < transforms.Length; i++)
        {
            UnityEngine.Object.Destroy(transforms[i].gameObject);
        }
    }

    public override void OnClose()
    {
        base.OnClose();
        CleanItems();

        _itemsParent.gameObject.SetActive(false);
    }
}
