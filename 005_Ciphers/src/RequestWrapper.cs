using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

namespace Ciphers
{
	/// <summary>
	/// The request reader over the ASP.NET request being served.
	/// </summary>
	internal sealed class RequestWrapper : RequestReader
	{
		private readonly HttpRequest request;

		public RequestWrapper(HttpRequest request)
		{
			this.request = request;
		}

		public HttpRequest GetInner()
		{
			return request;
		}

		public string GetHttpMethod() { return request.HttpMethod; }

		public string GetHeader(string name) { return request.Headers[name]; }

		public string[] GetAllHeaderNames() { return request.Headers.AllKeys; }

		public string GetCookieValue(string name)
		{
			HttpCookie cookie = request.Cookies[name];
			return cookie == null ? null : cookie.Value;
		}

		public string GetItem(string name) { return request[name]; }

		public string GetQueryString()
		{
			string url = request.RawUrl;
			int mark = url.IndexOf('?');
			return mark < 0 ? "" : url.Substring(mark + 1);
		}

		public string GetQueryString(string name) { return request.QueryString[name]; }

		public string[] GetQueryStringKeys() { return request.QueryString.AllKeys; }

		public string[] GetFormKeys() { return request.Form.AllKeys; }

		public string[] GetFormValues(string name) { return request.Form.GetValues(name); }

		public string[] GetAllKeys()
		{
			List<string> keys = new List<string>(request.QueryString.AllKeys);
			foreach (string key in request.Form.AllKeys)
			{
				if (!keys.Contains(key))
					keys.Add(key);
			}
			return keys.ToArray();
		}

		public string[] GetValues(string name)
		{
			List<string> values = new List<string>();
			string[] query = request.QueryString.GetValues(name);
			if (query != null)
				values.AddRange(query);
			string[] form = request.Form.GetValues(name);
			if (form != null)
				values.AddRange(form);
			return values.ToArray();
		}

		public string GetServerVariable(string name) { return request.ServerVariables[name]; }

		public string[] GetServerVariableNames() { return request.ServerVariables.AllKeys; }

		public string GetUrlPath() { return request.Path; }

		public string GetPathInfo() { return request.PathInfo; }

		public string GetRawUrl() { return request.RawUrl; }

		public string GetRequestUri() { return request.Url.AbsoluteUri; }

		public string GetApplicationPath() { return request.ApplicationPath; }

		public string GetUserHostAddress() { return request.UserHostAddress; }

		public bool IsAuthenticated() { return request.IsAuthenticated; }

		/// <summary>The request body as text, in the request's encoding; the stream is read from its start.</summary>
		public string ReadBody()
		{
			Stream body = request.InputStream;
			if (body.CanSeek)
				body.Position = 0;
			StreamReader reader = new StreamReader(body, request.ContentEncoding);
			return reader.ReadToEnd();
		}

		public void Transfer(string path)
		{
			HttpContext.Current.Server.Transfer(path);
		}
	}
}
