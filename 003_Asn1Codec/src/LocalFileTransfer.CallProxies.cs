namespace Asn1Codec
{
	internal sealed partial class LocalFileTransfer
	{
		/// <summary>Call proxy: lower case.</summary>
		internal static string ToLowerText<T0>(T0 value, int key1, int key2) where T0 : class
		{
			return ((string)(object)value).ToLower();
		}
	}
}
