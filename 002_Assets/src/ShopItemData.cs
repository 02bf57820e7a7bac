using UnityEngine;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// An entry of the coin shop: a shop item (coin pack, no-ads) by its shop id, or coins for a rewarded video.
/// </summary>
[System.Serializable]
public class ShopItemData
{
    public ShopItemType type;
    [Tooltip("Id of the item in the ShopManager (unused for a rewarded video).")]
    public string shopItemId;
    [Tooltip("Picture of the entry when it has no shop item (rewarded video).")]
    public Sprite spriteOverride;
}
