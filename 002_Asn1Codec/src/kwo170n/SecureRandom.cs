/*
 * Wraps the platform cryptographic generator to fill buffers with random bytes and to draw a
 * bounded integer.
 */
using System.Security.Cryptography;

namespace kwo170n
{
    internal sealed class SecureRandom
    {
      private RNGCryptoServiceProvider generator;
      public SecureRandom()
      {
        this.generator = new RNGCryptoServiceProvider();
      }
      public void NextBytes(byte[] buffer)
      {
        this.generator.GetBytes(buffer);
      }
      public int Next(int maxValue)
      {
        byte[] bytes = new byte[4];
        this.NextBytes(bytes);
        // Joins four bytes big-endian, keeps the low 28 bits (0..268435455), then reduces modulo
        // maxValue; a maxValue of zero throws DivideByZeroException.
        long value = ((long)bytes[0] << 24 | (long)bytes[1] << 16 | (long)bytes[2] << 8 | (long)bytes[3]) & 268435455L;
        return (int)(value % (long)maxValue);
      }
    }
}
