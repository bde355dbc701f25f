// Stand-in for UnityEngine.Random: one seedable generator (InitState / seed).
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        /// <summary>
        /// Values come from System.Random, so InitState with a given seed gives a different
        /// sequence here than the same seed gives in Unity, whose generator is not System.Random.
        /// </summary>
        static System.Random s_Rng = new System.Random();
        static int s_Seed;

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Rng = new System.Random(seed);
        }

        [Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
        public static int seed
        {
            get { return s_Seed; }
            set { InitState(value); }
        }

        // [min, max) for ints; min when max <= min.
        public static int Range(int min, int max)
        {
            return max > min ? s_Rng.Next(min, max) : min;
        }

        // [min, max] for floats.
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)s_Rng.NextDouble();
        }

        public static float value { get { return (float)s_Rng.NextDouble(); } }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-6f) return v.normalized;
                }
            }
        }

        public static Quaternion rotation
        {
            get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
        }
    }
}
