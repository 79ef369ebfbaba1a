using System.Security.Cryptography;

namespace Ciphers
{
	/// <summary>
	/// Call helpers that feed a block to a hash.
	/// </summary>
	internal static class HashBlockWriter
	{
		internal static int Q<T0>(T0 hash, byte[] input, int offset, int count, byte[] output, int outputOffset, int key1, int key2) where T0 : HashAlgorithm
		{
			return hash.TransformBlock(input, offset, count, output, outputOffset);
		}

		internal static int TransformBlock<T0>(T0 hash, byte[] input, int offset, int count, byte[] output, int outputOffset, int key1, int key2) where T0 : HashAlgorithm
		{
			return hash.TransformBlock(input, offset, count, output, outputOffset);
		}
	}
}
