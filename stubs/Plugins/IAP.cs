// Stand-in for the Sdkbox IAP plugin (the platform store). It takes no payment: it lists the products
// it was configured with, a purchase ends in onFailure, a restore completes with nothing restored.
// Only a test's own call to LetNextPurchaseSucceed() makes the next purchase succeed; its receipt, a week's
// subscription from now, is known to the App Store receipt stand-in.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing.Security;

namespace Sdkbox
{
    public class IAP : MonoBehaviour
    {
        [Serializable] public class BoolEvent : UnityEvent<bool> { }
        [Serializable] public class StringEvent : UnityEvent<string> { }
        [Serializable] public class ProductEvent : UnityEvent<Product> { }
        [Serializable] public class ProductsEvent : UnityEvent<Product[]> { }
        [Serializable] public class ProductStringEvent : UnityEvent<Product, string> { }
        [Serializable] public class BoolStringEvent : UnityEvent<bool, string> { }

        [Serializable]
        public class Callbacks
        {
            public BoolEvent onInitialized = new BoolEvent();
            public ProductsEvent onProductRequestSuccess = new ProductsEvent();
            public StringEvent onProductRequestFailure = new StringEvent();
            public ProductEvent onSuccess = new ProductEvent();
            public ProductStringEvent onFailure = new ProductStringEvent();
            public ProductEvent onCanceled = new ProductEvent();
            public ProductEvent onRestored = new ProductEvent();
            public BoolStringEvent onRestoreComplete = new BoolStringEvent();
        }

        public Callbacks callbacks = new Callbacks();

        // The products the store sells, as the scene configures them.
        public List<Product> products = new List<Product>();

        private bool _nextPurchaseSucceeds;

        // A store initialises once every Awake has run, then sends its product list.
        private void Start()
        {
            callbacks.onInitialized.Invoke(true);
            getProducts();
        }

        public void getProducts()
        {
            callbacks.onProductRequestSuccess.Invoke(products.ToArray());
        }

        public void purchase(string name)
        {
            bool succeeds = _nextPurchaseSucceeds;
            _nextPurchaseSucceeds = false;
            Product product = products.Find(p => p.name == name);
            if (product == null)
            {
                callbacks.onFailure.Invoke(new Product { name = name }, $"Product '{name}' is not sold by this store");
            }
            else if (succeeds)
            {
                product.receipt = $"stand-in receipt for {product.id}";
                product.receiptCipheredPayload = Convert.ToBase64String(Encoding.UTF8.GetBytes(product.receipt));
                AppleReceiptParser.Issue(product.receipt, product.id, DateTime.UtcNow.AddDays(7));
                Debug.Log($"[Store] '{name}' purchased (allowed by a test)");
                callbacks.onSuccess.Invoke(product);
            }
            else
            {
                Debug.Log($"[Store] '{name}' not purchased: this store takes no payment");
                callbacks.onFailure.Invoke(product, "Payment not completed");
            }
        }

        public void restore()
        {
            Debug.Log("[Store] restore: nothing to restore");
            callbacks.onRestoreComplete.Invoke(true, "No purchases to restore");
        }

        // For tests only: the next purchase() succeeds, then the store is unpaid again.
        public void LetNextPurchaseSucceed()
        {
            _nextPurchaseSucceeds = true;
        }
    }
}
