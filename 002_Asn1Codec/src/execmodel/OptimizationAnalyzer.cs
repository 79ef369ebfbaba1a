/*
 * Plans how a query over one or more source tables can be narrowed before local evaluation.
 * ActivateJoinExecutionOptimization walks the WHERE criteria once and records in an
 * OptimizationStack, for each table and key column, the operators from earlier tables that bound
 * that column. GetCalcOptimizationExecutors later reads these back with positions shifted by a
 * source offset. GetPushedClauses separately turns pushable criteria, one ORDER BY and paging into
 * clause text. While checking pushability it records query parameters per table alias, so
 * GetParameters and IsPushedMetaDataQuerying give meaningful answers only after it has run. limit
 * and offset are shared state that the push pass may cancel.
 */
using System;
using EvdeFen.Sql;
using System.Collections;
using System.Text;
using MelmeTro;
using Asn1Codec;

namespace execmodel {
  public class OptimizationAnalyzer {

    /// <summary>
    /// A negative limit or offset adds no paging clause. A null pushOptimizationContext keeps
    /// PushMetaData's accept flag false, so ORDER BY and paging are never pushed.
    /// </summary>
    public OptimizationAnalyzer(int limit, int offset, PushOptimizationContext pushOptimizationContext) {
      this.optimizationStack = new OptimizationStack();
      this.optimized = false;

      this.pushedMetaDataQueryingInfo = new TypedHashtable<SqlTable, PushedCriteria>();
      this.parameters = new TypedHashtable<string, QueryParameterCollection>();

      this.limit = limit;
      this.offset = offset;
      this.pushOptimizationContext = pushOptimizationContext;
    }

    /// <summary>
    /// Criteria are examined in list order, and GROUP BY, ORDER BY and HAVING operators are
    /// skipped.
    /// </summary>
    public void ActivateJoinExecutionOptimization(TypedList<IOperator> targetOperators, TypedList<SqlTable> sources) {

      if (this.optimized) return;

      using (TypedEnumerator<IOperator> enu = targetOperators.GetTypedEnumerator()) {
        while (enu.MoveNext()) {
          IOperator targetOperator = enu.Current;

          if (targetOperator.IsGroupBy()
            || targetOperator.IsOrderBy())
            continue;

          if (targetOperator.IsCriteria()
            && !targetOperator.IsHavingCriteria()) { // Having 절의 검색 조건은 최적화 대상이 아니다.

            // FindParentCriteria returns false only for a target that is neither a
            // CriteriaExecutor nor a ConditionExecutor. Clearing then also drops the scope lists
            // recorded for earlier criteria, and the remaining criteria are not examined.
            if (!this.FindParentCriteria(targetOperator, sources, false)) {
              this.optimizationStack.Clear();
              break;
            }
          }
        } // while
      }

      // This is set even after a clear, so later calls return at once and never retry.
      this.optimized = true;
    }

    /// <summary>
    /// The targets argument is not read. The result is the stored scope lists for sourceTable, with
    /// key columns shifted by sourceOffset, or null when there are none.
    /// </summary>
    public DefaultSortedMap<IPlugOperand, ScopeList> GetCalcOptimizationExecutors(TypedList<IOperator> targets, SqlTable sourceTable, int sourceOffset) {

      return optimizationStack.GetScopeEvaluators(sourceTable, sourceOffset);
    }

    /// <summary>
    /// Example with one source under a Partial context: a chunk c, a rendered " ORDER BY x", limit
    /// 10 and offset 0 give "WHERE c ORDER BY x LIMIT 10 OFFSET 0". sources must not be empty,
    /// because Get(0) is read below. targets may lose ORDER BY operators that were pushed.
    /// </summary>
    public string GetPushedClauses(TypedList<IOperator> targets, TypedList<SqlTable> sources) {

      TypedHashtable<SqlTable, string> noneCriteriaQueryInfo = new TypedHashtable<SqlTable, string>();

      ConnectionObserver.ResetTable<Hashtable>(this.pushedMetaDataQueryingInfo, 887, 811);
      // PushMetaData fills both maps and may reset limit and offset, so it must run before they
      // are read below.
      PushMetaData(targets, sources, this.pushedMetaDataQueryingInfo, noneCriteriaQueryInfo);

      StringBuilder sbQuery = new StringBuilder();

      using (TypedEnumerator<SqlTable> enu = sources.GetTypedEnumerator()) {
        while (enu.MoveNext()) {
          SqlTable table = enu.Current;
          PushedCriteria criteria = this.pushedMetaDataQueryingInfo.ContainsKey(table) ? this.pushedMetaDataQueryingInfo.Get2(table) : null;

          string clause = (criteria != null && criteria.Chunk() != null)
            ? criteria.Chunk() : "";

          // Tables with no entry or a null chunk add nothing. The first nonempty chunk is prefixed
          // with WHERE and each later one with AND.
          if (clause.Length > 0) {
            sbQuery.Append((sbQuery.Length == 0) ? "WHERE " : " AND ");
          }

          sbQuery.Append(clause);
        }
      }

      // Only the first source's ORDER BY text is used. PushMetaData records one only when there is
      // exactly one source.
      SqlTable firstSource = sources.Get(0);
      string firstTableClause = noneCriteriaQueryInfo.ContainsKey(firstSource)
        ? noneCriteriaQueryInfo.Get2(firstSource) : "";

      if (firstTableClause.Length > 0) {
        sbQuery.Append(firstTableClause);
      }

      // These still hold the constructor values only when PushMetaData kept accept true; otherwise
      // both are -1 and are omitted.
      if (limit >= 0) {
        sbQuery.Append(" LIMIT ").Append(limit);
      }

      if (offset >= 0) {
        sbQuery.Append(" OFFSET ").Append(offset);
      }

      return sbQuery.ToString();
    }

    public QueryParameterCollection GetParameters(SqlTable sourceTable) {
      // Keys are built with the same NormalizeName call on the alias as in IsValueRight, so the
      // lookups match.
      string key = (string)unauth_rst.NormalizeName<string>(sourceTable.GetAlias(), 775, 849);
      // The result is null when IsValueRight recorded no parameter for this alias.
      return (this.parameters.ContainsKey(key)?this.parameters.Get2(key):null);
    }

    /// <summary>
    /// This is true only when the table's combined pushed criteria equal
    /// PushedCriteria.AlwaysFalse.
    /// </summary>
    public bool IsPushedMetaDataQuerying(SqlTable table) {

      object obj = this.pushedMetaDataQueryingInfo.ContainsKey(table) ? this.pushedMetaDataQueryingInfo.Get2(table) : null;
      return (obj is PushedCriteria) && ((PushedCriteria)obj).Equals(PushedCriteria.AlwaysFalse);
    }

    private bool IsEqualsComparisonType(ComparisonType ctype) {
      return (ctype == ComparisonType.EQUAL);
    }

    private bool IsAndLogicalOperator(SqlLogicalOperator logicaloperator) {
      return (logicaloperator == SqlLogicalOperator.And);
    }

    private void PushMetaData(TypedList<IOperator> targets, TypedList<SqlTable> sources, TypedHashtable<SqlTable, PushedCriteria> whereClause, TypedHashtable<SqlTable, string> noneCriteriaQueryInfo) {
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      // accept starts true only for a single source under a Partial result context.
      bool firstTable = (pushOptimizationContext != null && pushOptimizationContext.GetOpsResultInfo() == ResultInfo.Partial) && (sources.GetCount() == 1);
      bool accept = firstTable;

      for (int i = 0; i < targets.GetCount(); i++) {
        IOperator target = targets.Get(i);


        // Any aggregate, GROUP BY, join or HAVING operator turns accept false. After the loop that
        // resets limit and offset to -1.
        if (target.IsAggregatable() || target.IsGroupBy() || target.IsJoinCriteria() || target.IsHavingCriteria()) {
          accept = false;
          continue;
        }

        // With one source the loop body runs once, for that table. A rendered ORDER BY is removed
        // from the caller's targets list, and i is decremented so the next operator is not
        // skipped.
        if (firstTable && (pushOptimizationContext != null && pushOptimizationContext.GetOpsResultInfo() == ResultInfo.Partial) && target.IsOrderBy()) {
          using (TypedEnumerator<SqlTable> enu = sources.GetTypedEnumerator()) {
            while (enu.MoveNext()) {
              SqlTable table = enu.Current;
              object resultStr = CreateNoneCriteriaClause(target, table, builder);

              if (resultStr != null) {
                noneCriteriaQueryInfo.Put(table, (string)resultStr);
                targets.RemoveAt(i--);
              } else {
                accept = false;
              }

              break;
            }
          }

          continue;
        }

        if (!target.IsCriteria())
          continue;

        // Each criterion is tried against every source. A null result for one table only clears
        // accept and moves on to the next table.
        using (TypedEnumerator<SqlTable> enu = sources.GetTypedEnumerator()) {
          while (enu.MoveNext()) {
            SqlTable table = enu.Current;
            PushedCriteria obj = CreateWhereClauseFromOperator(target, table, builder);

            if (obj == null) {
              accept = false;
              continue;
            }

            // An Unknown result that carries a chunk is ANDed into the table's entry, and
            // AlwaysFalse replaces it. Any other result, such as AlwaysTrue, leaves the condition for local
            // evaluation and cancels paging.
            if (obj.Equals(PushedCriteria.Unknown)
              && obj.Chunk() != null) {
              // Several pushable criteria for one table are combined with And in target order,
              // into a single entry.
              whereClause.Put(table, whereClause.ContainsKey(table) ? whereClause.Get2(table).Combine(obj, SqlLogicalOperator.And) : obj);
            } else if (obj.Equals(PushedCriteria.AlwaysFalse)) {
              whereClause.Put(table, obj);
            } else {
              accept = false;
            }
          }
        }
      } // for

      if (!accept) {
        this.limit = -1;
        this.offset = -1;
      }

      return;
    }

    /// <summary>
    /// Example: specs x ascending and y descending give " ORDER BY x, y DESC", with each expression
    /// rendered by builder.BuildExpr. Returns null when the context does full handling, the target
    /// is not an OrderGroupOperator, the target fails IsValueRight for the table, or there are no
    /// specs.
    /// </summary>
    private string CreateNoneCriteriaClause(IOperator target, SqlTable source, SqlBuilder builder) {
      if (pushOptimizationContext.IsFullHandling()) return null;

      if (target is OrderGroupOperator) {
        if (this.IsValueRight(target, source, GetPushOptimizationNotSupportedList(PushOptimizationContext.OperationalRank.OrderBy))) {
          StringBuilder sb = new StringBuilder();
          SqlCollection<SqlOrderSpec> orderBy = ((OrderGroupOperator)target).GetOrderSpecs();

          if (orderBy != null && orderBy.Size() != 0) {
            sb.Append(" ORDER BY ");

            // first is false before the first spec and true after it, so commas go only between
            // specs.
            bool first = false;

            foreach (SqlOrderSpec spec in orderBy) {
              if (first) {
                sb.Append(", ");
              }

              sb.Append(builder.BuildExpr(spec.GetExpr()));

              if (spec.GetOrder().Equals(SortOrder.Desc)) {
                sb.Append(" DESC");
              }

              first = true;
            }

            return sb.ToString();
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Recursively maps a criteria tree to a PushedCriteria for one table. A comparison not
    /// pushable for this table becomes AlwaysTrue, which PushMetaData treats as not pushed. An
    /// AND/OR node combines both sides with its own logical operator, and NOT negates its first
    /// child. Any other operator, or a null from any branch, yields null.
    /// </summary>
    private PushedCriteria CreateWhereClauseFromOperator(IOperator target, SqlTable table, SqlBuilder builder) {
      PushedCriteria result = null;

      if (target is CriteriaExecutor) {
        // IsValueRight also records parameter values under this table's alias as it walks.
        if (this.IsValueRight(target, table, GetPushOptimizationNotSupportedList(PushOptimizationContext.OperationalRank.Where))) {
          result = ((CriteriaExecutor)target).CreatePushedCriteria(pushOptimizationContext);
        } else {
          result = PushedCriteria.AlwaysTrue;
        }
      } else if (target is ConditionExecutor) {
        ConditionExecutor executor = (ConditionExecutor)target;

        IProjectedSqlCollection left = executor.GetLeft();

        PushedCriteria leftResult = CreateWhereClauseFromOperator((IOperator)left, table, builder);

        if (leftResult == null) {
          return null;
        }

        IProjectedSqlCollection right = executor.GetRight();
        PushedCriteria rightResult = CreateWhereClauseFromOperator((IOperator)right, table, builder);

        if (rightResult == null) {
          return null;
        }

        result = leftResult.Combine(rightResult, executor.GetLogicalOperator());
      } else if (target is NotExecutor) {
        NotExecutor executor = (NotExecutor)target;

        object leftResult = CreateWhereClauseFromOperator((IOperator)executor.Children().Get(0), table, builder);

        if (!(leftResult is PushedCriteria)) {
          return null;
        }

        result = ((PushedCriteria)leftResult).Negate();
      } else {
        return null;
      }

      return result;
    }

    private TypedList<object> GetPushOptimizationNotSupportedList(PushOptimizationContext.OperationalRank rank) {
      // With no context the list is null, and that null is passed as is to
      // ContainsNonPushableSqlElement.
      return (pushOptimizationContext != null) ? pushOptimizationContext.GetNonSupportedList(rank) : null;
    }

    /// <summary>
    /// A node with a non-null Children list is judged only by the node's own check and its
    /// children. A leaf passes if it is a static value or a plug operand whose table alias equals
    /// criteriaLeftInfo's, ignoring case.
    /// </summary>
    private bool IsValueRight(IOperator target, SqlTable criteriaLeftInfo, TypedList<object> pushOptimizationNotSupportedList) {

      if (target.ContainsNonPushableSqlElement(pushOptimizationNotSupportedList)) {
        return false;
      }

      if (target.Children()!=null) {
        using (TypedEnumerator<IOperand> enu = target.Children().GetTypedEnumerator()) {
          while (enu.MoveNext()) {
            if (!this.IsValueRight((IOperator)enu.Current, criteriaLeftInfo, pushOptimizationNotSupportedList)) {
              return false;
            }
          }
        }
        return true;
      }

      // A parameter leaf is appended to the table's collection before the final test, so it is
      // recorded even if that test then fails.
      if (target is IPlugOperand && ((IPlugOperand)target).IsParameterValue()) {
        SqlValueExpression target2 = ((SqlValueExpression)((IPlugOperand)target).ValueExpression());

        QueryParameter queryParameter = new QueryParameter((target2).GetParameterName(), (target2).GetParameterDataType(), (target2).GetParameterValue());
        string key = (string)unauth_rst.NormalizeName<string>(criteriaLeftInfo.GetAlias(), 429, 507);

        QueryParameterCollection paramInfo;
        if (this.parameters.ContainsKey(key)) {
          paramInfo = this.parameters.Get2(key);
        } else {
          paramInfo = new QueryParameterCollection();
          this.parameters.Put(key, paramInfo);
        }

        paramInfo.Add(queryParameter);

      }

      return target.IsStaticValue()
         || (((target is IPlugOperand) &&
         Utilities.EqualsIgnoreCase__(((IPlugOperand)target).SourceTable().GetAlias(), criteriaLeftInfo.GetAlias()))
         );
    }

    /// <summary>
    /// onlyConditionClause becomes true under a non-equality comparison or below any non-AND node,
    /// and it makes the recorded ScopeList inactive. Each source is tried with only the sources
    /// before it as validSources. Example: sources [A, B] and B.x = A.y. For A nothing is recorded,
    /// because B.x belongs to no earlier source. For B, B.x becomes the key and A.y goes into its
    /// scope list.
    /// </summary>
    private bool FindParentCriteria(IOperator target, TypedList<SqlTable> sources, bool onlyConditionClause) {
      if (target is CriteriaExecutor) {
        onlyConditionClause = onlyConditionClause || !this.IsEqualsComparisonType(((CriteriaExecutor)target).GetComparisonType());

        TypedList<SqlTable> validSources = new TypedList<SqlTable>();

        using (TypedEnumerator<SqlTable> enu = sources.GetTypedEnumerator()) {
          while (enu.MoveNext()) {
            SqlTable table = enu.Current;
            this.FindParentCriteria(((CriteriaExecutor)target), table, validSources, onlyConditionClause);
            validSources.Add(table);
          }
        }

        return true;
      }

      if (target is ConditionExecutor) {

        onlyConditionClause = onlyConditionClause || !this.IsAndLogicalOperator(((ConditionExecutor)target).GetLogicalOperator());

        using (TypedEnumerator<IOperand> enu = target.Children().GetTypedEnumerator()) {
          while (enu.MoveNext()) {
            // Child results are ignored, so a nested operator of another kind is skipped rather
            // than clearing the stack.
            FindParentCriteria((IOperator)enu.Current, sources, onlyConditionClause);
          }
        }

        return true;
      }

      return false;

    }

    /// <summary>
    /// A child from pushTable becomes the key column; if there are several, the last one is kept.
    /// Every other child must pass IsValidCriteriaTarget, or nothing is recorded. The entry is
    /// stored with the criterion's IsJoinCriteria value as the onCriteria flag.
    /// </summary>
    private void FindParentCriteria(CriteriaExecutor target, SqlTable pushTable, TypedList<SqlTable> validSources, bool onlyConditionClause) {
      ScopeList scopeEvaluateOperators = new ScopeList(!onlyConditionClause);

      IPlugOperand valueOp = null;
      using (TypedEnumerator<IOperand> enu = target.Children().GetTypedEnumerator()) {
        while (enu.MoveNext()) {
          IOperand op = enu.Current;

          if (op is IPlugOperand) {

            if (Utilities.EqualsIgnoreCase__(((IPlugOperand)op).SourceTable().GetAlias(), pushTable.GetAlias())) {

              // 반복적 조회를 진행
              valueOp = (IPlugOperand)op;
              continue;
            }
          }

          if (!IsValidCriteriaTarget((IOperator)op, validSources))
            return;

          scopeEvaluateOperators.Add((IOperator)op);
        }
      }

      if (valueOp == null) {
        // 비교의 대상이 되는 키값이 없으면 - 현재 로직은 서로다른 SqlTable간의 컬럼을 비교하는 경우는 최적화를 할 수 없다
        return;
      }

      this.optimizationStack.PutScopeEvaluators(pushTable, valueOp, scopeEvaluateOperators, target.IsJoinCriteria());
    }

    /// <summary>
    /// A leaf passes if it is a static value or a SourceColumn from one of validSources, matched by
    /// alias ignoring case. Any other leaf fails. A non-leaf passes only if every child passes.
    /// </summary>
    private bool IsValidCriteriaTarget(IOperator target, TypedList<SqlTable> validSources) {
      TypedList<IOperand> children = target.Children();

      if (children == null || children.GetCount() == 0) {
        if (target.IsStaticValue()) {
          return true;
        }
        if (!(target is SourceColumn)) {
          return false;
        }

        object sourceTable = ((SourceColumn)target).SourceTable();

        using (TypedEnumerator<SqlTable> enu = validSources.GetTypedEnumerator()) {
          while (enu.MoveNext()) {
            SqlTable validTable = enu.Current;
            if (Utilities.EqualsIgnoreCase__(((SqlTable)sourceTable).GetAlias(), validTable.GetAlias())) {
              return true;
            }
          }
        }
        return false;
      }

      using (TypedEnumerator<IOperand> enu = children.GetTypedEnumerator()) {
        while (enu.MoveNext()) {
          if (!IsValidCriteriaTarget((IOperator)enu.Current, validSources)) {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Maps table to key column to scope lists. It is filled by ActivateJoinExecutionOptimization
    /// and read by GetCalcOptimizationExecutors.
    /// </summary>
    private IOptimizationStack optimizationStack;

    /// <summary>
    /// -1 means no LIMIT is appended. PushMetaData sets it to -1 when pushing is not accepted.
    /// </summary>
    private int limit;

    private int offset;

    private PushOptimizationContext pushOptimizationContext;

    /// <summary>
    /// Holds the combined pushed criteria per table, filled during GetPushedClauses.
    /// </summary>
    private TypedHashtable<SqlTable, PushedCriteria> pushedMetaDataQueryingInfo;

    /// <summary>
    /// Keyed by the table alias after NormalizeName, not by SqlTable.
    /// </summary>
    private TypedHashtable<string, QueryParameterCollection> parameters;

    /// <summary>
    /// Guards ActivateJoinExecutionOptimization so its body runs at most once.
    /// </summary>
    private bool optimized = false;
  }
}
