using System;
using System.Collections.Generic;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// CACHE [table] [WITH option ...] query: copies what the query (a SELECT, or a GETDELETED)
	/// gives into the cache table (by default the query's table). The options are written as
	/// words after WITH: TRUNCATE, SCHEMA ONLY (also without WITH), KEEP SCHEMA, ALTER SCHEMA,
	/// DROP EXISTING, AUTOCOMMIT, CONTINUE ON ERROR, SKIP DELETED.
	/// </summary>
	public class SqlCacheStatement : SqlStatement
	{
		private SqlStatement _cacheStatement;
		private bool _truncate;
		private bool _schemaOnly;
		private bool _keepSchema;
		private bool _alterSchema;
		private bool _dropExisting;
		private bool _autoCommit;
		private bool _continueOnError;
		private bool _skipDeleted;
		private bool _useTempTable;
		private string _transactionId;
		private string _transaction;
		private string _newTableName;

		public SqlCacheStatement(Dialect dialect) : base(dialect)
		{
		}

		/// <summary>
		/// The statement whose rows are cached.
		/// </summary>
		public SqlStatement GetCacheStatement()
		{
			return _cacheStatement;
		}

		public void SetCacheStatement(SqlStatement statement)
		{
			_cacheStatement = statement;
		}

		public bool IsTruncate()
		{
			return _truncate;
		}

		public void SetTruncate(bool value)
		{
			_truncate = value;
		}

		public bool IsSchemaOnly()
		{
			return _schemaOnly;
		}

		public void SetSchemaOnly(bool value)
		{
			_schemaOnly = value;
		}

		public bool IsKeepSchema()
		{
			return _keepSchema;
		}

		public void SetKeepSchema(bool value)
		{
			_keepSchema = value;
		}

		public bool IsAlterSchema()
		{
			return _alterSchema;
		}

		public void SetAlterSchema(bool value)
		{
			_alterSchema = value;
		}

		public bool IsDropExisting()
		{
			return _dropExisting;
		}

		public void SetDropExisting(bool value)
		{
			_dropExisting = value;
		}

		public bool IsAutoCommit()
		{
			return _autoCommit;
		}

		public bool IsContinueOnError()
		{
			return _continueOnError;
		}

		public bool IsSkipDeleted()
		{
			return _skipDeleted;
		}

		public bool IsUseTempTable()
		{
			return _useTempTable;
		}

		public void SetUseTempTable(bool value)
		{
			_useTempTable = value;
		}

		/// <summary>
		/// The transaction the statement runs in (TRANSACTION id); null where it names none.
		/// </summary>
		public string GetTransactionId()
		{
			return _transactionId;
		}

		/// <summary>
		/// True where the statement opens, commits or rolls back a transaction rather than caching.
		/// </summary>
		public bool IsTransactionStatement()
		{
			return _transaction != null;
		}

		public bool IsOpenTransaction()
		{
			return _transaction == "OPEN";
		}

		public bool IsCommitTransaction()
		{
			return _transaction == "COMMIT";
		}

		public bool IsRollbackTransaction()
		{
			return _transaction == "ROLLBACK";
		}

		/// <summary>
		/// True where the statement renames its table (RENAME name).
		/// </summary>
		public bool IsRenameStatement()
		{
			return _newTableName != null;
		}

		public string GetNewTableName()
		{
			return _newTableName;
		}

		/// <summary>
		/// Sets the option one word of the WITH list names; false where it names none.
		/// </summary>
		internal bool SetOption(string word)
		{
			switch (word.ToUpperInvariant())
			{
				case "TRUNCATE":
					_truncate = true;
					return true;
				case "AUTOCOMMIT":
					_autoCommit = true;
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Sets the option two words name; false where they name none.
		/// </summary>
		internal bool SetOption(string word, string next)
		{
			switch (word.ToUpperInvariant())
			{
				case "TRANSACTION":
					_transactionId = next;
					return true;
				case "RENAME":
					_newTableName = next;
					return true;
			}
			switch ((word + " " + next).ToUpperInvariant())
			{
				case "OPEN TRANSACTION":
				case "COMMIT TRANSACTION":
				case "ROLLBACK TRANSACTION":
					_transaction = word.ToUpperInvariant();
					return true;
				case "SCHEMA ONLY":
					_schemaOnly = true;
					return true;
				case "KEEP SCHEMA":
					_keepSchema = true;
					return true;
				case "ALTER SCHEMA":
					_alterSchema = true;
					return true;
				case "DROP EXISTING":
					_dropExisting = true;
					return true;
				case "SKIP DELETED":
					_skipDeleted = true;
					return true;
				default:
					return false;
			}
		}

		protected List<string> Options()
		{
			List<string> options = new List<string>();
			if (_truncate)
			{
				options.Add("TRUNCATE");
			}
			if (_schemaOnly)
			{
				options.Add("SCHEMA ONLY");
			}
			if (_keepSchema)
			{
				options.Add("KEEP SCHEMA");
			}
			if (_alterSchema)
			{
				options.Add("ALTER SCHEMA");
			}
			if (_dropExisting)
			{
				options.Add("DROP EXISTING");
			}
			if (_autoCommit)
			{
				options.Add("AUTOCOMMIT");
			}
			if (_continueOnError)
			{
				options.Add("CONTINUE ON ERROR");
			}
			if (_skipDeleted)
			{
				options.Add("SKIP DELETED");
			}
			if (_transaction != null)
			{
				options.Add(_transaction + " TRANSACTION");
			}
			if (_transactionId != null)
			{
				options.Add("TRANSACTION " + _transactionId);
			}
			if (_newTableName != null)
			{
				options.Add("RENAME " + _newTableName);
			}
			return options;
		}

		internal void SetContinueOnError(bool value)
		{
			_continueOnError = value;
		}

		public override object Clone()
		{
			SqlCacheStatement copy = (SqlCacheStatement) base.Clone();
			copy._cacheStatement = _cacheStatement == null ? null : (SqlStatement) _cacheStatement.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder("CACHE");
			if (GetTable() != null)
			{
				sql.Append(' ').Append(GetTable().ToSql(b));
			}
			List<string> options = Options();
			if (options.Count > 0)
			{
				sql.Append(" WITH ").Append(string.Join(" ", options.ToArray()));
			}
			if (_cacheStatement != null)
			{
				sql.Append(' ').Append(_cacheStatement.ToSql(b));
			}
			return sql.ToString();
		}
	}

	/// <summary>
	/// REPLICATE [table] [WITH option ...] query: a CACHE that also lists the tables to copy
	/// (or leave out) and the columns to leave out.
	/// </summary>
	public class SqlReplicateStatement : SqlCacheStatement
	{
		private SqlCollection<SqlTable> _includedTables = new SqlCollection<SqlTable>();
		private SqlCollection<SqlTable> _excludedTables = new SqlCollection<SqlTable>();
		private SqlCollection<SqlColumn> _excludedColumns = new SqlCollection<SqlColumn>();

		public SqlReplicateStatement(Dialect dialect) : base(dialect)
		{
		}

		public SqlCollection<SqlTable> GetIncludedTables()
		{
			return _includedTables;
		}

		public void SetIncludedTables(SqlCollection<SqlTable> tables)
		{
			_includedTables = tables ?? new SqlCollection<SqlTable>();
		}

		public SqlCollection<SqlTable> GetExcludedTables()
		{
			return _excludedTables;
		}

		public SqlCollection<SqlColumn> GetExcludedColumns()
		{
			return _excludedColumns;
		}

		/// <summary>
		/// True where the statement names no query and no tables: every table is replicated.
		/// </summary>
		public bool IsReplicateAllQuery()
		{
			return GetCacheStatement() == null && GetTable() == null && _includedTables.Size() == 0;
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "REPLICATE" + base.ToSql(b).Substring("CACHE".Length);
		}
	}
}
