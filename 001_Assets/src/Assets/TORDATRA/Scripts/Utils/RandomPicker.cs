using System.Collections.Generic;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Picks an item at random, all with the same chance.
    /// </summary>
    public static class RandomPicker
    {
        /// <summary>
        /// Returns one of the items, or default(T) when there is none.
        /// </summary>
        public static T Pick<T>(IList<T> items)
        {
            if (items == null || items.Count == 0)
            {
                return default(T);
            }

            return items[UnityEngine.Random.Range(0, items.Count)];
        }
    }
}
