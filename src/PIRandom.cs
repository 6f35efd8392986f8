namespace Tormeria.Maps
{
    /// <summary>
    /// Seeded generator (xorshift32) whose sequence depends only on the seed, so a shared link
    /// replays the same picks on any platform.
    /// </summary>
    public class PIRandom
    {
        private uint state;

        public PIRandom(int seed)
        {
            state = (uint)seed ^ 0x9E3779B9u;
            if (state == 0) state = 0x9E3779B9u;
        }

        public int Next()
        {
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return (int)(state >> 1);
        }

        public int Next(int min, int max)
        {
            if (max <= min) return min;
            return (int)(min + Next() % ((long)max - min));
        }
    }
}
