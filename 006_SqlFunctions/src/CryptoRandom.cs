/*
 * Random subclass that draws its output from a RandomNumberGenerator instead of the seeded base
 * algorithm. NextDouble divides a raw 32-bit value by 2^32, giving a value in [0, 1). Next(min,
 * max) scales that into the range and rounds it, and Next() clears the sign of four bytes from
 * NextBytes. All of them share one 4-byte scratch array.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    sealed class CryptoRandom : Random
    {
        public override int Next()
        {
            NextBytes(bytes);
            int next = BitConverter.ToInt32(bytes, 0);
            // Taking the value modulo int.MaxValue turns int.MaxValue into 0, so results lie in
            // [0, int.MaxValue).
            return (next & int.MaxValue) % int.MaxValue;
        }
        public override int Next(int maxValue)
        {

            int inext;
            bool cmpVal = maxValue >= 0;
            if (!cmpVal) { throw new ArgumentOutOfRangeException("maxValue"); }
            inext = Next(0, maxValue);
            return inext;

        }
        public override int Next(int minValue, int maxValue)
        {
            int next;
            bool cmpVal = minValue <= maxValue;
            if (!cmpVal)
            {
                throw new ArgumentOutOfRangeException("minValue is greater than maxValue.");
            }
            // Example: min 0, max 10 and a double of 0.96 give 9.6 - 0.5 = 9.1, which rounds to 9;
            // results are then clamped to [minValue, maxValue].
            next = (int)Math.Min(Math.Max(Math.Round(minValue + NextDouble() * (maxValue - minValue) - 0.5, 0, MidpointRounding.AwayFromZero), minValue), maxValue);
            return next;
        }
        public override void NextBytes(byte[] buffer)
        {
            bool cmpVal = !(buffer == null);
            if (!cmpVal)
            {
                throw new ArgumentOutOfRangeException("buffer");
            }
            CryptoHelper.CopyNonZeroBytes(generator, buffer, 0, buffer.Length);
        }
        public override double NextDouble()
        {
            generator.GetBytes(bytes);
            uint value = BitConverter.ToUInt32(bytes, 0);
            double next = value / 4294967296.0;
            return next;
        }
        private RandomNumberGenerator generator = CryptoHelper.TryCreateRandomGenerator("RNG");
        private byte[] bytes = new byte[4];
    }

}
