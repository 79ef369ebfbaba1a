namespace Asn1Codec
{
	public abstract partial class ResultSetBase
	{
		/// <summary>Call proxy: the code point of a surrogate pair.</summary>
		internal static int MixBytes(char high, char low, int key1, int key2)
		{
			return char.ConvertToUtf32(high, low);
		}
	}
}
