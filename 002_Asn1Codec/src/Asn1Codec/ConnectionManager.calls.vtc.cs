namespace Asn1Codec
{
	internal sealed partial class ConnectionManager
	{
		internal static float ConvertToFloat(long value, char key1, int key2)
		{
			return System.Convert.ToSingle(value);
		}
	}
}
