// Stand-in for Unity's Random: one shared System.Random (unseeded until InitState); int Range excludes max, float Range and value include it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        // Uniform in [0, 1], both ends included.
        public static float value
        {
            get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
        }

        // [minInclusive, maxExclusive); returns min when min == max, and a value in (max, min] when max < min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)rng.NextInt64(minInclusive, maxExclusive);
            if (minInclusive == maxExclusive) return minInclusive;
            return (int)rng.NextInt64((long)maxExclusive + 1, (long)minInclusive + 1);
        }

        // [minInclusive, maxInclusive].
        public static float Range(float minInclusive, float maxInclusive)
        {
            double t = value;
            return (float)(minInclusive + ((double)maxInclusive - minInclusive) * t);
        }

        // Uniform point inside the unit disc.
        public static Vector2 insideUnitCircle
        {
            get
            {
                double radius = Math.Sqrt(rng.NextDouble());
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }
}
