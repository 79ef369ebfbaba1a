namespace Asn1Codec
{
	internal sealed partial class CompressedDataPacket
	{
		internal static void Q<T0>(T0 array, int index, int length, char key1, int key2) {
			System.Array.Reverse((System.Array)(object)array, index, length);
		}
	}
}
