/*
 * Turns in-memory query criteria into per-table SQL text (WHERE conditions, ORDER BY, LIMIT and
 * OFFSET) plus bound parameters, records join columns between tables, and evaluates function and
 * NOT columns row by row. QueryClauseBuilder runs the flow: Initialize walks the criteria once
 * through CollectJoins and AddJoinEntry to fill a TableJoinMap. BuildWhereClause then calls
 * AnalyzeCriteria, which uses TranslateCondition and CanPushDown to build one TriStateCondition
 * per table. CanPushDown also fills the per-alias parameter store that GetParameters reads.
 * IsAlwaysFalse reports on the conditions left by the latest BuildWhereClause call, and
 * GroupedEntryIndex dedupes rows per group.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions {
	/// <summary>
	/// Maps a group number to that group's rows, each keyed by a number built from the row's UO and
	/// Ud values.
	/// </summary>
	internal class GroupedEntryIndex : System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, DataRow2>> {
		public void Insert(int group, DataRow2 row) {
			System.Collections.Generic.Dictionary<int, DataRow2> entries;
			// The key is UO plus Ud times 10000000; for example UO 5 and Ud 2 give key 20000005.
			int key = row.UO() + row.Ud() * 10000000;
			if (ContainsKey(group)) {
				entries = base[group];
				// A row whose key is already in the group is ignored, so the first row inserted
				// for a key is kept.
				if (entries.ContainsKey(key)) {
					return;
				}
			} else {
				entries = new System.Collections.Generic.Dictionary<int, DataRow2>();
				Add(group, entries);
			}
			entries.Add(key, row);
		}
		/// <summary>
		/// Rows come out group by group in Dictionary enumeration order, which the Dictionary type
		/// does not specify.
		/// </summary>
		public ExpressionList<DataRow2> Flatten() {
			ExpressionList<DataRow2> rows = new ExpressionList<DataRow2>();
			foreach (System.Collections.Generic.Dictionary<int, DataRow2> entries in Values) {
				foreach (DataRow2 row in entries.Values) {
					rows.Add(row);
				}
			}
			return rows;
		}
	}

	/// <summary>
	/// A one-operand "NOT" wrapper. When a join with a table is given, that table's alias becomes
	/// its source name and also marks it as sorted.
	/// </summary>
	internal class NotCondition : ExpressionWrapper, ColumnSource, IQueryMember {
		private bool grouped;
		private string joinAlias;
		public NotCondition(EvdeFen.Sql.SqlConditionNot condition, ColumnSource operand, EvdeFen.Sql.SqlJoin join, bool grouped) : base("NOT", operand) {
			this.grouped = grouped;
			AddReference(condition);
			EvdeFen.Sql.SqlTable table = join != null ? join.GetTable() : null;
			joinAlias = table != null ? table.GetAlias() : null;
		}
		/// <summary>
		/// True maps to False and False to True; an unknown or null operand is passed through and
		/// stays unknown.
		/// </summary>
		protected override DynamicValue ApplyDistinct(DynamicValue value) {
			return (value.Equals(TruthValue.True) ? TruthValue.False : (value.Equals(TruthValue.False) ? TruthValue.True : value));
		}
		/// <summary>
		/// Always true, so AnalyzeCriteria sends a NOT criterion to its translation branch unless
		/// an earlier check such as IsSorted catches it first.
		/// </summary>
		public override bool HasNoRows() {
			return true;
		}
		public override bool IsGrouped() {
			return base.IsGrouped() || grouped;
		}
		public override bool IsSorted() {
			// Any join alias makes this true, and AnalyzeCriteria then only drops paging instead
			// of translating the NOT into SQL.
			return joinAlias != null || base.IsSorted();
		}
		public override string GetSourceName() {
			return joinAlias;
		}
		/// <summary>
		/// Per-value results go through ApplyDistinct, so every passed-through value is negated the
		/// same way.
		/// </summary>
		protected override DynamicValue PassThrough(DynamicValue value) {
			return ApplyDistinct(value);
		}
		protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo() {
			return null;
		}
	}

	/// <summary>
	/// Builds the SQL tail for each table from the criteria. A limit or offset of -1 leaves that
	/// part out of the text.
	/// </summary>
	internal class QueryClauseBuilder {
		private int limit;
		private int offset;
		private QueryPlanner planner;
		/// <summary>
		/// Join entries collected by Initialize; GetJoinPlan reads them per table.
		/// </summary>
		private djs joinMap = new TableJoinMap();
		/// <summary>
		/// Makes Initialize a one-time step for the instance.
		/// </summary>
		private bool initialized = false;
		/// <summary>
		/// Rebuilt by each BuildWhereClause call, and read afterwards by IsAlwaysFalse.
		/// </summary>
		private TypedHashtable<EvdeFen.Sql.SqlTable, TriStateCondition> tableConditions = new TypedHashtable<EvdeFen.Sql.SqlTable, TriStateCondition>();
		/// <summary>
		/// Keyed by upper-cased table alias. CanPushDown adds to it whenever it reaches a constant
		/// node, and BuildWhereClause does not clear it.
		/// </summary>
		private TypedHashtable<string, EvdeFen.Sql.QueryParameterCollection> tableParameters = new TypedHashtable<string, EvdeFen.Sql.QueryParameterCollection>();
		public QueryClauseBuilder(int limit, int offset, QueryPlanner planner) {
			this.limit = limit;
			this.offset = offset;
			this.planner = planner;
		}
		private bool IsEqual(EvdeFen.Sql.ComparisonType type) {
			return (type.Equals(EvdeFen.Sql.ComparisonType.EQUAL));
		}
		private bool IsAnd(EvdeFen.Sql.SqlLogicalOperator op) {
			return (op.Equals(EvdeFen.Sql.SqlLogicalOperator.And));
		}
		/// <summary>
		/// Decides what each criterion becomes. Aggregate, computed, sorted or grouped criteria
		/// stay in memory and turn paging off. On a single table with a Partial planner result,
		/// simple criteria become ORDER BY text and are removed from the caller's list. Criteria
		/// reporting HasNoRows are translated into one condition per table. Paging survives only
		/// with a Partial result, exactly one table, and every criterion pushed down.
		/// </summary>
		private void AnalyzeCriteria(ExpressionList<ColumnSource> criteria, ExpressionList<EvdeFen.Sql.SqlTable> tables, TypedHashtable<EvdeFen.Sql.SqlTable, TriStateCondition> conditions, TypedHashtable<EvdeFen.Sql.SqlTable, string> orderClauses) {
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			bool partial = planner != null && planner.GetResultInfo() == EvdeFen.Sql.ResultInfo.Partial;
			bool singleTable = tables.GetCount() == 1;
			bool pageable = partial && singleTable;
			for (int index = 0; index < criteria.GetCount(); index++) {
				ColumnSource criterion = criteria.GetAt(index);
				if (criterion.IsAggregateColumn() || criterion.IsComputed() || criterion.IsSorted() || criterion.IsGrouped()) {
					pageable = false;
				} else if (singleTable && partial && criterion.IsSimple()) {
					using (ItemEnumerator<EvdeFen.Sql.SqlTable> cursor = tables.GetCursor()) {
						if (cursor.MoveNext()) {
							EvdeFen.Sql.SqlTable table = cursor.Current;
							string orderBy = BuildOrderBy(criterion, table, builder);
							if (orderBy != null) {
								orderClauses.Replace(table, orderBy);
								// The removal shifts later items down, so the index steps back.
								// With criteria [A, B], removing A at 0 sets index to -1, and the
								// loop then reads B at 0.
								criteria.RemoveAt(index--);
							} else {
								pageable = false;
							}
						}
					}
				} else if (criterion.HasNoRows()) {
					using (ItemEnumerator<EvdeFen.Sql.SqlTable> cursor = tables.GetCursor()) {
						while (cursor.MoveNext()) {
							EvdeFen.Sql.SqlTable table = cursor.Current;
							TriStateCondition condition = TranslateCondition(criterion, table, builder);
							// A null result means the condition cannot be expressed for this
							// table. It is skipped and filtered afterwards, so paging is dropped.
							if (condition == null) {
								pageable = false;
								continue;
							} else if (condition.Equals(TriStateCondition.Unknown) && condition.GetText() != null) {
								// Earlier criteria for the same table are ANDed with this one.
								conditions.Replace(table, conditions.ContainsKey(table) ? conditions.Get(table).Combine(condition, EvdeFen.Sql.SqlLogicalOperator.And) : condition);
							} else if (condition.Equals(TriStateCondition.AlwaysFalse)) {
								conditions.Replace(table, condition);
							} else {
								pageable = false;
							}
						}
					}
				}
			}
			// The fields themselves are overwritten, so later BuildWhereClause calls on this
			// instance also emit no LIMIT or OFFSET.
			if (pageable == false) {
				limit = -1;
				offset = -1;
			}
		}
		/// <summary>
		/// Only reached when the planner result is Partial, so planner is non-null here. Returns
		/// null unless the criterion is a GroupOrderNode that passes CanPushDown against the Orders
		/// group and has at least one spec. For specs a ascending and b descending, the text is "
		/// ORDER BY a, b DESC", where each part is what builder.BuildExpr produces. The leading
		/// space lets it follow the WHERE text directly.
		/// </summary>
		private string BuildOrderBy(ColumnSource criterion, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlBuilder builder) {
			if (planner.IsEmpty()) {
				return null;
			} else if (criterion is GroupOrderNode && CanPushDown(criterion, table, GetGroup(WartyMetadataType.Orders))) {
				TextBuilder text = new TextBuilder();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> specs = ((GroupOrderNode)criterion).GetOrderSpecs();
				if ((specs == null) || (specs.Size() == 0)) {
					return null;
				}
				text.TO(" ORDER BY ");
				bool separator = false;
				foreach (EvdeFen.Sql.SqlOrderSpec spec in specs) {
					if (separator) {
						text.TO(", ");
					}
					text.TO(builder.BuildExpr(spec.GetExpr()));
					if (spec.GetOrder().Equals(EvdeFen.Sql.SortOrder.Desc)) {
						text.TO(" DESC");
					}
					separator = true;
				}
				return text.ToString();
			}
			return null;
		}
		/// <summary>
		/// Works recursively. A filter that cannot be pushed to this table becomes AlwaysTrue,
		/// meaning no SQL restriction for it. Inside an AND, that AlwaysTrue drops out: for t1.a =
		/// 1 AND t2.b = 2 on table t1, only the t1 part remains. A null from either side of a
		/// logical node, or any node type not listed here, makes the whole result null.
		/// </summary>
		private TriStateCondition TranslateCondition(ColumnSource criterion, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlBuilder builder) {
			if (criterion is SqlCriteriaFilter) {
				return CanPushDown(criterion, table, GetGroup(WartyMetadataType.Criteria)) ? ((SqlCriteriaFilter)criterion).BuildCondition(planner) : TriStateCondition.AlwaysTrue;
			} else if (criterion is LogicalConditionNode) {
				LogicalConditionNode node = (LogicalConditionNode)criterion;
				ColumnSource left = node.GetLeft();
				TriStateCondition leftCondition = TranslateCondition(left, table, builder);
				if (leftCondition == null) {
					return null;
				} else {
					ColumnSource right = node.GetRight();
					TriStateCondition rightCondition = TranslateCondition(right, table, builder);
					if (rightCondition == null) {
						return null;
					} else {
						return leftCondition.Combine(rightCondition, node.GetLogicalOperator());
					}
				}
			} else if (criterion is NotCondition) {
				NotCondition not = (NotCondition)criterion;
				// Only the first operand of a NOT is translated; a null inner result stays null.
				TriStateCondition inner = TranslateCondition(not.GetOperands().GetAt(0), table, builder);
				return inner != null ? inner.Negate() : null;
			} else {
				return null;
			}
		}
		/// <summary>
		/// With no planner this returns null, and that null is passed on to ContainsReference.
		/// </summary>
		private ExpressionList<object> GetGroup(WartyMetadataType group) {
			return (planner != null) ? planner.GetGroup(group) : null;
		}
		/// <summary>
		/// Fails at once if the criterion references anything in the given group. Otherwise every
		/// operand must pass in turn, and an empty operand list passes. A leaf passes when it
		/// reports HasAggregate or its table alias matches this table, ignoring case. A constant
		/// leaf also records its parameter under the table alias on every visit, even when the
		/// final answer is false.
		/// </summary>
		private bool CanPushDown(ColumnSource criterion, EvdeFen.Sql.SqlTable table, ExpressionList<object> references) {
			if (((IQueryMember)criterion).ContainsReference(references)) {
				return false;
			}
			ExpressionList<Expression> operands = criterion.GetOperands();
			if (operands != null) {
				using (ItemEnumerator<Expression> cursor = operands.GetCursor()) {
					while (cursor.MoveNext()) {
						if (!CanPushDown(cursor.Current, table, references)) {
							return false;
						}
					}
				}
				return true;
			} else if ((criterion is BaseQueryNode) && ((BaseQueryNode)criterion).IsConstant()) {
				EvdeFen.Sql.SqlValueExpression value = (EvdeFen.Sql.SqlValueExpression)((BaseQueryNode)criterion).GetValueExpr();
				EvdeFen.Sql.QueryParameter parameter = new EvdeFen.Sql.QueryParameter(value.GetParameterName(), value.GetParameterDataType(), value.GetParameterValue());
				string alias = table.GetAlias().ToUpper();
				EvdeFen.Sql.QueryParameterCollection parameters;
				if (tableParameters.ContainsKey(alias)) {
					parameters = tableParameters.Get(alias);
				} else {
					parameters = new EvdeFen.Sql.QueryParameterCollection();
					tableParameters.Replace(alias, parameters);
				}
				parameters.Add(parameter);
			}
			return criterion.HasAggregate() || ((criterion is BaseQueryNode) && StringHelpers.AreEqualIgnoreCase(((BaseQueryNode)criterion).GetTable().GetAlias(), table.GetAlias()));
		}
		/// <summary>
		/// nonEqual becomes true once a filter's operator is not EQUAL or a logical operator on the
		/// path is not AND, and it is handed down. So a = b nested under an OR is recorded as
		/// non-equal. Each filter is tried against every table, with the tables before it in list
		/// order as the ones it may refer to. Results of nested calls are ignored, so only an
		/// unsupported top-level node returns false.
		/// </summary>
		private bool CollectJoins(ColumnSource criterion, ExpressionList<EvdeFen.Sql.SqlTable> tables, bool nonEqual) {
			if (criterion is SqlCriteriaFilter) {
				nonEqual = (nonEqual) || (!IsEqual(((SqlCriteriaFilter)criterion).GetOperator()));
				ExpressionList<EvdeFen.Sql.SqlTable> previous = new ExpressionList<EvdeFen.Sql.SqlTable>();
				using (ItemEnumerator<EvdeFen.Sql.SqlTable> cursor = tables.GetCursor()) {
					while (cursor.MoveNext()) {
						EvdeFen.Sql.SqlTable table = cursor.Current;
						AddJoinEntry((SqlCriteriaFilter)criterion, table, previous, nonEqual);
						previous.Add(table);
					}
				}
				return true;
			} else if (criterion is LogicalConditionNode) {
				nonEqual = (nonEqual) || (!IsAnd(((LogicalConditionNode)criterion).GetLogicalOperator()));
				using (ItemEnumerator<Expression> cursor = criterion.GetOperands().GetCursor()) {
					while (cursor.MoveNext()) {
						CollectJoins(cursor.Current, tables, nonEqual);
					}
				}
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// An operand on this table becomes the join node, and the last such operand wins. Every
		/// other operand must refer only to earlier tables, or nothing is recorded. With tables
		/// [t1, t2] and t2.x = t1.y, the pass for t1 stops because t2.x is not on an earlier table.
		/// The pass for t2 keeps t2.x as the node and t1.y as its column. Sorted filters go in as
		/// required entries, all others as optional.
		/// </summary>
		private void AddJoinEntry(SqlCriteriaFilter filter, EvdeFen.Sql.SqlTable table, ExpressionList<EvdeFen.Sql.SqlTable> previous, bool nonEqual) {
			// The flag is set only for joins reached purely through EQUAL and AND.
			FlaggedColumns columns = new FlaggedColumns(!nonEqual);
			BaseQueryNode node = null;
			using (ItemEnumerator<Expression> cursor = filter.GetOperands().GetCursor()) {
				while (cursor.MoveNext()) {
					Expression operand = cursor.Current;
					if ((operand is BaseQueryNode) && StringHelpers.AreEqualIgnoreCase(((QueryNode3)operand).GetTable().GetAlias(), table.GetAlias())) {
						node = (BaseQueryNode)operand;
						continue;
					}
					if (!ReferencesOnly(operand, previous)) {
						return;
					}
					columns.Add(operand);
				}
			}
			if (node == null) {
				return;
			}
			joinMap.AddEntry(table, node, columns, filter.IsSorted());
		}
		/// <summary>
		/// At a leaf, an aggregate counts as allowed, a QueryNode3 passes only when its alias
		/// matches one of the tables, and anything else fails. For an inner node, every operand
		/// must pass.
		/// </summary>
		private bool ReferencesOnly(ColumnSource criterion, ExpressionList<EvdeFen.Sql.SqlTable> tables) {
			ExpressionList<Expression> operands = criterion.GetOperands();
			if (operands == null || operands.GetCount() == 0) {
				if (criterion.HasAggregate()) {
					return true;
				} else if (!(criterion is QueryNode3)) {
					return false;
				} else {
					EvdeFen.Sql.SqlTable source = ((QueryNode3)criterion).GetTable();
					using (ItemEnumerator<EvdeFen.Sql.SqlTable> cursor = tables.GetCursor()) {
						while (cursor.MoveNext()) {
							if (StringHelpers.AreEqualIgnoreCase(source.GetAlias(), cursor.Current.GetAlias())) {
								return true;
							}
						}
					}
					return false;
				}
			}
			using (ItemEnumerator<Expression> cursor = operands.GetCursor()) {
				while (cursor.MoveNext()) {
					if (!ReferencesOnly(cursor.Current, tables)) {
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Skips computed and simple criteria, and keeps only those that report HasNoRows and are
		/// not grouped. The first criterion CollectJoins rejects wipes every join gathered so far
		/// and ends the scan. The instance is still marked initialized, so the join plan stays
		/// empty.
		/// </summary>
		public void Initialize(ExpressionList<ColumnSource> criteria, ExpressionList<EvdeFen.Sql.SqlTable> tables) {
			if (initialized) {
				return;
			}
			using (ItemEnumerator<ColumnSource> cursor = criteria.GetCursor()) {
				while (cursor.MoveNext()) {
					ColumnSource criterion = cursor.Current;
					if ((criterion.IsComputed()) || (criterion.IsSimple())) {
						continue;
					} else if (!((criterion.HasNoRows()) && (!criterion.IsGrouped()))) {
						continue;
					} else if (!CollectJoins(criterion, tables, false)) {
						joinMap.Clear();
						break;
					}
				}
			}
			initialized = true;
		}
		/// <summary>
		/// The criteria argument is not used; the plan comes from the map filled by Initialize.
		/// </summary>
		public ComparerStore<BaseQueryNode, FlaggedColumns> GetJoinPlan(ExpressionList<ColumnSource> criteria, EvdeFen.Sql.SqlTable table, int columnOffset) {
			return joinMap.GetJoinsFor(table, columnOffset);
		}
		/// <summary>
		/// Clears tableConditions and calls AnalyzeCriteria, which may remove criteria from the
		/// caller's list and switch paging off. Conditions with text are joined with AND in table
		/// order, the first one preceded by WHERE, and the ORDER BY text of the first table
		/// follows. tables must hold at least one entry for GetAt(0). With a limit of 10 and an
		/// offset of 20, LIMIT 10 and OFFSET 20 parts are appended; -1 leaves a part out.
		/// </summary>
		public string BuildWhereClause(ExpressionList<ColumnSource> criteria, ExpressionList<EvdeFen.Sql.SqlTable> tables) {
			TypedHashtable<EvdeFen.Sql.SqlTable, string> orderClauses = new TypedHashtable<EvdeFen.Sql.SqlTable, string>();
			tableConditions.Clear();
			AnalyzeCriteria(criteria, tables, tableConditions, orderClauses);
			TextBuilder text = new TextBuilder();
			using (ItemEnumerator<EvdeFen.Sql.SqlTable> cursor = tables.GetCursor()) {
				while (cursor.MoveNext()) {
					EvdeFen.Sql.SqlTable table = cursor.Current;
					TriStateCondition condition = tableConditions.ContainsKey(table) ? tableConditions.Get(table) : null;
					string clause = (condition != null && condition.GetText() != null) ? condition.GetText() : "";
					if (clause.Length > 0) {
						text.TO(text.W() == 0 ? "WHERE " : " AND ");
					}
					text.TO(clause);
				}
			}
			EvdeFen.Sql.SqlTable first = tables.GetAt(0);
			string orderBy = orderClauses.ContainsKey(first) ? orderClauses.Get(first) : "";
			if (orderBy.Length > 0) {
				text.TO(orderBy);
			}
			if (limit >= 0) {
				text.TO(" LIMIT ").TO(limit.ToString());
			}
			if (offset >= 0) {
				text.TO(" OFFSET ").TO(offset.ToString());
			}
			string result = text.ToString();
			return result;
		}
		/// <summary>
		/// Returns null when no constant parameter was recorded for the table's alias.
		/// </summary>
		public EvdeFen.Sql.QueryParameterCollection GetParameters(EvdeFen.Sql.SqlTable table) {
			string alias = table.GetAlias().ToUpper();
			EvdeFen.Sql.QueryParameterCollection parameters = tableParameters.ContainsKey(alias) ? tableParameters.Get(alias) : null;
			return parameters;
		}
		/// <summary>
		/// Reflects only the most recent BuildWhereClause call; before any call it is false.
		/// </summary>
		public bool IsAlwaysFalse(EvdeFen.Sql.SqlTable table) {
			TriStateCondition condition = tableConditions.ContainsKey(table) ? tableConditions.Get(table) : null;
			return condition != null && condition.Equals(TriStateCondition.AlwaysFalse);
		}
	}

	/// <summary>
	/// Required join entries live in this map and optional ones in a nested map created on first
	/// use. Each table maps to a store whose keys JoinKeyComparer orders.
	/// </summary>
	internal class TableJoinMap : TypedHashtable<EvdeFen.Sql.SqlTable, ComparerStore<BaseQueryNode, FlaggedColumns>>, djs {
		private TableJoinMap optionalJoins;
		/// <summary>
		/// A required entry is kept when its flag is set. When the flag is cleared, it is replaced
		/// by the optional entry for the same node, or dropped if there is none. Each kept node is
		/// cloned with its column index reduced by columnOffset, so an offset of 3 turns index 5
		/// into 2. Flagged optional columns are appended to the stored required set itself, so
		/// repeated calls append them again. Optional-only nodes are added when flagged. An empty
		/// result becomes null.
		/// </summary>
		private ComparerStore<BaseQueryNode, FlaggedColumns> MergeJoins(ComparerStore<BaseQueryNode, FlaggedColumns> required, ComparerStore<BaseQueryNode, FlaggedColumns> optional, int columnOffset) {
			if (required == null && optional == null) {
				return null;
			}
			ComparerStore<BaseQueryNode, FlaggedColumns> merged = new ComparerStore<BaseQueryNode, FlaggedColumns>(new TableJoinMap.JoinKeyComparer());
			if (required != null) {
				foreach (BaseQueryNode node in required.Keys) {
					FlaggedColumns original = required.GetByKey(node);
					FlaggedColumns columns = original;
					if (!original.GetFlag()) {
						if (optional == null || !optional.ContainsKey(node)) {
							continue;
						}
						columns = optional.GetByKey(node);
					}
					BaseQueryNode clone = node.CloneWithScope(node.GetPosition(), node.GetScope());
					clone.SetColumnIndex(clone.GetColumnIndex() - columnOffset);
					merged.Replace(clone, columns);
					if (optional != null && (columns == original) && (optional.ContainsKey(node))) {
						FlaggedColumns extra = optional.GetByKey(node);
						if (extra.GetFlag()) {
							using (ItemEnumerator<ColumnSource> cursor = extra.GetCursor()) {
								while (cursor.MoveNext()) {
									columns.Add(cursor.Current);
								}
							}
						}
					}
				}
			}
			if (optional != null) {
				foreach (BaseQueryNode node in optional.Keys) {
					if (required != null && required.ContainsKey(node)) {
						continue;
					}
					FlaggedColumns extra = optional.GetByKey(node);
					if (extra.GetFlag()) {
						BaseQueryNode clone = node.CloneWithScope(node.GetPosition(), node.GetScope());
						clone.SetColumnIndex(clone.GetColumnIndex() - columnOffset);
						merged.Replace(clone, extra);
					}
				}
			}
			return merged.GetCount() > 0 ? merged : null;
		}
		/// <summary>
		/// A non-required entry goes into the nested map as a required one. For a node already
		/// present, the new columns are appended, and the flag is cleared if the new set's flag is
		/// false. The flag therefore stays set only while every set added for that node was
		/// flagged.
		/// </summary>
		public void AddEntry(EvdeFen.Sql.SqlTable table, BaseQueryNode node, FlaggedColumns columns, bool required) {
			if (!required) {
				if (optionalJoins == null) {
					optionalJoins = new TableJoinMap();
				}
				optionalJoins.AddEntry(table, node, columns, true);
				return;
			}
			if (ContainsKey(table)) {
				ComparerStore<BaseQueryNode, FlaggedColumns> entries = Get(table);
				if (!entries.ContainsKey(node)) {
					entries.Replace(node, columns);
				} else {
					FlaggedColumns existing = entries.GetByKey(node);
					using (ItemEnumerator<ColumnSource> cursor = columns.GetCursor()) {
						while (cursor.MoveNext()) {
							existing.Add(cursor.Current);
						}
					}
					if (!columns.GetFlag()) {
						existing.ClearFlag();
					}
				}
			} else {
				ComparerStore<BaseQueryNode, FlaggedColumns> entries = new ComparerStore<BaseQueryNode, FlaggedColumns>(new TableJoinMap.JoinKeyComparer());
				entries.Replace(node, columns);
				Replace(table, entries);
			}
		}
		public ComparerStore<BaseQueryNode, FlaggedColumns> GetJoinsFor(EvdeFen.Sql.SqlTable table, int columnOffset) {
			ComparerStore<BaseQueryNode, FlaggedColumns> required = ContainsKey(table) ? Get(table) : null;
			ComparerStore<BaseQueryNode, FlaggedColumns> optional = optionalJoins == null ? null : optionalJoins.ContainsKey(table) ? optionalJoins.Get(table) : null;
			ComparerStore<BaseQueryNode, FlaggedColumns> merged = MergeJoins(required, optional, columnOffset);
			return merged;
		}

		/// <summary>
		/// Orders by GetName2 and then by table alias, both ignoring case; only the same instance
		/// short-circuits to zero.
		/// </summary>
		private sealed class JoinKeyComparer : System.Collections.Generic.IComparer<BaseQueryNode> {
			public int Compare(BaseQueryNode first, BaseQueryNode second) {
				if (first == second) {
					return 0;
				}
				int result = StringHelpers.CompareIgnoreCase(first.GetName2(), second.GetName2());
				if (result != 0) {
					return result;
				}
				int aliasResult = StringHelpers.CompareIgnoreCase(first.GetTable().GetAlias(), second.GetTable().GetAlias());
				return aliasResult;
			}
		}
	}

	/// <summary>
	/// Calls a function with the current values of its operands. When StringUtil.n accepts the name
	/// together with "CAST", the cast invoker is used, and it ignores the supplied function.
	/// </summary>
	internal class FormulaColumn : ValueExpressionBase {
		private ExpressionList<Expression> operands;
		private FunctionInvoker invoker;
		/// <summary>
		/// Holds the most recent value returned by Aggregate or GetResult.
		/// </summary>
		private DynamicValue lastValue;
		/// <summary>
		/// Stays null until Prepare runs. Until then, BuildColumnInfo falls back to name and alias
		/// only, and results are tagged with data type -99.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo columnInfo;
		internal FormulaColumn(EvdeFen.Sql.SqlFormulaColumn column, string name, ColumnSource source, EvdeFen.Sql.IFunction function) : base(name, source) {
			invoker = StringUtil.n(name, "CAST") ? new CastFunctionInvoker(function) : new FunctionInvoker(function);
			AddReference(column);
		}
		protected EvdeFen.Sql.ColumnInfo CreateColumnInfo() {
			int dataType = invoker.GetReturnType(GetOperands());
			EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.ColumnInfo(GetName(), this.GetAlias(), dataType, SchemaHelper2.GetDefaultLength(dataType));
			return info;
		}
		protected override EvdeFen.Sql.ColumnInfo BuildColumnInfo() {
			EvdeFen.Sql.ColumnInfo info = columnInfo != null ? columnInfo : new EvdeFen.Sql.ColumnInfo(GetName(), this.GetAlias());
			return info;
		}
		/// <summary>
		/// A null old operand means append. Otherwise only the first operand that is the same
		/// instance is replaced, and no match leaves the list unchanged.
		/// </summary>
		public override void ReplaceOperand(Expression oldOperand, Expression newOperand) {
			ExpressionList<Expression> list = GetOperands();
			if (oldOperand == null) {
				list.Add(newOperand);
				return;
			}
			for (int index = 0; index < list.GetCount(); index++) {
				Expression current = list.GetAt(index);
				if (current == oldOperand) {
					list.SetAt(index, newOperand);
					break;
				}
			}
		}
		public override ExpressionList<Expression> GetOperands() {
			if (operands == null) {
				operands = new ExpressionList<Expression>();
			}
			return operands;
		}
		/// <summary>
		/// True only when every operand reports HasAggregate, and also true for an empty operand
		/// list.
		/// </summary>
		public override bool HasAggregate() {
			using (ItemEnumerator<Expression> cursor = GetOperands().GetCursor()) {
				while (cursor.MoveNext()) {
					ColumnSource operand = cursor.Current;
					if (!operand.HasAggregate()) {
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Operands are prepared before CreateColumnInfo, because the invoker derives the return
		/// type from them.
		/// </summary>
		public override void Prepare(IBindingSource source) {
			using (ItemEnumerator<Expression> cursor = GetOperands().GetCursor()) {
				while (cursor.MoveNext()) {
					cursor.Current.Prepare(source);
				}
			}
			columnInfo = CreateColumnInfo();
		}
		public override DynamicValue Aggregate(DataRow2 row) {
			ExpressionList<object> arguments = new ExpressionList<object>();
			using (ItemEnumerator<Expression> cursor = GetOperands().GetCursor()) {
				while (cursor.MoveNext()) {
					// DateTime values are wrapped in DateValue before the call; here the operand's
					// result is used without a null check.
					object value = cursor.Current.Aggregate(row).GetValue();
					if (value != null && value is System.DateTime) {
						value = new DateValue((System.DateTime)value);
					}
					arguments.Add(value);
				}
			}
			lastValue = new ValueWrapper(invoker.Invoke(arguments.ToTypedArray(typeof(object))), columnInfo == null ? -99 : columnInfo.GetDataType());
			return lastValue;
		}
		public override DynamicValue GetResult(DataRow2 row) {
			ExpressionList<object> arguments = new ExpressionList<object>();
			using (ItemEnumerator<Expression> cursor = GetOperands().GetCursor()) {
				while (cursor.MoveNext()) {
					// A null operand result becomes a null argument, so later arguments keep their
					// positions.
					DynamicValue result = cursor.Current.GetResult(row);
					if (result != null) {
						object value = result.GetValue();
						if (value != null && value is System.DateTime) {
							value = new DateValue((System.DateTime)value);
						}
						arguments.Add(value);
					} else {
						arguments.Add(null);
					}
				}
			}
			lastValue = new ValueWrapper(invoker.Invoke(arguments.ToTypedArray(typeof(object))), columnInfo == null ? -99 : columnInfo.GetDataType());
			return lastValue;
		}
	}

	internal class FunctionInvoker {
		private EvdeFen.Sql.IFunction function;
		public FunctionInvoker(EvdeFen.Sql.IFunction function) {
			this.function = function;
		}
		public object Invoke(object[] arguments) {
			object result = this.function.Evaluate(arguments);
			return result;
		}
		public virtual int GetReturnType(ExpressionList<Expression> operands) {
			int dataType = this.function.GetReturnDataType();
			return dataType;
		}
	}

	/// <summary>
	/// Always evaluates with a new CastFunction, whatever function is passed in.
	/// </summary>
	internal sealed class CastFunctionInvoker : FunctionInvoker {
		public CastFunctionInvoker(EvdeFen.Sql.IFunction function) : base(new CastFunction()) {
		}
		private int ParseTypeName(string typeName) {
			int dataType = CastFunction.Invoke(typeName);
			return dataType;
		}
		/// <summary>
		/// Needs at least two operands. The second must be a BaseQueryNode reporting HasAggregate
		/// whose value expression can be evaluated. That value is read as a string and mapped by
		/// CastFunction.Invoke to a data type; in every other case the result is -1.
		/// </summary>
		public override int GetReturnType(ExpressionList<Expression> operands) {
			ColumnSource target = operands.GetAt(1);
			if (target.HasAggregate() && (target is BaseQueryNode)) {
				EvdeFen.Sql.SqlExpression expression = ((BaseQueryNode)target).GetValueExpr();
				if (expression.IsEvaluatable()) {
					int dataType = this.ParseTypeName(expression.Evaluate().GetValueAsString("varchar"));
					return dataType;
				}
			}
			return -1;
		}
	}

	/// <summary>
	/// SQL condition text paired with a known truth value, or none when the value is unknown.
	/// </summary>
	internal class TriStateCondition {
		private string text;
		private System.Nullable<bool> value;
		public TriStateCondition(string text) : this(text, default(System.Nullable<bool>)) {
		}
		public TriStateCondition(string text, System.Nullable<bool> value) {
			this.text = text;
			this.value = value;
		}
		public string GetText() {
			string result = text;
			return result;
		}
		/// <summary>
		/// For AND, AlwaysTrue is the identity and AlwaysFalse wins; OR mirrors this. When both
		/// sides have text, the result is "(a AND b)" with no known value; for example x=1 OR y=2
		/// gives "(x=1 OR y=2)". Otherwise the result is Unknown.
		/// </summary>
		public TriStateCondition Combine(TriStateCondition other, EvdeFen.Sql.SqlLogicalOperator op) {
			if (op == EvdeFen.Sql.SqlLogicalOperator.And) {
				if (Equals(AlwaysTrue)) {
					return other;
				}
				if (other.Equals(AlwaysTrue)) {
					return this;
				}
				if (Equals(AlwaysFalse) || other.Equals(AlwaysFalse)) {
					return AlwaysFalse;
				}
			} else {
				if (Equals(AlwaysFalse)) {
					return other;
				}
				if (other.Equals(AlwaysFalse)) {
					return this;
				}
				if (Equals(AlwaysTrue) || other.Equals(AlwaysTrue)) {
					return AlwaysTrue;
				}
			}
			if (text != null && other.text != null) {
				string keyword = op == EvdeFen.Sql.SqlLogicalOperator.Or ? "OR" : "AND";
				string[] parts = new string[7];
				parts[0] = "(";
				parts[1] = text;
				parts[2] = " ";
				parts[3] = keyword;
				parts[4] = " ";
				parts[5] = other.text;
				parts[6] = ")";
				return new TriStateCondition(string.Concat(parts));
			}
			return Unknown;
		}
		public TriStateCondition Negate() {
			// Known values flip and keep the wrapped text. A condition without a value or text
			// becomes Unknown.
			string negated = text != null ? "NOT (" + text + ")" : null;
			if (Equals(AlwaysTrue)) {
				return negated == null ? AlwaysFalse : new TriStateCondition(negated, new System.Nullable<bool>(false));
			}
			if (Equals(AlwaysFalse)) {
				return negated == null ? AlwaysTrue : new TriStateCondition(negated, new System.Nullable<bool>(true));
			}
			return text != null ? new TriStateCondition(negated) : Unknown;
		}
		/// <summary>
		/// Compares only the truth value and ignores the text. Any textual condition without a
		/// value therefore equals Unknown, and one carrying true equals AlwaysTrue, which AND then
		/// treats as the identity.
		/// </summary>
		public override bool Equals(object other) {
			return (other is TriStateCondition) && value.GetValueOrDefault() == ((TriStateCondition)other).value.GetValueOrDefault() && value.HasValue == ((TriStateCondition)other).value.HasValue;
		}
		/// <summary>
		/// The shared constants carry no text, so Combine and Negate return them directly when no
		/// SQL can be written.
		/// </summary>
		public static TriStateCondition AlwaysTrue = new TriStateCondition((string)null, new System.Nullable<bool>(true));
		public static TriStateCondition AlwaysFalse = new TriStateCondition((string)null, new System.Nullable<bool>(false));
		public static TriStateCondition Unknown = new TriStateCondition((string)null, default(System.Nullable<bool>));
	}
}
