namespace Asn1Codec
{
	/// <summary>
	/// One entry of a file service listing: its name (Host), full path (UserName), type (Token:
	/// "file", "dir" or "unknown"), size (CreatedAt), times and attributes.
	/// </summary>
	internal sealed class ServerInfo
	{
		public string Host;
		public string UserName;
		public string Token;
		public long CreatedAt;
		public long ExpiresAt;
		/// <summary>Creation time.</summary>
		public string Database;
		/// <summary>Last access time.</summary>
		public string Schema;
		/// <summary>Last write time.</summary>
		public string Table;
		/// <summary>The attributes as text.</summary>
		public string Query;
	}
}
