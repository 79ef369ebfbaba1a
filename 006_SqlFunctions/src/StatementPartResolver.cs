/*
 * Resolves named parts of a parser's statement into SQL text, serving as a string source for
 * template substitution. GetNames lists the recognized part names, and GetAlias returns the text
 * for one, wrapping any failure in a NamedException. GetValueInternal matches the name
 * case-insensitively and builds the part with a fresh SqlBuilder. Names that don't match, and
 * parts that don't apply to the statement kind, give an empty string.
 */
namespace SqlFunctions
{
	using System;
	using EvdeFen.Sql;

	internal class StatementPartResolver : IStringSource
	{
		private static string Query = "Query";
		private static string SelectColumns = "SelectColumns";
		private static string Table = "Table";
		private static string Isjoin = "Isjoin";
		private static string Jointable = "Jointable";
		private static string Criteria = "Criteria";
		private static string Orderby = "Orderby";
		private static string Groupby = "Groupby";
		private static string Limit = "Limit";
		private static string Offset = "Offset";
		private static string Insertselect = "Insertselect";
		private static string Updateselect = "Updateselect";
		private static string Upsertselect = "Upsertselect";
		private static string Deleteselect = "Deleteselect";
		private static string Bulkoperationcolumns = "Bulkoperationcolumns";
		private static string Temptablecolumns = "Temptablecolumns";
		private static string Nullupdates = "Nullupdates";
		private static string Isschemaonly = "Isschemaonly";

		private SqlParser _parser;
		private QueryParameterCollection _params;
		/// <summary>
		/// Compared with 2 to answer the Isschemaonly part.
		/// </summary>
		private int _parameterMode;

		public StatementPartResolver(SqlParser parser, QueryParameterCollection @params, int parameterMode)
		{
			_parser = parser;
			_params = @params;
			_parameterMode = parameterMode;
		}

		public string GetAlias(string name)
		{
			try
			{
				return GetValueInternal(name);
			}
			catch (Exception t)
			{
				throw new NamedException("ADOQueryItem", ErrorFormatter.GetMessage(t));
			}
		}

		/// <summary>
		/// Substitution yields an empty string for every name and scope.
		/// </summary>
		public string Substitute(string name, string scope)
		{
			string ret = "";
			return ret;
		}

		/// <summary>
		/// Returns a new array on each call, so callers may change it without affecting the
		/// resolver.
		/// </summary>
		public string[] GetNames()
		{
			var values = new string[] { Query, SelectColumns, Table, Isjoin, Jointable, Criteria, Orderby, Groupby, Limit, Offset, Insertselect,
      Updateselect, Upsertselect, Deleteselect, Bulkoperationcolumns, Temptablecolumns, Nullupdates, Isschemaonly};
			return values;
		}

		public string GetText()
		{
			// Always the fixed text "_query", independent of the parsed statement.
			var cvalname = "_query";
			return cvalname;
		}

		string GetValueInternal(string name)
		{
			var builder = SqlBuilder.CreateBuilder();
			// With no parsed statement, every name resolves to an empty string.
			var stmt = _parser.GetStatement();
			if (stmt != null)
			{
				if (Utilities.EqualsIgnoreCase(Query, name))
				{
					if (_parser != null)
					{
						// The Query part is the original statement text held by the parser, not a
						// rebuilt one.
						return _parser.GetOriginal();
					}
				}
				else if (Utilities.EqualsIgnoreCase(SelectColumns, name))
				{
					return builder.BuildColumns(stmt.GetColumns());
				}
				else if (Utilities.EqualsIgnoreCase(Table, name))
				{
					return builder.BuildTable(stmt.GetTable());
				}
				else if (Utilities.EqualsIgnoreCase(Isjoin, name))
				{
					var table = stmt.GetTable();
					// The answer is the string "True" or "False", since every part is returned as
					// text.
					return table.HasJoin() ? "True" : "False";
				}
				else if (Utilities.EqualsIgnoreCase(Jointable, name))
				{
					var table = stmt.GetTable();
					// A join flag without a join object falls through to the empty result.
					if (table.HasJoin())
					{
						if (table.GetJoin() != null)
						{
							return builder.BuildTable(table.GetJoin().GetTable());
						}
					}
				}
				else if (Utilities.EqualsIgnoreCase(Criteria, name))
				{
					return builder.BuildCriteria(stmt.GetCriteria());
				}
				else if (Utilities.EqualsIgnoreCase(Orderby, name))
				{
					// Order by and group by apply only to select statements; limit and offset
					// apply to any query statement.
					if (stmt is SqlSelectStatement)
					{
						return builder.BuildOrderBy(((SqlSelectStatement)stmt).GetOrderBy());
					}
				}
				else if (Utilities.EqualsIgnoreCase(Groupby, name))
				{
					if (stmt is SqlSelectStatement)
					{
						return builder.BuildGroupBy(((SqlSelectStatement)stmt).GetGroupBy());
					}
				}
				else if (Utilities.EqualsIgnoreCase(Limit, name))
				{
					if (stmt is SqlQueryStatement)
					{
						return builder.BuildExpr(((SqlQueryStatement)stmt).GetLimitExpr());
					}
				}
				else if (Utilities.EqualsIgnoreCase(Offset, name))
				{
					if (stmt is SqlQueryStatement)
					{
						return builder.BuildExpr(((SqlQueryStatement)stmt).GetOffsetExpr());
					}
				}
				else if (Utilities.EqualsIgnoreCase(Insertselect, name))
				{
					// These four parts return the whole rebuilt statement, but only for the
					// matching statement kind and only when it carries a select.
					if ((stmt is SqlInsertStatement) && ((SqlInsertStatement)stmt).GetSelect() != null)
					{
						return builder.Build(stmt);
					}
				}
				else if (Utilities.EqualsIgnoreCase(Updateselect, name))
				{
					if ((stmt is SqlUpdateStatement) && ((SqlUpdateStatement)stmt).GetSelect() != null)
					{
						return builder.Build(stmt);
					}
				}
				else if (Utilities.EqualsIgnoreCase(Upsertselect, name))
				{
					if ((stmt is SqlUpsertStatement) && ((SqlUpsertStatement)stmt).GetSelect() != null)
					{
						return builder.Build(stmt);
					}
				}
				else if (Utilities.EqualsIgnoreCase(Deleteselect, name))
				{
					if ((stmt is SqlDeleteStatement) && ((SqlDeleteStatement)stmt).GetSelect() != null)
					{
						return builder.Build(stmt);
					}
				}
				else if (Utilities.EqualsIgnoreCase(Bulkoperationcolumns, name))
				{
					// Insert, update and upsert use the statement's own column list, while delete
					// uses the columns of its select.
					if ((stmt is SqlInsertStatement) && ((SqlInsertStatement)stmt).GetSelect() != null)
					{
						return builder.BuildColumns(stmt.GetColumns());
					}
					if ((stmt is SqlUpdateStatement) && ((SqlUpdateStatement)stmt).GetSelect() != null)
					{
						return builder.BuildColumns(stmt.GetColumns());
					}
					if ((stmt is SqlUpsertStatement) && ((SqlUpsertStatement)stmt).GetSelect() != null)
					{
						return builder.BuildColumns(stmt.GetColumns());
					}
					if ((stmt is SqlDeleteStatement) && ((SqlDeleteStatement)stmt).GetSelect() != null)
					{
						return builder.BuildColumns(((SqlDeleteStatement)stmt).GetSelect().GetColumns());
					}
				}
				else if (Utilities.EqualsIgnoreCase(Temptablecolumns, name))
				{
					// Here every kind uses the columns of its select, so for insert, update and
					// upsert this list can differ from Bulkoperationcolumns.
					if ((stmt is SqlInsertStatement) && ((SqlInsertStatement)stmt).GetSelect() != null)
					{
						return builder.BuildColumns(((SqlInsertStatement)stmt).GetSelect().GetColumns());
					}
					if ((stmt is SqlDeleteStatement) && ((SqlDeleteStatement)stmt).GetSelect() != null)
					{
						return builder.BuildColumns(((SqlDeleteStatement)stmt).GetSelect().GetColumns());
					}
					if ((stmt is SqlUpdateStatement) && ((SqlUpdateStatement)stmt).GetSelect() != null)
					{
						return builder.BuildColumns(((SqlUpdateStatement)stmt).GetSelect().GetColumns());
					}
					if ((stmt is SqlUpsertStatement) && ((SqlUpsertStatement)stmt).GetSelect() != null)
					{
						return builder.BuildColumns(((SqlUpsertStatement)stmt).GetSelect().GetColumns());
					}
				}
				else if (Utilities.EqualsIgnoreCase(Nullupdates, name))
				{
					// Unlike the parts before it, this one is built for any statement kind, by
					// UpdateColumnListBuilder.
					var sna = new UpdateColumnListBuilder();
					return sna.BuildUpdateColumns(stmt);
				}
				else if (Utilities.EqualsIgnoreCase(Isschemaonly, name))
				{
					// "True" only when the resolver was created with parameter mode 2.
					return _parameterMode == 2 ? "True" : "False";
				}
			}
			return "";
		}
	}
}
