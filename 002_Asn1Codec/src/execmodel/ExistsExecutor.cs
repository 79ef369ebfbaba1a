/*
 * Evaluates an EXISTS predicate by running its sub-query and yielding true when at least one row
 * comes back. Correlated outer columns are held as plug operands, and Prepare records each one's
 * column metadata. Exec evaluates them against the current outer row and stores the typed values
 * in a CorrelationMap. It then delegates to the base class, which receives that map through
 * OnPrepareSubQuery. The base constructor gets true for its last argument only when there are no
 * correlations, and only then does SubQueryExecutor.Exec keep its cached result, so a correlated
 * EXISTS runs again for each row.
 */
using System;


using System.Data;




using EvdeFen.Sql;

using Asn1Codec;


namespace execmodel
{
	/// <summary>
	/// Handler for an EXISTS predicate
	/// </summary>
	public class ExistsExecutor : SubQueryExecutor
	{
		/// <summary>
		/// Created on the first Exec and reused afterwards; its entries are overwritten for each
		/// row before the sub-query runs.
		/// </summary>
		private CorrelationMap correlationMap;
		private SqlSelectStatement _parentStatement;
		private TypedList<IOperand> _correlationList;
		/// <summary>
		/// Set only when there are no correlations. It holds a single placeholder operand, so
		/// Children still returns a non-empty list.
		/// </summary>
		private TypedList<IOperand> _internalCorrelationList;

		public ExistsExecutor(SqlSelectStatement parentStatement, SqlSubQueryExpression wrappedSql, TypedList<IPlugOperand> correlationList, string levelMappingAlias, IOperator parent,
								   IDataAccessExt queryExecutor, IDataConnection connection)
			: base(wrappedSql, levelMappingAlias, parent, queryExecutor, connection, correlationList == null || correlationList.GetCount() == 0)
		{
			this._parentStatement = parentStatement;
			this._correlationList = new TypedList<IOperand>();
			if (correlationList != null)
			{
				// One metadata slot per correlation, filled in Prepare and read in Exec to type
				// each correlation value.
				TargetMetaData = new EvdeFen.Sql.ColumnInfo[correlationList.GetCount()];
				using (TypedEnumerator<IPlugOperand> correlations = correlationList.GetTypedEnumerator())
				{
					while (correlations.MoveNext())
					{
						IPlugOperand o = correlations.Current;
						// Each plug is re-parented to this executor, so a copy made through
						// CreateNewInstance takes over the same plugs as its own children.
						o.SetParentOperator(this);
						_correlationList.Add(o);
					}
				}
			}
			if (_correlationList.GetCount() < 1)
			{
				// add a dummy correlation if no correlations are defined in the statement
				this._internalCorrelationList = new TypedList<IOperand>();
				this._internalCorrelationList.Add(new ServerSourcePath(
						new SqlFormulaColumn("dummy", new SqlCollection<SqlExpression>()), this, new SqlTable("dummy")));
			}
		}

		public override void ReplaceChild(IOperand oldChild, IOperand newChild)
		{
			// Replacements that are not plug operands are ignored. Otherwise the first matching
			// entry is swapped, looking in the correlation list first and then in the placeholder
			// list.
			if (!(newChild is IPlugOperand))
			{
				return;
			}

			for (int n = 0; n < _correlationList.GetCount(); ++n)
			{
				if (oldChild == _correlationList.Get(n))
				{
					_correlationList.SetAt(n, newChild);
					return;
				}
			}

			if (_internalCorrelationList != null)
			{
				for (int n = 0; n < _internalCorrelationList.GetCount(); ++n)
				{
					if (oldChild == _internalCorrelationList.Get(n))
					{
						_internalCorrelationList.SetAt(n, newChild);
						return;
					}
				}
			}
		}

		public override TypedList<IOperand> Children()
		{
			return _correlationList.GetCount() > 0 ? _correlationList : _internalCorrelationList;
		}

		protected override SourceColumn CreateNewInstance(SqlSubQueryExpression wrappedSql, string levelMappingAlias, IOperator parent,
								   IDataAccessExt queryExecutor, IDataConnection connection)
		{
			// Passes the current, possibly replaced, correlations to the copy, whose constructor
			// sets their parent to itself.
			TypedList<IPlugOperand> correlationList = new TypedList<IPlugOperand>();
			if (_correlationList != null)
			{
				using (TypedEnumerator<IOperand> correlations = _correlationList.GetTypedEnumerator())
				{
					while (correlations.MoveNext())
					{
						correlationList.Add((IPlugOperand)correlations.Current);
					}
				}
			}
			return new ExistsExecutor(_parentStatement, wrappedSql, correlationList, levelMappingAlias, parent,
								  queryExecutor, connection);
		}


		#region overrides of SourceColumn

		public override bool IsCriteria()
		{
			return true;
		}

		public override void Prepare(ICompilationResult queryCompilationResult)
		{
			base.Prepare(queryCompilationResult);

			// make sure each correlation is to our parent
			for (int i = 0; i < _correlationList.GetCount(); ++i)
			{
				IProjectedSqlCollection c = _correlationList.Get(i);
				// Metadata is taken from the correlation itself. The correlation is then looked
				// for among the pushed SELECT plugs, comparing column and recordset names with
				// ByteConverter.EqualsOrdinalIgnoreCase.
				TargetMetaData[i] = ((IOperator)c).GetTargetMetaData(-1);
				string column = ((IOperator)c).TargetName();
				string recordSet = ((IOperator)c).TargetRecordset();
				bool match = true;
				using (TypedEnumerator<IPlugOperand> plugs = queryCompilationResult.GetQueryContext().GetPushedSelectPlugs(null).GetTypedEnumerator())
				{
					while (plugs.MoveNext())
					{
						IPlugOperand p = plugs.Current;
						string otherColumn = p.TargetName();
						string otherRecordSet = p.TargetRecordset();

						if (ByteConverter.EqualsOrdinalIgnoreCase(column, otherColumn) && ByteConverter.EqualsOrdinalIgnoreCase(recordSet, otherRecordSet))
						{
							match = true;
							// First found in SELECT ...FROM ordered higher overrides lower.
							TargetMetaData[i] = ((IOperator)c).GetTargetMetaData(-1);
							break;
						}
					}
				}
				if (!match)
				{
					throw new Exception("Unknown correlated column '" + recordSet + "." + column + "'");
				}
			}
		}

		public override IValue Exec(IRow sourceRow)
		{
			if (_correlationList != null)
			{
				if (correlationMap == null)
				{
					correlationMap = new CorrelationMap();
				}

				for (int i = 0; i < _correlationList.GetCount(); ++i)
				{
					IOperand correlation = _correlationList.Get(i);
					// Requires Prepare to have run first, since TargetMetaData[i] supplies the
					// data type used to wrap the evaluated value.
					IValue valueCorrelationField = ((IOperator)correlation).Exec(sourceRow);
					EvdeFen.Sql.ColumnInfo metaData = TargetMetaData[i];
					SqlValue sqlValue = new SqlValue(metaData.GetDataType(), valueCorrelationField.GetValue());
					correlationMap.SetDataCorrelationValue((IOperator)correlation, sqlValue);
				}
			}

			// Correlation values must be stored before this call, because the base Exec runs the
			// sub-query with the map returned by OnPrepareSubQuery.
			return base.Exec(sourceRow);
		}

		protected override CorrelationMap OnPrepareSubQuery(SqlQueryStatement query, QueryParameterCollection prms)
		{
			base.OnPrepareSubQuery(query, prms);
			// The base class adds the statement's parameters, and this override then supplies the
			// map filled by the latest Exec.
			return correlationMap;
		}

		protected override bool OnValidateQueryResult(IResultSet subQueryResult)
		{
			return subQueryResult != null;
		}

		protected override IValue OnAcceptQueryResult(IResultSet subQueryResult)
		{
			// The loop returns on the first row, so only whether any row exists matters; an empty
			// result gives false.
			while (subQueryResult.Next())
			{
				return BooleanValue.TrueValue;
			}

			return BooleanValue.FalseValue;
		}
		#endregion
	}
}
