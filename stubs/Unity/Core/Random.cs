// Stand-in for UnityEngine.Random (one shared generator).
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// Unity's Random.InitState and Random.state are absent here, so the sequence cannot be
        /// seeded or restored.
        /// </summary>
        static System.Random s_Rng = new System.Random();

        /// <summary>0..1 inclusive.</summary>
        public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);
        public static float Range(float min, float max) => min + (max - min) * value;
        /// <summary>Upper bound exclusive; returns min when max &lt;= min.</summary>
        public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);
    }
}
