namespace Asn1Codec
{
	internal partial class TeaSymmetricAlgorithm
	{
		/// <summary>Call proxy: hashes a block of the input (and copies it to the output).</summary>
		internal static int TransformHashBlock<T>(T hash, byte[] input, int inputOffset, int count, byte[] output, int outputOffset, int key1, int key2) where T : System.Security.Cryptography.HashAlgorithm
		{
			return hash.TransformBlock(input, inputOffset, count, output, outputOffset);
		}
	}
}
