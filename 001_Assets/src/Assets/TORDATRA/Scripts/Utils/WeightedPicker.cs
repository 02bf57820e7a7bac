using System;
using System.Collections.Generic;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// Picks an item at random, each with a chance proportional to its weight.
    /// </summary>
    public static class WeightedPicker
    {
        /// <summary>
        /// Returns the picked item and its index. Items weighing 0 or less are never picked;
        /// when no item weighs more than 0, returns default(T) with index -1.
        /// </summary>
        public static T Pick<T>(IList<T> items, Func<int, IList<T>, float> weight, out int index)
        {
            index = -1;
            if (items == null || items.Count == 0)
            {
                return default(T);
            }

            float[] weights = new float[items.Count];
            float total = 0f;
            for (int i = 0; i < weights.Length; i++)
            {
                float w = weight(i, items);
                weights[i] = w > 0f ? w : 0f;
                total += weights[i];
            }

            if (total <= 0f)
            {
                return default(T);
            }

            float roll = UnityEngine.Random.Range(0f, total);
            for (int i = 0; i < weights.Length; i++)
            {
                if (weights[i] <= 0f)
                {
                    continue;
                }

                index = i;
                roll -= weights[i];
                if (roll < 0f)
                {
                    break;
                }
            }

            return items[index];
        }
    }
}
