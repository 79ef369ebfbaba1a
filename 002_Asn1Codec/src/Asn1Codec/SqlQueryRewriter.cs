/*
 * Rewrites parsed SELECT statements by reshaping their FROM join trees: RIGHT joins are turned
 * into LEFT joins by swapping sides, nested join tables are flattened into linear chains, and
 * all-INNER join chains are merged under a wrapper table whose alias is used to rebind unqualified
 * columns. Each statement-level method returns its input unchanged when it is not a
 * SqlSelectStatement or when nothing was rewritten. Otherwise it builds a new SqlSelectStatement
 * from the original's parts and copies the WITH clause across. ExtractJoinCriteria and the merge
 * step pass conditions through one-element arrays, so callees can replace the caller's condition
 * in place.
 */
using EvdeFen.Sql;
using MelmeTro;
using System.Windows.Forms;
using System.Security;
using System.Security.Cryptography;
using System.Net.Mail;

namespace Asn1Codec { 
  public sealed partial class SqlQueryRewriter {
    
    /// <summary>
    /// Pulls one criteria leaf that IsConditionSafeForTables accepts for left/right out of the tree
    /// in conditions[0]. It returns that leaf and leaves the remaining tree in conditions[0], or
    /// null if the leaf was the whole tree. When nothing qualifies it returns null with
    /// conditions[0] unchanged. A root that is neither an AND condition nor a criteria leaf (for
    /// example an OR) is never split.
    /// </summary>
    static SqlCriteria ExtractJoinCriteria(SqlConditionNode[] conditions, SqlTable left, SqlTable right) {
      SqlCriteria extracted = null;
      bool safe = false;
      SqlConditionNode original = conditions[0];
      if (original is SqlCondition) {
        SqlCondition condition = (SqlCondition)original;
        if (condition.GetLogicOp() == SqlLogicalOperator.And) {
          SqlExpression leftExpr = condition.GetLeft();
          SqlExpression rightExpr = condition.GetRight();
          // safe stays false when the left operand is not a condition node, so the right operand
          // is tried next.
          if (leftExpr is SqlConditionNode) safe = QueryJoinAnalyzer.IsConditionSafeForTables((SqlConditionNode)leftExpr, left, right);
          if (safe) {
            // The recursive call works on the same array slot. After it returns, the slot holds
            // whatever is left of the left operand. Example: for (X AND Y) where X is a safe leaf,
            // the recursion returns X and nulls the slot, and the slot then becomes just Y.
            conditions[0] = (SqlConditionNode)leftExpr;
            extracted = ExtractJoinCriteria(conditions, left, right);
            // The remaining part of the left operand is rejoined to the untouched right operand.
            // This keeps the original AND order.
            if (conditions[0] != null)
              conditions[0] = new SqlCondition(conditions[0], SqlLogicalOperator.And, rightExpr);
            else
              conditions[0] = (SqlConditionNode)rightExpr;
            return extracted;
          }
          // Mirror of the left-hand case: here the remainder of the right operand is rejoined
          // after the left operand.
          if (rightExpr is SqlConditionNode) safe = QueryJoinAnalyzer.IsConditionSafeForTables((SqlConditionNode)rightExpr, left, right);
          if (safe) {
            conditions[0] = (SqlConditionNode)rightExpr;
            extracted = ExtractJoinCriteria(conditions, left, right);
            if (conditions[0] != null)
              conditions[0] = new SqlCondition(leftExpr, SqlLogicalOperator.And, conditions[0]);
            else
              conditions[0] = (SqlConditionNode)leftExpr;
            return extracted;
          }
          // Neither operand yielded anything, so the slot is restored to the original AND node.
          // The recursive calls may have overwritten it.
          conditions[0] = original;
        }
      } else if (original is SqlCriteria) {
        safe = QueryJoinAnalyzer.IsConditionSafeForTables((SqlCriteria)original, left, right);
        if (safe) {
          extracted = (SqlCriteria)original;
          // A nulled slot tells the caller that the whole subtree was consumed. The AND branches
          // above use this to keep only the other operand.
          conditions[0] = null;
        }
      }
      return extracted;
    }
    /// <summary>
    /// Only rewrites when every join is INNER and QueryJoinAnalyzer does not judge the chain
    /// simple. A null join collection counts as all INNER.
    /// </summary>
    static SqlQueryStatement WrapInnerJoinSelect(SqlQueryStatement statement) {
      if (!(statement is SqlSelectStatement)) return statement;
      
      SqlSelectStatement select = (SqlSelectStatement)statement;
      SqlCollection<SqlColumn> columns = select.GetColumns();
      SqlExpression having = select.GetHavingClause();
      SqlConditionNode criteria = select.GetCriteria();
      SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
      SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
      SqlTable table = select.GetTable();
      SqlCollection<SqlValueExpression> parameters = select.GetParameterList();
      bool fromLast = select.GetFromLast();
      SqlExpression limit = select.GetLimitExpr();
      SqlExpression offset = select.GetOffsetExpr();
      SqlCollection<SqlJoin> joins = select.GetJoins();
      bool allInner = true;
      if (joins != null) {
        foreach (SqlJoin join in joins) {
          if (JoinType.INNER == join.GetJoinType()) continue;
          allInner = false;
          break;
        }
      }
      
      if (!allInner) return statement;
      if (QueryJoinAnalyzer.IsJoinChainSimple(table.GetJoin())) return statement;
      
      // One-element arrays let MergeTableJoins replace both the FROM table and the WHERE criteria.
      // tables[0] and conditions[0] are read back below.
      SqlTable[] tables = new SqlTable[1] { table };
      SqlConditionNode[] conditions = new SqlConditionNode[1] { criteria };
      MergeTableJoins(tables, conditions);
      
      // The wrapper carries only the original table's alias. Column references in the select list,
      // ORDER BY, GROUP BY, HAVING and WHERE are rebound against it.
      SqlTable wrapper = new SqlTable(table.GetAlias());
      SqlCollection<SqlTable> wrappers = new SqlCollection<SqlTable>();
      wrappers.Add(wrapper);
      RebindColumns(wrappers, columns);
      
      SqlCollection<SqlOrderSpec> newOrderBy = RewriteOrderBy(orderBy, wrappers);
      SqlCollection<SqlExpression> newGroupBy = RewriteGroupBy(groupBy, wrappers);
      var newHaving = RebindCondition(wrappers, (SqlConditionNode)having);
      var newCriteria = RebindCondition(wrappers, conditions[0]);
      
      // The new statement takes the merged table from tables[0] and the rebound criteria. All
      // other clauses and flags are carried over from the original.
      SqlSelectStatement result = new SqlSelectStatement(columns, newHaving, newCriteria, newOrderBy, newGroupBy, statement.GetEachGroupBy(), tables[0], parameters, fromLast, limit, offset, select.IsDistinct(), statement.GetDialectProcessor());
      result.SetWithClause(statement.GetWithClause());
      return result;
    }
    /// <summary>
    /// Each FROM table that contains a RIGHT join anywhere is flattened first and then swapped.
    /// SwapRightJoin only handles the outermost join of each nesting level, and flattening turns a
    /// join chain into such levels.
    /// </summary>
    static SqlQueryStatement ConvertRightJoins(SqlQueryStatement statement) {
      if (!(statement is SqlSelectStatement)) return statement;
      
      SqlSelectStatement select = (SqlSelectStatement)statement;
      SqlCollection<SqlColumn> columns = select.GetColumns();
      SqlExpression having = select.GetHavingClause();
      SqlConditionNode criteria = select.GetCriteria();
      SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
      SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
      SqlCollection<SqlValueExpression> parameters = select.GetParameterList();
      bool fromLast = select.GetFromLast();
      SqlExpression limit = select.GetLimitExpr();
      SqlExpression offset = select.GetOffsetExpr();
      SqlCollection<SqlTable> tables = select.GetTables();
      bool changed = false;
      for (int index = 0; index < tables.Size(); index++) {
        SqlTable table = tables.Get(index);
        if (!HasRightJoin(table))
          continue;

        changed = true;
        SqlTable flattened = FlattenJoinTable(table);
        SqlTable swapped = SwapRightJoin(flattened);
        // The rewritten table is written back into the same index of tables, and that collection
        // is then passed to the new statement.
        tables.Set(index, swapped);
      }
      
      if (!changed) return statement;
      
      SqlSelectStatement result = new SqlSelectStatement(columns, (SqlConditionNode)having, criteria, orderBy, groupBy, statement.GetEachGroupBy(), tables, parameters, fromLast, limit, offset, select.IsDistinct(), statement.GetDialectProcessor());
      result.SetWithClause(statement.GetWithClause());
      return result;
    }
    /// <summary>
    /// Normalizes each FROM table so that joins no longer sit inside nested join tables.
    /// </summary>
    static SqlQueryStatement FlattenNestedJoinTables(SqlQueryStatement statement) {
      if (!(statement is SqlSelectStatement)) return statement;
      
      SqlSelectStatement select = (SqlSelectStatement)statement;
      SqlCollection<SqlColumn> columns = select.GetColumns();
      SqlExpression having = select.GetHavingClause();
      SqlConditionNode criteria = select.GetCriteria();
      SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
      SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
      SqlCollection<SqlValueExpression> parameters = select.GetParameterList();
      bool fromLast = select.GetFromLast();
      SqlExpression limit = select.GetLimitExpr();
      SqlExpression offset = select.GetOffsetExpr();
      SqlCollection<SqlTable> tables = select.GetTables();
      bool changed = false;
      for (int index = 0; index < tables.Size(); index++) {
        SqlTable table = tables.Get(index);
        // A nested join table is flattened first, and table is updated so the chain check below
        // sees the flattened form.
        if (table.IsNestedJoinTable()) {
          SqlTable flattened = FlattenNestedJoin(table);
          tables.Set(index, flattened);
          changed = true;
          table = flattened;
        }
        if (QueryJoinAnalyzer.HasNestedJoinChain(table)) {
          bool canFlatten = QueryJoinAnalyzer.NeedsJoinFlattening(table);
          if (canFlatten) {
            SqlTable flattened = FlattenNestedJoin(table);
            tables.Set(index, flattened);
            changed = true;
          } else {
            // Chains that QueryJoinAnalyzer says cannot be flattened are handed to
            // ThrowNormalizationNotSupported with NestedJoinName.
            ThrowNormalizationNotSupported(NestedJoinName, statement);
          }
        }
      }
      
      if (!changed) return statement;
      
      SqlSelectStatement result = new SqlSelectStatement(columns, having as SqlConditionNode, criteria, orderBy, groupBy, statement.GetEachGroupBy(), tables, parameters, fromLast, limit, offset, select.IsDistinct(), statement.GetDialectProcessor());
      result.SetWithClause(statement.GetWithClause());
      return result;
    }
    /// <summary>
    /// Rebuilds a join chain left-deep. For A j1 B j2 C, the first pass gives A j1 B. The second
    /// pass wraps that in a nested join table and joins C with j2, giving (A j1 B) j2 C. A null
    /// table, or a table without a join, is returned as the same instance.
    /// </summary>
    static SqlTable FlattenJoinTable(SqlTable table) {
      if (table == null || table.GetJoin() == null) return table;
      
      SqlTable result;
      if (table.IsNestedJoinTable())
        result = table.GetNestedJoin();
      else if (table.IsNestedQueryTable())
        result = new SqlTable(table.GetQuery(), table.GetAlias());
      else
        result = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias());
      
      SqlJoin join = table.GetJoin();
      do {
        SqlTable joined = join.GetTable();
        // The joined table is copied with a null join so its own chain is not carried along twice.
        // The chain is walked separately through joined.GetJoin().
        SqlTable detached = new SqlTable(joined.GetCatalog(), joined.GetSchema(), joined.GetName(), joined.GetAlias(), (SqlJoin)null, joined.GetNestedJoin(), joined.GetQuery(), joined.GetTableValueFunction());
        // Once result already has a join, it is wrapped as a nested join table, so the next join
        // is attached one level higher.
        if (result.HasJoin())
          result = new SqlTable((string)null, result);
        
        result = AppendJoin(result, detached, join.GetJoinType(), join.GetCondition());
        join = joined.GetJoin();
      } while (join != null);
      
      return result;
    }
    /// <summary>
    /// Recurses through nested join tables to the innermost base table. That table is copied
    /// without join or nested join, and joins are then re-attached with AppendJoin.
    /// </summary>
    static SqlTable FlattenNestedJoin(SqlTable table) {
      SqlTable result;
      if (table.IsNestedJoinTable()) {
        result = FlattenNestedJoin(table.GetNestedJoin());
      } else {
        result = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), (SqlJoin)null, (SqlTable)null, table.GetQuery(), table.GetTableValueFunction());
      }
      
      // When flattening is needed, the top join and the joins IntParser.T adds are attached one
      // after another. Each joined table is first unwrapped to its innermost non-nested table and
      // detached from its own join.
      if (QueryJoinAnalyzer.NeedsJoinFlattening(table)) {
        SqlCollection<SqlJoin> joins = new SqlCollection<SqlJoin>();
        if (table.HasJoin()) {
          joins.Add(table.GetJoin());
          IntParser.T(joins, table.GetJoin().GetTable());
        }
        
        for (int index = 0; index < joins.Size(); index++) {
          SqlJoin join = joins.Get(index);
          SqlTable joined = join.GetTable();
          while (joined.IsNestedJoinTable())
            joined = joined.GetNestedJoin();
          
          SqlTable detached = new SqlTable(joined.GetCatalog(), joined.GetSchema(), joined.GetName(), joined.GetAlias(), (SqlJoin)null, (SqlTable)null, joined.GetQuery(), joined.GetTableValueFunction());
          result = AppendJoin(result, detached, join.GetJoinType(), join.GetCondition());
        }
      } else {
        // Otherwise only the top-level join is re-attached. Its joined table keeps whatever chain
        // it already has.
        SqlJoin join = table.GetJoin();
        if (join != null)
          result = AppendJoin(result, join.GetTable(), join.GetJoinType(), join.GetCondition());
      }
      return result;
    }
    /// <summary>
    /// Turns A RIGHT JOIN B ON c into B LEFT JOIN A ON c, keeping the each and outer flags. Nested
    /// join tables are processed recursively before their own outer join.
    /// </summary>
    static SqlTable SwapRightJoin(SqlTable table) {
      if (table == null || !(table.HasJoin() || table.IsNestedJoinTable())) return table;
      
      if (table.IsNestedJoinTable()) {
        SqlTable nested = table.GetNestedJoin();
        SqlTable swappedNested = SwapRightJoin(nested);
        // The table is rebuilt only when the recursion returned a different instance. Otherwise
        // the original object is kept.
        if ((object)nested != (object)swappedNested)
          table = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), table.GetJoin(), swappedNested, table.GetQuery(), table.GetTableValueFunction());
      }
      
      if (table.GetJoin() != null) {
        SqlJoin join = table.GetJoin();
        if (JoinType.RIGHT == join.GetJoinType()) {
          SqlTable right = join.GetTable();
          if (right.IsNestedJoinTable())
            right = SwapRightJoin(right);
          
          SqlTable left;
          // The former left side is rebuilt according to its kind: a nested join wrapper with no
          // alias, a nested query with name and alias, a table-valued function, or a plain table
          // without its join.
          if (table.IsNestedJoinTable()) {
            left = new SqlTable((string)null, table.GetNestedJoin());
          } else if (table.IsNestedQueryTable()) {
            left = new SqlTable(table.GetQuery(), table.GetName(), table.GetAlias());
          } else if (table.IsFunctionValueTable()) {
            left = new SqlTable(table.GetTableValueFunction());
          } else {
            left = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), (SqlJoin)null, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
          }
          
          SqlJoin leftJoin = new SqlJoin(JoinType.LEFT, left, join.GetCondition(), join.IsEach(), join.HasOuter());
          // The former right table becomes the top table and carries the new LEFT join. Its
          // catalog, schema, name, alias, nested join, query and function are copied.
          table = new SqlTable(right.GetCatalog(), right.GetSchema(), right.GetName(), right.GetAlias(), leftJoin, right.GetNestedJoin(), right.GetQuery(), right.GetTableValueFunction());
        }
      }
      
      return table;
    }
    /// <summary>
    /// Searches the nested join first, then the join chain, recursively. It stops at the first
    /// RIGHT join found. A null table, or a table with neither a join nor a nested join, yields false.
    /// </summary>
    static bool HasRightJoin(SqlTable table) {
      bool found = false;
      if (table != null && (table.HasJoin() || table.IsNestedJoinTable())) {
        if (table.IsNestedJoinTable())
          found = HasRightJoin(table.GetNestedJoin());
        
        if (!found && table.HasJoin()) {
          SqlJoin join = table.GetJoin();
          if (JoinType.RIGHT == join.GetJoinType())
            found = true;
          else
            found = HasRightJoin(join.GetTable());
        }
      }
      
      return found;
    }
    /// <summary>
    /// A join without a condition is returned as the same instance. Otherwise a new join with the
    /// rebound condition is created, and type, table and flags are kept.
    /// </summary>
    static SqlJoin RewriteJoinCondition(SqlJoin join, SqlCollection<SqlTable> tables) {
      SqlJoin result = join;
      
      if (join.GetCondition() != null) {
        var condition = RebindCondition(tables, join.GetCondition());
        result = new SqlJoin(join.GetJoinType(), join.GetTable(), condition, join.IsEach(), join.HasOuter());
      }
      
      return result;
    }
    /// <summary>
    /// Only unqualified columns, those with a null table, are rebound against tables. Qualified
    /// columns and other expressions are reused as they are. A new collection is always returned in
    /// the original order, and orderBy must be non-null for the foreach.
    /// </summary>
    static SqlCollection<SqlOrderSpec> RewriteOrderBy(SqlCollection<SqlOrderSpec> orderBy, SqlCollection<SqlTable> tables) {
      SqlCollection<SqlOrderSpec> result = new SqlCollection<SqlOrderSpec>();
      foreach (SqlOrderSpec spec in orderBy) {
        if (spec.GetExpr() is SqlColumn) {
          SqlColumn column = (SqlColumn)spec.GetExpr();
          if (null == column.GetTable()) {
            column = (SqlColumn)RebindColumn(tables, column);
            // The order direction and the nulls-first and nulls flags are copied so that only the
            // column changes.
            result.Add(new SqlOrderSpec(column, spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls()));
          } else {
            result.Add(spec);
          }
        } else {
          result.Add(spec);
        }
      }
      
      return result;
    }
    /// <summary>
    /// Same rule as RewriteOrderBy: unqualified columns are rebound, everything else is kept, and
    /// the order is preserved in a new collection.
    /// </summary>
    static SqlCollection<SqlExpression> RewriteGroupBy(SqlCollection<SqlExpression> groupBy, SqlCollection<SqlTable> tables) {
      SqlCollection<SqlExpression> result = new SqlCollection<SqlExpression>();
      foreach (SqlExpression expression in groupBy) {
        if (expression is SqlColumn) {
          SqlColumn column = (SqlColumn)expression;
          if (null == column.GetTable()) {
            result.Add((SqlExpression)RebindColumn(tables, column));
          } else {
            result.Add(expression);
          }
        } else {
          result.Add(expression);
        }
      }
      
      return result;
    }
  }
}
