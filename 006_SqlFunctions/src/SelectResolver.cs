/*
 * Resolves a parsed SELECT statement into a tree of query nodes and registers each column
 * reference in a case-insensitive map keyed by table and column. CollectTables runs the steps in a
 * fixed order: joins, select list, WHERE criteria, GROUP BY with ORDER BY, HAVING, then limit and
 * offset. Each step builds nodes through BuildExpression, collects their leaf columns with
 * ExpandNodeColumns and registers them through ExpandWildcardColumns. ApplyLevel then merges this
 * level's map into the map of the resolver returned by NU(), expanding "*" into this level's
 * columns. It checks the grouping rules over the columns grouped by table and hands that table map
 * and the orderingDetached flag to the binding source.
 */
namespace SqlFunctions {
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
/// <summary>
/// Holds per-level state in selectedColumns and orderingDetached, so one instance resolves one
/// statement; an EXISTS subquery gets its own instance.
/// </summary>
internal class SelectResolver : QueryNode<IDataConnection> {

  /// <summary>
  /// Passed on to the subquery nodes built here; the work copy made for EXISTS receives null.
  /// </summary>
  private DataAccessBase4 dataAccess = null;

  /// <summary>
  /// Case-insensitive map from keys of the form "x.y" (built by MakeKey) to the group of nodes that
  /// share that key, so several references to the same column end up in one NodeGroup.
  /// </summary>
  public sealed class ColumnNodeMap : ComparerStore<string, SelectResolver.ColumnNodeMap.NodeGroup> {

    /// <summary>
    /// Cache of the last GroupByTable result; RemoveNode sets it back to null so the next call
    /// regroups.
    /// </summary>
    private ComparerStore<string, NodeGroupSet> tableGroups = null;
    /// <summary>
    /// Never reset by Clear, because Clear comes from the base store and this field is private to
    /// the sealed class, so orders keep growing across clears.
    /// </summary>
    private int lastOrder = -1;
    /// <summary>
    /// The comparer makes "T.COL" and "t.col" land in the same group.
    /// </summary>
    public ColumnNodeMap() : base(new CaseInsensitiveComparer()) {
    }

    /// <summary>
    /// Criteria, GROUP BY and ORDER BY nodes (HasNoRows, IsComputed, IsSimple) are sorted after every selected column by getting
    /// Int32.MaxValue. A negative so draws a new order 10000 above the last one handed out: 9999,
    /// then 19999, and so on, leaving room for orders inserted between.
    /// </summary>
    private int GetSelectionOrder(int so, Expression node) {
      int rs;
      // A null node skips the Int32.MaxValue branch and is ordered by so alone.
      if ((node != null) && (node.HasNoRows()
        || node.IsComputed() || node.IsSimple()))
        rs = Int32.MaxValue;
      else {
        // A non-negative so is kept exactly as given, even when it lies below lastOrder;
        // MergeColumns relies on this to hand out consecutive orders from a star.
        if (so >= 0)
          rs = so;
        else {
          lastOrder += 10000;
          rs = lastOrder;
        }
      }
      return rs;
    }

    /// <summary>
    /// Collects every node registered under one key, in the order Attach was called.
    /// </summary>
    public sealed class NodeGroup {

      private ExpressionList<BaseQueryNode> nodes = new ExpressionList<BaseQueryNode>();

      public NodeGroup() {
      }

      // Adds column from column extension collection to list
      // in selection order
      public void Attach(int column, int selOrder, BaseQueryNode columnAlt) {
        // The stored node is the one returned by columnAlt.cG(column, this), not columnAlt itself;
        // when columnAlt has a parent, that parent gets the new node in its place, so the tree and
        // the group refer to the same object.
        Assertions.W(columnAlt != null);
        ColumnSource parent = columnAlt.GetSource();
        BaseQueryNode newColumn = columnAlt.cG(column, this);
        newColumn.rH(selOrder);
        if (parent != null)
          parent.ReplaceOperand(columnAlt, newColumn);
        nodes.Add(newColumn);
      }

      // Checks whether more than one column of the group is counted
      public bool HasMultipleVisible() {
        int sc = 0;
        foreach (BaseQueryNode c in nodes)
          if (!c.HasNoRows())
            sc++;
        return sc > 1;
      }

      public ExpressionList<BaseQueryNode> GetNodes() {
        return nodes;
      }

    }

    /// <summary>
    /// MergeColumns builds lookup keys inline with the same "table.column" layout, so a change to
    /// the format here must be made there too.
    /// </summary>
    private string MakeKey(string columnName, string columnExtKey) {
      return columnExtKey + '.' + columnName;
    }

    // Adds column to extension columns list
    public void AddNode(int si, int so, BaseQueryNode columnAlt) {
      NodeGroup list;
      string key = MakeKey(columnAlt.UG(), columnAlt.Us());
      if (ContainsKey(key))
        list = GetByKey(key);
      else {
        list = new NodeGroup();
        Replace(key, list);
      }
      list.Attach(si, GetSelectionOrder(so, columnAlt), columnAlt);
    }

    // Removes columns from kept columns list
    public void RemoveNode(BaseQueryNode columnAlt) {
      // The group is read from columnAlt.Nw() rather than looked up by key; the key is only used
      // to drop the group once it is empty.
      NodeGroup list = columnAlt.Nw();
      string key = MakeKey(columnAlt.UG(), columnAlt.Us());
      Assertions.Assert(list != null, "Associated node is not assigned");
      list.GetNodes().Remove(columnAlt);
      if (list.GetNodes().GetCount() == 0)
        Remove(key);
      tableGroups = null;
    }

    /// <summary>
    /// Regroups all nodes of every group by their table's full name, case-insensitively, into
    /// TableNodeList sets; the result is reused until RemoveNode clears the cache.
    /// </summary>
    public ComparerStore<string, NodeGroupSet> GroupByTable() {
      if (tableGroups != null)
        return tableGroups;

      ComparerStore<string, NodeGroupSet> rs = new ComparerStore<string, NodeGroupSet>(new CaseInsensitiveComparer());
      foreach (NodeGroup occur in Values)
        foreach (BaseQueryNode column in occur.GetNodes()) {
          string tName = column.GetTable().GetFullName();
          NodeGroupSet group;
          if (rs.ContainsKey(tName))
            group = rs.GetByKey(tName);
          else {
            group = new SelectResolver.TableNodeList();
            rs.Replace(tName, group);
          }
          group.Include(column);
        }
      tableGroups = rs;
      return rs;
    }

  }

  /// <summary>
  /// A plain node list with an order value that stays -1 until SetOrder is called; GroupByTable
  /// creates one per table.
  /// </summary>
  public sealed class TableNodeList : ExpressionList<BaseQueryNode>, NodeGroupSet {
      private int r = (-1);
      public TableNodeList() {
      }
      // selection order
      public int GetOrder() {
        return r;
      }

      public void SetOrder(int column) {
        r = column;
      }

      public ExpressionList<BaseQueryNode> AsList() {
        // Returns this same instance viewed as a list, so changes made through it affect the set
        // itself.
        return (ExpressionList<BaseQueryNode>)this;
      }

      public void Include(BaseQueryNode node) {
        Add(node);
      }
  }

  /// <summary>
  /// Filled by RegisterColumn during CollectTables, removed from by ProcessGrouping, cleared by
  /// ResetChildren and read by ApplyLevel.
  /// </summary>
  private ColumnNodeMap selectedColumns = new ColumnNodeMap();
  /// <summary>
  /// Set by ProcessGrouping when ORDER BY cannot be folded into GROUP BY, and then passed to
  /// SetTableMap in ApplyLevel.
  /// </summary>
  private bool orderingDetached = false;

  /// <summary>
  /// connector may be null, as in the work copy built for an EXISTS subquery; children are cleared
  /// before any resolution starts.
  /// </summary>
  internal SelectResolver(IDataConnection connection, DataAccessBase4 connector,
      SqlStatement select, QueryNode<IDataConnection> container)
      : base(connection, select, container) {
    ClearChildren();
    dataAccess = connector;
  }

  public static bool IsAggregateName(string i) {
    // Compared case-insensitively against the ten aggregate names, so "sum" and "SUM" both count.
    bool rs = StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.AvgName) || StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.CountName) ||
      StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.CountBigName) || StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.MinName) || StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.MaxName) ||
      StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.SumName) || StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.VarName) || StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.StdevName) ||
      StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.StdevpName) || StringHelpers.AreEqualIgnoreCase(i, AggregateFunction.VarpName);
    return rs;
  }

  public static void ThrowDuplicateColumn(string column, SqlTable table) {
    // The " for '<full name>'" part is appended only when a table is given and its full name is
    // not null.
    throw new Exception("Column '" + column + "' was specified multiple " +
      "times" + ((table == null) || (table.GetFullName() == null) ? ""
      : " for '" + table.GetFullName() + "'"));
  }

  private static void ThrowStarNotAllowed(BaseQueryNode c) {
    // Climbs from the node's source to the topmost source, whose name is put into the message.
    ColumnSource p = c == null ? null : c.GetSource();
    while (p != null && p.GetSource() != null)
      p = p.GetSource();
    throw new Exception("* cannot be put into clause " + p.GetName());
  }

  private static void ThrowUnknownColumn(BaseQueryNode c, Exception e) {
    // A null node is reported as ".." with no clause name; otherwise the topmost source of the
    // node is named, and e is kept as the inner exception.
    string colName = c == null ? ".." : c.GetName2();
    ColumnSource p = c == null ? null : c.GetSource();
    if (p != null) {
      while (p.GetSource() != null)
        p = p.GetSource();
      throw new Exception("Unknown column name '" + colName
        + "'in " + p.GetName(), e);
    }
    throw new Exception("Unknown column name '" + colName + "'", e);
  }

  private static void ThrowNotInGroupBy(string i, string c) {
    // i is the expression name and c the clause keyword, which CheckGrouped passes as "ORDER BY"
    // or "HAVING".
    throw new Exception(new TextBuilder().TO("Column or expression '").TO(i).TO("' is invalid " +
        "in the ").TO(c).TO("" +
        " clause because it is not contained in either an " +
        "aggregate function or the GROUP BY clause.").ToString());
  }

  private void MergeColumns(ColumnNodeMap first, ColumnNodeMap second, int selOrder) {
    // With no first map nothing happens, and the criteria nodes of second are not carried up
    // either.
    if (first == null)
      return;

    // The columns are copied first, since the map is changed below
    ExpressionList<BaseQueryNode> newSet = new ExpressionList<BaseQueryNode>();
    foreach (ColumnNodeMap.NodeGroup list in first.Values)
      foreach (BaseQueryNode column in list.GetNodes())
        newSet.Add(column);
      foreach (BaseQueryNode column in newSet) {

      string columnName = column.GetName2();
      // This key uses the table's GetName, while GroupByTable groups by the full name.
      string extColKey = column.GetTable().GetName();

      // '*': extend it to the inner columns
      if (columnName.Equals("*")) {
        // The star's order is read and the star removed once, before the inner columns take
        // consecutive orders from it.
        int selFrom = column.Uc();
        first.RemoveNode(column);
        // Each inner group adds at most one node, its first visible one, because of the break; a
        // group with only HasNoRows nodes adds nothing and does not advance selFrom. For example a
        // star with order 9999 over inner groups A and B gives them 9999 and 10000, unless a node
        // is computed or simple and so gets Int32.MaxValue.
        foreach (ColumnNodeMap.NodeGroup occur in second.Values) {
          // Two visible nodes in one inner group count as a duplicate, and the error names the
          // star and its table.
          if (occur.HasMultipleVisible())
            ThrowDuplicateColumn(column.GetName2(), column.GetTable());
          foreach (BaseQueryNode extColumn in occur.GetNodes()) {
            if (extColumn.HasNoRows())
              continue;
            first.AddNode(extColumn.NM(), selFrom++, extColumn);
            break;
          }
        }
      }
      else {
        String key = extColKey + '.' + columnName;
        // When the key is missing in second, the outer node is left unbound and no error is raised
        // here.
        if (second.ContainsKey(key)) {
          ColumnNodeMap.NodeGroup newColumn = second.GetByKey(key);
          if (newColumn.HasMultipleVisible())
            ThrowDuplicateColumn(column.GetName2(), column.GetTable());
          foreach (BaseQueryNode c in newColumn.GetNodes()) {
            if (c.HasNoRows())
              continue;
            // A named outer column is bound to every matching inner node that is no criteria
            // hold; duplicates were rejected just above.
            column.Uw(c);
          }
        }
      }
    }
    // Inner criteria nodes (HasNoRows) are always carried up into the enclosing map, with no
    // selection order of their own.
    foreach (ColumnNodeMap.NodeGroup list in second.Values)
      foreach (BaseQueryNode column in list.GetNodes()) {
        if (!column.HasNoRows())
          continue;
        // Passing -1 does not draw a new order here, because GetSelectionOrder gives HasNoRows
        // nodes Int32.MaxValue.
        first.AddNode(column.NM(), -1, column);
      }
  }

  private void RegisterColumn(BaseQueryNode column) {
    // Every registered node must already have its table; ExpandWildcardColumns sets it before
    // calling this.
    Assertions.W(column.GetTable() != null);
      selectedColumns.AddNode(CountDepth(), -1, column);
  }

  /// <summary>
  /// Settles the table of a node that has none and then registers it: with no tables the column is
  /// unknown; with several tables and UU() false, a "*" is copied once for each table of every join
  /// group and any other name is ambiguous; otherwise the first table is used.
  /// </summary>
  protected void ExpandWildcardColumns(BaseQueryNode column, ExpressionList<SqlTable> tmpTables) {
    Assertions.W(column != null);
    Assertions.W(column.HasExpression() || !StringHelpers.IsNullOrEmpty(column.GetName2()));
    SqlTable columnTable = column.GetTable();
    String columnName;
    if (columnTable == null) {
      columnName = column.GetName2();
      // ThrowUnknownColumn always throws, so the code below never runs with an empty table list.
      if (tmpTables.GetCount() == 0)
        ThrowUnknownColumn(column, null);
      if ((tmpTables.GetCount() > 1) && (!column.UU()))
        if (StringUtil.n(columnName, "*")) {
          foreach (SqlTable table in tmpTables) {
            ExpressionList<SqlTable> grp = SelectResolver.GetJoinedTables(table);
            foreach (SqlTable internalTable in grp) {
              // Each copy is bound to one table and registered on its own; the return skips
              // registering the original star node.
              BaseQueryNode allColNew = column.cG(column.NM(),
                column.Nw());
              allColNew.Ud(internalTable);
              RegisterColumn(allColNew);
            }
          }
          return;
        }
        else
          ThrowDuplicateColumn(columnName, null);
      else
        columnTable = tmpTables.GetAt(0);
      column.Ud(columnTable);
    }
    RegisterColumn(column);
  }

  /// <summary>
  /// Flattens a join chain depth first, so the last joined table comes first: for A JOIN B JOIN C
  /// the list is [C, B, A]. A nested join is descended in place of its table, while a table backed
  /// by a query is added as it is and not descended.
  /// </summary>
  private static void CollectJoinedTables(ExpressionList<SqlTable> rs, SqlTable table) {
    if (table.HasJoin())
      CollectJoinedTables(rs, table.GetJoin().GetTable());
    SqlTable nj = table.GetNestedJoin();
    SqlQueryStatement query = table.GetQuery();
    if ((nj == null) && (query == null))
      rs.Add(table);
    else {
      if (nj != null)
        table = nj;
      else if (query != null) {
        rs.Add(table);
        return;
      }
      CollectJoinedTables(rs, table);
    }
  }

  /// <summary>
  /// A table with no nested join yields a list holding only itself, even when it has a join of its
  /// own.
  /// </summary>
  public static ExpressionList<SqlTable> GetJoinedTables(SqlTable table) {
    ExpressionList<SqlTable> rs = new ExpressionList<SqlTable>();
    if (table.GetNestedJoin() != null)
      CollectJoinedTables(rs, table.GetNestedJoin());
    else
      rs.Add(table);
    return rs;
  }

  /// <summary>
  /// Chooses the node type: aggregate, DISTINCT, value function or other function for formula
  /// columns; then a column's expression, a plain column node, or an error for anything else.
  /// </summary>
  private Expression BuildColumn(SqlColumn column, ColumnSource outputDomObjOperation,
      bool isCritSel, ExpressionList<SqlTable> tables) {
    if (column is SqlFormulaColumn) {
      SqlFormulaColumn formula = (SqlFormulaColumn) column;

      Expression rs = null;
      string functionName = formula.GetColumnName();
      // A null name stays null and falls through to function resolution.
      if (functionName != null)
        functionName = functionName.ToUpper();
      bool isNewTableDef = false;
      if (IsAggregateName(functionName))
        rs = new AggregateColumn(formula, outputDomObjOperation);
      else if (StringHelpers.AreEqualIgnoreCase(functionName, "DISTINCT"))
        rs = new DistinctColumn(formula, outputDomObjOperation);
      else if (StringHelpers.AreEqualIgnoreCase(functionName, ValueFunctionNode.ValueOfFuncKey))
        rs = new ValueFunctionNode(functionName, outputDomObjOperation);
      else {
        IDataConnection cons = GetContext();
        IFunction functionRel = cons.ResolveFunction(functionName);
        Assertions.W(functionRel != null);
        if ((functionRel != null)
            && functionRel.IsEvaluatedOnServer()) {
          // For server-side functions the tables of the parameters
          // are collected; only one of them is allowed
          TypedHashtable<string, SqlTable> server = new
            TypedHashtable<string, SqlTable>();
          // These parameter nodes are built only to collect their tables; the return below leaves
          // the parameter loop at the end of the formula branch unrun.
          foreach (SqlExpression param in
              formula.GetParameters())
            CollectServerTables(BuildExpression(param, formula.GetAlias(),
              null, null, isCritSel, tables), server);
          // Keys are upper-cased aliases, so t.x and T.y count as one table, while f(a.x, b.y)
          // gives two keys and is rejected.
          if (server.Size() > 1)
            throw new Exception("Statement clause " +
                "with server-side function " +
                "is not supported: " +
                SqlBuilder.CreateBuilder().
                  BuildExpr(formula));
          SqlTable mainTable = null;
          // Takes the only table; with no tables mainTable stays null.
          foreach (SqlTable table in server.GetValues()) {
            mainTable = table;
            break;
          }
          return new FormulaColumnItem(formula,
            outputDomObjOperation, mainTable);
        }
        else {
          // True when the target node is a value function, an aggregate, or flagged HasNoRows,
          // IsComputed or IsSimple.
          bool isInCrit = (outputDomObjOperation != null)
            && ((outputDomObjOperation is ValueFunctionNode) ||
              (outputDomObjOperation.IsAggregateColumn()) ||
              (outputDomObjOperation.HasNoRows()) ||
              (outputDomObjOperation.IsComputed()) ||
              (outputDomObjOperation.IsSimple()));
          if (isInCrit)
            rs = new FormulaColumn(formula, functionName,
              outputDomObjOperation, functionRel);
          else {
            rs = new ExpressionGroup(functionName, outputDomObjOperation);
            isNewTableDef = true;
          }
        }
      }
      // Parameters of an ExpressionGroup are built with no source (isNewTableDef); for the other
      // node types rs is their source.
      foreach (SqlExpression param in formula.GetParameters())
        rs.ReplaceOperand(null, BuildExpression(param, formula.GetAlias(),
          isNewTableDef ? null : rs, null, isCritSel, tables));
      return rs;
    }
    {
      // Non-formula columns: a column carrying an expression is built from that expression, a
      // general column becomes a ColumnNode, and anything else is rejected.
      SqlExpression expr = column.GetExpr();
      if (expr != null)
        return BuildExpression(expr, column.GetAlias(),
          outputDomObjOperation, null, isCritSel, tables);
      if (column is SqlGeneralColumn) {
        return new ColumnNode(column, outputDomObjOperation,
          column.GetTable());
      }
      else throw new Exception("Not supported clause: " +
        column.GetColumnName());
    }
  }

  /// <summary>
  /// Walks operands before the node itself; a node's table is recorded only when its alias is not
  /// null and does not match ConstantMarker, keyed by the upper-cased alias so repeats collapse.
  /// </summary>
  private void CollectServerTables(ColumnSource node, TypedHashtable<string, SqlTable> to) {
    ExpressionList<Expression> subnodes = node.GetOperands();
    if (subnodes != null)
      foreach (Expression subnode in subnodes)
        CollectServerTables(subnode, to);
    if (node is BaseQueryNode) {
      SqlTable table = ((BaseQueryNode) node).GetTable();
      if (table != null) {
        string tableName = table.GetAlias();
        if ((tableName != null) &&
            !StringUtil.n(tableName, QueryNode3.ConstantMarker))
          to.Replace(tableName.ToUpper(), table);
      }
    }
  }

  private Expression BuildCondition(SqlConditionNode expression, string exprAlias,
      ColumnSource outputDomObjOperation, SqlJoin userJoin,
      bool isCritSel, ExpressionList<SqlTable> tables) {
    // Both sides of a plain condition are built with the condition as their source and with no
    // join.
    if (expression is SqlCondition) {
      LogicalConditionNode rs = new LogicalConditionNode((SqlCondition) expression,
        outputDomObjOperation, userJoin, isCritSel);
      rs.SetLeft(BuildExpression(((SqlCondition) expression)
        .GetLeft(), null, rs, null, isCritSel, tables));
      rs.SetRight(BuildExpression(((SqlCondition) expression)
        .GetRight(), null, rs, null, isCritSel, tables));
      return rs;
    }
    if (expression is SqlCriteria) {
      SqlCriteriaFilter rs = new SqlCriteriaFilter((SqlCriteria) expression,
        outputDomObjOperation, userJoin, isCritSel);
      SqlExpression left = ((SqlCriteria) expression).GetLeft(),
      right = ((SqlCriteria) expression).GetRight();

      // A criteria missing one side gets the literal boolean true there; when both sides are
      // missing both stay null and BuildExpression turns each into a NULL value.
      if (left == null && right != null)
        left = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
      if (right == null && left != null)
        right = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
      Expression nLeft = BuildExpression(left, null, rs, null, isCritSel, tables);
      Expression nRight = BuildExpression(right, null, rs, null, isCritSel, tables);
      rs.SetLeft(nLeft);
      rs.SetRight(nRight);
      return rs;
    }
    if (expression is SqlConditionNot) {
      NotCondition rs = new NotCondition((SqlConditionNot) expression,
        outputDomObjOperation, userJoin, isCritSel);
      // Unlike the two branches above, NOT passes userJoin down to its inner condition.
      rs.ReplaceOperand(null, BuildExpression(((SqlConditionNot) expression).GetCondition(),
        null, rs, userJoin, isCritSel, tables));
      return rs;
    }

    if (expression is SqlConditionExists) {
      SqlQueryStatement subquery = ((SqlConditionExists) expression).GetSubQuery();
      // The subquery is resolved on its own; the columns it takes
      // from the outer tables are collected from its result
      SelectResolver workCopy = new SelectResolver(GetContext(), null, subquery, null);
      QueryResolver result = new QueryResolver();
      workCopy.Build(result);
      result.Initialize(null, null, null);
      // Gathers, for each outer table alias, the columns listed by the resolved subquery's
      // builder; these go to the CorrelatedSubQuery.
      ExpressionList<BaseQueryNode> select = new ExpressionList<BaseQueryNode>();
      foreach (SqlTable table in tables)
        foreach (BaseQueryNode x in result.GetQueryBuilder().BuildColumnList(table.GetAlias()))
          select.Add(x);
      SqlSubQueryExpression calculatedExpr =
        new SqlSubQueryExpression(subquery);
      // The current statement is cast to SqlSelectStatement here, so this branch expects to run
      // inside a SELECT.
      Expression subnode = new CorrelatedSubQuery((SqlSelectStatement) GetStatement(),
        calculatedExpr, select, exprAlias,
        outputDomObjOperation, dataAccess, GetContext());
      return subnode;
    }

    throw new Exception("Expression is not supported " +
      "by condition clause: " + expression + "");
  }

  private Expression BuildExpression(SqlExpression expression,
      string exprAlias, ColumnSource outputDomObjOperation, SqlJoin userJoin,
      bool isCritSel, ExpressionList<SqlTable> tables) {
    // A missing expression is built as a NULL constant, so no branch below sees null.
    if (expression == null)
      expression = new SqlValueExpression(SqlValue
        .GetNullValueInstance());

    if (expression is SqlColumn) {
      return BuildColumn((SqlColumn) expression,
        outputDomObjOperation, isCritSel, tables);
    }
    if (expression is SqlConditionNode) {
      return BuildCondition((SqlConditionNode) expression, exprAlias,
        outputDomObjOperation, userJoin, isCritSel, tables);
    }

    if (expression is SqlValueExpression) {
      return new ConstantNode((SqlValueExpression) expression,
        outputDomObjOperation, exprAlias);
    }

    // A subquery whose query is not a SELECT falls through to the list check and then to the
    // error.
    if (expression is SqlSubQueryExpression) {
      if (((SqlSubQueryExpression) expression).GetQuery()
          is SqlSelectStatement)
        return BuildSubQuery((SqlSubQueryExpression) expression,
          exprAlias, outputDomObjOperation);
    }
    if (expression is SqlExpressionList)
      return BuildExpressionList((SqlExpressionList) expression, exprAlias,
        outputDomObjOperation, userJoin, isCritSel, tables);
    throw new Exception("Expression is not supported: "
      + expression + "");
  }

  private Expression BuildSubQuery(SqlSubQueryExpression expression,
      string exprAlias, ColumnSource outputDomObjOperation) {
    // Only a criteria parent flagged IsInSelect gets a ScalarSubquery; every other parent,
    // including none, gets a SingleValueSubquery.
    if ((outputDomObjOperation != null) &&
        (outputDomObjOperation is SqlCriteriaFilter) &&
        (((SqlCriteriaFilter) outputDomObjOperation).IsInSelect()))
      return new ScalarSubquery((SqlSubQueryExpression)
        expression, exprAlias, outputDomObjOperation,
        dataAccess, GetContext());
    Expression rs = new SingleValueSubquery((SqlSubQueryExpression)
      expression, exprAlias, outputDomObjOperation, dataAccess, GetContext());
    return rs;
  }

  private Expression BuildExpressionList(SqlExpressionList expression,
      string exprAlias, ColumnSource outputDomObjOperation,
      SqlJoin userJoin, bool isCritSel, ExpressionList<SqlTable> tables) {
    // IN statement case
    SqlExpression[] list = expression.GetExprList();
    // Every list element shares the same alias and join and has the group as its source.
    Expression rs = new ExpressionGroup("IN", outputDomObjOperation);
    foreach (SqlExpression expr in list)
      rs.ReplaceOperand(null, BuildExpression(expr, exprAlias, rs, userJoin, isCritSel, tables));
    return rs;
  }
  //
  // Grouping and ordering allows certain expressions without table,
  // alias and name
  protected ExpressionList<BaseQueryNode> ExpandNodeColumns(ColumnSource node, SqlCollection<SqlColumn> columns,
      SqlJoin userJoin, bool isCritSel, ExpressionList<SqlTable> tables) {
    // Returns the leaf column nodes of the tree depth first, operands before their parent; a null
    // node yields an empty list.
    ExpressionList<BaseQueryNode> rs = new ExpressionList<BaseQueryNode>();
    if (node == null)
      return rs;
    ExpressionList<Expression> subnodes = node.GetOperands();
    if (subnodes != null)
      foreach (Expression subnode in subnodes.ToTypedArray(typeof(Expression)))
        rs.AddRange(ExpandNodeColumns(subnode, columns,
          userJoin, isCritSel, tables));
    // A CorrelatedSubQuery node is not returned itself, though its operands have been walked
    // above.
    if ((node is BaseQueryNode) && !(node is CorrelatedSubQuery)) {
      BaseQueryNode column = (BaseQueryNode) node;
      // Aliased as columns
      int selFrom = -1;
      // A numeric ORDER BY term such as "2" is taken as a position in the select list, counted
      // from 1; a non-numeric name falls back to an alias lookup below.
      if (column.IsSimple())
        selFrom = ParseOrdinal(column.UG());
      // When columns is null FindSelectedColumn gives -1, so name lookup against the select list
      // only happens for callers that pass it.
      if ((selFrom < 0) &&
          (column.IsSimple() || column.IsComputed() || column.IsGrouped()))
        selFrom = FindSelectedColumn(column, columns);
      // The select-list column is rebuilt under the same parent and replaces the reference, then
      // its own leaves are collected with columns null so they are not rebound again. For example
      // ORDER BY 2 gives ParseOrdinal 1 and rebuilds columns.Get(1).
      if (selFrom >= 0) {
        SqlColumn selColumn = columns.Get(selFrom);
        ColumnSource domObj = node.GetSource();
        Expression columnNew = BuildExpression(selColumn,
          selColumn.GetAlias(), domObj, userJoin,
          isCritSel, tables);
        // Removes old column and leaves new one in tree
        if (domObj != null)
          domObj.ReplaceOperand(column, columnNew);
        return ExpandNodeColumns((ColumnSource) columnNew, null,
          userJoin, isCritSel, tables);
      }
      rs.Add(column);
    }
    return rs;
  }

  private SqlTable ResolveJoinChain(SqlStatement statement,
      SqlTable resultQueryTable) {
    // Forwards to the virtual BuildJoinChain, which a subclass may override.
    return BuildJoinChain(statement, resultQueryTable);
  }

  private void ResolveGroupAndOrder(SqlStatement statement,
      ExpressionList<SqlTable> actualTables) {
    // Forwards to the virtual ProcessGroupAndOrder.
    ProcessGroupAndOrder(statement, actualTables);
  }

  private void ResolveHaving(SqlStatement statement,
      ExpressionList<SqlTable> tables) {
    // Forwards to the virtual ProcessHavingClause.
    ProcessHavingClause(statement, tables);
  }

  private void ResolveLimit(SqlStatement statement, IBindingSource stat) {
    // Forwards to the virtual ProcessLimitAndOffset.
    ProcessLimitAndOffset(statement, stat);
  }

  private void ResolveJoins(ExpressionList<SqlTable> tables) {
    // JoinTables is skipped for an empty list; it asserts exactly one starting table.
    if (tables.GetCount() > 0)
      JoinTables(tables);
  }

  private void ResolveColumns(SqlStatement select, ExpressionList<SqlTable> tables) {
    // Forwards the statement's select list to the virtual ProcessColumnList.
    ProcessColumnList(select.GetColumns(), tables);
  }

  /// <summary>
  /// Returns the index of the select column whose alias matches reference.UG() ignoring case, or
  /// -1; nodes nested deeper than one source are not looked up.
  /// </summary>
  private int FindSelectedColumn(BaseQueryNode reference, SqlCollection<SqlColumn> color) {
    if (color == null)
      return -1;
    if ((reference.GetSource() != null) && (reference.GetSource().GetSource() != null))
      return -1;
    string columnName = reference.UG();
    SqlTable domTable = reference.GetTable();
    string tableAlias = domTable == null ? null : domTable.GetAlias();
    int prevSolution = -1, solution = -1;
    // prevSolution is the running index of elem. With a table alias on the reference, a select
    // column whose own table alias is set must match it: an equal alias returns at once and a
    // different one is skipped.
    foreach (SqlColumn elem in color) {
      prevSolution++;
      if (StringHelpers.AreEqualIgnoreCase(columnName, elem.GetAlias())) {
        if (tableAlias != null) {
          SqlTable table = elem.GetTable();
          if (table != null) {
            string contextAlias = table.GetAlias();
            if (!StringHelpers.IsNullOrEmpty(contextAlias))
              if (StringHelpers.AreEqualIgnoreCase(contextAlias, tableAlias))
                return prevSolution;
              else
                continue;
          }
        }
        // Detects duplicates
        if (solution >= 0)
          ThrowDuplicateColumn(columnName, domTable);
        // Otherwise last found anyway
        solution = prevSolution;
      }
    }
    return solution;
  }

  private void ProcessGrouping(SqlCollection<SqlExpression> grouping,
      SqlCollection<SqlOrderSpec> ordering,
      ExpressionList<SqlTable> tables,
        SqlCollection<SqlColumn> columns) {
    // Nothing is built when both lists are empty, so orderingDetached keeps its earlier value in
    // that case.
    if (((grouping == null) || (grouping.Size() == 0)) &&
        ((ordering == null) || (ordering.Size() == 0)))
      return;
    ExpressionList<BaseQueryNode> slimGroupingAlt = null;
    GroupOrderNode xOrderingJoiner = null;
    TypedHashtable<ColumnSource,SqlOrderSpec> orderparams = null;
    // Reset on each call, so it reflects only the current statement.
    orderingDetached = false;

    // Checks ORDER BY field vs SELECT field; an aggregate in
    // ORDER BY keeps the ordering apart from the grouping
    if ((ordering != null) && (ordering.Size() > 0)) {
      orderparams = new TypedHashtable<ColumnSource, SqlOrderSpec>();
      xOrderingJoiner = new GroupOrderNode(null, ordering);
      // The same table object is filled below after being handed to the joiner, mapping each built
      // ORDER BY node to its spec.
      xOrderingJoiner.SetOrderMap(orderparams);
      foreach (SqlOrderSpec field in ordering) {
        Expression subnodeOP = BuildExpression(field.GetExpr(), null, xOrderingJoiner, null,
          false, tables);
        xOrderingJoiner.ReplaceOperand(null, subnodeOP);
        orderparams.Replace(subnodeOP, field);
      }
      // The first pass rebinds aliases and ordinals against the select list and registers the
      // leaves; the second pass, without the select list, only reads the leaves that are now in
      // the tree.
      foreach (BaseQueryNode dobj in ExpandNodeColumns(xOrderingJoiner, columns, null,
          false, tables))
        ExpandWildcardColumns(dobj, tables);
      slimGroupingAlt = ExpandNodeColumns(xOrderingJoiner, null, null,
        false, tables);
      // An aggregate anywhere in ORDER BY detaches the ordering, and GROUP BY is then built
      // without it.
      foreach (BaseQueryNode dobj in slimGroupingAlt)
        if (dobj.IsAggregateColumn()) {
          orderingDetached = true;
          break;
        }
    }

    ExpressionList<BaseQueryNode> slimOrderingAlt = null;
    GroupOrderNode xGroupingJoiner = null;
    if ((grouping != null) && (grouping.Size() > 0)) {
      // Built with the ordering only while it is still attached.
      xGroupingJoiner = new GroupOrderNode(grouping, orderingDetached ? null : ordering);
      foreach (SqlExpression field in grouping) {
        Expression subnodeOP = BuildExpression(field, null, xGroupingJoiner, null,
          false, tables);
        xGroupingJoiner.ReplaceOperand(null, subnodeOP);
      }
      foreach (BaseQueryNode dobj in ExpandNodeColumns(xGroupingJoiner, columns, null,
          false, tables))
        ExpandWildcardColumns(dobj, tables);
      slimOrderingAlt = ExpandNodeColumns(xGroupingJoiner, null, null,
        false, tables);
    }

    // Folding runs only when both clauses exist and no aggregate detached the ordering.
    if ((!orderingDetached) && (slimGroupingAlt != null) &&
        (slimOrderingAlt != null)) {
      ExpressionList<Expression> gpEnum = xOrderingJoiner.GetOperands();
      ExpressionList<Expression> obEnum = xGroupingJoiner.GetOperands();
      // Walks ORDER BY items from the last to the first; each must be equivalent to some GROUP BY
      // item. For GROUP BY a, b ORDER BY b, item b is matched, its columns leave the map and it
      // leaves ORDER BY; ORDER BY c would find no match and detach the ordering.
      for (int i = gpEnum.GetCount() - 1; i >= 0; i--) {
        Expression selCol = gpEnum.GetAt(i);
        bool logged = false;
        for (int j = 0; j < obEnum.GetCount(); j++) {
          Expression groupingKey = obEnum.GetAt(j);
          if (!selCol.IsEquivalentTo(groupingKey))
            continue;

          // Column must not be repeated in list
          xGroupingJoiner.ReorderItem(groupingKey);

          foreach (BaseQueryNode ca in ExpandNodeColumns(selCol, null, null, false, tables))
            selectedColumns.RemoveNode(ca);
          xOrderingJoiner.RemoveItem(selCol);
          logged = true;
          break;
        }
        if (!logged) {
          orderingDetached = true;
          // The first unmatched item stops the walk, leaving any earlier items in ORDER BY.
          break;
        }
      }
    }
  }

  /// <summary>
  /// The regular expression admits digits only, so negative numbers and signs give -1. A position
  /// counted from 1 becomes an index from 0; TryParse leaves 0 when the digits overflow Int32, which
  /// also gives -1.
  /// </summary>
  private int ParseOrdinal(string v) {
    if (v == null
        || !System.Text.RegularExpressions.Regex.IsMatch(v, @"^\d+$"))
      return -1;
    int rss = -1;
    Int32.TryParse(v, out rss);
    // "0" passes the pattern and also returns -1, so position zero is not taken as an ordinal; "3"
    // gives index 2.
    return rss - 1;
  }

  private void ResolveCondition(SqlConditionNode expression,
      ExpressionList<SqlTable> tables,
      SqlJoin userJoin, bool isCritSel,
        SqlCollection<SqlColumn> columns) {
    // A missing condition registers nothing.
    if (expression == null)
      return;
    ColumnSource subexpressions = BuildExpression(expression, null, null,
      userJoin, isCritSel, tables);
    // Select-list aliases are matched only when columns is given, as for HAVING; WHERE and join
    // conditions pass null.
    ExpressionList<BaseQueryNode> newColumns = ExpandNodeColumns(subexpressions,
      columns, userJoin,
      isCritSel, tables);
    foreach (BaseQueryNode nc in newColumns)
      ExpandWildcardColumns(nc, tables);
  }

  /// <summary>
  /// Sorts each registered node's root by flags: IsComputed roots go to aggregated, IsSimple roots
  /// to computed, and plain HasNoRows nodes flagged IsGrouped to elementary. The roots in computed
  /// must be covered by aggregated when an aggregate exists or aggregated is not empty; the roots
  /// in elementary are always checked. For example an IsComputed node a and an IsSimple node b that
  /// are not equivalent give an error for b with "ORDER BY".
  /// </summary>
  private static void ValidateGrouping(ComparerStore<string, NodeGroupSet> crc) {
    bool tableStar = false;
    TypedHashtable<Expression, Expression> aggregated = new TypedHashtable<Expression, Expression>();
    TypedHashtable<Expression, Expression> computed = new TypedHashtable<Expression, Expression>();
    TypedHashtable<Expression, Expression> numeric = new TypedHashtable<Expression, Expression>();
    TypedHashtable<Expression, Expression> elementary = new TypedHashtable<Expression, Expression>();
    foreach (NodeGroupSet c in crc.Values)
      foreach (BaseQueryNode alt in c.AsList()) {
        tableStar |= alt.IsAggregateColumn();

        if (StringHelpers.AreEqualIgnoreCase(alt.GetName2(), "*")) {
          // "*" is rejected in criteria and GROUP BY (HasNoRows, IsComputed), and inside an aggregate unless the outermost
          // aggregate is a COUNT.
          if (alt.HasNoRows() || alt.IsComputed())
            ThrowStarNotAllowed(alt);
          if (alt.IsAggregateColumn()) {
            ColumnSource ault = alt;
            // Climbs to the outermost source; the COUNT test is made on that node, not on the
            // nearest aggregate.
            while (ault.GetSource() != null)
              ault = ault.GetSource();
            if (ault.IsAggregateColumn() && !((IAggregate) ault).IsCountFunction())
              ThrowStarNotAllowed(alt);
          }
        }
        if (alt.IsComputed()) {
          if (alt.IsAggregateColumn())
            throw new Exception("Cannot use an aggregate" +
              " in GROUP BY clause");
          AddRoot(alt, aggregated);
        }
        else {
          if (alt.IsSimple())
            AddRoot(alt, computed);
          else {
            if (!(alt.IsAggregateColumn() || alt.HasExpression())) {
              if (!alt.HasNoRows())
                AddRoot(alt, numeric);
              else if (alt.IsGrouped())
                AddRoot(alt, elementary);
            }
          }
        }
      }
      if (tableStar || (aggregated.Size() > 0))
        CheckGrouped(computed, aggregated, "ORDER BY");
      CheckGrouped(elementary, aggregated, "HAVING");
  }

  /// <summary>
  /// Stores the ancestor just below the topmost one: for a inside SUM(a) whose source is a node
  /// with no source, the SUM node is stored. A node with no source is stored itself; storing by the
  /// node as key keeps each root once.
  /// </summary>
  private static void AddRoot(BaseQueryNode column, TypedHashtable<Expression, Expression> to) {
    Expression rootColumn = column;
    ColumnSource rootTest = rootColumn;
    while ((rootTest is Expression) && (rootTest.GetSource() != null)) {
      rootColumn = (Expression) rootTest;
      rootTest = rootTest.GetSource();
    }
    to.Replace(rootColumn, rootColumn);
  }

  private static void CheckGrouped(TypedHashtable<Expression, Expression> what, TypedHashtable<Expression, Expression> by,
      string keyword) {
    // Aggregate roots are skipped; every other root must be covered, or the error names it with
    // keyword.
    foreach (Expression column in what.GetKeys()) {
      if (column.IsAggregateColumn())
        continue;
      // Forbid un-group by elements in one-aggregate tables
      if (!IsCoveredBy(column, by))
        ThrowNotInGroupBy(column.GetName(), keyword);
    }
  }

  /// <summary>
  /// A node is covered when it equals a grouping term, or when it has subnodes and each of them,
  /// ignoring those that hold a value expression (HasExpression), is covered. A leaf with no match is not covered.
  /// </summary>
  private static bool IsCoveredBy(ColumnSource node, TypedHashtable<Expression, Expression> searched) {
    foreach (Expression column in searched.GetKeys())
      if (node.IsEquivalentTo(column))
        return true;
    ExpressionList<Expression> subnodes = node.GetOperands();
    if (subnodes != null) {
      foreach (Expression subnode in subnodes) {
        if (subnode.rb())
          continue;
        if (!IsCoveredBy(subnode, searched))
          return false;
      }
      return true;
    }
    return false;
  }

  private ComparerStore<string, NodeGroupSet> GetColumnTables() {
    // Returns the cached grouping, so both calls in ApplyLevel get the same instance.
    ComparerStore<string, NodeGroupSet> rs = selectedColumns.GroupByTable();
    return rs;
  }

  // Resolves the tables and the columns of a SELECT statement
  protected override ExpressionList<SqlTable> CollectTables(IBindingSource tabular,
      SqlStatement select) {
    // Joins run first because JoinTables appends each joined table to tempTables, which later
    // steps use to resolve unqualified columns; the select list is registered before the criteria,
    // so its nodes draw the orders from GetSelectionOrder first.
    ExpressionList<SqlTable> tempTables = base.CollectTables(tabular, select);
    ResolveJoins(tempTables);
    ResolveColumns(select, tempTables);
    ResolveCondition(select.GetCriteria(), tempTables, null, false, null);
    ResolveGroupAndOrder(select, tempTables);
    ResolveHaving(select, tempTables);
    ResolveLimit(select, tabular);
    return tempTables;
  }

  protected override void ResetChildren(ExpressionList<INode<IDataConnection>> actualDMO) {
    // Only the column map is cleared; its order counter and its cached table grouping keep their
    // values.
    base.ResetChildren(actualDMO);
    selectedColumns.Clear();
  }

  protected override void ApplyLevel(int selOrder, IBindingSource stat) {
    // The merge has to come before validation, because it expands stars and carries criteria nodes
    // into the map of the resolver returned by NU().
    MergeColumns(NU() == null ? null : ((SelectResolver)NU()).selectedColumns,
        selectedColumns, selOrder);

    ValidateGrouping(GetColumnTables());
    stat.SetTableMap(GetColumnTables(), orderingDetached);
  }

  protected override SqlTable GetTableFromStatement(SqlStatement statement) {
    // The base table is then rebuilt as a join chain when the FROM list has several tables.
    SqlTable resultQueryTable = base.GetTableFromStatement(statement);
    SqlTable target = ResolveJoinChain(statement, resultQueryTable);
    return target;
  }

  protected virtual void ProcessColumnList(SqlCollection<SqlColumn> column,
      ExpressionList<SqlTable> tables) {
    // Each select item is built with its alias and no parent; its leaves are collected without the
    // select list, so no alias rebinding happens here.
    foreach (SqlColumn val in column) {
      Expression res = BuildExpression(val, val.GetAlias(), null, null,
        /* selection is not criteria */ false, tables);
      ExpressionList<BaseQueryNode> stack = ExpandNodeColumns(res, null, null, false, tables);
      foreach (BaseQueryNode dobj in stack)
        ExpandWildcardColumns(dobj, tables);
    }
  }

  protected virtual void ProcessGroupAndOrder(SqlStatement statement,
      ExpressionList<SqlTable> actualTables) {
    // The cast assumes a SqlSelectStatement; the select list is passed so ORDER BY and GROUP BY
    // can refer to its aliases and positions.
    SqlSelectStatement sel = (SqlSelectStatement) statement;
    ProcessGrouping(sel.GetGroupBy(), sel.GetOrderBy(), actualTables,
      statement.GetColumns());
  }

  protected virtual void ProcessHavingClause(SqlStatement statement,
      ExpressionList<SqlTable> tables) {
    SqlSelectStatement sel = (SqlSelectStatement) statement;
    // HAVING is built with isCritSel true and with the select list for alias lookup.
    ResolveCondition(sel.GetHavingClause(), tables, null, true,
      statement.GetColumns());
  }

  protected virtual void ProcessLimitAndOffset(SqlStatement statement, IBindingSource stat) {
    SqlSelectStatement sel = (SqlSelectStatement) statement;
    // LIMIT goes to SetPosition and OFFSET to SetDepth.
    stat.SetPosition(sel.GetLimit());
    stat.SetDepth(sel.GetOffset());
  }

  protected virtual void JoinTables(ExpressionList<SqlTable> tables) {
    // Follows the join chain from the single starting table, appending each joined table before
    // resolving its ON condition; for A JOIN B JOIN C the first condition sees [A, B] and the
    // second [A, B, C].
    Assertions.W(tables.GetCount() == 1);
    SqlTable table = tables.GetAt(0);
    SqlJoin join = table.GetJoin();
    while (join != null) {
      table = join.GetTable();
      tables.Add(table);
      // Currently omits criteria intersection, just gathering columns
      ResolveCondition(join.GetCondition(), tables, join, false, null);
      join = table.GetJoin();
    }
  }

  protected virtual SqlTable BuildJoinChain(SqlStatement statement,
      SqlTable resultQueryTable) {
    // Only a base table with no join and a FROM list of several tables is rewritten into nested
    // inner joins, built from right to left. For FROM A, B, C: temp is C, then a new B joins C
    // with the WHERE criteria, then a new A joins that B with no criteria. New SqlTable objects
    // are built; the entries of the table collection are not changed here.
    SqlSelectStatement sel = (SqlSelectStatement) statement;
    SqlConditionNode criteria = statement.GetCriteria();
    SqlCollection<SqlTable> tables = sel.GetTables();
    if ((resultQueryTable.GetJoin() == null) &&
        (tables.Size() > 1)) {
      SqlTable temp =
        tables.Get(tables.Size() - 1);
      int sourcePosition = tables.Size() - 2;
      while (sourcePosition >= 0) {
        SqlJoin join = new SqlJoin(JoinType.INNER, temp, criteria);
        SqlTable srcTable = tables.Get(sourcePosition);
        srcTable = new SqlTable(srcTable.GetCatalog(),
          srcTable.GetSchema(), srcTable.GetName(),
          srcTable.GetAlias(), join, null,
          srcTable.GetQuery(), null);
        temp = srcTable;
        criteria = null;
        sourcePosition--;
      }
      resultQueryTable = temp;
    }
    return resultQueryTable;
  }
}
}
