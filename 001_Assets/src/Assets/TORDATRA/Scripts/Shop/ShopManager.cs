using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit {
    /// <summary>
    /// Global manager for all the items in the shop.
    /// </summary>
    public class ShopManager : SingletonMB<ShopManager> {
        [SerializeField] private ShopItem[] _items;

        private Dictionary<string, ShopItem> _itemMap = new Dictionary<string, ShopItem>();
        private List<ShopItem> _subscriptionItems = new List<ShopItem>();

        
        /// <summary>
        /// shopIds must be unique. Dictionary.Add throws on a duplicate.
        /// </summary>
        protected override void OnAwake() {
            foreach (var item in _items) {
                _itemMap.Add(item.shopId, item);

                if (item.GetItemType() == ShopItemType.Subscription) {
                    _subscriptionItems.Add(item);
                }
            }

            // Subscriptions are checked here once, then again on product load, purchase, restore
            // and resume.
            CheckSubscriptions();
            
            SingletonMB<InApp.IapManager>.instance.onRestored += OnRestored;
            SingletonMB<InApp.IapManager>.instance.onPurchased += OnPurchased;
            SingletonMB<InApp.IapManager>.instance.onProductsLoaded += OnProductsLoaded;
        }
        

        private void OnProductsLoaded()
        {
            CheckSubscriptions();
        }


        private void OnPurchased(bool result, string id, string error) {
            if (!result) {
                return;
            }

            CheckSubscription(id);
        }


        /// <summary>
        /// The restored id is looked up by shopId. CheckSubscription below matches it against iapId
        /// instead.
        /// </summary>
        private void OnRestored(string id) {
            if (!_itemMap.ContainsKey(id)) {
                return;
            }

            _itemMap[id].Restore();
            CheckSubscription(id);
        }


        private void CheckSubscriptions() {
            foreach (var item in _subscriptionItems) {
                item.OnCheckSubscription(SingletonMB<InApp.IapManager>.instance.IsSubscriptionValid(item.iapId));
            }
        }


        /// <summary>
        /// Only the first subscription item with this iapId is updated.
        /// </summary>
        private void CheckSubscription(string id) {
            for (int i = 0; i < _subscriptionItems.Count; i++) {
                if (!_subscriptionItems[i].iapId.Equals(id)) {
                    continue;
                }

                _subscriptionItems[i].OnCheckSubscription(SingletonMB<InApp.IapManager>.instance.IsSubscriptionValid(id));
                break;
            }
        }


        /// <summary>
        /// Returns the item matching the given id.
        /// </summary>
        /// <param name="id">Id of the item.</param>
        /// <returns>The item matching the given id.</returns>
        public ShopItem GetItem(string id) {
            // Throws KeyNotFoundException for an unknown id. The generic overload returns null
            // when the item is not of type T.
            return _itemMap[id];
        }

        /// <summary>
        /// Returns the item matching the given id, cast in the specified type.
        /// </summary>
        /// <param name="id">Id of the item.</param>
        /// <typeparam name="T">Type of the item to cast to.</typeparam>
        /// <returns>The item matching the given id cast in the specified type.</returns>
        public T GetItem<T>(string id) where T : ShopItem {
            return GetItem(id) as T;
        }


        // Called whenever the game focus changed.
        void OnApplicationPause(bool pause)
        {
            if (pause) { // we want apps to initialize only when they're in focus
                return;
            }

            // On iOS restore is always called with a dialog popping up to sign in, we track it here to check
            // subscriptions only once.
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                // On iOS the check waits for the restore callback, whatever its result. On other
                // platforms it runs immediately. Products are reloaded on every resume.
                SingletonMB<InApp.IapManager>.instance.RestorePurchases(null, (result, message) => {
                    CheckSubscriptions();
                }, false);
            } else {
                CheckSubscriptions();
            }
            
            SingletonMB<InApp.IapManager>.instance.LoadProducts();
        }

        public ShopItem Debug_GetSubscriptionItem()
        {
            return null;
        }
    }
}
