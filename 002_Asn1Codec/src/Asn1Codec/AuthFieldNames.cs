namespace Asn1Codec
{
	/// <summary>
	/// Names used by the authentication steps: the HTTP headers and the query parameter that carry an
	/// auth token, and the inputs and outputs of the appAuthenticate and appAuthorize operations.
	/// </summary>
	internal static class AuthFieldNames
	{
		internal const string EvdeFenAuthToken = "x-evdefen-authtoken";

		internal const string MelmeTroAuthToken = "x-melmetro-authtoken";

		internal const string AuthToken = "authtoken";

		internal const string AuthTokenFromUrl = "authtokenfromurl";

		internal const string AuthMethod = "authmethod";

		internal const string UserName = "user";

		internal const string Password = "password";

		internal const string Roles = "roles";

		internal const string Method = "method";

		internal const string IpAddress = "ipaddress";

		internal const string Script = "script";

		internal const string AllowedUsers = "allowedusers";

		internal const string AllowedRoles = "allowedroles";

		internal const string Allow = "allow";

		internal const string ErrorCode = "errorcode";

		internal const string ErrorMessage = "errormessage";
	}
}
