/*
 * Overrides every Random method to use a cryptographic generator instead. All integer and double
 * results are drawn through NextBytes into a 4-byte buffer that is reused on each call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace SqlFunctions
{
	internal sealed class CryptoRandom2 : Random
	{
		public override int Next()
		{
			this.NextBytes(this.bytes);
			// Clearing the sign bit gives a value from 0 to int.MaxValue. The modulo then folds
			// int.MaxValue to 0, so Next always stays below int.MaxValue.
			return (BitConverter.ToInt32(this.bytes, 0) & int.MaxValue) % int.MaxValue;
		}

		public override int Next(int maxValue)
		{
			if (maxValue < 0)
			{
				throw new ArgumentOutOfRangeException("maxValue");
			}
			return this.Next(0, maxValue);
		}

		public override int Next(int minValue, int maxValue)
		{
			if (minValue > maxValue)
			{
				throw new ArgumentOutOfRangeException("minValue is greater than maxValue.");
			}
			// Scales NextDouble over the range, shifts it down by a half, rounds away from zero
			// and clamps the result into minValue..maxValue.
			return (int)Math.Min(Math.Max(Math.Round((double)minValue + this.NextDouble() * (double)(maxValue - minValue) - 0.5, 0, MidpointRounding.AwayFromZero), (double)minValue), (double)maxValue);
		}

		public override void NextBytes(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentOutOfRangeException("buffer");
			}
			this.rng.GetBytes(buffer);
		}

		public override double NextDouble()
		{
			this.NextBytes(this.bytes);
			uint number = BitConverter.ToUInt32(this.bytes, 0);
			// Dividing by 2^32 puts the result in the range 0 inclusive to 1 exclusive.
			return number / 4.294967296E+09;
		}

		private RandomNumberGenerator rng = CryptoUtil.TryCreateRandomNumberGenerator("RNG");

		private byte[] bytes = new byte[4];
	}
}
