using System.Web;

namespace Ciphers
{
	/// <summary>
	/// The service host of the ASP.NET request being served on this thread, or null when the code
	/// runs outside a request (the console).
	/// </summary>
	internal static class ConfigurationStore
	{
		internal static WebHostSession GetCurrent()
		{
			return HttpContext.Current == null ? null : new WebHostSession(HttpContext.Current);
		}

		internal static IServiceHost GetCurrentHost() { return GetCurrent(); }

		internal static IServiceHost GetHost() { return GetCurrent(); }

		internal static IServiceHost E() { return GetCurrent(); }
	}
}
