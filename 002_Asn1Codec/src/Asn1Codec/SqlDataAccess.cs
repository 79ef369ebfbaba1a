/*
 * Exposes a CacheDataAccess through the IDataAccess and IDataNode interfaces. ExecuteQuery does
 * the real work: it turns off primary-key enforcement in the cache options, opens the cache
 * connection, runs the query as a reader or as a non-query, and closes the connection in a finally
 * block. GetColumns reuses ExecuteQuery with a SELECT * to read column metadata. Catalog, schema,
 * table and procedure listings return empty arrays, and the transaction methods do nothing.
 */
namespace Asn1Codec
{
	using System;
	using EvdeFen.Sql;
	using dbops;
	using System.Data;

	public class SqlDataAccess : IDataAccess, IDataNode
	{
		private CacheDataAccess cacheAccess;
		/// <summary>
		/// Holds the API server connection; ExecuteQuery reads it for the passthrough check and
		/// passes it on to OpenReader.
		/// </summary>
		private ConnectionFlags2.Slot connectionSlot;

		public SqlDataAccess(ApiServerConnectionBase connection, CacheDataAccess cacheAccess)
		{
			IDataConnection dataConnection = connection;
			// The as cast keeps an ApiServerConnectionBase unchanged; SetConnection below casts
			// directly instead and throws InvalidCastException for any other IDataConnection.
			this.connectionSlot.State = dataConnection as ApiServerConnectionBase;
			this.cacheAccess = cacheAccess;
		}

		public DbOption GetDbOption()
		{
			return connectionSlot.State.GetDbOption();
		}

		public void SetParent(IDataNode parent)
		{
		}

		public IDataNode GetParent()
		{
			return null;
		}

		public void SetConnection(IDataConnection connection)
		{
			connectionSlot.State = (ApiServerConnectionBase)connection;
		}

		/// <summary>
		/// Always reports auto-commit, in line with the empty transaction methods that follow.
		/// </summary>
		public bool GetAutoCommit()
		{
			return true;
		}

		public void SetAutoCommit(bool autoCommit)
		{
		}

		public void BeginTransaction()
		{
		}

		public void CommitTransaction()
		{
		}

		public void RollbackTransaction()
		{
		}

		public int GetIsolationLevel()
		{
			return 0;
		}

		public void SetIsolationLevel(int level)
		{
		}

		public string[] GetCatalogs()
		{
			return new string[0];
		}

		public SchemaInfo[] GetSchemas(string catalog)
		{
			return new SchemaInfo[0];
		}

		public TableInfo[] GetTables(string catalog, string schema, string table)
		{
			return new TableInfo[0];
		}

		public TableInfo[] GetViews(string catalog, string schema, string view)
		{
			return new TableInfo[0];
		}

		/// <summary>
		/// Only table is used: it is bracketed with each ] doubled, so a table named a]b gives
		/// SELECT * FROM [a]]b]. The result set is closed in finally even if GetMetadata throws,
		/// and the metadata is returned only if it is a ColumnInfo[], otherwise null.
		/// </summary>
		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			SqlParser parser = SqlParser.Parse("SELECT * FROM [" + EscapeIdentifier(table) + "]");
			IResultSet results = ExecuteQuery(new SQLQuery(parser, 1), null, 2);
			object metadata;
			try
			{
				metadata = results.GetMetadata();
			}
			finally
			{
				results.Close();
			}
			return metadata as ColumnInfo[];
		}

		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return new IndexInfo[0];
		}

		public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			return new SpInfo[0];
		}

		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			return new SpParameterInfo[0];
		}

		public IResultSet PrepareQuery(SQLQuery query)
		{
			return null;
		}

		/// <summary>
		/// EnforcePrimaryKeysEnabled is set to false on the CacheConfig from GetOptions and handed
		/// back through ApplyOptions before the connection opens. The finally block closes the
		/// connection even when a reader was returned, after OpenReader has opened it once more for
		/// that reader.
		/// </summary>
		public virtual IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int behavior)
		{
			CacheConfig options = cacheAccess.GetOptions();
			options.EnforcePrimaryKeysEnabled = false;
			cacheAccess.ApplyOptions(options);
			cacheAccess.OpenConnection();
			IResultSet result;
			try
			{
				SqlParser parser = query.GetQuery();
				string queryText = cacheAccess.GetCachedQueryText(parser);
				if (ReturnsRows(parser, connectionSlot.State))
				{
					result = OpenReader(cacheAccess, connectionSlot.State, queryText, parser.GetStatement().GetTableName(), parameters, behavior);
				}
				else
				{
					// Statements without rows go through ExecuteNonQuery, and the affected-row
					// count is wrapped in an EmptyResultSet.
					int rowsAffected = cacheAccess.ExecuteNonQuery(queryText, parameters);
					result = new EmptyResultSet(rowsAffected);
				}
			}
			finally
			{
				cacheAccess.CloseConnection();
			}
			return result;
		}

		public void TestConnection()
		{
		}

		public void Connect()
		{
			cacheAccess.OpenConnection();
		}

		public void Disconnect()
		{
			cacheAccess.CloseConnection();
		}

		public void Reset()
		{
		}

		public IDataAccess GetNext()
		{
			return null;
		}

		/// <summary>
		/// Defers to the cache connection's MR when cacheAccess and its connection both exist;
		/// otherwise it brackets the name, so Order becomes [Order].
		/// </summary>
		public string QuoteIdentifier(string name)
		{
			object quoted;
			bool noConnection = cacheAccess == null || cacheAccess.GetConnection() == null;
			if (!noConnection)
			{
				quoted = cacheAccess.GetConnection().MR(name);
			}
			else
			{
				quoted = "[" + EscapeIdentifier(name) + "]";
			}
			return (string)quoted;
		}

		/// <summary>
		/// Same fallback pattern: the cache connection's a(...) when there is one, and the literal
		/// "Text" otherwise.
		/// </summary>
		public string FormatValue(bool isNullable, int dataType, int size, int precision, int scale)
		{
			object text;
			bool noConnection = cacheAccess == null || cacheAccess.GetConnection() == null;
			if (!noConnection)
			{
				text = cacheAccess.GetConnection().a(isNullable, dataType, size, precision, scale);
			}
			else
			{
				text = "Text";
			}
			return text as string;
		}

		/// <summary>
		/// A null name is returned as null; each ] is doubled so the name cannot end the bracketed
		/// identifier early.
		/// </summary>
		private static string EscapeIdentifier(string name)
		{
			return name == null ? name : name.Replace("]", "]]");
		}

		/// <summary>
		/// Opens the cache connection again and ORs 4 into the caller's behavior before casting to
		/// CommandBehavior. On any exception it closes the connection and rethrows the same
		/// exception object.
		/// </summary>
		private static IResultSet OpenReader(CacheDataAccess cacheAccess, ApiServerConnectionBase connection, string queryText, string tableName, QueryParameterCollection parameters, int behavior)
		{
			try
			{
				cacheAccess.OpenConnection();
				IDataRecord record = cacheAccess.ExecuteReader(queryText, (CommandBehavior)(behavior | 4), parameters);
				return new RealDbSingleResultSet((IDataReader)record, -1, (RealDbDataAccess)null);
			}
			catch (Exception ex)
			{
				cacheAccess.CloseConnection();
				throw ex;
			}
		}

		/// <summary>
		/// Passthrough connections always take the reader path; otherwise the query returns rows
		/// when the parser holds a select, get-deleted, meta or memory query.
		/// </summary>
		private static bool ReturnsRows(SqlParser parser, ApiServerConnectionBase connection)
		{
			if (connection.IsPassthroughQuery())
			{
				return true;
			}
			return parser.GetSelect() != null
			       || parser.GetGetDeleted() != null
			       || parser.GetMetaQuery() != null
			       || parser.GetMemoryQuery() != null;
		}
	}
}
