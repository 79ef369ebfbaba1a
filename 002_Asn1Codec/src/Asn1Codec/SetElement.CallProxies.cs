namespace Asn1Codec
{
	internal partial class SetElement
	{
		/// <summary>Compares two texts by their characters' codes.</summary>
		internal static int CompareValues<T0, T1>(T0 first, T1 second, char key1, int key2)
		{
			return string.CompareOrdinal((string)(object)first, (string)(object)second);
		}
	}
}
