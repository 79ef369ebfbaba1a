/*
 * Two statement rewriters run over the parsed tree. PseudoColumnModifier flags columns and formula
 * columns in criteria as pseudo columns by adding an "IsPseudoColumn" entry to their metadata. It
 * identifies them by the configured pseudo-column and pseudo-function name lists, or by columns
 * whose own extra info marks them so. ParameterizingModifier strips a table suffix from table
 * names. It also replaces each literal value in the select list with a new "@param" placeholder
 * and adds a typed QueryParameter to the shared collection for each placeholder it creates.
 */
namespace SqlFunctions
{
	using System;
	using EvdeFen.Sql;

	internal sealed class PseudoColumnModifier : SqlModifier
	{
		private string[] _pseudoColumns;
		private string[] _pseudoFunctions;
		private ColumnInfoCollection _columns;

		public PseudoColumnModifier(ColumnInfo[] columns)
		{
			_pseudoColumns = MySqlDbOptions.optionBuilder.GetConfigAsStringArray(DbOptions.PseudoColumns, null);
			_pseudoFunctions = MySqlDbOptions.optionBuilder.GetConfigAsStringArray(DbOptions.PseudoFunctions, null);
			if (columns != null && columns.Length > 0)
			{
				// Without column info, only the configured name list decides which columns are
				// pseudo.
				_columns = new ColumnInfoCollection(columns);
			}
			else
			{
				_columns = null;
			}
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCriteria)
			{
				var crit = (SqlCriteria)node;
				// Formula columns are checked only on the left side, against the pseudo-function
				// list; the right side is checked only for plain columns.
				if (crit.GetLeft() is SqlGeneralColumn)
				{
					this.MarkPseudoColumn(((SqlGeneralColumn)crit.GetLeft()));
				}
				else if (crit.GetLeft() is SqlFormulaColumn)
				{
					MarkPseudoFunction(((SqlFormulaColumn)crit.GetLeft()));
				}
				if (crit.GetRight() is SqlGeneralColumn)
				{
					this.MarkPseudoColumn(((SqlGeneralColumn)crit.GetRight()));
				}
			}
			return base.Visit(node);
		}

		private void MarkPseudoFunction(SqlFormulaColumn col)
		{
			if (!this.IsPseudoFunction(col.GetColumnName())) return;
			var meta = col.GetMetadata();
			if (meta == null)
			{
				// A column without metadata gets a fresh entry so the flag has somewhere to live;
				// the new metadata is attached before it is updated.
				meta = new SqlColumnMeta(new ColumnInfo(col.GetColumnName(), col.GetAlias(), -99, 0));
				col.SetMetadata(meta);
			}
			var info = meta.GetInfo();
			var props = info.GetExtraInfo();
			if (props == null)
			{
				props = new ExtraInfoMap();
			}
			// The flag is stored as the string "true", and the info is replaced by a copy carrying
			// the extended map.
			props.Add("IsPseudoColumn", "true");
			meta.SetInfo(new ColumnInfo(info, props));
		}

		private void MarkPseudoColumn(SqlGeneralColumn col)
		{
			if (!this.IsPseudoColumn(col.GetColumnName())) return;
			var meta = col.GetMetadata();
			if (meta == null)
			{
				meta = new SqlColumnMeta(new ColumnInfo(col.GetColumnName(), col.GetAlias(), -99, 0));
				col.SetMetadata(meta);
			}
			var info = meta.GetInfo();
			var props = info.GetExtraInfo();
			if (props == null)
			{
				props = new ExtraInfoMap();
			}
			props.Add("IsPseudoColumn", "true");
			meta.SetInfo(new ColumnInfo(info, props));
		}

		/// <summary>
		/// Matching is case-insensitive. The configured list is checked first, then the column's
		/// own "IsPseudoColumn" info, which must parse as true.
		/// </summary>
		private bool IsPseudoColumn(string name)
		{
			if (this._pseudoColumns != null)
			{
				foreach (var col in this._pseudoColumns)
				{
					if (Utilities.EqualsIgnoreCase(col, name))
					{
						return true;
					}
				}
			}
			if (_columns != null)
			{
				// A NamedException from this lookup is swallowed, and the column is treated as not
				// pseudo.
				try
				{
					if (_columns.Contains(name))
					{
						var val = _columns.GetColumnName2(name, "IsPseudoColumn");
						if (Utilities.ParseBool(val, false))
						{
							return true;
						}
					}
				}
				catch (NamedException)
				{
				}
			}
			return false;
		}

		private bool IsPseudoFunction(string name)
		{
			if (this._pseudoFunctions != null)
			{
				foreach (var col in this._pseudoFunctions)
				{
					if (Utilities.EqualsIgnoreCase(col, name))
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	internal sealed class ParameterizingModifier : SqlModifier
	{
		private const int BooleanType = 3;
		private const int DateType = 5;
		private const int DateTimeType = 6;
		private const int DoubleType = 8;
		private const int StringType = 16;

		private CacheDataConnection _impl;
		private QueryParameterCollection _params;
		private ExpressionList<string> _hash;

		public ParameterizingModifier(CacheDataConnection impl, QueryParameterCollection @params)
		{
			_impl = impl;
			_params = @params;
			// The names already in the parameter collection seed the used-name list so new
			// placeholders never clash with them.
			_hash = new ExpressionList<string>();
			if (_params != null)
			{
				for (int i = 0; i < @params.Size(); i++)
				{
					_hash.Add(@params.Get(i).GetName());
				}
			}
		}

		protected override SqlTable Visit(SqlTable node)
		{
			var name = node.GetName();
			if (!Utilities.IsNullOrEmpty(name))
			{
				// When stripping the suffix changes the name, the table is rebuilt with the
				// shorter name. An alias equal to the old name follows it, so references through
				// the alias still match.
				var name2 = SqlMetadataHelper.StripTableSuffix(name);
				if (!Utilities.EqualsIgnoreCase(name, name2))
				{
					var alias = node.GetAlias();
					if (Utilities.EqualsIgnoreCase(name, alias))
					{
						alias = name2;
					}
					return new SqlTable(node.GetCatalog(), node.GetSchema(), name2, alias, node.GetJoin(), node.GetNestedJoin(), node.GetQuery(), node.GetTableValueFunction());
				}
			}
			return base.Visit(node);
		}

		protected override SqlColumn Visit(SqlColumn node)
		{
			ColumnInfoCollection cache = null;
			if (_clause == SqlModifier.CLAUSE_TYPE.COLUMNS)
			{
				// Columns already bound to a parameter are skipped, and a NULL value is left as a
				// literal without a parameter.
				if (node is SqlGeneralColumn && !node.IsValueParameter())
				{
					var val = node.EvaluateValue();
					var valType = val.GetValueType();
					if (valType == SqlValueType.NULL)
					{
						return node;
					}
					var pName = GetNewParameterName("param", _hash, 0);
					SqlGeneralColumn replacement;
					if (node.HasAlias())
					{
						replacement = new SqlGeneralColumn(node.GetTable(), node.GetColumnName(), node.GetAlias(),
						  new SqlValueExpression("@" + pName));
					}
					else
					{
						replacement = new SqlGeneralColumn(node.GetTable(), node.GetColumnName(),
						  new SqlValueExpression("@" + pName));
					}
					// The new name is recorded before the next column is visited, so each
					// placeholder in one statement is distinct.
					_hash.Add(pName);
					QueryParameter param;
					if (valType == SqlValueType.BOOLEAN)
					{
						param = new QueryParameter(pName, BooleanType, val.GetValueAsBool(false));
					}
					else if (valType == SqlValueType.NUMBER)
					{
						// Numbers are bound as double, with 0 as the fallback.
						param = new QueryParameter(pName, DoubleType, val.GetValueAsDouble(0d));
					}
					else if (valType == SqlValueType.STRING)
					{
						var dataType2 = StringType;
						// The column's declared type is looked up in the column set of the
						// statement's table, with the suffix stripped, so that date strings can be
						// bound as date values.
						if (cache == null)
						{
							var tableName2 = SqlMetadataHelper.StripTableSuffix(_statement.GetTableName());
							cache = _impl.GetColumnSet(null, null, tableName2);
						}
						var name2 = node.GetColumnName();
						if (cache.Contains(name2))
						{
							dataType2 = cache.GetDataTypeOf(name2);
						}
						// For date or datetime columns the string is read as a date, falling back
						// to the current time. Other columns bind the string, falling back to an
						// empty string.
						if (dataType2 == DateType || dataType2 == DateTimeType)
						{
							param = new QueryParameter(pName, dataType2, val.GetValueAsDate(DateValue.CreateNow()));
						}
						else
						{
							param = new QueryParameter(pName, dataType2, val.GetValueAsString(""));
						}
					}
					else
					{
						// Any other value type is bound untyped with its original value.
						param = new QueryParameter(pName, val.GetOriginalValue());
					}
					_params.Add(param);
					return replacement;
				}
			}
			return base.Visit(node);
		}

		/// <summary>
		/// Counts up from the seed until the name is unused; for example, with "param0" and
		/// "param1" taken, seed 0 yields "param2".
		/// </summary>
		private static string GetNewParameterName(string prefix, ExpressionList<string> table, int seed)
		{
			while (table.Contains(prefix + seed))
			{
				seed++;
			}
			string name = prefix + seed;
			return name;
		}
	}
}
