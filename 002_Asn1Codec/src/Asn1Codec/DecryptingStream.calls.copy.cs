namespace Asn1Codec
{
	internal sealed partial class DecryptingStream
	{
		/// <summary>Call proxy: copies length elements from source at sourceIndex into destination at destinationIndex.</summary>
		internal static void k<T0, T1>(T0 source, int sourceIndex, T1 destination, int destinationIndex, int length, int key1, int key2)
		{
			System.Array.Copy((System.Array)(object)source, sourceIndex, (System.Array)(object)destination, destinationIndex, length);
		}
	}
}
