/*
 * Wraps the Sdkbox IAP component in a singleton that loads products, sends purchases and restores,
 * and reports results through per-call handlers, public events and an optional popup. Buy and
 * RestorePurchases store the caller's handlers in fields, and the store callbacks later use and
 * clear them. A second Buy is rejected while a purchase is pending, and a restore is rejected
 * while a restore handler is still set. On Android, store events are queued under a lock and
 * replayed on the main thread by a coroutine, and the names of owned products are kept in a set
 * saved to PlayerPrefs as a comma-joined string. On other platforms the Apple receipt is parsed to
 * keep each subscription's expiry in PlayerPrefs as seconds since 1970.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing.Security;
using Sdkbox;
using Debug = UnityEngine.Debug;


namespace TORDATRA.TelbetorStarterKit.InApp
{

    /// <summary>
    /// Unity adds an Sdkbox.IAP component next to this one, so the GetComponent call in OnAwake
    /// always finds it.
    /// </summary>
    [RequireComponent(typeof(Sdkbox.IAP))]
    public class IapManager : SingletonMB<IapManager>
    {
        #region Callbacks
        public delegate void StoreInitCallback(string[] purchases);
        /// <summary>
        /// result is true on success; error is an empty string on success and carries the message
        /// on failure.
        /// </summary>
        public delegate void PurchaseCompleteCallback(bool result, string id, string error);
        public delegate void PurchaseRestoredCallback(bool result, string message);
        public delegate void ProductRestoredCallback(string productName);

        public event Action onProductsLoaded;
        public event StoreInitCallback onStoreInitialized;
        public event PurchaseCompleteCallback onPurchased;
        public event ProductRestoredCallback onRestored;
        #endregion // Callbacks

        #region Constants
        /// <summary>
        /// Unix epoch in UTC; subscription expiry times are stored as int seconds counted from it.
        /// </summary>
        private readonly DateTime EPOCH_START = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// The full key is this prefix plus the product name, and its value is the expiry in epoch
        /// seconds.
        /// </summary>
        private const string SUBSCRIPTION_KEY_PREFIX = "subscription_exp_";
        /// <summary>
        /// PlayerPrefs key for the comma-joined names of owned Android products, e.g. two products
        /// stored as "a,b".
        /// </summary>
        private const string GP_PURCHASES_KEY = "gp_purchases";
        #endregion // Constants

        #region Private member
        /// <summary>
        /// Products keyed by name. OnProductsLoaded fills it once per name, and Buy and the
        /// subscription checks look names up here.
        /// </summary>
        private Dictionary<string, Sdkbox.Product> _products = new Dictionary<string, Sdkbox.Product>();
        /// <summary>
        /// Names reported by OnRestored during the current Android restore. The list is cleared
        /// when a restore starts and copied into _gpPurchases when the restore completes
        /// successfully.
        /// </summary>
        private List<string> _restoredGpPurchases = new List<string>();

        private IapPopup _popup;

        private Sdkbox.IAP _iap;

        /// <summary>
        /// Called once for each restored product while a restore started by RestorePurchases is
        /// pending; OnRestoreComplete clears it.
        /// </summary>
        private PurchaseCompleteCallback _currentRestoredPurchaseHandler;
        /// <summary>
        /// Handler of the pending Buy. Together with _purchasingProductName it marks a purchase in
        /// progress.
        /// </summary>
        private PurchaseCompleteCallback _purchaseCompleteCallback;
        private PurchaseRestoredCallback _purchaseRestoredCallback;

        /// <summary>
        /// Android: products owned in this session, built from purchases and successful restores;
        /// stays null until the first add.
        /// </summary>
        private HashSet<string> _gpPurchases;
        /// <summary>
        /// Android: the set loaded from PlayerPrefs at start. IsSubscriptionValid falls back to it
        /// only while _gpPurchases is still null.
        /// </summary>
        private HashSet<string> _savedGpPurchases;
        private StringBuilder _gpPurchasesSerializer;

        public static SimulationMode simulationMode = SimulationMode.AlwaysSucced;

        /// <summary>
        /// Name of the product being bought. While it is non-null, Buy rejects new purchases;
        /// success or failure of that product clears it.
        /// </summary>
        private string _purchasingProductName;
        /// <summary>
        /// Tracks the Android fallback in which a failed non-consumable purchase starts a silent
        /// restore to see whether the product is already owned.
        /// </summary>
        private SubPurchaseCheckState _checkSubPurchaseState;

        private bool _isInitialized;
        private bool _isShowingPopup;

        /// <summary>
        /// Store-init result waiting for the main thread; null means nothing is pending.
        /// </summary>
        private bool? _storeInitResult;
        private List<Callback<Product[]>> _productsLoadedCallbacks;
        private List<Callback<string>> _stringCallbacks;
        private List<Callback<Product>> _productCallbacks;
        private List<Callback<Product, string>> _productStringCallbacks;
        private List<Callback<bool, string>> _boolStringCallbacks;
        /// <summary>
        /// Guards the callback queues and _storeInitResult, which the store's threads write and the
        /// CheckCallbacks coroutine reads.
        /// </summary>
        private System.Object _callbacksLock;
        /// <summary>
        /// Set whenever something is queued, so the coroutine takes the lock only when there is
        /// work. It is volatile so the main thread sees writes made on other threads.
        /// </summary>
        private volatile bool _callbacksFlag = false;

        #endregion // Private member

        /// <summary>
        /// OnProductFailed moves NotChecking to Checking when it starts the fallback restore, and
        /// OnRestored sets Found when it sees the product. OnRestoreComplete always resets the
        /// state to NotChecking.
        /// </summary>
        private enum SubPurchaseCheckState : int
        {
            NotChecking = 0,
            Checking = 1,
            Found = 2
        }
        /// <summary>
        /// A queued one-argument store callback: the handler and the value to pass to it later on
        /// the main thread.
        /// </summary>
        private struct Callback<T>
        {
            public T arg;
            public Action<T> function;
        }

        private struct Callback<T0, T1>
        {
            public T0 arg0;
            public T1 arg1;
            public Action<T0, T1> function;
        }

        /// <summary>
        /// On Android every store event goes through the queue set up by
        /// InitThreadedCallbacksRelay; on other platforms the handlers are attached to the store
        /// events directly.
        /// </summary>
        protected override void OnAwake()
        {
            _iap = GetComponent<Sdkbox.IAP>();
            _isInitialized = false;
            if (Application.platform == RuntimePlatform.Android)
            {
                // The saved set is loaded before any store event can arrive, so
                // IsSubscriptionValid can answer before the first restore finishes.
                LoadSavedGpPurchases();
                InitThreadedCallbacksRelay();
            }
            else
            {
                _iap.callbacks.onInitialized.AddListener(OnStoreInit);
                _iap.callbacks.onProductRequestSuccess.AddListener(OnProductsLoaded);
                _iap.callbacks.onProductRequestFailure.AddListener(OnProductsLoadFailed);
                _iap.callbacks.onSuccess.AddListener(OnProductSuccess);
                _iap.callbacks.onFailure.AddListener(OnProductFailed);
                _iap.callbacks.onCanceled.AddListener(OnProductCanceled);
                _iap.callbacks.onRestored.AddListener(OnRestored);
                _iap.callbacks.onRestoreComplete.AddListener(OnRestoreComplete);
            }
        }

        #region Static SDKBox method
        private void OnStoreInit(bool result)
        {
            Debug.LogFormat("Store init: {0}", result);
            _isInitialized = true;

            if (Application.platform == RuntimePlatform.Android)
            {
                // Right after init on Android, a silent restore with no handlers and no popup
                // rebuilds the owned set.
                RestorePurchases(null, null, false);
            }
        }
        #endregion // Static SDKBox methods

        #region Load Products
        /// <summary>
        /// A null or empty list is handled as a load failure. The first product with a given name
        /// is kept and later duplicates are ignored.
        /// </summary>
        private void OnProductsLoaded(Product[] products)
        {
            if (products == null || products.Length == 0)
            {
                OnProductsLoadFailed("No products could be loaded.");
                return;
            }

            foreach (var product in products)
            {
                if (!_products.ContainsKey(product.name))
                { // safeguard
                    _products.Add(product.name, product);
                }
            }

            // Also marks the store as ready, so Buy accepts purchases once products have arrived.
            _isInitialized = true;

            if (onProductsLoaded != null)
            {
                onProductsLoaded();
            }
        }

        private void OnProductsLoadFailed(string error)
        {
            Debug.LogError(error);
        }
        #endregion // Load Products

        #region Purchase
        /// <summary>
        /// Records ownership, reads the receipt fields for the platform, notifies the Buy handler,
        /// clears the pending purchase, closes the popup and raises onPurchased. OnRestored also
        /// calls it when the Android fallback finds the failed product already owned.
        /// </summary>
        private void OnProductSuccess(Product product)
        {
            string receipt;
            string signature;
            string transactionId;
            if (Application.platform == RuntimePlatform.Android)
            {
                // Every purchased product joins the in-memory set, so a consumable counts as owned
                // until a successful restore rebuilds the set.
                AddGpPurchase(product.name);
                if (product.type != Product.Type.CONSUMABLE)
                { // Only save non-consumables to keep track of what the player owns
                    SaveGpPurchases();
                }
                receipt = product.receipt;
                signature = product.receiptCipheredPayload;
                transactionId = null;
			}
			else
			{
                // Elsewhere the ciphered payload is base64 receipt data. Decoding and parsing it
                // updates the stored subscription expiry and yields the transaction id.
                receipt = product.receiptCipheredPayload;
                signature = null;
                byte[] receiptData = Convert.FromBase64String(product.receiptCipheredPayload);
                transactionId = CheckSubscriptionAndGetTransactionId(product.name, receiptData);
            }

            if (!String.IsNullOrEmpty(_purchasingProductName))
            {
                Tracking.TransactionData td;
                td.productId = product.id;
                td.currencyCode = product.currencyCode;
                td.quantity = 1;
                td.receipt = receipt;
                td.signature = signature;
                td.transactionId = transactionId;
                td.unitPrice = product.priceValue;
            }

            // The handler runs before the pending fields are cleared, so a Buy made inside the
            // handler is rejected as still pending.
            if(_purchaseCompleteCallback != null)
                _purchaseCompleteCallback(true, product.name, string.Empty);

            if(_purchasingProductName != null)
            {
                _purchaseCompleteCallback = null;
                _purchasingProductName = null;
            }

            if(_isShowingPopup)
            {
                _popup.UpdatePopup(IapPopupType.Purchase);
                _isShowingPopup = false;
            }

            if (onPurchased != null)
            {
                onPurchased(true, product.name, string.Empty);
            }
        }

        private void OnProductCanceled(Product product)
        {
            OnProductFailed(product, $"Cancelled purchase of '{product.name}'");
        }

        private void OnProductFailed(Product product, string error) 
        {
            // Android fallback for a failed non-consumable when the message does not start with
            // "Cancel": a silent restore checks whether the product is already owned. The answer
            // comes back through OnRestored (found) or OnRestoreComplete (not found). Only one
            // such check runs at a time.
            if (Application.platform == RuntimePlatform.Android &&
                _checkSubPurchaseState == SubPurchaseCheckState.NotChecking &&
                product.type == Product.Type.NON_CONSUMABLE &&
                !error.StartsWith("Cancel"))
            {
                _checkSubPurchaseState = SubPurchaseCheckState.Checking;
                RestorePurchases(null, null, false);
                return;
            }

            // Only failures for the product being bought reach the Buy handler and the popup;
            // other failures are dropped.
            if (product.name.Equals(_purchasingProductName))
            {       
                if(_purchaseCompleteCallback != null)
                    _purchaseCompleteCallback(false, _purchasingProductName, error);

                _purchaseCompleteCallback = null;
                _purchasingProductName = null;

                if (_isShowingPopup)
                {
                    _popup.UpdatePopup(IapPopupType.Error);
                    _isShowingPopup = false;
                }
            }
        }
        #endregion // Purchase

        #region Restore
        private void OnRestored(Product product)
        {
            Debug.LogFormat("Product '{0}' restored", product.name);
            Debug.Log(JsonUtility.ToJson(product));

            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the restored names are only collected here; OnRestoreComplete applies
                // them after a successful restore.
                _restoredGpPurchases.Add(product.name);
            }
            else
            {
                byte[] receiptData = Convert.FromBase64String(product.receiptCipheredPayload);
                CheckSubscriptionAndGetTransactionId(product.name, receiptData);
            }

            // A pending fallback check that finds the product being bought turns the earlier
            // failure into a success.
            if (_checkSubPurchaseState == SubPurchaseCheckState.Checking && product.name.Equals(_purchasingProductName))
            {
                _checkSubPurchaseState = SubPurchaseCheckState.Found;
                OnProductSuccess(product);
                return;
            }

            if (_currentRestoredPurchaseHandler != null)
            { 
                _currentRestoredPurchaseHandler(true, product.name, string.Empty);
            }

            if (onRestored != null)
            {
                onRestored(product.name);
            }
        }

        private void OnRestoreComplete(bool result, string message)
        {
            Debug.LogFormat("Restore has {0}: {1}", result ? "completed" : "failed", message);
            // Still Checking means OnRestored never saw the product. OnProductFailed is called
            // before the state is reset, so it skips its restore branch and reports the failure to
            // the Buy handler.
            if (_checkSubPurchaseState == SubPurchaseCheckState.Checking)
            {
                OnProductFailed(_products[_purchasingProductName],
                                string.Format("{0} was not found in purchased products.", _purchasingProductName));
            }

            _checkSubPurchaseState = SubPurchaseCheckState.NotChecking;

            // A successful restore replaces the in-memory owned set with the restored names and
            // saves it; a failed restore keeps the previous set.
            if(result)
            {
                _gpPurchases?.Clear();
                foreach(string gpPurchase in _restoredGpPurchases)
                {
                    AddGpPurchase(gpPurchase);
                }
                SaveGpPurchases();
            }

            if (_purchaseRestoredCallback != null)
                _purchaseRestoredCallback(result, message);

			// Clearing both handlers ends the pending restore, so RestorePurchases accepts a new
			// one.
			_currentRestoredPurchaseHandler = null;
			_purchaseRestoredCallback = null;

            if (_isShowingPopup)
            {
                _popup.UpdatePopup(result ? IapPopupType.Restore : IapPopupType.RestoreFailed);
                _isShowingPopup = false;
            }
        }
        #endregion // Restore

        #region Subscriptions
        /// <summary>
        /// Scans the receipt entries that match this product's store id. An entry whose expiration
        /// has year 1 (the DateTime default) does not expire; its transaction id is returned at
        /// once and PlayerPrefs is left as it was. Otherwise the latest expiry at or after the
        /// stored one wins and is written back. Example: stored 1000 s, entries expiring at 900 s
        /// and 2000 s → 2000 s is kept and its transaction id returned.
        /// </summary>
        private string CheckSubscriptionAndGetTransactionId(string id, byte[] receiptData)
        {
            string transactionId = null;
            // Names not yet in _products return null and leave PlayerPrefs untouched.
            if(!_products.ContainsKey(id))
            {
                return null;
            }
            string key = String.Format("{0}{1}", SUBSCRIPTION_KEY_PREFIX, id);
            // Starting from the stored expiry (0 maps to the epoch) means an older receipt entry
            // never shortens it.
            DateTime subscriptionPurchaseValidUntil = EPOCH_START.AddSeconds(PlayerPrefs.GetInt(key, 0));
            DateTime? cancellationDate = null;
            AppleReceipt receipt = new AppleReceiptParser().Parse(receiptData);
            foreach (AppleInAppPurchaseReceipt purchase in receipt.inAppPurchaseReceipts)
            {
                if(!String.Equals(purchase.productID, _products[id].id, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                DateTime subscriptionExpDate = purchase.subscriptionExpirationDate;
                if(subscriptionExpDate.Year == 1)
                {
                    return purchase.transactionID; // Lifetime validation; return first one
                }

                // Using >= lets an entry equal to the stored expiry still supply its transaction
                // id and cancellation date.
                if(subscriptionExpDate >= subscriptionPurchaseValidUntil)
                {
                    transactionId = purchase.transactionID;
                    subscriptionPurchaseValidUntil = subscriptionExpDate;
                    cancellationDate = purchase.cancellationDate;
                }
            }
            /*
             * A subscription may have been canceled early
             * When this happens, the "Expiration Date" may be in the future, but it will no longer be automatically extended
             * We cannot deduce this from the receipt, but we can from the StoreKit returning a non-null "Cancellation Date"
             */
            if(cancellationDate != null && cancellationDate.Value.Year > 1)
            {
                DateTime now = DateTime.UtcNow;
                if (cancellationDate.HasValue && cancellationDate.GetValueOrDefault() <= now)
                {
                    // Setting the expiry to now makes the strict now < epoch test in
                    // IsSubscriptionValid return false.
                    subscriptionPurchaseValidUntil = now;
                }
            }
            PlayerPrefs.SetInt(key, ToEpoch(subscriptionPurchaseValidUntil));
            return transactionId;
        }

        /// <summary>
        /// Truncates to whole seconds in an int, e.g. 1970-01-02 00:00:30 UTC gives 86430. The
        /// subtraction does not convert time zones.
        /// </summary>
        private int ToEpoch(DateTime date)
        {
            return (int)(date - EPOCH_START).TotalSeconds;
        }
        #endregion // Subscriptions

        #region Util
        /// <summary>
        /// Logs a Buy rejection and always returns false, so Buy can return its result directly.
        /// The handler gets false at once, and the error popup is shown only when a handler is
        /// given and showPopup is true.
        /// </summary>
        private bool HandleImmediatePurchaseError(string productName, string errorMsg, 
                                                  PurchaseCompleteCallback callback, bool showPopup)
        {
            Debug.LogError(errorMsg);
            if (callback != null)
            {
                if (showPopup)
                {
                    _popup.ShowErrorPopup();
                }
                callback(false, productName, errorMsg);
            }

            return false;
        }

        /// <summary>
        /// Waits one second of unscaled time, so it still fires while Pause holds timeScale at 0.
        /// It then reports success and closes the popup the same way a real purchase does.
        /// </summary>
        private IEnumerator SimulateDelayedCallback(PurchaseCompleteCallback callback, string productId)
        {
            yield return new WaitForSecondsRealtime(1.0f);
            if(callback != null)
            {
                callback(true, productId, string.Empty);
            }
            if(_isShowingPopup)
            {
                _popup.UpdatePopup(IapPopupType.Purchase);
                _isShowingPopup = false;
            }
        }

        private IEnumerator SimulateDelayedCallback(PurchaseRestoredCallback callback)
        {
            yield return new WaitForSecondsRealtime(1.0f);
            if (callback != null)
            {
                callback(true, null);
            }
            if (_isShowingPopup)
            {
                _popup.UpdatePopup(IapPopupType.Restore);
                _isShowingPopup = false;
            }
        }

        /// <summary>
        /// Creates the set on first use, which is why readers check _gpPurchases for null.
        /// </summary>
        private void AddGpPurchase(string productName)
        {
            if(_gpPurchases == null)
            {
                _gpPurchases = new HashSet<string>();
            }

            if(!_gpPurchases.Contains(productName))
            {
                _gpPurchases.Add(productName);
            }
        }

        /// <summary>
        /// A missing key leaves _savedGpPurchases null; a stored "a,b" becomes the set {a, b}.
        /// </summary>
        private void LoadSavedGpPurchases()
        {
            if(!PlayerPrefs.HasKey(GP_PURCHASES_KEY))
            {
                return;
            }

            string savedGpPurchases = PlayerPrefs.GetString(GP_PURCHASES_KEY);
            string[] purchases = savedGpPurchases.Split(',');
            _savedGpPurchases = new HashSet<string>(purchases);
            foreach (string purchase in _savedGpPurchases)
            {
                Debug.Log("Already purchased: " + purchase);
            }
        }

        /// <summary>
        /// Calls are compiled only when UNITY_ANDROID is defined, so other builds never write this
        /// key.
        /// </summary>
        [Conditional("UNITY_ANDROID")]
        private void SaveGpPurchases()
        {
            // An empty set deletes the key instead of storing an empty string.
            if(_gpPurchases == null || _gpPurchases.Count == 0)
            { // No purchases to save
                PlayerPrefs.DeleteKey(GP_PURCHASES_KEY);
                return;
            }

            if (_gpPurchasesSerializer == null)
            {
                _gpPurchasesSerializer = new StringBuilder();
            }

            // Reset before each use because the builder is kept between calls.
            _gpPurchasesSerializer.Length = 0;
            foreach (string productName in _gpPurchases)
            {
                _gpPurchasesSerializer.Append(productName);
                _gpPurchasesSerializer.Append(',');
            }
            _gpPurchasesSerializer.Length -= 1; // Remove extra ',' 
            PlayerPrefs.SetString(GP_PURCHASES_KEY, _gpPurchasesSerializer.ToString());
        }
        #endregion // Util

        #region Public methods
        /// <summary>
        /// Returns true only when the request is sent to the store, and the result arrives later
        /// through OnProductSuccess or OnProductFailed. A pending purchase, an uninitialized store
        /// or an unknown name calls the handler with false at once and returns false.
        /// </summary>
        public bool Buy(string productName, PurchaseCompleteCallback callback, bool showPopup = true)
        {
            // The popup is looked up once and cached for later calls.
            if (showPopup && _popup == null)
            {
                _popup = PopupView.GetPopup<IapPopup>();
            }

            if (_purchasingProductName != null)
            {
                return HandleImmediatePurchaseError(productName, "A purchase is already pending.", callback, showPopup);

            }

            if (!_isInitialized)
            {
                return HandleImmediatePurchaseError(productName,
                                                    $"Cannot buy'{productName}': store is not initialized",
                                                    callback, showPopup);
            }
            else if (_products.ContainsKey(productName))
            {
                if (showPopup)
                {
                    _isShowingPopup = true;
                    PopupView.ShowPopup<IapPopup>();
                }
                // The handler and name are stored before purchase is called, so a result delivered
                // during that call finds them.
                _purchaseCompleteCallback = callback;
                _purchasingProductName = productName;
                _iap.purchase(productName);
                return true;
            }

            return HandleImmediatePurchaseError(productName,
                                                $"Cannot buy'{productName}': product was not found",
                                                callback, showPopup);
        }

        /// <summary>
        /// restoredPurchasesHandler is called for each restored product and restoreCompleteCallback
        /// with the final result. A restore counts as pending only while one of them is set, so
        /// silent restores with both null neither get blocked nor block others.
        /// </summary>
        public void RestorePurchases(PurchaseCompleteCallback restoredPurchasesHandler, PurchaseRestoredCallback restoreCompleteCallback = null, bool showPopup = true)
        {
            if(showPopup && _popup == null)
            {
                _popup = PopupView.GetPopup<IapPopup>();
            }

			if (Application.platform == RuntimePlatform.Android)
			{
                // Clears this run's restored names even when the restore is then rejected.
                _restoredGpPurchases.Clear();
            }

            if (!_isInitialized)
            {
                Debug.LogError("RestorePurchases FAIL. Not initialized.");
                if (restoreCompleteCallback != null)
                    restoreCompleteCallback(false, "RestorePurchases FAIL. Not initialized.");
                if (showPopup)
                {
                    _popup.ShowErrorPopup();
                }
            }
            else if(_purchaseRestoredCallback != null || _currentRestoredPurchaseHandler != null)
            {
                Debug.LogError("A restore is already pending.");
                if (restoreCompleteCallback != null)
                    restoreCompleteCallback(false, "A restore is already pending.");
            }
            else
            {
                _purchaseRestoredCallback = restoreCompleteCallback;
                _currentRestoredPurchaseHandler = restoredPurchasesHandler;
                if (showPopup)
                {
                    _isShowingPopup = true;
                    PopupView.ShowPopup<IapPopup>();
                }

                _iap.restore();
            }
        }

        /// <summary>
        /// Restores with the popup shown and no handlers.
        /// </summary>
        public void RestorePurchases()
        {
            RestorePurchases(null);
        }

        /// <summary>
        /// On Android the answer is membership in the session set, or in the saved set while the
        /// session set is null. Elsewhere the stored expiry is refreshed from the app receipt file
        /// and compared with now. Example: stored 2000 and now 1999 → true; a stored 0 (never set)
        /// → false.
        /// </summary>
        public bool IsSubscriptionValid(string id)
        {
            if(Application.platform == RuntimePlatform.Android)
			{
                if(_gpPurchases == null)
                {
                    return _savedGpPurchases != null ? _savedGpPurchases.Contains(id) : false;
                }
                else
                {
                    return _gpPurchases.Contains(id);
                }
            }

            string receiptPath = ReceiptLocator.GetReceiptPath();
            if (File.Exists(receiptPath))
            {
                byte[] receiptData = File.ReadAllBytes(receiptPath);
                CheckSubscriptionAndGetTransactionId(id, receiptData);
            }
            else
            {
                Debug.LogWarning("The receipt was not found (fresh install?)");
            }

            int epoch = PlayerPrefs.GetInt(SUBSCRIPTION_KEY_PREFIX + id, 0);
            if (epoch == 0)
            {
                return false;
            }

            int now = ToEpoch(DateTime.UtcNow);
            return now < epoch;
        }

        /// <summary>
        /// On a miss, product gets a default Product and the method returns false.
        /// </summary>
        public bool TryGetProduct(string productName, out Product product)
        {
            if(_products == null)
            {
                product = new Product();
                return false;
            }

            if(_products.ContainsKey(productName))
            {
                product = _products[productName];
                return true;
            }

            product = new Product();
            return false;
        }

        /// <summary>
        /// Does nothing until the store is initialized; results come back through OnProductsLoaded
        /// or OnProductsLoadFailed.
        /// </summary>
        public void LoadProducts()
        {
            if (!_isInitialized)
            {
                return;
            }
            if (_iap != null)
                _iap.getProducts();
        }
        #endregion // Public methods

        #region Word around: "nevercalled" C# exception
        /// <summary>
        /// Each store event only queues its argument and handler under the lock. CheckCallbacks
        /// later runs them on the main thread, where the handlers touch PlayerPrefs and the popup.
        /// </summary>
        private void InitThreadedCallbacksRelay()
        {
            _callbacksLock = new System.Object();
            _productsLoadedCallbacks = new List<Callback<Product[]>>();
            _stringCallbacks = new List<Callback<string>>();
            _productCallbacks = new List<Callback<Product>>();
            _productStringCallbacks = new List<Callback<Product, string>>();
            _boolStringCallbacks = new List<Callback<bool, string>>();

            var callbacks = _iap.callbacks;
            callbacks.onInitialized.AddListener(OnStoreInitThreaded);
            callbacks.onProductRequestSuccess.AddListener((arg) =>
                AddCallback<Product[]>(_productsLoadedCallbacks, arg, OnProductsLoaded));
            callbacks.onProductRequestFailure.AddListener((arg) =>
                AddCallback<string>(_stringCallbacks, arg, OnProductsLoadFailed));
            callbacks.onSuccess.AddListener((arg) =>
                AddCallback<Product>(_productCallbacks, arg, OnProductSuccess));
            callbacks.onFailure.AddListener((arg0, arg1) =>
                AddCallback<Product, string>(_productStringCallbacks, arg0, arg1, OnProductFailed));
            // Success, cancel and restored events share one queue, so they replay in the order
            // they arrived.
            callbacks.onCanceled.AddListener((arg) =>
                AddCallback<Product>(_productCallbacks, arg, OnProductCanceled));
            callbacks.onRestored.AddListener((arg) =>
                AddCallback<Product>(_productCallbacks, arg, OnRestored));
            callbacks.onRestoreComplete.AddListener((arg0, arg1) =>
                AddCallback<bool, string>(_boolStringCallbacks, arg0, arg1, OnRestoreComplete));
            // Polls every half second of real time.
            StartCoroutine(CheckCallbacks(0.5f));
        }

        /// <summary>
        /// Only the latest init result is kept if several arrive before the coroutine runs.
        /// </summary>
        private void OnStoreInitThreaded(bool result)
        {
            lock (_callbacksLock)
            {
                _storeInitResult = result;
                _callbacksFlag = true;
            }
        }

        private void AddCallback<T>(List<Callback<T>> list, T arg, Action<T> function)
        {
            lock (_callbacksLock)
            {
                Callback<T> cb;
                cb.arg = arg;
                cb.function = function;
                list.Add(cb);
                _callbacksFlag = true;
            }
        }

        private void AddCallback<T0, T1>(List<Callback<T0, T1>> list, T0 arg0, T1 arg1, Action<T0, T1> function)
        {
            lock (_callbacksLock)
            {
                Callback<T0, T1> cb;
                cb.arg0 = arg0;
                cb.arg1 = arg1;
                cb.function = function;
                list.Add(cb);
                _callbacksFlag = true;
            }
        }

        /// <summary>
        /// Runs while CheckCallbacks holds the lock. A handler that queues from the main thread
        /// re-enters the lock, since Monitor is reentrant, and the loop re-reads Count, so the new
        /// entry runs in the same pass.
        /// </summary>
        private void ProcessCallbacks<T>(List<Callback<T>> callbacks)
        {
            for (int i = 0; i < callbacks.Count; i++)
            {
                callbacks[i].function(callbacks[i].arg);
            }
            callbacks.Clear();
        }

        private void ProcessCallbacks<T0, T1>(List<Callback<T0, T1>> callbacks)
        {
            for (int i = 0; i < callbacks.Count; i++)
            {
                callbacks[i].function(callbacks[i].arg0, callbacks[i].arg1);
            }
            callbacks.Clear();
        }

        /// <summary>
        /// Waits up to 16 ms for the lock and otherwise retries after the next interval, so the
        /// main thread never blocks for long. Store init runs first, then the queues in a fixed
        /// order. Restored products therefore run before the restore-complete event of the same
        /// batch, which lets OnRestoreComplete see every collected name. The loop stops once the
        /// GameObject is inactive.
        /// </summary>
        private IEnumerator CheckCallbacks(float checkInterval = 0)
        {
            int millis = 16;
            while (gameObject.activeInHierarchy)
            {
                if (_callbacksFlag && Monitor.TryEnter(_callbacksLock, millis))
                {
                    try
                    {
                        if (_storeInitResult != null)
                        {
                            OnStoreInit(_storeInitResult.Value);
                            _storeInitResult = null;
                        }
                        ProcessCallbacks<Product[]>(_productsLoadedCallbacks);
                        ProcessCallbacks<string>(_stringCallbacks);
                        ProcessCallbacks<Product>(_productCallbacks);
                        ProcessCallbacks<Product, string>(_productStringCallbacks);
                        ProcessCallbacks<bool, string>(_boolStringCallbacks);
                    }
                    finally
                    {
                        // The flag is cleared while the lock is still held, so events blocked on
                        // the lock set it again only after the lock is released.
                        _callbacksFlag = false;
                        Monitor.Exit(_callbacksLock);
                    }
                }
                yield return new WaitForSecondsRealtime(checkInterval);
            }
        }
        #endregion // Word around: "nevercalled" C# exception
    }
}
