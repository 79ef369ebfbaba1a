/*
 * Supplies Random's API from a random number generator created in the constructor. Next and
 * NextDouble refill one shared four-byte buffer and reinterpret it, while NextBytes fills the
 * caller's array directly from the generator.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class SecureRandom2 : Random
	{
		private byte[] buffer;

		private BaseXmlWriter.RngSource rngSource;

		public override int Next()
		{
			CharAppender.R<Random>(this, buffer, '\u0244', 570);
			int result = TransportBase.ReadInt32(buffer, 0, 614, 605);
			// Clearing the sign bit gives 0 to int.MaxValue, and the modulo folds int.MaxValue to
			// 0, so the result stays below int.MaxValue as Random.Next requires; a raw -1 masks to
			// 2147483647 and returns 0.
			return (result & int.MaxValue) % int.MaxValue;
		}

		public override int Next(int maxValue)
		{
			int result = default(int);
			if (maxValue < 0)
			{
				throw new ArgumentOutOfRangeException("maxValue");
			}
			result = PgpDetachedSigner.GenerateRandomValue<Random>(this, 0, maxValue, '\u03EC', 946);
			return result;
		}

		public override int Next(int minValue, int maxValue)
		{
			int result = default(int);
			if (minValue > maxValue)
			{
				throw new ArgumentOutOfRangeException("minValue is greater than maxValue.");
			}
			result = (int)Math.Min(DigestAlgorithmIdentifier.ComputeMax(NamedValue.RoundValue((double)minValue + (DoubleSampler.u<Random>(this, 807, 774) * ((double)maxValue - minValue) - 0.5), 0, MidpointRounding.AwayFromZero, 648, 696), minValue, '\u039A', 928), (double)maxValue);
			return result;
		}

		public override void NextBytes(byte[] buffer)
		{
			if (buffer == null)
			{
				throw new ArgumentOutOfRangeException("buffer");
			}
			CryptoHelper.FillRandomFromGenerator(rngSource.h, buffer, 0, buffer.Length);
		}

		public override double NextDouble()
		{
			CharAppender.R<Random>(this, buffer, '\u00B1', 207);
			uint num = Reader.ReadUInt32(buffer, 0, 220, 219);
			// Dividing by 2^32 maps 0 to 4294967295 into [0, 1), so the largest raw value gives
			// about 0.99999999977 and never 1.
			return (double)num / 4294967296.0;
		}

		public SecureRandom2()
		{
			rngSource = new BaseXmlWriter.RngSource();
			rngSource.h = CryptoHelper.TryCreateRandomNumberGenerator("RNG");
			buffer = new byte[4];
		}
	}
}
