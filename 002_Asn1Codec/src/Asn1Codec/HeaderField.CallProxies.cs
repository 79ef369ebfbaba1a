namespace Asn1Codec
{
	internal sealed partial class HeaderField
	{
		internal static int GetHashSize<T0>(T0 algorithm, int key1, int key2) where T0 : System.Security.Cryptography.HashAlgorithm
		{
			return algorithm.HashSize;
		}
	}
}
