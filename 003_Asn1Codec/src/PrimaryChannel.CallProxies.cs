namespace Asn1Codec
{
	internal partial class PrimaryChannel
	{
		/// <summary>Call proxy: a value's text.</summary>
		internal static string ConvertToString<T0>(T0 value, int key1, int key2)
		{
			return value.ToString();
		}
	}
}
