
namespace Ciphers
{
	internal sealed partial class FeedbackSizeWriter
	{
		internal static string[] GetAllKeys<T0>(T0 cookies, int key1, int key2)
		{
			return ((System.Web.HttpCookieCollection)(object)cookies).AllKeys;
		}
	}
}
