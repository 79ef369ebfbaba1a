/*
 * Holds shared constants: database input names, format strings used to render date and time
 * parameters, small state integers, and ADO.NET provider invariant names. ProviderSession compares
 * the configured provider against these names and loads the SQLite assembly by name.
 */
using System;

namespace Asn1Codec
{
	internal sealed class ProviderConstants
	{
		public const string DbName = "db";
		public const string EmptyText = "";
		public const string BlobDbName = "dbblob";
		public const string DbAlias = "db";
		public const string DbOpsName = "DbOps";
		public const string StringTypeName = "String";
		public const string StringTypeAlias = "String";
		public const int NoLimit = -1;
		public const int BufferSize = 8;
		public const string EmptyValue = "";
		/// <summary>
		/// The quoted colons emit a literal ':' regardless of the culture's time separator.
		/// </summary>
		public const string DateTimeFormat = "yyyy-MM-dd HH':'mm':'ss.fff";
		public const string DateFormat = "yyyy-MM-dd";
		public const string TimeFormat = "HH':'mm':'ss";
		public const int ZeroState = 0;
		public const int OneState = 1;
		public const int TwoState = 2;
		public const string MySqlProviderName = "System.Data.CData.MySQL";
		/// <summary>
		/// AddParameter compares this name case-sensitively to decide whether DateTime strings are
		/// re-parsed.
		/// </summary>
		public const string OracleProviderName = "Oracle.DataAccess.Client";
		public const string OracleLegacyProviderName = "System.Data.OracleClient";
		public const string PostgresProviderName = "Npgsql";
		public const string SqlServerProviderName = "System.Data.SqlClient";
		/// <summary>
		/// Also used as the assembly name that InitDbProvider and CreateConnection load by
		/// reflection.
		/// </summary>
		public const string SQLiteProviderName = "System.Data.SQLite";
		public const string Db2ProviderName = "IBM.Data.DB2";
		public ProviderConstants()
		{
		}
	}
}
