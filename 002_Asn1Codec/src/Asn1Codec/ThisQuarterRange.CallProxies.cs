namespace Asn1Codec
{
	internal sealed partial class ThisQuarterRange
	{
		/// <summary>Call proxy: the hash algorithm of the given name.</summary>
		internal static System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm<T0>(T0 name, int key1, int key2)
		{
			return System.Security.Cryptography.HashAlgorithm.Create((string)(object)name);
		}

		/// <summary>Call proxy: sets the length of a string builder.</summary>
		internal static void F<T0>(T0 builder, int length, int key1, int key2) where T0 : class
		{
			((System.Text.StringBuilder)(object)builder).Length = length;
		}
	}
}
