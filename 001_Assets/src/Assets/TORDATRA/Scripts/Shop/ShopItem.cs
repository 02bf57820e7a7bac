using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Base abstract class for Shop item buyable in the shop.
    /// </summary>
    public abstract class ShopItem : ScriptableObject {
        /// <summary>
        /// shopId is the ShopManager lookup key. iapId is what is sent to the store and matched in
        /// subscription checks.
        /// </summary>
        public string shopId;
        public string iapId;
        [Tooltip("Default price to display (in $) if the store cannot be reached.")]
        public float defaultPriceValue;

        public Sprite sprite;
        
        /// <summary>
        /// Called when the item is bought.
        /// </summary>
        protected abstract void OnBought();
        
        /// <summary>
        /// Returns the type of shop item.
        /// </summary>
        /// <returns>The type of shop item.</returns>
        public abstract ShopItemType GetItemType();


        /// <summary>
        /// Buy the item.
        /// </summary>
        /// <param name="callback">Callback invoked with true if the Buy succeed, false otherwise.</param>
        /// <param name="showIapPopup"> If true, shows a popup to the player when the Buy is better, also display a loading popup if needed.</param>
        public virtual bool Buy(System.Action<bool> callback = null, bool showIapPopup = true) {
            // OnBought runs only on success and before the callback, so the callback sees the item
            // already granted.
            return SingletonMB<InApp.IapManager>.instance.Buy(iapId, (result, id, error) => {
                if (result) {
                    OnBought();
                }
                
                callback?.Invoke(result);
            }, showIapPopup);
        }


        /// <summary>
        /// Restore the Buy based on the history saved in the platform.
        /// </summary>
        public virtual void Restore() {
            // Only non-consumables are granted again here. Subscriptions are handled through
            // OnCheckSubscription instead.
            if(GetItemType() == ShopItemType.NonConsumable)
                OnBought();
        }


        /// <summary>
        /// Called when the subscription validity is fetched on the platform store.
        /// </summary>
        /// <param name="isValid">Whether the subscription is valid.</param>
        public virtual void OnCheckSubscription(bool isValid) {
            
        }


        /// <summary>
        /// Returns a default price for the item in string format (for when the platform store cannot be reached).
        /// </summary>
        /// <returns>The default price for the item in string format.</returns>
        public string GetDefaultPrice() {
            // "C" uses the current culture's currency format, so the fallback symbol follows the
            // device culture rather than being fixed to dollars.
            return defaultPriceValue.ToString("C");
        }
        
        
        /// <summary>
        /// Returns the price in the platform store or the default one if the store is unreachable.
        /// </summary>
        /// <returns>The price as a string with the localized currency.</returns>
        public string GetPriceString() {
            // The store's price string is shown as given. A missing product or an empty price
            // falls back to the default price.
            if (SingletonMB<InApp.IapManager>.instance.TryGetProduct(iapId, out var product)) {
                string priceValue = product.price;
                
                return string.IsNullOrEmpty(priceValue) ? GetDefaultPrice() : priceValue;
            }

            return GetDefaultPrice();
        }
    }
}
