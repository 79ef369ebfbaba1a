using System.Web;

namespace Ciphers
{
	internal static class BlobState
	{
		/// <summary>The cookie of that name in the collection; null when there is none.</summary>
		internal static HttpCookie GetCookie<T0, T1>(T0 cookies, T1 name, int key1, int key2) where T1 : class
		{
			return ((HttpCookieCollection)(object)cookies)[(string)(object)name];
		}
	}
}
