namespace Asn1Codec
{
	internal sealed partial class Attachment
	{
		internal static bool O<T0>(T0 value, int key1, char key2)
		{
			System.Web.HttpRequest request = (System.Web.HttpRequest)(object)value;
			if (((key1 ^ key2) - 112) == 0)
			{
				return request.IsAuthenticated;
			}
			return false;
		}
	}
}
