namespace Asn1Codec
{
	public partial class ArrayListEnumerator
	{
		internal static System.Array DeriveKeyBytes<T0>(T0 algorithm, int key1, int key2) where T0 : System.Security.Cryptography.KeyedHashAlgorithm
		{
			return algorithm.Key;
		}
	}
}
