using Certificate = Asn1Codec.Certificate;
using Ciphers;
using System;

namespace Ciphers
{
	internal abstract partial class CipherModeBase
	{
		internal static void ConfigureKeySize<T0>(T0 algorithm, int size, int key1, int key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			algorithm.KeySize = size;
		}
	}
}
