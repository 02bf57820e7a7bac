namespace TORDATRA.TelbetorStarterKit.Tracking
{
    /// <summary>
    /// What a tracking service is told about a completed in-app purchase.
    /// </summary>
    public struct TransactionData
    {
        public string productId;
        public string currencyCode;
        public int quantity;
        public string receipt;
        public string signature;
        public string transactionId;
        public float unitPrice;
    }
}
