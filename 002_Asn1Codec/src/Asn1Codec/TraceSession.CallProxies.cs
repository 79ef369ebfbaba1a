using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class TraceSession
	{
		/// <summary>
		/// Sets the key of the hash algorithm
		/// </summary>
		internal static void ApplyKey<T0>(T0 algorithm, byte[] key, char first, int second) where T0 : KeyedHashAlgorithm
		{
			// The key is set only when second XOR first minus 93 is zero; otherwise the call does
			// nothing.
			if (((second ^ first) - 93) == 0)
			{
				algorithm.Key = key;
			}
		}
	}
}
