namespace CYNORIA.FenleRel
{
    using System;

    /// <summary>
    /// Contains functions for generating noise and noise block lengths.
    /// </summary>
    public static class NoiseGenerator
    {
        /// <summary>
        /// Multiplier and increment of the classic 32-bit linear congruential generator used when
        /// FixedRandom is true.
        /// </summary>
        private const ulong FixedRandA = 1103515245;
        private const ulong FixedRandB = 12345;
        private static uint _seed;
        private static readonly Random _random = new Random();
        private static bool _fixedRandom;

        static NoiseGenerator()
        {
            // This assignment is overwritten straight away by a random seed, so each process
            // starts from a different sequence.
            _seed = 1;
            // 4294967296 is 2^32, so the seed spans the full uint range.
            _seed = (uint)Math.Floor(_random.NextDouble() * 4294967296.0);
            // Fixed coefficients are the default; only the starting seed is random.
            _fixedRandom = true;
        }

        /// <summary>
        /// Gets or sets the current seed used for noise generation.
        /// </summary>
        public static uint Seed
        {
            get
            {
                return _seed;
            }

            set
            {
                _seed = value;
            }
        }

        /// <summary>
        /// Gets or sets whether fixed random noise is used or not.
        /// </summary>
        public static bool FixedRandom
        {
            get
            {
                return _fixedRandom;
            }

            set
            {
                _fixedRandom = value;
            }
        }

        /// <summary>
        /// Generates a block of noise of the specified length.
        /// </summary>
        /// <param name="noiseBlockLen">Specifies the length of the noise block to generate.</param>
        /// <returns>An array of generated noise data.</returns>
        public static double[] Generate(int noiseBlockLen)
        {
            // When FixedRandom is false, the multiplier and increment are themselves redrawn on
            // every call.
            ulong largeRandA = _fixedRandom ? FixedRandA : (ulong)Math.Floor(_random.NextDouble() * UInt64.MaxValue);
            ulong largeRandB = _fixedRandom ? FixedRandB : (ulong)Math.Floor(_random.NextDouble() * UInt64.MaxValue);
            // Going through float rounds seeds above 2^24, so nearby seeds can give the same
            // sequence.
            float seed = _seed;
            double[] noise = new double[noiseBlockLen];
            ulong x, r;
            x = (ulong)seed;
            for (int i = 0; i < noiseBlockLen; i++)
            {
                x = x * largeRandA + largeRandB;
                // Keeps the state to 32 bits.
                x = x & 0xffffffff;
                // Takes bits 16 to 30 of the state, giving r from 0 to 32767.
                r = (x / 65536) % 32768;
                // Maps r onto the range -1 to about 1.00006; r=0 gives -1 and r=32767 gives 1.
                noise[i] = r * (2.0 / 32767) - 1.0;
            }

            // Stores the last state so the next call continues the same sequence.
            _seed = (uint)(x & 0xffffffff);
            return noise;
        }
    }
}
