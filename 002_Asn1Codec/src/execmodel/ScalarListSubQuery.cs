/*
 * Runs a one-column subquery, keeps its distinct non-null values in a DistinctValueSet, and can
 * render that set as an SQL IN list to push into an outer query. A result with any other column
 * count fails validation. Date-typed columns are normalized to formatted text, so equal dates
 * given in different forms collapse to one entry.
 */
using Asn1Codec;
using EvdeFen.Sql;
using System;
using System.Text;

namespace execmodel
{
	public class ScalarListSubQuery : SubQueryExecutor
	{
		private const int TypeDate = 16;

		internal ScalarListSubQuery(SqlSubQueryExpression wrappedSql, String levelMappingAlias, IOperator parent, IDataAccessExt queryExecutor, IDataConnection connection)
			: base(wrappedSql, levelMappingAlias, parent, queryExecutor, connection, true)
		{
		}

		protected override SourceColumn CreateNewInstance(SqlSubQueryExpression wrappedSql, String levelMappingAlias, IOperator parent, IDataAccessExt queryExecutor, IDataConnection connection)
		{
			return new ScalarListSubQuery(wrappedSql, levelMappingAlias, parent, queryExecutor, connection);
		}

		protected override bool OnValidateQueryResult(IResultSet subQueryResult)
		{
			return subQueryResult.GetColumnCount() == 1;
		}

		protected override IValue OnAcceptQueryResult(IResultSet subQueryResult)
		{
			ColumnInfo[] metaData = subQueryResult.GetMetadata();
			int evdefenType = metaData[0].GetDataType();
			bool isElementOfType = evdefenType == TypeDate;

			DistinctValueSet cache = new DistinctValueSet(isElementOfType);
			while (subQueryResult.Next())
			{
				object value = subQueryResult.GetValue(0);
				if (value == null)
				{
					continue;
				}
				cache.AddValue(new Value(value, evdefenType));
			}
			return cache;
		}

		protected override string OnCreatePushedSqlClause(PushOptimizationContext pushedContext)
		{
			DistinctValueSet cache = (DistinctValueSet)Execute(pushedContext);
			// An empty set yields null rather than an IN list.
			if (cache.Size2() == 0)
			{
				return null;
			}

			StringBuilder slqClause = new StringBuilder("IN (");
			bool wasMember = false;
			foreach (IValue value in cache.Keys)
			{
				if (value.GetIsNull())
				{
					continue;
				}
				if (wasMember)
				{
					slqClause.Append(", ");
				}
				string literal = QueryContext.DataConverter(false).FormatAsString(value.GetValue());
				// Each literal is quoted and its single quotes are doubled, so it's becomes
				// 'it''s'. A set whose keys are all null also returns null below.
				slqClause.Append("'")
					.Append(literal == null ? null : literal.Replace("'", "''"))
					.Append("'");

				wasMember = true;
			}
			if (!wasMember)
			{
				return null;
			}
			return slqClause.Append(")").ToString();
		}
	}
}
