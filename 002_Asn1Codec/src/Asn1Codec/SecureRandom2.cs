using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Random source backed by a cryptographic random number generator, for key and prime
    /// generation.
    /// </summary>
    internal sealed partial class SecureRandom2 : Random
    {
        private readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

        protected override double Sample()
        {
            byte[] bytes = new byte[8];
            rng.GetBytes(bytes);
            // The top 53 bits of a random 64-bit value over 2^53: uniform in [0, 1).
            return (BitConverter.ToUInt64(bytes, 0) >> 11) / (double)(1UL << 53);
        }

        public override int Next() { return (int)(Sample() * int.MaxValue); }

        public override int Next(int maxValue) { return (int)(Sample() * maxValue); }

        public override int Next(int minValue, int maxValue) { return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue))); }

        public override double NextDouble() { return Sample(); }

        public override void NextBytes(byte[] buffer) { rng.GetBytes(buffer); }
    }
}
