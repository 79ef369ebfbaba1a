using System;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A column of CREATE TABLE (or of a table being built): its name, SQL type with size and
	/// scale, and its constraints. AutoIncrement holds the text of the auto-increment clause, or
	/// null.
	/// </summary>
	public class SqlColumnDefinition : ISqlCloneable
	{
		public string ColumnName;
		public string DataType;
		public string ColumnSize;
		public string Scale;
		public bool IsKey;
		public bool IsNullable = true;
		public bool IsUnique;
		public string AutoIncrement;
		public string DefaultValue;

		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// The program's name for the column's SQL type (the names ColumnInfo gives its type codes).
		/// </summary>
		public string GetDataTypeAsMIRORELType()
		{
			string type = (DataType ?? "").Trim().ToLowerInvariant();
			switch (type)
			{
				case "char":
				case "nchar":
				case "varchar":
				case "nvarchar":
				case "varchar2":
				case "nvarchar2":
				case "character":
				case "character varying":
				case "text":
				case "ntext":
				case "tinytext":
				case "mediumtext":
				case "longtext":
				case "clob":
				case "nclob":
				case "string":
				case "uniqueidentifier":
				case "uuid":
				case "xml":
				case "json":
					return "string";
				case "bit":
				case "bool":
				case "boolean":
					return "boolean";
				case "tinyint":
					return "tinyint";
				case "smallint":
				case "int2":
					return "smallint";
				case "int":
				case "integer":
				case "int4":
				case "mediumint":
					return "integer";
				case "bigint":
				case "int8":
				case "long":
					return "bigint";
				case "decimal":
				case "numeric":
				case "number":
				case "money":
				case "smallmoney":
					return "decimal";
				case "float":
				case "real":
				case "float4":
					return "float";
				case "double":
				case "double precision":
				case "float8":
					return "double";
				case "date":
					return "date";
				case "time":
					return "time";
				case "datetime":
				case "datetime2":
				case "smalldatetime":
				case "timestamp":
				case "datetimeoffset":
					return "datetime";
				case "binary":
				case "varbinary":
				case "blob":
				case "longblob":
				case "image":
				case "bytea":
					return "binary";
				default:
					throw new MelmeTro.MIRORELException("sql:type", "The column " + ColumnName + " has a type that has no program type: " + DataType);
			}
		}

		/// <summary>
		/// The definition as CREATE TABLE writes it: name type[(size[,scale])] [NOT NULL] ...
		/// </summary>
		internal string ToSql(SqlBuilder b)
		{
			return ToSql(b, true);
		}

		/// <summary>
		/// With inlineKey false a key column leaves PRIMARY KEY to the table's constraint.
		/// </summary>
		internal string ToSql(SqlBuilder b, bool inlineKey)
		{
			StringBuilder sql = new StringBuilder(b.QuoteName(ColumnName)).Append(' ').Append(DataType);
			if (!string.IsNullOrEmpty(ColumnSize))
			{
				sql.Append('(').Append(ColumnSize);
				if (!string.IsNullOrEmpty(Scale))
				{
					sql.Append(',').Append(Scale);
				}
				sql.Append(')');
			}
			if (!IsNullable)
			{
				sql.Append(" NOT NULL");
			}
			if (DefaultValue != null)
			{
				sql.Append(" DEFAULT ").Append(DefaultValue);
			}
			if (IsKey && inlineKey)
			{
				sql.Append(" PRIMARY KEY");
			}
			else if (IsUnique && !IsKey)
			{
				sql.Append(" UNIQUE");
			}
			if (AutoIncrement != null)
			{
				sql.Append(' ').Append(AutoIncrement);
			}
			return sql.ToString();
		}
	}

	/// <summary>
	/// CREATE TABLE [IF NOT EXISTS] table (column definitions).
	/// </summary>
	public class SqlCreateTableStatement : SqlStatement
	{
		private SqlCollection<SqlColumnDefinition> _definitions = new SqlCollection<SqlColumnDefinition>();
		private bool _ifNotExists;

		public SqlCreateTableStatement(Dialect dialect) : base(dialect)
		{
		}

		public SqlCollection<SqlColumnDefinition> GetColumnDefinitions()
		{
			return _definitions;
		}

		public void SetColumnDefinition(SqlCollection<SqlColumnDefinition> definitions)
		{
			_definitions = definitions ?? new SqlCollection<SqlColumnDefinition>();
		}

		public bool GetCreateIfNotExists()
		{
			return _ifNotExists;
		}

		internal void SetCreateIfNotExists(bool ifNotExists)
		{
			_ifNotExists = ifNotExists;
		}

		internal override string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder("CREATE TABLE ");
			if (_ifNotExists)
			{
				sql.Append("IF NOT EXISTS ");
			}
			sql.Append(GetTable().ToSql(b)).Append(" (");
			Dialect dialect = b.DialectFor(this) ?? SqlParser.StandardDialect.Instance;
			for (int i = 0; i < _definitions.Size(); i++)
			{
				sql.Append(i > 0 ? ", " : "").Append(dialect.BuildColumnDefinition(_definitions.Get(i)));
			}
			return sql.Append(dialect.BuildTableConstraint(_definitions)).Append(')').ToString();
		}
	}

	/// <summary>
	/// DROP TABLE [IF EXISTS] table.
	/// </summary>
	public class SqlDropStatement : SqlStatement
	{
		private readonly bool _ifExists;

		public SqlDropStatement(Dialect dialect, SqlTable table, bool ifExists) : base(dialect)
		{
			SetTable(table);
			_ifExists = ifExists;
		}

		public bool GetDropIfExist()
		{
			return _ifExists;
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "DROP TABLE " + (_ifExists ? "IF EXISTS " : "") + GetTable().ToSql(b);
		}
	}

	/// <summary>
	/// A stored procedure call: EXEC[UTE] name [@p = value, ...], CALL name(values) or the bare
	/// name. The procedure is the statement's table; each argument is a column holding its value
	/// (named by the parameter, or by its position from 1 where the call names none).
	/// </summary>
	public partial class SqlExecStatement : SqlStatement
	{
		private readonly bool _callable;

		public SqlExecStatement(Dialect dialect, SqlTable procedure, SqlCollection<SqlColumn> arguments) : this(dialect, procedure, arguments, false)
		{
		}

		/// <summary>
		/// A callable statement is one written CALL name(...) or {CALL name(...)}.
		/// </summary>
		public SqlExecStatement(Dialect dialect, SqlTable procedure, SqlCollection<SqlColumn> arguments, bool callable) : base(dialect)
		{
			SetTable(procedure);
			SetColumns(arguments);
			_callable = callable;
		}

		public bool IsCallable()
		{
			return _callable;
		}

		/// <summary>
		/// The procedure's name as written, with its schema and catalog where given.
		/// </summary>
		public string GetSPName()
		{
			return GetTable().GetFullName();
		}

		internal override string ToSql(SqlBuilder b)
		{
			if (_callable)
			{
				SqlCollection<SqlExpression> values = new SqlCollection<SqlExpression>();
				foreach (SqlColumn argument in _columns)
				{
					values.Add(argument.GetValueExpr());
				}
				return "{CALL " + GetTable().ToSql(b) + "(" + JoinSql(values, b) + ")}";
			}
			StringBuilder sql = new StringBuilder("EXEC ").Append(GetTable().ToSql(b));
			for (int i = 0; i < _columns.Size(); i++)
			{
				SqlColumn argument = _columns.Get(i);
				sql.Append(i > 0 ? ", " : " ");
				if (argument.GetColumnName().StartsWith("@", StringComparison.Ordinal))
				{
					sql.Append(argument.GetColumnName()).Append(" = ");
				}
				sql.Append(argument.GetValueExpr().ToSql(b));
			}
			return sql.ToString();
		}
	}
}
