/*
 * An HTTP module that registers nothing, since Init and Dispose are empty.
 */
using System.Web;

namespace Asn1Codec
{
	public class RssHttpModule : System.Web.IHttpModule
	{
		public void Dispose()
		{
		}

		/// <summary>
		/// No application events are subscribed here, so this module never touches a request.
		/// </summary>
		public void Init(System.Web.HttpApplication httpApp)
		{
		}
	}
}
