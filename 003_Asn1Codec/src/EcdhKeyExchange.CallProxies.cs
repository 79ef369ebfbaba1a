namespace Asn1Codec
{
	internal sealed partial class EcdhKeyExchange
	{
		/// <summary>Call proxy: the smaller of the two.</summary>
		internal static long MinOfLongs(long first, long second, int key1, int key2)
		{
			return System.Math.Min(first, second);
		}
	}
}
