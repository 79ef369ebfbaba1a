using System.Security.Cryptography;

namespace Asn1Codec
{
	internal static partial class DebugRequestHandler
	{
		/// <summary>A decryptor of the algorithm with its key.</summary>
		internal static ICryptoTransform CreateDecryptor<T0>(T0 algorithm, int key1, char key2) where T0 : SymmetricAlgorithm
		{
			return algorithm.CreateDecryptor();
		}
	}
}
