using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class CipherParametersCodec
	{
		internal static int GetKeySize<T0>(T0 algorithm, int key1, char key2) where T0 : SymmetricAlgorithm
		{
			return algorithm.KeySize;
		}

		internal static char ToUpperChar(char value, char key1, int key2)
		{
			return char.ToUpper(value);
		}
	}
}
