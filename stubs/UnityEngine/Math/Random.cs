// Stand-in for UnityEngine's Random (Unity is not available here): one seeded System.Random, reproducible after InitState.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _generator = new System.Random();

        public static void InitState(int seed)
        {
            // Reseeds a System.Random, so a given seed yields a fixed sequence here, but not the
            // numbers Unity's own generator gives for that seed.
            _generator = new System.Random(seed);
        }

        public static float value
        {
            get { return _generator.Next(0, 16777217) / 16777216f; }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return (int)_generator.NextInt64(minInclusive, maxExclusive);
            }
            if (maxExclusive < minInclusive)
            {
                return (int)_generator.NextInt64((long)maxExclusive + 1, (long)minInclusive + 1);
            }
            return minInclusive;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = (float)(_generator.NextDouble() * 2.0 * Math.PI);
                float radius = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(angle) * radius, MathF.Sin(angle) * radius);
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = (float)(_generator.NextDouble() * 2.0 * Math.PI);
                float r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
                return new Vector3(MathF.Cos(angle) * r, MathF.Sin(angle) * r, z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * MathF.Cbrt(value); }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = value;
                float u2 = (float)(_generator.NextDouble() * 2.0 * Math.PI);
                float u3 = (float)(_generator.NextDouble() * 2.0 * Math.PI);
                float a = MathF.Sqrt(1f - u1);
                float b = MathF.Sqrt(u1);
                return new Quaternion(a * MathF.Sin(u2), a * MathF.Cos(u2), b * MathF.Sin(u3), b * MathF.Cos(u3));
            }
        }
    }
}
