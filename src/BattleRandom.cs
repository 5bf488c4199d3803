/*
 * Holds one shared System.Random for battle rolls. After Init with a seed, every later roll
 * follows a reproducible sequence. If a roll comes first, the generator is seeded once from four
 * cryptographic random bytes.
 */
using System;
using System.Security.Cryptography;

namespace Saga
{
    public static class BattleRandom
    {
        private static Random random;

        /// <summary>
        /// Replaces any existing generator and restarts the sequence.
        /// </summary>
        public static void Init(int _seed)
        {
            random = new Random(_seed);
        }

        public static int Next(int _inclusiveLowerBound, int _exclusiveUpperBound)
        {
            if (random == null)
            {
                byte[] byteSeed = new byte[4];
                var csp = new RNGCryptoServiceProvider();
                csp.GetBytes(byteSeed);
                int intSeed = BitConverter.ToInt32(byteSeed, 0);
                random = new Random(intSeed);
            }

            return random.Next(_inclusiveLowerBound, _exclusiveUpperBound);
        }

        public static float Next(float _inclusiveLowerBound, float _inclusiveUpperBound)
        {
            if (random == null)
            {
                // シードを設定しない場合
                byte[] byteSeed = new byte[4];
                var csp = new RNGCryptoServiceProvider();
                csp.GetBytes(byteSeed);
                int intSeed = BitConverter.ToInt32(byteSeed, 0);
                random = new Random(intSeed);
            }

            // The bounds are scaled by 100 and truncated, and the upper bound is raised by 1 so it
            // becomes inclusive. Example: 0.5 to 1.5 draws 50..150 and returns 0.50..1.50 in steps
            // of 0.01.
            int _inclusiveLower = (int)(_inclusiveLowerBound * 100);
            int _exclusiveUpper = (int)(_inclusiveUpperBound * 100) + 1;
            int randomValue = random.Next(_inclusiveLower, _exclusiveUpper);
            return randomValue / 100f;
        }
    }
}
