using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Shop item to add or remove currencies in the game.
    /// </summary>
    [CreateAssetMenu(fileName = "CurrencyItem",menuName = "Shop/Currency Item")]
    public class CurrencyItem : ShopItem {

        /// <summary>
        /// Passed to StatsManager.AddCurrency on purchase. A negative value removes currency.
        /// </summary>
        public int amount;
        public bool shouldPreventUpdateDisplay;
        
        
        /// <summary>
        /// Consumable, so Restore never grants it again.
        /// </summary>
        public override ShopItemType GetItemType() {
            return ShopItemType.Consumable;
        }


        protected override void OnBought() {
            SingletonMB<StatsManager>.instance.AddCurrency(amount, shouldPreventUpdateDisplay);
        }
    }
}
