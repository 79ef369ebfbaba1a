namespace Asn1Codec
{
	internal sealed partial class ValueCloner
	{
		/// <summary>Call proxy: a copy of the array.</summary>
		internal static object CloneValue<T>(T array, int key1, int key2) where T : class
		{
			return ((System.Array)(object)array).Clone();
		}
	}
}
