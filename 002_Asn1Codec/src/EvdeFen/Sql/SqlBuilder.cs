using System;
using System.Globalization;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// How a database writes names and parameters: the quote format of a name ({0} or %s stands
	/// for the name), the parameter format ({0} stands for the name without its prefix; a format
	/// without {0} is a prefix), what the database supports, and how it stores unquoted names.
	/// </summary>
	public class RebuildOptions
	{
		public static readonly RebuildOptions SQL = new RebuildOptions("[{0}]", "@{0}", true, true, true, true, true);
		public static readonly RebuildOptions SQLite = new RebuildOptions("\"{0}\"", "@{0}", false, true, false, false, false);
		public static readonly RebuildOptions MySQL = new RebuildOptions("`{0}`", "@{0}", true, true, true, true, true);
		public static readonly RebuildOptions DB2 = new RebuildOptions("\"{0}\"", "@{0}", true, true, true, false, true, true);
		public static readonly RebuildOptions PostgreSQL = new RebuildOptions("\"{0}\"", "@{0}", true, false, true, true, true);

		private readonly string _quoteFormat;
		private string _parameterFormat;
		private readonly bool _batching;
		private readonly bool _identity;
		private readonly bool _describe;
		private readonly bool _multiStatements;
		private readonly bool _storedProcedures;
		private bool _storesUpperCase;
		private bool _storesLowerCase;
		private bool _useLimit;
		private bool _useTop;
		private bool _useOffset;
		private bool _resolveParameterValues;

		public RebuildOptions(string quoteFormat, string parameterFormat, bool batching, bool identity, bool describe, bool multiStatements, bool storedProcedures) : this(quoteFormat, parameterFormat, batching, identity, describe, multiStatements, storedProcedures, false)
		{
		}

		public RebuildOptions(string quoteFormat, string parameterFormat, bool batching, bool identity, bool describe, bool multiStatements, bool storedProcedures, bool storesUpperCase)
		{
			_quoteFormat = quoteFormat;
			_parameterFormat = parameterFormat;
			_batching = batching;
			_identity = identity;
			_describe = describe;
			_multiStatements = multiStatements;
			_storedProcedures = storedProcedures;
			_storesUpperCase = storesUpperCase;
		}

		/// <summary>
		/// The options of a database by its name (SQL Server's where the name is unknown).
		/// </summary>
		internal static RebuildOptions ForName(string name)
		{
			switch ((name ?? "").ToUpperInvariant())
			{
				case "SQLITE":
					return SQLite;
				case "MYSQL":
				case "MARIADB":
					return MySQL;
				case "DB2":
					return DB2;
				case "POSTGRESQL":
				case "REDSHIFT":
					return PostgreSQL;
				default:
					return SQL;
			}
		}

		public string GetQuoteFormat()
		{
			return _quoteFormat;
		}

		public string GetParameterFormat()
		{
			return _parameterFormat;
		}

		public bool SupportsBatching()
		{
			return _batching;
		}

		public bool SupportsIdentity()
		{
			return _identity;
		}

		public bool SupportsDescribe()
		{
			return _describe;
		}

		public bool SupportsMultiStatements()
		{
			return _multiStatements;
		}

		public bool SupportsStoredProcedures()
		{
			return _storedProcedures;
		}

		public bool GetStoresUpperCaseIdentifiers()
		{
			return _storesUpperCase;
		}

		public void SetStoresUpperCaseIdentifiers(bool value)
		{
			_storesUpperCase = value;
		}

		public bool GetStoresLowercaseIdentifiers()
		{
			return _storesLowerCase;
		}

		public void SetStoresLowercaseIdentifiers(bool value)
		{
			_storesLowerCase = value;
		}

		/// <summary>
		/// Whether LIMIT is written (off by default: the program applies the limit itself).
		/// </summary>
		public bool GetUseLimit()
		{
			return _useLimit;
		}

		public void SetUseLimit(bool value)
		{
			_useLimit = value;
		}

		/// <summary>
		/// Whether TOP is written (off by default, as LIMIT).
		/// </summary>
		public bool GetUseTop()
		{
			return _useTop;
		}

		public void SetUseTop(bool value)
		{
			_useTop = value;
		}

		/// <summary>
		/// Whether OFFSET is written (off by default: the program skips the rows itself).
		/// </summary>
		public bool GetUseOffset()
		{
			return _useOffset;
		}

		public void SetUseOffset(bool value)
		{
			_useOffset = value;
		}

		/// <summary>
		/// Whether a parameter that has a value is written as that value instead of its name.
		/// </summary>
		public bool GetResolveParameterValues()
		{
			return _resolveParameterValues;
		}

		public void SetResolveParameterValues(bool value)
		{
			_resolveParameterValues = value;
		}

		/// <summary>
		/// The name between the quotes; a closing quote inside the name is doubled.
		/// </summary>
		public string QuoteIdentifier(string name)
		{
			string format = _quoteFormat.Contains("{0}") ? _quoteFormat : _quoteFormat.Replace("%s", "{0}");
			int at = format.IndexOf("{0}", StringComparison.Ordinal);
			string close = at < 0 ? "" : format.Substring(at + 3);
			if (close.Length > 0)
			{
				name = name.Replace(close, close + close);
			}
			return format.Replace("{{", "{").Replace("}}", "}").Replace("{0}", name);
		}

		/// <summary>
		/// Each dot-separated part of the name quoted.
		/// </summary>
		public string QuoteIdentifierWithDot(string name)
		{
			string[] parts = name.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = QuoteIdentifier(parts[i]);
			}
			return string.Join(".", parts);
		}

		/// <summary>
		/// A parameter as the database writes it; positional '?' stays as it is.
		/// </summary>
		public string FormatParameter(string name)
		{
			if (name == "?" || _parameterFormat == "?")
			{
				return "?";
			}
			string bare = name.TrimStart('@', ':', '?');
			return _parameterFormat.Contains("{0}") ? _parameterFormat.Replace("{0}", bare) : _parameterFormat + bare;
		}

		public RebuildOptions Clone()
		{
			return (RebuildOptions) MemberwiseClone();
		}

		/// <summary>
		/// Sets the parameter format (see FormatParameter); "?" writes every parameter as a
		/// positional '?'.
		/// </summary>
		public void SetParaNamePattern(string pattern)
		{
			_parameterFormat = pattern;
		}
	}

	/// <summary>
	/// Writes a statement, or a part of one, as the SQL of a database (its RebuildOptions). The
	/// Set methods fill in the statement being built.
	/// </summary>
	public class SqlBuilder
	{
		/// <summary>
		/// Writes names as they are where they are plain identifiers, else between brackets, and
		/// parameters as written.
		/// </summary>
		internal static readonly SqlBuilder Standard = new SqlBuilder(null, null);

		private readonly Dialect _dialect;
		private RebuildOptions _options;
		private SqlStatement _statement;

		private SqlBuilder(Dialect dialect, RebuildOptions options)
		{
			_dialect = dialect;
			_options = options;
		}

		public static SqlBuilder CreateBuilder()
		{
			return new SqlBuilder(null, RebuildOptions.SQL);
		}

		/// <summary>
		/// A builder for the database named ("Sqlite", "MySQL", "DB2", "PostgreSQL"; SQL Server
		/// otherwise).
		/// </summary>
		public static SqlBuilder CreateBuilder(string databaseName)
		{
			return new SqlBuilder(null, RebuildOptions.ForName(databaseName));
		}

		public static SqlBuilder CreateBuilder(Dialect dialect)
		{
			return new SqlBuilder(dialect, dialect == null ? RebuildOptions.SQL : dialect.GetRebuildOptions());
		}

		public Dialect GetDialectProcessor()
		{
			return _dialect;
		}

		public RebuildOptions GetBuildOptions()
		{
			return _options;
		}

		public void SetBuildOptions(RebuildOptions options)
		{
			_options = options;
		}

		public void SetStatement(SqlStatement statement)
		{
			_statement = statement;
		}

		public void SetUpdateStatement(SqlUpdateStatement statement)
		{
			_statement = statement;
		}

		public void SetCreateStatement(SqlCreateTableStatement statement)
		{
			_statement = statement;
		}

		public void SetTable(SqlTable table)
		{
			Statement().SetTable(table);
		}

		public void SetColumns(SqlCollection<SqlColumn> columns)
		{
			Statement().SetColumns(columns);
		}

		/// <summary>
		/// The columns of INSERT, each holding its value.
		/// </summary>
		public void SetValues(SqlCollection<SqlColumn> columns)
		{
			Statement().SetColumns(columns);
		}

		/// <summary>
		/// The columns of UPDATE's SET, each holding its new value.
		/// </summary>
		public void SetUpdateColumns(SqlCollection<SqlColumn> columns)
		{
			Statement().SetColumns(columns);
		}

		public void SetCreateColumns(SqlCollection<SqlColumnDefinition> definitions)
		{
			SqlCreateTableStatement create = _statement as SqlCreateTableStatement;
			if (create == null)
			{
				throw new InvalidOperationException("Column definitions need a CREATE TABLE statement.");
			}
			create.SetColumnDefinition(definitions);
		}

		public void SetCriteria(SqlConditionNode criteria)
		{
			Statement().SetCriteria(criteria);
		}

		public void SetLimitOrTop(SqlExpression limit, SqlExpression offset)
		{
			SqlQueryStatement query = _statement as SqlQueryStatement;
			if (query == null)
			{
				throw new InvalidOperationException("A limit needs a query.");
			}
			query.SetLimitExpr(limit);
			query._offsetExpr = offset;
		}

		private SqlStatement Statement()
		{
			if (_statement == null)
			{
				throw new InvalidOperationException("The builder has no statement; SetStatement comes first.");
			}
			return _statement;
		}

		public string Build()
		{
			return Statement().ToSql(this);
		}

		public string Build(SqlStatement statement)
		{
			return statement.ToSql(this);
		}

		public string BuildTable(SqlTable table)
		{
			return table.ToSql(this);
		}

		public string BuildColumns(SqlCollection<SqlColumn> columns)
		{
			return SqlStatement.JoinSql(columns, this);
		}

		public string BuildExpr(SqlExpression expr)
		{
			return expr.ToSql(this);
		}

		public string BuildCriteria(SqlConditionNode criteria)
		{
			return criteria.ToSql(this);
		}

		public string BuildOrderBy(SqlCollection<SqlOrderSpec> orderBy)
		{
			return SqlStatement.JoinSql(orderBy, this);
		}

		public string BuildGroupBy(SqlCollection<SqlExpression> groupBy)
		{
			return SqlStatement.JoinSql(groupBy, this);
		}

		internal string QuoteName(string name)
		{
			if (name == null || name.StartsWith("@@", StringComparison.Ordinal))
			{
				// A server variable is written as it is.
				return name;
			}
			if (_options != null)
			{
				return _options.QuoteIdentifier(name);
			}
			bool plain = name.Length > 0 && (char.IsLetter(name[0]) || name[0] == '_');
			foreach (char c in name)
			{
				plain &= char.IsLetterOrDigit(c) || c == '_';
			}
			return plain ? name : "[" + name.Replace("]", "]]") + "]";
		}

		internal string Parameter(string name)
		{
			return _options == null ? name : _options.FormatParameter(name);
		}

		internal bool WritesLimit()
		{
			return _options == null || _options.GetUseLimit();
		}

		internal bool WritesOffset()
		{
			return _options == null || _options.GetUseOffset();
		}

		internal bool ResolvesParameterValues()
		{
			return _options != null && _options.GetResolveParameterValues();
		}

		internal Dialect DialectFor(SqlStatement statement)
		{
			return _dialect ?? statement.GetDialectProcessor();
		}
	}
}
