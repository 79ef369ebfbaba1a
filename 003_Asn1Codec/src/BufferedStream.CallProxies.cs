namespace Asn1Codec
{
	internal sealed partial class BufferedStream
	{
		/// <summary>Call proxy: hashes the last block of the input and ends the hash.</summary>
		internal static byte[] TransformData<T>(T hash, byte[] input, int offset, int count, int key1, int key2) where T : System.Security.Cryptography.HashAlgorithm
		{
			return hash.TransformFinalBlock(input, offset, count);
		}
	}
}
