namespace Asn1Codec
{
	internal sealed partial class Asn1DigestReader
	{
		/// <summary>Call proxy: the hash of the data.</summary>
		internal static byte[] ComputeDigest<T>(T hash, byte[] data, int key1, int key2) where T : System.Security.Cryptography.HashAlgorithm
		{
			return hash.ComputeHash(data);
		}
	}
}
