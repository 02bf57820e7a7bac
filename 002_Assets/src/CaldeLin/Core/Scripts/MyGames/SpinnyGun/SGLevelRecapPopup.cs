/*
 * Recap popup listing upcoming gun skins. For each skin still locked whose unlock level is above
 * the current level, it instantiates an SGLevelRecapItem with that level, its badge, the gun
 * sprite and its rarity colour. If none qualify, the list is hidden and a localized all-unlocked
 * message is shown instead. OnClose destroys every child of the list parent, so the next OnShow
 * starts empty.
 */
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

        _titleTextUI.text = LocalizationManager.instance.GetLocalizedString(_levelRecapTitle);
        _mainBtnText.text = LocalizationManager.instance.GetLocalizedString(LocalizationKey.CONTINUE);

        var haveItem = InstantiateItems();

        if (!haveItem)
        {
            _itemsParent.gameObject.SetActive(false);
            _contentTextUI.text = LocalizationManager.instance.GetLocalizedString(_allSkinsUnlockTitle);
        }
        else
        {
            _itemsParent.gameObject.SetActive(true);
        }

        // Passes !haveItem as the second element flag, matching the all-unlocked message set
        // above.
        base.SetUIElementsActive(true, !haveItem, true, false);
    }

    private bool InstantiateItems()
    {
        int currentLevel = ProgressionManager.instance.GetLevel();

        bool haveItem = false;

        for (int i = 0; i < ProgressionManager.instance.skinsToUnlock.Length; i++)
        {
            int levelToUnlock = ProgressionManager.instance.skinsToUnlock[i].levelToUnlock;

            // Skips skins already reachable at this level and skins already unlocked.
            if (currentLevel < levelToUnlock && !ProgressionManager.instance.skinsToUnlock[i].skin.isUnlocked)
            {
                haveItem = true;

                var badge = LevelBadgeManager.instance.GetBadgeFromLevel(levelToUnlock);

                // The skin must be an SGSkinData, otherwise the as-cast yields null and reading
                // sprite throws.
                var gunSprite = (ProgressionManager.instance.skinsToUnlock[i].skin as SGSkinData).sprite;

                var item = Instantiate(_sgLevelRecapItem, _itemsParent);

                var color = RarityManager.instance.GetRarityColor((ProgressionManager.instance.skinsToUnlock[i].skin as SGSkinData).Rarity);

                item.SetParameters(levelToUnlock, badge.badge, gunSprite, color);
            }
        }

        return haveItem;
    }

    private void CleanItems()
    {
        // Children are collected first, then destroyed; Destroy takes effect at the end of the
        // frame.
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
