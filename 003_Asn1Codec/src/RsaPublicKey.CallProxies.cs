namespace Asn1Codec
{
	internal sealed partial class RsaPublicKey
	{
		/// <summary>Call proxy: format two values.</summary>
		internal static string FormatMessage<T0, T1, T2>(T0 format, T1 first, T2 second, int key1, int key2) where T0 : class
		{
			return string.Format((string)(object)format, first, second);
		}
	}
}
