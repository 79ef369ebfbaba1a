using System.Web;

namespace Ciphers
{
	internal sealed partial class SessionProvider
	{
		internal static HttpResponse GetResponse<T0>(T0 context, char key1, char key2)
		{
			return ((HttpContext)(object)context).Response;
		}
	}
}
