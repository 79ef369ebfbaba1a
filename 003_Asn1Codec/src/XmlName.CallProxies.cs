namespace Asn1Codec
{
	internal sealed partial class XmlName
	{
		/// <summary>Call proxy: whether the two values are equal.</summary>
		internal static bool AreEqual<T1, T2>(T1 first, T2 second, int key1, int key2)
		{
			return object.Equals(first, second);
		}
	}
}
