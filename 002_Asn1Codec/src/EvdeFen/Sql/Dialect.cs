using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// What differs between the SQL of one database and another while a statement is read; the
	/// statements keep the dialect they were read with.
	/// </summary>
	public abstract class Dialect
	{
		private RebuildOptions _rebuildOptions;

		/// <summary>
		/// How the database writes names and parameters; by default SQL Server's. The options are
		/// the dialect's own, so a change to them stays with this dialect.
		/// </summary>
		public virtual RebuildOptions GetRebuildOptions()
		{
			if (_rebuildOptions == null)
			{
				_rebuildOptions = RebuildOptions.SQL.Clone();
			}
			return _rebuildOptions;
		}

		/// <summary>
		/// The alias part written after a table: empty without an alias, else " AS " and the quoted
		/// alias.
		/// </summary>
		public virtual string BuildTableAlias(SqlTable table)
		{
			return table.HasAlias() ? " AS " + GetRebuildOptions().QuoteIdentifierWithDot(table.GetAlias()) : "";
		}

		/// <summary>
		/// The name a name token stands for; by default its text as written, without quotes.
		/// </summary>
		public virtual string ParseIdentifierName(SqlToken token)
		{
			return token.Value;
		}

		/// <summary>
		/// Reads one column of CREATE TABLE: name type[(size[, scale])] then, in any order, [NOT]
		/// NULL, PRIMARY KEY, UNIQUE, DEFAULT value and AUTO_INCREMENT / AUTOINCREMENT /
		/// IDENTITY[(seed, step)].
		/// </summary>
		public virtual SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
		{
			SqlColumnDefinition definition = new SqlColumnDefinition();
			SqlToken name = tokenizer.NextToken();
			if (name == null || name.Kind != SqlTokenKind.Identifier)
			{
				throw tokenizer.Error("A column name expected");
			}
			definition.ColumnName = ParseIdentifierName(name);
			SqlToken type = tokenizer.NextToken();
			if (type == null || type.Kind != SqlTokenKind.Identifier)
			{
				throw tokenizer.Error("A column type expected");
			}
			definition.DataType = type.Value;
			// Two-word types: DOUBLE PRECISION, CHARACTER VARYING.
			SqlToken next = tokenizer.LookaheadToken2();
			if (next != null && ((type.Is("DOUBLE") && next.Is("PRECISION")) || (type.Is("CHARACTER") && next.Is("VARYING"))))
			{
				definition.DataType += " " + tokenizer.NextToken().Value;
			}
			if (tokenizer.LookaheadToken2() != null && tokenizer.LookaheadToken2().Is("("))
			{
				tokenizer.NextToken();
				definition.ColumnSize = tokenizer.NextToken();
				if (tokenizer.LookaheadToken2() != null && tokenizer.LookaheadToken2().Is(","))
				{
					tokenizer.NextToken();
					definition.Scale = tokenizer.NextToken();
				}
				tokenizer.EnsureNextToken(")");
			}
			return ReadColumnConstraints(tokenizer, definition, true);
		}

		/// <summary>
		/// Reads a column's constraints up to the next "," or ")": [NOT] NULL, PRIMARY KEY, UNIQUE, DEFAULT value and
		/// IDENTITY[(seed, step)]; AUTO_INCREMENT / AUTOINCREMENT too where autoIncrementWords is set.
		/// </summary>
		internal static SqlColumnDefinition ReadColumnConstraints(SqlTokenizer tokenizer, SqlColumnDefinition definition, bool autoIncrementWords)
		{
			while (true)
			{
				SqlToken token = tokenizer.LookaheadToken2();
				if (token == null || token.Is(",") || token.Is(")"))
				{
					return definition;
				}
				tokenizer.NextToken();
				if (token.Is("NOT"))
				{
					tokenizer.EnsureNextToken("NULL");
					definition.IsNullable = false;
				}
				else if (token.Is("NULL"))
				{
					definition.IsNullable = true;
				}
				else if (token.Is("PRIMARY"))
				{
					tokenizer.EnsureNextToken("KEY");
					definition.IsKey = true;
					definition.IsNullable = false;
				}
				else if (token.Is("UNIQUE"))
				{
					definition.IsUnique = true;
				}
				else if (token.Is("DEFAULT"))
				{
					SqlToken value = tokenizer.NextToken();
					if (value == null)
					{
						throw tokenizer.Error("A default value expected");
					}
					definition.DefaultValue = value.Kind == SqlTokenKind.String ? SqlExpression.Quote(value.Value) : value.Value;
				}
				else if (autoIncrementWords && (token.Is("AUTO_INCREMENT") || token.Is("AUTOINCREMENT")))
				{
					definition.AutoIncrement = token.Value;
				}
				else if (token.Is("IDENTITY"))
				{
					definition.AutoIncrement = token.Value;
					if (tokenizer.LookaheadToken2() != null && tokenizer.LookaheadToken2().Is("("))
					{
						tokenizer.NextToken();
						string seed = tokenizer.NextToken();
						tokenizer.EnsureNextToken(",");
						string step = tokenizer.NextToken();
						tokenizer.EnsureNextToken(")");
						definition.AutoIncrement += "(" + seed + "," + step + ")";
					}
				}
				else
				{
					tokenizer.Reset(tokenizer.Mark() - 1);
					throw tokenizer.Error("A column constraint expected");
				}
			}
		}

		/// <summary>
		/// A column of CREATE TABLE or ALTER TABLE; the key is left to BuildTableConstraint.
		/// </summary>
		public virtual string BuildColumnDefinition(SqlColumnDefinition column)
		{
			return column.ToSql(SqlBuilder.Standard, false);
		}

		/// <summary>
		/// The table constraint after the columns of CREATE TABLE: ", PRIMARY KEY (a, b)" of the
		/// key columns; nothing where there are none.
		/// </summary>
		public virtual string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
		{
			SqlCollection<string> keys = new SqlCollection<string>();
			foreach (SqlColumnDefinition column in columns)
			{
				if (column.IsKey)
				{
					keys.Add(SqlBuilder.Standard.QuoteName(column.ColumnName));
				}
			}
			if (keys.Size() == 0)
			{
				return "";
			}
			return ", PRIMARY KEY (" + string.Join(", ", new System.Collections.Generic.List<string>(keys).ToArray()) + ")";
		}

		/// <summary>
		/// Reads the action of ALTER TABLE: ADD [COLUMN] [IF NOT EXISTS] definition, ...;
		/// ALTER COLUMN definition; DROP [COLUMN] [IF EXISTS] name, ...; RENAME COLUMN a TO b;
		/// RENAME TO table.
		/// </summary>
		public virtual AlterAction ParseAlterAction(SqlTokenizer tokenizer)
		{
			SqlToken verb = tokenizer.NextToken();
			if (verb == null)
			{
				throw tokenizer.Error("ADD, ALTER, DROP or RENAME expected");
			}
			bool column = Accept(tokenizer, "COLUMN");
			SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
			if (verb.Is("ADD"))
			{
				bool ifNotExists = Accept(tokenizer, "IF");
				if (ifNotExists)
				{
					tokenizer.EnsureNextToken("NOT");
					tokenizer.EnsureNextToken("EXISTS");
				}
				do
				{
					definitions.Add(ParseColumnDefinition(tokenizer));
				}
				while (Accept(tokenizer, ","));
				return new AddColumnAction(definitions, ifNotExists, column);
			}
			if (verb.Is("ALTER"))
			{
				definitions.Add(ParseColumnDefinition(tokenizer));
				return new AlterColumnAction(definitions);
			}
			if (verb.Is("DROP"))
			{
				bool ifExists = Accept(tokenizer, "IF");
				if (ifExists)
				{
					tokenizer.EnsureNextToken("EXISTS");
				}
				do
				{
					SqlToken name = tokenizer.NextToken();
					if (name == null || name.Kind != SqlTokenKind.Identifier)
					{
						throw tokenizer.Error("A column name expected");
					}
					SqlColumnDefinition definition = new SqlColumnDefinition();
					definition.ColumnName = ParseIdentifierName(name);
					definitions.Add(definition);
				}
				while (Accept(tokenizer, ","));
				return new DropColumnAction(definitions, ifExists);
			}
			if (verb.Is("RENAME"))
			{
				if (column)
				{
					SqlToken source = tokenizer.NextToken();
					tokenizer.EnsureNextToken("TO");
					SqlToken target = tokenizer.NextToken();
					if (source == null || target == null)
					{
						throw tokenizer.Error("A column name expected");
					}
					return new ReNameColumnAction(new SqlGeneralColumn(ParseIdentifierName(source)), new SqlGeneralColumn(ParseIdentifierName(target)));
				}
				tokenizer.EnsureNextToken("TO");
				SqlToken table = tokenizer.NextToken();
				if (table == null)
				{
					throw tokenizer.Error("A table name expected");
				}
				return new ReNameTableAction(new SqlTable(ParseIdentifierName(table)));
			}
			tokenizer.Reset(tokenizer.Mark() - 1);
			throw tokenizer.Error("ADD, ALTER, DROP or RENAME expected");
		}

		/// <summary>
		/// The action as ALTER TABLE writes it after the table's name (with a leading space).
		/// </summary>
		public virtual string BuildAlterAction(AlterAction action)
		{
			AlterTableAction columns = action as AlterTableAction;
			StringBuilder sql = new StringBuilder();
			switch (action.GetAlterOption())
			{
				case SqlAlterOptions.ADD_COLUMN:
					sql.Append(" ADD ");
					break;
				case SqlAlterOptions.ALTER_COLUMN:
					sql.Append(" ALTER COLUMN ");
					break;
				case SqlAlterOptions.DROP_COLUMN:
					sql.Append(" DROP COLUMN ");
					for (int i = 0; i < columns.GetColumnDefinitions().Size(); i++)
					{
						sql.Append(i > 0 ? ", " : "").Append(SqlBuilder.Standard.QuoteName(columns.GetColumnDefinitions().Get(i).ColumnName));
					}
					return sql.ToString();
				case SqlAlterOptions.RENAME_COLUMN:
					ReNameColumnAction rename = (ReNameColumnAction) action;
					return " RENAME COLUMN " + SqlBuilder.Standard.QuoteName(rename.GetSrcColumn().GetColumnName()) + " TO " + SqlBuilder.Standard.QuoteName(rename.GetNameToColumn().GetColumnName());
				default:
					return " RENAME TO " + ((ReNameTableAction) action).GetNameToTable().ToSql();
			}
			for (int i = 0; i < columns.GetColumnDefinitions().Size(); i++)
			{
				sql.Append(i > 0 ? ", " : "").Append(BuildColumnDefinition(columns.GetColumnDefinitions().Get(i)));
			}
			return sql.ToString();
		}

		private static bool Accept(SqlTokenizer tokenizer, string word)
		{
			SqlToken token = tokenizer.LookaheadToken2();
			if (token != null && token.Is(word))
			{
				tokenizer.NextToken();
				return true;
			}
			return false;
		}
	}
}
