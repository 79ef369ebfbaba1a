namespace Asn1Codec
{
	internal static partial class Skein224
	{
		internal static string FormatMessage<T0, T1, T2>(string format, object arg0, object arg1, char key1, char key2)
		{
			return string.Format(format, arg0, arg1);
		}
	}
}
