namespace Asn1Codec
{
	internal static partial class DictionaryHelper
	{
		/// <summary>Copies count bytes from source at sourceIndex to target at targetIndex.</summary>
		internal static void CopyBlock(System.Array source, int sourceIndex, System.Array target, int targetIndex, int count)
		{
			System.Array.Copy(source, sourceIndex, target, targetIndex, count);
		}
	}
}
