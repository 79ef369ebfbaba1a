// Stands in for the C#-SQLite ADO.NET provider (Community.CsharpSqlite.SQLiteClient, which the
// code loads from its WelviVel assembly) that the cache database is written with: its connection
// SqliteConnection, its factory SqliteClientFactory and its data reader type SqliteDataReader. That
// provider is not part of this code. The factory hands out Mono's own SQLite provider
// (Mono.Data.Sqlite, loaded by name as ConnectionFallback loads it); SqliteConnection is its
// connection under C#-SQLite's connection string, whose data source is a "file:" URI, and its Columns
// schema; no reader of that provider is a SqliteDataReader, so the cache reads a column's type from
// its .NET type, as for any other provider.
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text.RegularExpressions;
using Asn1Codec;
using Community.CsharpSqlite.SQLiteClient;

namespace Asn1Codec
{
	/// <summary>The provider's factory, registered as Community.CsharpSqlite.SQLiteClient.SqliteFactory01 in the program's config.</summary>
	internal sealed class SqliteClientFactory : DbProviderFactory
	{
		public static readonly SqliteClientFactory Instance = new SqliteClientFactory();

		internal readonly DbProviderFactory Inner;

		private SqliteClientFactory()
		{
			Assembly sqlite = Assembly.Load("Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
			Inner = (DbProviderFactory)sqlite.GetType("Mono.Data.Sqlite.SqliteFactory").GetField("Instance").GetValue(null);
		}

		public override DbConnection CreateConnection() { return new SqliteConnection(); }
		public override DbCommand CreateCommand() { return Inner.CreateCommand(); }
		public override DbParameter CreateParameter() { return Inner.CreateParameter(); }
		public override DbDataAdapter CreateDataAdapter() { return Inner.CreateDataAdapter(); }
		public override DbCommandBuilder CreateCommandBuilder() { return Inner.CreateCommandBuilder(); }
		public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return Inner.CreateConnectionStringBuilder(); }
	}
}

namespace Community.CsharpSqlite.SQLiteClient
{
	/// <summary>The provider's connection: "data source=file:path" opens the database file at path.</summary>
	internal sealed class SqliteConnection : DbConnection
	{
		private readonly DbConnection inner = SqliteClientFactory.Instance.Inner.CreateConnection();

		public override string ConnectionString
		{
			get { return inner.ConnectionString; }
			set { inner.ConnectionString = Regex.Replace(value ?? "", @"(data source\s*=\s*)file:", "$1", RegexOptions.IgnoreCase); }
		}

		public override string Database { get { return inner.Database; } }
		public override string DataSource { get { return inner.DataSource; } }
		public override string ServerVersion { get { return inner.ServerVersion; } }
		public override ConnectionState State { get { return inner.State; } }
		public override void ChangeDatabase(string databaseName) { inner.ChangeDatabase(databaseName); }
		public override void Open() { inner.Open(); }
		public override void Close() { inner.Close(); }

		/// <summary>
		/// The provider's Columns collection is SQLite's table_info (cid, name, type, notnull,
		/// dflt_value, pk) of the table its one restriction names.
		/// </summary>
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			if (collectionName != "Columns" || restrictionValues == null || restrictionValues.Length != 1)
				return inner.GetSchema(collectionName, restrictionValues);
			using (DbCommand command = inner.CreateCommand())
			{
				command.CommandText = "SELECT * FROM pragma_table_info(@table)";
				DbParameter table = command.CreateParameter();
				table.ParameterName = "@table";
				table.Value = restrictionValues[0];
				command.Parameters.Add(table);
				DataTable columns = new DataTable("Columns");
				using (DbDataReader reader = command.ExecuteReader())
				{
					// Mono's schema table can't describe a table-valued pragma's columns, so DataTable.Load is not used.
					for (int i = 0; i < reader.FieldCount; i++)
						columns.Columns.Add(reader.GetName(i), typeof(object));
					object[] values = new object[reader.FieldCount];
					while (reader.Read())
					{
						reader.GetValues(values);
						columns.Rows.Add(values);
					}
				}
				return columns;
			}
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return inner.BeginTransaction(isolationLevel); }
		protected override DbCommand CreateDbCommand() { return inner.CreateCommand(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing) inner.Dispose();
			base.Dispose(disposing);
		}
	}

	/// <summary>The provider's data reader, which reports a column's declared database type.</summary>
	internal abstract class SqliteDataReader : DbDataReader
	{
	}
}
