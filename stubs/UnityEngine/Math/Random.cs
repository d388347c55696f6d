// Stand-in for UnityEngine.Random: the engine's global random numbers, backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _Rng = new System.Random();

        public static void InitState(int seed)
        {
            _Rng = new System.Random(seed);
        }

        // min included, max excluded; returns min when max <= min.
        public static int Range(int min, int max)
        {
            return max <= min ? min : _Rng.Next(min, max);
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static float value
        {
            get { return (float)(_Rng.Next(0, 16777217) / 16777216.0); }
        }

    }
}
