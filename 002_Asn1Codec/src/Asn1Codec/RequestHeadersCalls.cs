using System.Collections.Specialized;

namespace Asn1Codec
{
	internal static partial class RequestHeadersCalls
	{
		internal static NameValueCollection M<T0>(T0 value, int key1, char key2)
		{
			System.Web.HttpRequest request = (System.Web.HttpRequest)(object)value;
			if (((key1 ^ key2) - 19) == 0)
			{
				return request.Headers;
			}
			return null;
		}
	}
}
