/*
 * Represents a SELECT's ORDER BY or GROUP BY clause as one operator whose key columns live in a
 * ColumnList inside queryParts. That list is built lazily on the first ReplaceChild. The
 * constructor records which clauses are present and registers their SQL elements. ReplaceChild
 * fills the column list and keeps the operand-to-order-spec map in step with replaced operands.
 * Prepare must run after the list exists, since it pushes the sort mask and preparation into it;
 * Exec, Finalize and most other overrides then delegate to that list.
 */
using System.Collections.Generic;





using EvdeFen.Sql;

using execmodel;

namespace Asn1Codec
{
	/// <summary>
	/// Operator that corresponds to either ORDER BY OR GROUP BY clauses defined in the SQL SELECT statement
	/// </summary>
	sealed class OrderGroupOperator : execmodel.BaseOperator, execmodel.IOperator, execmodel.IProjectedSqlCollection
	{
		/// <summary>
		/// Copy of the ORDER BY specs. It stays null when there are none, which is what IsOrderBy
		/// tests, and RemoveOrderItem sets it back to null once the last spec goes.
		/// </summary>
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderSpecs;
		/// <summary>
		/// Holds the key column list, created on the first ReplaceChild, and the
		/// operator-to-order-spec map supplied by SetOperatorOrderMap.
		/// </summary>
		private UsageStats.QueryParts queryParts = new UsageStats.QueryParts();
		/// <summary>
		/// Instantiates a new instance of Ordering
		/// </summary>
		/// <param name="groupingExpressions">GROUP BY clause items or null</param>
		/// <param name="orderingExpressions">ORDER BY clause items or null</param>
		public OrderGroupOperator(SqlCollection<SqlExpression> groupingExpressions, SqlCollection<SqlOrderSpec> orderingExpressions)
			: base(groupingExpressions == null ? "ORDER BY" : "GROUP", null)
		{
			// GROUP BY is flagged only for a non-empty grouping list; an empty list is treated
			// like none.
			this.IsPseudoArgument = groupingExpressions != null && groupingExpressions.Size() > 0;
			// Copying only a non-empty list keeps orderSpecs null for an absent or empty ORDER BY.
			if (orderingExpressions != null && orderingExpressions.Size() > 0)
			{
				orderSpecs = new EvdeFen.Sql.SqlCollection<SqlOrderSpec>();
				foreach (SqlOrderSpec o in orderingExpressions)
				{
					orderSpecs.Add(o);
				}
			}
			if (IsOrderBy())
			{
				foreach (EvdeFen.Sql.SqlOrderSpec o in orderSpecs)
				{
					AddSqlElement(o);
				}
			}
			if (this.IsPseudoArgument)
			{
				foreach (SqlExpression e in groupingExpressions)
				{
					AddSqlElement(e);
				}
			}
		}

		public EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> GetOrderSpecs()
		{
			return orderSpecs;
		}

		#region overrides of BaseOperator

		public override TypedList<IOperand> Children()
		{
			return queryParts.Columns.Children();
		}

		protected override EvdeFen.Sql.ColumnInfo CollectTargetMetaData()
		{
			return null;
		}

		#endregion

		#region overrides of BaseExpressionOperator

		public override void ReplaceChild(IOperand oldChild, IOperand newChild)
		{
			if (queryParts.Columns == null)
			{
				// The list is created with this operator's name and its GROUP BY flag the first
				// time a child is replaced.
				queryParts.Columns = new ColumnList(Name(), this, this.IsPseudoArgument, null);
			}
			queryParts.Columns.ReplaceChild(oldChild, newChild);
			// Re-keys the order spec from the old operand to the new one, so RemoveOrderItem can
			// still find it after the replacement.
			if (oldChild != null && queryParts.Ordering != null && queryParts.Ordering.ContainsKey(oldChild))
			{
				SqlOrderSpec code = queryParts.Ordering.Get2((IOperator)oldChild);
				queryParts.Ordering.RemoveAndReturn((IOperator)oldChild);
				queryParts.Ordering.Put((IOperator)newChild, code);
			}
		}

		public override void Prepare(ICompilationResult queryCompilationResult)
		{
			if (IsOrderBy())
			{
				// The mask has one entry per order spec, in order. For ORDER BY a DESC, b the mask
				// is [-1, 1].
				int[] asc = new int[orderSpecs.Size()];
				int i = 0;
				foreach (EvdeFen.Sql.SqlOrderSpec o in orderSpecs)
				{
					asc[i++] = (o.GetOrder() == EvdeFen.Sql.SortOrder.Desc ? -1 : 1);
				}
				queryParts.Columns.SetAscendingMask(asc);
			}
			queryParts.Columns.Prepare(queryCompilationResult);
		}

		public override IValue Exec(IRow row)
		{
            return queryParts.Columns.Exec(row);
		}

		public override IValue Finalize(IRow row)
		{
			return queryParts.Columns.GetTargetKey(row, false);
		}

		public override bool IsStaticValue()
		{
			return queryParts.Columns.IsStaticValue();
		}

		public override bool IsGroupBy()
		{
			return this.IsPseudoArgument;
		}

		public override bool IsOrderBy()
		{
			return orderSpecs != null;
		}

		public override string TargetName()
		{
			return null;
		}

		public override string TargetRecordset()
		{
			return null;
		}

		public override int GetTargetPosition()
		{
			return int.MaxValue;
		}

		public override int GetTargetRank()
		{
			return int.MaxValue;
		}
		#endregion

		internal void PromoteOperand(execmodel.IOperand operand)
		{
			if (queryParts.Columns == null)
			{
				return;
			}

			// find this column in the group key columns
			for (int n = 0; n < queryParts.Columns.Count; ++n)
			{
				// Compares each key against the operand and each of its ancestors, stopping before
				// the topmost one, which has no parent. The first matching key is moved to
				// position 0.
				IOperand keyn = (IOperand)queryParts.Columns.Get(n);
				IProjectedSqlCollection node = operand;
				while (((IOperator)node).Parent() != null)
				{
					if (keyn is IValue && node == keyn)
					{
						// found, move to first
						object o = queryParts.Columns.Get(n);
						queryParts.Columns.RemoveAt(n);
						queryParts.Columns.Insert(0, o as IValue);
						return;
					}
					node = ((IOperator)node).Parent();
				}
			}
		}

		public override IOperator[] GetResultDimensions()
		{
			return queryParts.Columns.GetResultDimensions();
		}

		public void RemoveOrderItem(IOperand operand)
		{
			if (!IsOrderBy() || queryParts.Ordering == null)
			{
				return;
			}

			if (!queryParts.Ordering.ContainsKey(operand))
			{
				return;
			}
			// The spec is looked up through the map from SetOperatorOrderMap. It is then removed
			// from the key columns, from orderSpecs and from the registered SQL elements.
			SqlOrderSpec code = queryParts.Ordering.Get2((IOperator)operand);
			queryParts.Columns.Remove(operand);
			orderSpecs.Remove(code);
			// Dropping the last spec resets orderSpecs to null, so IsOrderBy turns false and
			// Prepare no longer sets a mask.
			if (orderSpecs.Size() == 0)
			{
				orderSpecs = null;
			}
			RemoveSqlElement(code);
		}

		public void SetOperatorOrderMap(TypedHashtable<IOperator, SqlOrderSpec> orderMap)
		{
			queryParts.Ordering = orderMap;
		}
	}
}
