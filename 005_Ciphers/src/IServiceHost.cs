namespace Ciphers
{
	/// <summary>
	/// The web request being served: its request, response, session and user (the role of
	/// Asn1Codec.WebContext).
	/// </summary>
	internal interface IServiceHost
	{
		RequestReader GetRequest();

		AssemblyResolver GetResponse();

		/// <summary>Null where the request has no session.</summary>
		SessionValues GetSession();

		string GetUserName();

		/// <summary>The user name of the request's authentication, null where there is none.</summary>
		object GetAuthUser();

		bool IsUserInRole(string role);
	}
}
