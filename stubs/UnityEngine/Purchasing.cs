// Stand-in for Unity IAP's App Store receipt validation types: a receipt that the store stand-in issued for a purchase
// a test let through parses to that purchase (kept in memory, in this process only); any other receipt has no purchases.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Purchasing.Security
{
    public class AppleInAppPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
    }

    public class AppleReceipt
    {
        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts { get; internal set; } = new AppleInAppPurchaseReceipt[0];
    }

    public class AppleReceiptParser
    {
        static readonly Dictionary<string, AppleReceipt> _issued = new Dictionary<string, AppleReceipt>();

        // The store stand-in's side: the receipt it issued for a purchase of that product.
        internal static void Issue(string receipt, string productID, DateTime subscriptionExpirationDate) =>
            _issued[receipt] = new AppleReceipt { inAppPurchaseReceipts = new[]
                { new AppleInAppPurchaseReceipt { productID = productID, subscriptionExpirationDate = subscriptionExpirationDate } } };

        public AppleReceipt Parse(byte[] receiptData) =>
            _issued.TryGetValue(Encoding.UTF8.GetString(receiptData), out AppleReceipt receipt) ? receipt : new AppleReceipt();
    }
}
