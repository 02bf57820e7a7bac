using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Shop item to remove ads from the game.
    /// </summary>
    [CreateAssetMenu(fileName = "RemoveAdsItem",menuName = "Shop/Remove Ads Item")]
    public class RemoveAdsItem : ShopItem {
        /// <summary>
        /// Non-consumable, so Restore disables ads again for a past purchase.
        /// </summary>
        public override ShopItemType GetItemType() {
            return ShopItemType.NonConsumable;
        }


        protected override void OnBought() {
            SingletonMB<AdsManager>.instance.DisableAds(true);
        }
    }
}
