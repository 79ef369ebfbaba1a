using System.Collections.Specialized;

namespace EvdeFen.Functions
{
	public partial class ABS
	{
		internal static NameValueCollection P<T0>(T0 value, int key1, char key2)
		{
			System.Web.HttpRequest request = (System.Web.HttpRequest)(object)value;
			if (((key1 ^ key2) - 53) == 0)
			{
				return request.Form;
			}
			return null;
		}
	}
}
