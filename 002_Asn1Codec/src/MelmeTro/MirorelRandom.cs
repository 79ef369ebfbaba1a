/*
 * Random subclass whose every override draws from a cryptographic RandomNumberGenerator. Next and
 * NextDouble share one 4-byte buffer, which each call overwrites.
 */
using System;
using System.Security.Cryptography;

namespace MelmeTro
{
#pragma warning disable 1591
  internal sealed class MirorelRandom : Random
  {
    private RandomNumberGenerator random;
    private byte[] buffer;

    public override int Next()
    {
      this.random.GetBytes(this.buffer);
      // Mask off the high bit to make sure we don't run negative.
      return BitConverter.ToInt32(this.buffer, 0) & int.MaxValue;
    }
    public override int Next(int maxValue)
    {
      if (maxValue < 0)
        throw new ArgumentOutOfRangeException("maxValue");

      return Next(0, maxValue);
    }
    public override int Next(int minValue, int maxValue)
    {
      if (minValue > maxValue)
        throw new ArgumentOutOfRangeException("minValue is greater than maxValue.");

      // Scales NextDouble to the range, shifts it down by 0.5, rounds away from zero and clamps.
      // For example, min 0, max 10 and a double of 0.37 give 3.7 - 0.5 = 3.2, which becomes 3.
      // Results run from min to max - 1.
      return (int)Math.Min(Math.Max(Math.Round(minValue + NextDouble() * (maxValue - minValue) - 0.5, 0, MidpointRounding.AwayFromZero), minValue), (double)maxValue);
    }
    public override void NextBytes(byte[] buffer)
    {
      if (buffer == null)
        throw new ArgumentOutOfRangeException("buffer");

      this.random.GetBytes(buffer);
    }
    public override double NextDouble()
    {
      this.random.GetBytes(this.buffer);
      uint t = BitConverter.ToUInt32(this.buffer, 0);
      // Divides by 2^32, so the result is in [0, 1) and never reaches 1.
      return t / (uint.MaxValue + 1.0);
    }

    public MirorelRandom()
    {
      this.random = (RandomNumberGenerator)CryptoConfig.CreateFromName("RNG");
      this.buffer = new byte[4];
    }
  }
}
