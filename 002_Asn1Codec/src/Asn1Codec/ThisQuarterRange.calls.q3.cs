namespace Asn1Codec
{
	internal sealed partial class ThisQuarterRange
	{
		/// <summary>Call proxy: the hash algorithm of the given name.</summary>
		internal static System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm<T0>(T0 name, int key1, int key2)
		{
			return System.Security.Cryptography.HashAlgorithm.Create((string)(object)name);
		}
	}
}
