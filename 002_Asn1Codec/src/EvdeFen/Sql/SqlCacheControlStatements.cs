using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// KILL QUERY id: turns off the cached query with that id.
	/// </summary>
	public class SqlKillStatement : SqlStatement
	{
		private readonly string _queryId;

		public SqlKillStatement(Dialect dialect, string queryId) : base(dialect)
		{
			_queryId = queryId;
		}

		public string GetQueryId()
		{
			return _queryId;
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "KILL QUERY " + SqlExpression.Quote(_queryId ?? "");
		}
	}

	/// <summary>
	/// RESET [word ...]: RESET SCHEMA CACHE empties the schema cache; other words are kept for the
	/// database the statement is passed to.
	/// </summary>
	public class SqlResetStatement : SqlStatement
	{
		private readonly string _options;

		public SqlResetStatement(Dialect dialect, string options) : base(dialect)
		{
			_options = options ?? "";
		}

		public string GetOptions()
		{
			return _options;
		}

		public bool GetResetSchemaCache()
		{
			return string.Equals(_options, "SCHEMA CACHE", System.StringComparison.OrdinalIgnoreCase);
		}

		internal override string ToSql(SqlBuilder b)
		{
			return _options.Length == 0 ? "RESET" : "RESET " + _options;
		}
	}

	/// <summary>
	/// An XML updategram: the statement text is the XML (it starts with '&lt;').
	/// </summary>
	public class SqlXmlStatement : SqlStatement
	{
		private readonly string _xml;

		public SqlXmlStatement(Dialect dialect, string xml) : base(dialect)
		{
			_xml = xml;
		}

		public string GetXmlString()
		{
			return _xml;
		}

		internal override string ToSql(SqlBuilder b)
		{
			return _xml;
		}
	}

	/// <summary>
	/// A keyword and one text: METAQUERY 'query' (a SELECT over the metadata tables),
	/// LOADMEMORYQUERY table (the table to cache again) and QUERYCACHE 'statement' (a statement run
	/// on the query cache).
	/// </summary>
	public abstract class SqlTextStatement : SqlStatement
	{
		private readonly string _keyword;
		private readonly string _query;

		protected SqlTextStatement(Dialect dialect, string keyword, string query) : base(dialect)
		{
			_keyword = keyword;
			_query = query;
		}

		public string GetQuery()
		{
			return _query;
		}

		internal override string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder(_keyword);
			if (GetTable() != null)
			{
				sql.Append(' ').Append(GetTable().ToSql(b));
			}
			return sql.Append(' ').Append(SqlExpression.Quote(_query ?? "")).ToString();
		}
	}

	public class SqlMetaQueryStatement : SqlTextStatement
	{
		public SqlMetaQueryStatement(Dialect dialect, string query) : base(dialect, "METAQUERY", query)
		{
		}
	}

	/// <summary>
	/// MEMORYQUERY table 'query': the query's rows, kept in memory under the table's name.
	/// </summary>
	public class SqlMemoryQueryStatement : SqlTextStatement
	{
		public SqlMemoryQueryStatement(Dialect dialect, string table, string query) : base(dialect, "MEMORYQUERY", query)
		{
			SetTable(new SqlTable(table));
		}
	}

	public class SqlLoadMemoryQueryStatement : SqlTextStatement
	{
		public SqlLoadMemoryQueryStatement(Dialect dialect, string table) : base(dialect, "LOADMEMORYQUERY", table)
		{
		}
	}

	public class SqlQueryCacheStatement : SqlTextStatement
	{
		public SqlQueryCacheStatement(Dialect dialect, string query) : base(dialect, "QUERYCACHE", query)
		{
		}
	}

	/// <summary>
	/// COMMIT: ends the transaction; there is nothing to run.
	/// </summary>
	public class SqlCommitStatement : SqlStatement
	{
		public SqlCommitStatement(Dialect dialect) : base(dialect)
		{
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "COMMIT";
		}
	}
}
