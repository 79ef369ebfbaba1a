using System.Collections.Specialized;

namespace Asn1Codec
{
	public partial class DatabaseSettingsStorage
	{
		internal static NameValueCollection W<T0>(T0 value, int key1, int key2)
		{
			System.Web.HttpRequest request = (System.Web.HttpRequest)(object)value;
			switch ((key1 ^ key2) - 26)
			{
				case 0:
					return request.QueryString;
				case 1:
					return request.ServerVariables;
				default:
					return null;
			}
		}
	}
}
