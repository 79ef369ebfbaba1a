namespace Asn1Codec
{
	/// <summary>Call proxy: sets the user of an HTTP context.</summary>
	internal static partial class HttpContextHelper
	{
		internal static void SetUser<T0, T1>(T1 context, T0 user, int key1, int key2) where T0 : System.Security.Principal.IPrincipal
		{
			((System.Web.HttpContext)(object)context).User = user;
		}
	}
}
