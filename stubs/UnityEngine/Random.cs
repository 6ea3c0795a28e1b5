// Stand-in for UnityEngine's Random (engine maths); written for this project's scripts.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object sync = new object();
        private static System.Random rng = new System.Random();

        /// <summary>
        /// A seed here starts System.Random's sequence for that seed, not the sequence Unity's own
        /// generator gives, so seeded results here will not match Unity's.
        /// </summary>
        public static void InitState(int seed) { lock (sync) rng = new System.Random(seed); }

        // [0, 1] inclusive, like Unity.
        public static float value { get { lock (sync) return (float)(rng.NextInt64(0, (1L << 24) + 1) / (double)(1 << 24)); } }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // max exclusive; when min > max the range is (max, min]; min == max returns min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            lock (sync)
            {
                if (minInclusive < maxExclusive) return (int)(minInclusive + rng.NextInt64((long)maxExclusive - minInclusive));
                return (int)(minInclusive - rng.NextInt64((long)minInclusive - maxExclusive));
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle, radius;
                lock (sync) { angle = rng.NextDouble() * 2.0 * Math.PI; radius = Math.Sqrt(rng.NextDouble()); }
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z, angle;
                lock (sync) { z = rng.NextDouble() * 2.0 - 1.0; angle = rng.NextDouble() * 2.0 * Math.PI; }
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        // Uniformly distributed rotation (Shoemake).
        public static Quaternion rotation
        {
            get
            {
                double u1, u2, u3;
                lock (sync) { u1 = rng.NextDouble(); u2 = rng.NextDouble() * 2.0 * Math.PI; u3 = rng.NextDouble() * 2.0 * Math.PI; }
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
