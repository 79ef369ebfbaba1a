namespace Asn1Codec
{
	internal sealed partial class LastQuarterRange
	{
		internal static int CompareStrings<T0, T1>(object left, object right, bool ignoreCase, int key1, char key2)
		{
			return string.Compare((string)left, (string)right, ignoreCase);
		}
	}
}
