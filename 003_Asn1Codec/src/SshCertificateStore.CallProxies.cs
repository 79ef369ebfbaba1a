namespace Asn1Codec
{
	internal partial class SshCertificateStore
	{
		/// <summary>Call proxy: parse a whole number.</summary>
		internal static int LookupTableIndex<T0>(T0 text, int key1, int key2) where T0 : class
		{
			return int.Parse((string)(object)text);
		}
	}
}
