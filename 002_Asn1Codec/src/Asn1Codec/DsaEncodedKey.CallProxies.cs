using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class DsaEncodedKey
	{
		internal static ICryptoTransform CreateTransform<T0>(T0 t1, byte[] byte2, byte[] byte3, int num, char ch) where T0 : SymmetricAlgorithm
		{
			return t1.CreateEncryptor(byte2, byte3);
		}
	}
}
