/*
 * Wraps a cryptographic random generator: the constructor stores an RNGCryptoServiceProvider in
 * the generator field, FillRandomBytes fills buffers from it, and NextRandomInt derives a bounded
 * integer from four random bytes.
 */
namespace Asn1Codec
{
    using System.Security.Cryptography;

    internal sealed class RandomSource
    {
        private Pipeline.RandomSource generator;

        public RandomSource()
        {
            RandomSource self = this;

            object
                provider = new RNGCryptoServiceProvider();

            self.generator.S = (provider as RNGCryptoServiceProvider);
        }

        public void FillRandomBytes(byte[] c)
        {
            this.generator.S.GetBytes(c);
        }

        public int NextRandomInt(int c)
        {
            byte[] d = new byte[4];

            this.FillRandomBytes(d);

            // Builds a big-endian value from the four bytes and keeps the low 28 bits, so value
            // lies in 0..268435455. The result then falls in [0, c) for positive c; c must be
            // nonzero, or the modulo throws.
            long value =
                (d[0] << 24 | d[1] << 16 | d[2] << 8 | d[3]) & 268435455;

            return (int) (value % c);
        }
    }
}
