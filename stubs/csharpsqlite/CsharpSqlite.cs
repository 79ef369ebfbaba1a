// Stands in for the C#-SQLite ADO.NET provider (Community.CsharpSqlite.SQLiteClient, which the
// code loads from its WelviVel assembly) that the cache database is written with: its factory
// SqliteClientFactory and its data reader type SZi. That provider is not part of this code. The
// factory hands out Mono's own SQLite provider (Mono.Data.Sqlite, loaded by name as
// ConnectionFallback loads it); no reader of that provider is an SZi, so the cache reads a
// column's type from its .NET type, as for any other provider.
using System.Data.Common;
using System.Reflection;

namespace Asn1Codec
{
	internal sealed class SqliteClientFactory
	{
		public static readonly SqliteClientFactory Instance = new SqliteClientFactory();

		private readonly DbProviderFactory inner;

		private SqliteClientFactory()
		{
			Assembly sqlite = Assembly.Load("Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
			inner = (DbProviderFactory)sqlite.GetType("Mono.Data.Sqlite.SqliteFactory").GetField("Instance").GetValue(null);
		}

		public DbDataAdapter CreateDataAdapter()
		{
			return inner.CreateDataAdapter();
		}
	}

	/// <summary>The provider's data reader, which reports a column's declared database type.</summary>
	internal abstract class SZi : DbDataReader
	{
	}
}
