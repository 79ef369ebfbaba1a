using System;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace Asn1Codec
{
	/// <summary>
	/// The SQLite connection ProviderSession falls back on when System.Data.SQLite can't be
	/// loaded: the Mono runtime's own SQLite provider (Mono.Data.Sqlite), loaded by name. Its
	/// connection string is the "uri=file://path" form ConnectionManager builds for it.
	/// </summary>
	internal sealed class ConnectionFallback : DbConnection
	{
		private const string UriPrefix = "uri=file://";
		private readonly DbConnection inner;
		private string connectionString = "";

		public ConnectionFallback()
		{
			Assembly sqlite = Assembly.Load("Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
			inner = (DbConnection)Activator.CreateInstance(sqlite.GetType("Mono.Data.Sqlite.SqliteConnection"));
		}

		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value ?? "";
				// "uri=file://path;rest" names the database file; the provider reads it as Data Source.
				string text = connectionString;
				int start = text.IndexOf(UriPrefix, StringComparison.OrdinalIgnoreCase);
				if (start >= 0)
				{
					int end = text.IndexOf(';', start);
					string path = end < 0 ? text.Substring(start + UriPrefix.Length) : text.Substring(start + UriPrefix.Length, end - start - UriPrefix.Length);
					text = text.Substring(0, start) + "Data Source=" + path + (end < 0 ? "" : text.Substring(end));
				}
				inner.ConnectionString = text;
			}
		}

		public override string Database { get { return inner.Database; } }

		public override string DataSource { get { return inner.DataSource; } }

		public override string ServerVersion { get { return inner.ServerVersion; } }

		public override ConnectionState State { get { return inner.State; } }

		public override void ChangeDatabase(string databaseName)
		{
			inner.ChangeDatabase(databaseName);
		}

		public override void Open()
		{
			inner.Open();
		}

		public override void Close()
		{
			inner.Close();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return inner.BeginTransaction(isolationLevel);
		}

		protected override DbCommand CreateDbCommand()
		{
			return inner.CreateCommand();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
