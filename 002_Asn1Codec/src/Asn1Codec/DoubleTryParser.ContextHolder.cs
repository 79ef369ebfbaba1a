using System.Web;

namespace Asn1Codec
{
	internal static partial class DoubleTryParser
	{
		/// <summary>Holds the HTTP context a context adapter wraps.</summary>
		internal sealed class HttpContextHolder
		{
			internal HttpContext F;
		}
	}
}
