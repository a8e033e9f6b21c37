// Stand-in for UnityEngine.Random: random numbers with Unity's ranges (float max inclusive, int max exclusive).

namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
        }
    }
}
