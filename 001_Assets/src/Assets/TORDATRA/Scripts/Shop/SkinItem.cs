/*
 * Shop asset sold as non-consumable; on purchase or restore it unlocks its skin through
 * SkinManager without charging currency.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    [CreateAssetMenu(fileName = "SkinItem",menuName = "Shop/Skin Item")]
    public class SkinItem : ShopItem {
        public SkinData skin;
        

        public override ShopItemType GetItemType() {
            return ShopItemType.NonConsumable;
        }


        protected override void OnBought() {
            SingletonMB<SkinManager>.instance.UnlockSkin(skin, true);
        }
    }
}
