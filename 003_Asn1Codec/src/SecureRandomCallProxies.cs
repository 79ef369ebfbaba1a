using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class CharAppender
	{
		/// <summary>Call proxy: the generator's random bytes into the buffer.</summary>
		internal static void R<T>(T random, byte[] buffer, char key1, int key2) where T : Random
		{
			random.NextBytes(buffer);
		}
	}

	internal sealed partial class DoubleSampler
	{
		/// <summary>Call proxy: the generator's next double in [0, 1).</summary>
		internal static double u<T>(T random, int key1, int key2) where T : Random
		{
			return random.NextDouble();
		}
	}

	internal sealed partial class BaseXmlWriter
	{
		/// <summary>SecureRandom2's cryptographic generator.</summary>
		internal sealed class RngSource
		{
			internal RandomNumberGenerator h;
		}
	}

	internal sealed partial class DigestAlgorithmIdentifier
	{
		/// <summary>Call proxy: the larger of the two.</summary>
		internal static double ComputeMax(double value, int minimum, char key1, int key2)
		{
			return Math.Max(value, minimum);
		}
	}

	internal sealed partial class Reader
	{
		/// <summary>Call proxy: four bytes at offset in the machine's byte order.</summary>
		internal static uint ReadUInt32(byte[] bytes, int offset, int key1, int key2)
		{
			return BitConverter.ToUInt32(bytes, offset);
		}
	}

	internal partial class TransportBase
	{
		/// <summary>Call proxy: four bytes at offset in the machine's byte order, signed.</summary>
		internal static int ReadInt32(byte[] bytes, int offset, int key1, int key2)
		{
			return BitConverter.ToInt32(bytes, offset);
		}
	}

	internal sealed partial class PgpDetachedSigner
	{
		/// <summary>Call proxy: the generator's draw between the bounds.</summary>
		internal static int GenerateRandomValue<T>(T random, int minValue, int maxValue, char key1, int key2) where T : Random
		{
			return random.Next(minValue, maxValue);
		}
	}

	internal sealed partial class NamedValue
	{
		/// <summary>Call proxy: the value rounded to the digits.</summary>
		internal static double RoundValue(double value, int digits, MidpointRounding mode, int key1, int key2)
		{
			return Math.Round(value, digits, mode);
		}
	}
}
