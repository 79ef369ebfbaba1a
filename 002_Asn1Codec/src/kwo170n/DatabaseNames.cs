/*
 * Holds the display names of supported database products as string constants in one sealed class
 * with no instance members.
 */
namespace kwo170n
{
	internal sealed class DatabaseNames
	{
		public const string SQLite = "SQLite";

		public const string MySQL = "MySQL";

		public const string SqlServer = "Microsoft SQL Server";

		public const string Oracle = "Oracle";

		public const string Access = "Microsoft Access";

		public const string GoogleCloudSql = "Google Cloud SQL";

		public const string AzureSql = "Windows Azure SQL";

		public const string PostgreSQL = "PostgreSQL";

		public const string Redshift = "Amazon Redshift";
	}
}
