namespace Asn1Codec
{
	/// <summary>
	/// The names the auth token is sent under, and the inputs and outputs of the authenticate and authorize
	/// operations (appAuthenticate, appAuthorize) that mirorel:restrict calls.
	/// </summary>
	internal static class AuthFieldNames
	{
		/// <summary>The HTTP headers that carry the auth token.</summary>
		public const string EvdeFenAuthToken = "x-evdefen-authtoken";
		public const string MelmeTroAuthToken = "x-melmetro-authtoken";

		/// <summary>The auth token; "@authtoken" in a form or the query string.</summary>
		public const string AuthToken = "authtoken";
		public const string AuthTokenFromUrl = "authtokenfromurl";

		public const string UserName = "user";
		public const string Password = "password";
		public const string AuthMethod = "authmethod";
		public const string Roles = "roles";
		public const string Method = "method";
		public const string IpAddress = "ipaddress";
		public const string Script = "script";
		public const string AllowedUsers = "allowedusers";
		public const string AllowedRoles = "allowedroles";

		public const string Allow = "allow";
		public const string ErrorMessage = "errormessage";
		public const string ErrorCode = "errorcode";
	}
}
