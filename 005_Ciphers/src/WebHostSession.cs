using System.Web;

namespace Ciphers
{
	/// <summary>
	/// The service host of one ASP.NET request.
	/// </summary>
	internal sealed class WebHostSession : IServiceHost
	{
		private readonly HttpContext context;
		private readonly RequestWrapper request;
		private readonly AssemblyResolver response;

		public WebHostSession(HttpContext context)
		{
			this.context = context;
			request = new RequestWrapper(context.Request);
			response = new AssemblyResolver(context.Response);
		}

		public HttpContext GetHttpContext() { return context; }

		public RequestWrapper GetRequestWrapper() { return request; }

		public AssemblyResolver GetResponseWrapper() { return response; }

		public RequestReader GetRequest() { return request; }

		public AssemblyResolver GetResponse() { return response; }

		public SessionValues GetSession()
		{
			return context.Session == null ? null : new SessionValues(context.Session);
		}

		public string GetUserName()
		{
			return context.User == null || context.User.Identity == null ? null : context.User.Identity.Name;
		}

		public object GetAuthUser()
		{
			if (context.User == null || context.User.Identity == null || !context.User.Identity.IsAuthenticated)
				return null;
			return context.User.Identity.Name;
		}

		public bool IsUserInRole(string role)
		{
			return context.User != null && context.User.IsInRole(role);
		}
	}
}
