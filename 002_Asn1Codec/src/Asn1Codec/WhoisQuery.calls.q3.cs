namespace Asn1Codec
{
	internal sealed partial class WhoisQuery
	{
		/// <summary>Call proxy: the hash of what the stream holds.</summary>
		internal static byte[] ComputeDigest<T0, T1>(T0 hash, T1 stream, int key1, int key2)
		{
			return ((System.Security.Cryptography.HashAlgorithm)(object)hash).ComputeHash((System.IO.Stream)(object)stream);
		}
	}
}
