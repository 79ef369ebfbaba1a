namespace Ciphers
{
	/// <summary>
	/// Reads from the HTTP request being served (the role of Asn1Codec.HttpRequestWrapper).
	/// </summary>
	internal interface RequestReader
	{
		string GetHttpMethod();
		string GetHeader(string name);
		string[] GetAllHeaderNames();
		string GetCookieValue(string name);
		/// <summary>A value by name from the query string, form, cookies or server variables.</summary>
		string GetItem(string name);
		string GetQueryString();
		string GetQueryString(string name);
		string[] GetQueryStringKeys();
		string[] GetFormKeys();
		string[] GetFormValues(string name);
		/// <summary>The names of the query string and form values.</summary>
		string[] GetAllKeys();
		/// <summary>The values of a query string or form name.</summary>
		string[] GetValues(string name);
		string GetServerVariable(string name);
		string[] GetServerVariableNames();
		string GetUrlPath();
		string GetPathInfo();
		string GetRawUrl();
		/// <summary>The full URL of the request.</summary>
		string GetRequestUri();
		string GetApplicationPath();
		string GetUserHostAddress();
		bool IsAuthenticated();
		string ReadBody();
		void Transfer(string path);
	}
}
