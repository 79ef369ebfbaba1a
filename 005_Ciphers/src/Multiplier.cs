namespace Ciphers
{
	/// <summary>
	/// Call helper for the block size of a symmetric algorithm.
	/// </summary>
	internal static class Multiplier
	{
		internal static int GetBlockSize<T0>(T0 algorithm, int key1, int key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.BlockSize;
		}
	}
}
