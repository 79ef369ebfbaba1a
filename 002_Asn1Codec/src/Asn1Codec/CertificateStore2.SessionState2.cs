using System.Data.Common;

namespace Asn1Codec
{
	/// <summary>
	/// The state of BatchProcessor, a nested type of CertificateStore2 (whose other members are
	/// defined nowhere): the cache connection and its dialect, connection string and parameter
	/// prefix, the batch size, the statement, and the insert, update and select-list texts.
	/// </summary>
	public partial class CertificateStore2
	{
		internal struct SessionState2
		{
			internal DbConnection Connection;

			internal ConnectionProvider Key;

			internal string Path;

			internal string Label;

			internal int Mode;

			internal EvdeFen.Sql.SqlStatement Statement;

			internal string Name;

			internal string Password;

			internal string Source;
		}
	}
}
