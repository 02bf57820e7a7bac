// Stand-in for the Sdkbox IAP plugin's product: what the store tells about one product it sells.
using System;

namespace Sdkbox
{
    [Serializable]
    public class Product
    {
        public enum Type
        {
            CONSUMABLE,
            NON_CONSUMABLE
        }

        public string name;
        public string id;
        public Type type;
        public string price;
        public float priceValue;
        public string currencyCode;
        public string receipt = "";
        public string receiptCipheredPayload = "";
    }
}
