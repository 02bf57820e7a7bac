/*
 * Serializable description of a store item: its id, how it can be bought, reward amounts, a
 * display price and visuals. Equality compares most fields directly and buyTypes element by
 * element.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit.InApp
{
    [System.Serializable]
    public struct ProductDesc
    {
        public string id;
        public BuyType[] buyTypes;
        public IapType type;
        public int amountVideo;
        public int amountCurrency;
        public string fakePrice;
        public SkinData skin;
        public Sprite spriteItemNotSkin;
        public bool isBuyableMultipleTime;

        public override bool Equals(object obj)
        {
            if (!(obj is ProductDesc))
            {
                return false;
            }

            var desc = (ProductDesc)obj;
            // amountVideo is not among the compared fields, so two descriptions that differ only
            // there are equal.
            if (desc.id != id ||
                desc.type != type ||
                desc.amountCurrency != amountCurrency ||
                desc.fakePrice != fakePrice ||
                desc.skin != skin ||
                desc.spriteItemNotSkin != spriteItemNotSkin ||
                desc.isBuyableMultipleTime != isBuyableMultipleTime)
            {
                return false;
            }

            // Lengths are checked first so the loop below can index both arrays by position; the
            // same buy types in a different order are unequal.
            if (desc.buyTypes.Length != buyTypes.Length)
            {
                return false;
            }

            for (int i = 0; i < buyTypes.Length; i++)
            { // Compare buy types in particular order
                if (desc.buyTypes[i] != buyTypes[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
