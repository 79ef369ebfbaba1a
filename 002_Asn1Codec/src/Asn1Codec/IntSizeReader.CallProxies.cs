namespace Asn1Codec
{
	internal sealed partial class IntSizeReader
	{
		/// <summary>Call proxy: the algorithm's block size in bits.</summary>
		internal static int y<T0>(T0 algorithm, int key1, int key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.BlockSize;
		}

		/// <summary>Call proxy: the algorithm's block size in bits (SymmetricCipherBase.ReadOffset).</summary>
		internal static int ReadSize<T0>(T0 algorithm, int key1, int key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.BlockSize;
		}
	}
}
