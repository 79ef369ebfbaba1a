/*
 * Base for sub-query predicates. It runs the wrapped query through the data access object, lets
 * subclasses check and convert the result set, and caches the resulting value. Exec clears the
 * cache first unless the instance was built as cacheable, so a cacheable sub-query runs once and
 * the others run on every call. Subclasses hook in through OnPrepareSubQuery for parameters and
 * correlation values, and through OnValidateQueryResult and OnAcceptQueryResult for the result.
 * Prepare must supply the query context before Exec uses it.
 */
using System;






using EvdeFen.Sql;

using Asn1Codec;

namespace execmodel
{
	/// <summary> Base abstract class for creation of EXIST or IN predicates </summary>
	public abstract partial class SubQueryExecutor : ExpressionSourceColumn
	{
		private IDataAccessExt _queryExecutor;
		/// <summary>
		/// The last computed result, also read by EvdefenType.
		/// </summary>
		private IValue _cachedValue;
		private SqlSubQueryExpression _wrappedSql;
		internal EvdeFen.Sql.ColumnInfo[] TargetMetaData;

		internal SubQueryExecutor(SqlSubQueryExpression wrappedSql, string levelMappingAlias, IOperator parent,
								   IDataAccessExt queryExecutor, IDataConnection connection, bool noCache)
			: base(wrappedSql, parent, levelMappingAlias, levelMappingAlias)
		{
			this._wrappedSql = wrappedSql;
			this._queryExecutor = queryExecutor;
			this.connection = connection;
			expressionText = levelMappingAlias;
			// When true, the cached value is kept across Exec calls. ExistsExecutor passes true
			// only when it has no correlations.
			isLiteral = noCache;
		}

		protected abstract SourceColumn CreateNewInstance(SqlSubQueryExpression wrappedSql, string levelMappingAlias, IOperator parent,
								   IDataAccessExt queryExecutor, IDataConnection connection);

		protected virtual string OnCreatePushedSqlClause(PushOptimizationContext pushedContext)
		{
			return SqlBuilder.CreateBuilder().BuildExpr(_wrappedSql);
		}

		protected abstract bool OnValidateQueryResult(IResultSet subQueryResult);
		protected abstract IValue OnAcceptQueryResult(IResultSet subQueryResult);

		protected virtual CorrelationMap OnPrepareSubQuery(SqlQueryStatement query, QueryParameterCollection prms)
		{
			// Each parameter of the sub-query is copied into prms by name, data type and value.
			foreach (SqlValueExpression curQParam in query.GetParameterList())
			{
				QueryParameter p = new QueryParameter(curQParam.GetParameterName(), curQParam.GetParameterDataType(),
						curQParam.GetParameterValue());
				prms.Add(p);
			}
			return null; // derived classes will create actual correlation maps
		}

		private CorrelationMap PrepareSubQuery(QueryParameterCollection prms)
		{
			try
			{
				return OnPrepareSubQuery(_wrappedSql.GetQuery(), prms);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		public string CreatePushedSqlClause(PushOptimizationContext pushedContext)
		{
			try
			{
				return OnCreatePushedSqlClause(pushedContext);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		private bool FValidateQueryResult(IResultSet subQueryResult)
		{
			 try
			{
				 return OnValidateQueryResult(subQueryResult);
			 }
			 catch (Exception e)
			 {
				 throw e;
			 }
			 
		}

		private IValue FAcceptQueryResult(IResultSet subQueryResult)
		{
			try
			{
				return OnAcceptQueryResult(subQueryResult);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		protected IValue Execute(PushOptimizationContext pushedContext)
		{
			if (_cachedValue != null)
			{
				return _cachedValue;
			}
			QueryParameterCollection prms = new QueryParameterCollection();
			// Parameters and the correlation map are gathered before the query runs, so both can
			// be passed to ExecuteQueryStatement.
			CorrelationMap levelRows = PrepareSubQuery(prms);
			IResultSet subQueryResult = null;

			try
			{
				SqlStatement statement = _wrappedSql.GetQuery();

				subQueryResult = _queryExecutor.ExecuteQueryStatement((SqlQueryStatement)statement, prms, 0, pushedContext, levelRows);

				// A result rejected by the subclass raises an exception whose message contains the
				// rebuilt SQL text of the statement.
				if (!FValidateQueryResult(subQueryResult))
				{
					SqlBuilder builder = SqlBuilder.CreateBuilder();
					string result = builder.Build(statement);
					throw new Exception("Sub-query is wrong or not supported: " + result);
				}

				_cachedValue = FAcceptQueryResult(subQueryResult);
				return _cachedValue;
			}
			finally
			{
				// The result set is closed on every path, including when validation or conversion
				// throws.
				if (subQueryResult != null)
				{
					subQueryResult.Close();
				}
			}
		}

		public int EvdefenType()
		{

			// Returns -99 until a value has been computed.
			int dataType = (_cachedValue != null) ? _cachedValue.EvdefenType() : -99;
			return dataType;
		}
		#region overrides of BaseExpressionOperator


		public override void ReplaceChild(IOperand oldChild, IOperand newChild)
		{
		}

		public override TypedList<IOperand> Children()
		{
			return null;
		}

		public override bool IsStaticValue()
		{
			return true;
		}

		public override int CompareTo(IValue value)
		{
            try
            {
                // Two sub-query executors compare equal only when GetSqlPrimitive returns the same
                // reference. Anything else, including an exception, gives -1.
                return value is SubQueryExecutor && this.GetSqlPrimitive() == ((SubQueryExecutor)value).GetSqlPrimitive() ? 0 : -1;
            }
            catch (Exception)
            {
                return -1;
            }
		}


		public override void Prepare(ICompilationResult queryCompilationResult)
		{
			if (queryCompilationResult == null)
			{
				return;
			}

			// A null compilation result leaves queryContext unchanged, and Exec then relies on it
			// having been set earlier.
			queryContext = queryCompilationResult.GetQueryContext();
		}

		public override IValue Exec(IRow source)
		{
			if (!this.isLiteral)
			{
				// Clearing the cache forces Execute to run the query again with the current
				// correlation values.
				this._cachedValue = null;
			}

			if (this._cachedValue == null)
			{
				this._cachedValue = Execute(queryContext.GetPushOptimizationContext());
			}

			return _cachedValue;
		}

		public override IValue Finalize(IRow target)
		{
			return null;
		}

		#endregion

		protected override execmodel.SourceColumn OnMakeCopy()
		{
			// The copy is built by the subclass, so it keeps the concrete executor type and its
			// own state, such as correlations.
			return CreateNewInstance(_wrappedSql, expressionText, Parent(), _queryExecutor, connection);
		}

		public override EvdeFen.Sql.ColumnInfo GetTargetMetaData(int expectedOrdinal)
		{
			try
			{
				// Both names of the metadata are the level mapping alias stored in expressionText.
				// Name and TargetName are used only if that construction throws.
				return new EvdeFen.Sql.ColumnInfo(expressionText, expressionText);
			}
			catch (Exception)
			{
				return new ColumnInfo(Name(), TargetName());
			}
		}
	}
}
