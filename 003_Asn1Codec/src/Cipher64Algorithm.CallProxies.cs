namespace Asn1Codec
{
	internal partial class Cipher64Algorithm
	{
		/// <summary>Call proxy: format values.</summary>
		internal static string FormatMessage<T0>(T0 format, object[] args, int key1, int key2) where T0 : class
		{
			return string.Format((string)(object)format, args);
		}
	}
}
