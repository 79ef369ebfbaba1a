namespace Asn1Codec
{
	internal partial class StringFormatter
	{
		internal static string FormatMessage<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
		{
			return string.Concat(first, second, third);
		}
	}
}
