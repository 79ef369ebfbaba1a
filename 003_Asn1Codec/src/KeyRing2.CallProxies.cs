namespace Asn1Codec
{
	internal sealed partial class KeyRing2
	{
		/// <summary>Call proxy: whether the two handles differ.</summary>
		internal static bool CompareHandles(System.IntPtr first, System.IntPtr second, int key1, int key2)
		{
			return first != second;
		}
	}
}
