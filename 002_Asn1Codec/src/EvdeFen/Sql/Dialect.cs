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
				else if (token.Is("AUTO_INCREMENT") || token.Is("AUTOINCREMENT"))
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

		public virtual string BuildColumnDefinition(SqlColumnDefinition column)
		{
			return column.ToSql(SqlBuilder.Standard);
		}
	}
}
