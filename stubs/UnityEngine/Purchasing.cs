// Stand-in for Unity IAP's App Store receipt validation types: every receipt parses to one with no purchases.
using System;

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
        public AppleReceipt Parse(byte[] receiptData) => new AppleReceipt();
    }
}
