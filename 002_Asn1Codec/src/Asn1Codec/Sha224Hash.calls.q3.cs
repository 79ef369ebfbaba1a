namespace Asn1Codec
{
	internal sealed partial class Sha224Hash
	{
		/// <summary>Call proxy: the minor number of a version.</summary>
		internal static int Y<T0>(T0 value, int key1, int key2)
		{
			return ((System.Version)(object)value).Minor;
		}
	}
}
