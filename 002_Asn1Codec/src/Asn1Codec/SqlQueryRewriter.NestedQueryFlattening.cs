/*
 * Flattens nested queries in SQL statement trees. Derived tables in a FROM clause are merged into
 * the outer select, and subquery predicates in a WHERE clause become inner joins. After a rewrite,
 * unqualified column references in select lists, join conditions, WHERE, HAVING, ORDER BY and
 * GROUP BY are rebound to the table or alias they resolve to, through the shared helpers
 * RebindColumn and RebindCondition. Most work happens in place on the statement through its
 * setters and the collections' Set, so callers see the changes on the object they passed in.
 * Shapes that cannot be flattened are rejected through ThrowNormalizationNotSupported.
 */
using System;
using EvdeFen.Sql;
namespace Asn1Codec {
    public sealed partial class SqlQueryRewriter {
        /// <summary>
        /// Acts only on a select whose FROM list holds a derived table somewhere in its join trees;
        /// any other statement comes back as the same object, untouched. In the select it rebuilds
        /// the first FROM entry's join chain and rebinds every clause against the full set of
        /// tables found under the FROM list. The setters then write all clauses back onto the same
        /// object, so the caller's statement is changed in place.
        /// </summary>
        private static EvdeFen.Sql.SqlQueryStatement NormalizeSelectStatement(EvdeFen.Sql.SqlQueryStatement query) {
            EvdeFen.Sql.SqlQueryStatement select;
            if (query is EvdeFen.Sql.SqlSelectStatement) {
                select = (EvdeFen.Sql.SqlSelectStatement)query;
                object columns = ((EvdeFen.Sql.SqlSelectStatement)select).GetColumns();
                EvdeFen.Sql.SqlExpression having = ((EvdeFen.Sql.SqlSelectStatement)select).GetHavingClause();
                object criteria = ((EvdeFen.Sql.SqlSelectStatement)select).GetCriteria();
                object orderBy = ((EvdeFen.Sql.SqlSelectStatement)select).GetOrderBy();
                object groupBy = ((EvdeFen.Sql.SqlSelectStatement)select).GetGroupBy();
                object tables = ((EvdeFen.Sql.SqlSelectStatement)select).GetTables();
                // Checks every FROM entry, including joined and nested-join tables, so one derived
                // table anywhere is enough to trigger the rewrite.
                if (AnyTableHasNestedQuery((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)tables)) {
                    object firstTable = ((EvdeFen.Sql.SqlSelectStatement)select).GetTable();
                    // Filled by CollectQueryTables from each FROM entry; this collection is what
                    // every later rebind step resolves unqualified columns against.
                    object allTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
                    foreach (object table in ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)tables)) {
                        CollectQueryTables((EvdeFen.Sql.SqlTable)table, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)allTables);
                    }
                    // A bare '*' over a join cannot be rebound to one table, so only the first
                    // unqualified wildcard is replaced by one qualified wildcard per query table.
                    // For FROM a JOIN b this turns '*' into 'a.*, b.*', appended at the end of the
                    // column list.
                    if (query.IsAsteriskQuery() && query.IsJoinQuery()) {
                        EvdeFen.Sql.SqlWildcardColumn wildcard = null;
                        for (int index = 0; index < ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns).Size(); index++) {
                            object column = ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns).Get(index);
                            // A wildcard that already names a table (t.*) is left alone; the
                            // search stops at the first bare '*'.
                            if ((column as EvdeFen.Sql.SqlColumn) is EvdeFen.Sql.SqlWildcardColumn && null == ((EvdeFen.Sql.SqlColumn)column).GetTable()) {
                                wildcard = (EvdeFen.Sql.SqlWildcardColumn)(column as EvdeFen.Sql.SqlColumn);
                                break;
                            }
                        }
                        if ((object)wildcard is EvdeFen.Sql.SqlWildcardColumn) {
                            ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns).Remove(wildcard);
                            object queryTables = QueryJoinAnalyzer.GetQueryTables(query);
                            foreach (object queryTable in ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)queryTables)) {
                                ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns).Add((EvdeFen.Sql.SqlColumn)new EvdeFen.Sql.SqlWildcardColumn(new EvdeFen.Sql.SqlTable(((EvdeFen.Sql.SqlTable)queryTable).GetAlias())));
                            }
                        }
                    }
                    // Runs after the wildcard expansion, so the new qualified wildcards are also
                    // passed through RebindColumn.
                    RebindColumns((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)allTables, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns);
                    object join = ((EvdeFen.Sql.SqlTable)firstTable).GetJoin();
                    // Copies the first table with its join cleared, so the chain can be rebuilt
                    // one link at a time through AppendJoin without the old links still attached.
                    object rebuilt = new EvdeFen.Sql.SqlTable(((EvdeFen.Sql.SqlTable)firstTable).GetCatalog(), ((EvdeFen.Sql.SqlTable)firstTable).GetSchema(), ((EvdeFen.Sql.SqlTable)firstTable).GetName(), ((EvdeFen.Sql.SqlTable)firstTable).GetAlias(), null, ((EvdeFen.Sql.SqlTable)firstTable).GetNestedJoin(), ((EvdeFen.Sql.SqlTable)firstTable).GetQuery(), ((EvdeFen.Sql.SqlTable)firstTable).GetTableValueFunction());
                    // Walks the original join chain by following each joined table's own join,
                    // even though the rebuilt chain holds copies whose joins are cleared.
                    while (null != join) {
                        EvdeFen.Sql.SqlTable joinedTable = ((EvdeFen.Sql.SqlJoin)join).GetTable();
                        // A joined derived table has its inner select normalized recursively. The
                        // return value is not used, because that call changes the inner statement
                        // in place.
                        if (((EvdeFen.Sql.SqlTable)(object)joinedTable).IsNestedQueryTable()) {
                            NormalizeSelectStatement(((EvdeFen.Sql.SqlTable)(object)joinedTable).GetQuery());
                        }
                        // Join conditions are rebound against all tables, so an unqualified column
                        // in an ON clause gets the alias of the table that provides it.
                        object joinCondition = RebindCondition((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)allTables, ((EvdeFen.Sql.SqlJoin)join).GetCondition());
                        object joinedCopy = new EvdeFen.Sql.SqlTable(((EvdeFen.Sql.SqlTable)(object)joinedTable).GetCatalog(), ((EvdeFen.Sql.SqlTable)(object)joinedTable).GetSchema(), ((EvdeFen.Sql.SqlTable)(object)joinedTable).GetName(), ((EvdeFen.Sql.SqlTable)(object)joinedTable).GetAlias(), null, ((EvdeFen.Sql.SqlTable)(object)joinedTable).GetNestedJoin(), ((EvdeFen.Sql.SqlTable)(object)joinedTable).GetQuery(), ((EvdeFen.Sql.SqlTable)(object)joinedTable).GetTableValueFunction());
                        // Each copy is attached with the original join type and the rebound
                        // condition. For a JOIN b JOIN c the result is a rebuilt a, then b, then
                        // c.
                        rebuilt = AppendJoin((EvdeFen.Sql.SqlTable)rebuilt, (EvdeFen.Sql.SqlTable)joinedCopy, ((EvdeFen.Sql.SqlJoin)join).GetJoinType(), (EvdeFen.Sql.SqlConditionNode)joinCondition);
                        join = ((EvdeFen.Sql.SqlTable)(object)joinedTable).GetJoin();
                    }
                    ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)tables).Set(0, (EvdeFen.Sql.SqlTable)rebuilt);
                    // ORDER BY and GROUP BY are rewritten against the same table set as the select
                    // list, so every clause uses the same qualification.
                    orderBy = RewriteOrderBy((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>)orderBy, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)allTables);
                    groupBy = RewriteGroupBy((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>)groupBy, (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)allTables);
                    having = RebindCondition((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)allTables, (EvdeFen.Sql.SqlConditionNode)having);
                    criteria = RebindCondition((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)allTables, (EvdeFen.Sql.SqlConditionNode)criteria);
                    ((EvdeFen.Sql.SqlSelectStatement)select).SetColumns((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns);
                    ((EvdeFen.Sql.SqlSelectStatement)select).SetHavingClause((EvdeFen.Sql.SqlConditionNode)having);
                    ((EvdeFen.Sql.SqlSelectStatement)select).SetOrderBy((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec>)orderBy);
                    ((EvdeFen.Sql.SqlSelectStatement)select).SetGroupByClause((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>)groupBy, ((EvdeFen.Sql.SqlSelectStatement)select).GetEachGroupBy());
                    ((EvdeFen.Sql.SqlSelectStatement)select).SetTables((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)tables);
                    ((EvdeFen.Sql.SqlSelectStatement)select).SetCriteria((EvdeFen.Sql.SqlConditionNode)criteria);
                    // This is the same object as query, now carrying the rewritten clauses.
                    return select;
                }
            }
            // Non-select statements, and selects without any derived table, pass through
            // unchanged.
            return query;
        }
        /// <summary>
        /// The one-element arrays act as in/out parameters. tables[0] may be replaced by the outer
        /// table with a new inner join attached, and conditions[0] by the rewritten predicate. A
        /// comparison against a subquery becomes an INNER JOIN to the subquery's table; AND/OR
        /// trees are handled by recursing into both operands.
        /// </summary>
        private static void NormalizeConditionNode(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlTable[] tables, EvdeFen.Sql.SqlConditionNode[] conditions) {
            if (conditions[0] is EvdeFen.Sql.SqlConditionInSelect || conditions[0] is EvdeFen.Sql.SqlCriteria) {
                EvdeFen.Sql.SqlTable table = tables[0];
                EvdeFen.Sql.SqlConditionNode criteria = (EvdeFen.Sql.SqlCriteria)conditions[0];
                // Only a criterion whose right side is a subquery is rewritten; other criteria
                // leave both array slots as they were.
                if (((EvdeFen.Sql.SqlCriteria)criteria).GetRight() is EvdeFen.Sql.SqlSubQueryExpression) {
                    object subQuery = (EvdeFen.Sql.SqlSubQueryExpression)((EvdeFen.Sql.SqlCriteria)criteria).GetRight();
                    EvdeFen.Sql.SqlQueryStatement innerQuery = ((EvdeFen.Sql.SqlSubQueryExpression)subQuery).GetQuery();
                    // A subquery with aggregates or GROUP BY produces one value per group, not per
                    // row, so merging it as a plain join would change the result; such input
                    // raises the not-supported error.
                    bool canMerge = !ContainsAggregation(innerQuery.GetColumns()) && innerQuery.GetGroupBy().Size() == 0;
                    if (!canMerge) {
                        ThrowNormalizationNotSupported(SqlQueryRewriter.CriteriaSubQueryLabel, (EvdeFen.Sql.SqlQueryStatement)innerQuery);
                    }
                    string outerAlias = ((EvdeFen.Sql.SqlTable)table).GetAlias();
                    string innerAlias = innerQuery.GetTable().GetAlias();
                    // Both aliases get a distinct suffix when they match ignoring case, so a and A
                    // become a1 and A2, and the two sides of the join stay apart.
                    if (outerAlias.ToLower() == innerAlias.ToLower()) {
                        outerAlias = outerAlias + "1";
                        innerAlias = innerAlias + "2";
                    }
                    EvdeFen.Sql.SqlTable innerTable = new EvdeFen.Sql.SqlTable(innerQuery.GetTable().GetCatalog(), innerQuery.GetTable().GetSchema(), innerQuery.GetTable().GetName(), innerAlias);
                    // Reference tables named after the alias itself exist only so that
                    // RebindColumn qualifies columns with the alias string.
                    object outerRef = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), outerAlias, outerAlias);
                    object outerTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
                    ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)outerTables).Add((EvdeFen.Sql.SqlTable)outerRef);
                    // Takes the catalog from the inner table but the schema from the outer table.
                    object innerRef = new EvdeFen.Sql.SqlTable(innerTable.GetCatalog(), table.GetSchema(), innerAlias, innerAlias);
                    object innerTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
                    ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)innerTables).Add((EvdeFen.Sql.SqlTable)innerRef);
                    // The join condition keeps the original operator. Its left side is the outer
                    // column qualified with the outer alias, and its right side is the subquery's
                    // first select column qualified with the inner alias. So x IN (SELECT y FROM t
                    // WHERE ...) yields a join on outerAlias.x and innerAlias.y.
                    object joinCriteria = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)RebindColumn((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)outerTables, (EvdeFen.Sql.SqlColumn)((EvdeFen.Sql.SqlCriteria)criteria).GetLeft()), ((EvdeFen.Sql.SqlCriteria)criteria).GetOperator(), ((EvdeFen.Sql.SqlCriteria)criteria).GetCustomOp(), (EvdeFen.Sql.SqlExpression)RebindColumn((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)innerTables, innerQuery.GetColumns().Get(0)));
                    object join = new EvdeFen.Sql.SqlJoin(EvdeFen.Sql.JoinType.INNER, innerTable, (EvdeFen.Sql.SqlCriteria)joinCriteria);
                    // The outer table is copied under its possibly suffixed alias and keeps its
                    // existing join chain; the inner table is appended as an INNER join.
                    table = AppendJoin(new EvdeFen.Sql.SqlTable(((EvdeFen.Sql.SqlTable)table).GetCatalog(), ((EvdeFen.Sql.SqlTable)table).GetSchema(), ((EvdeFen.Sql.SqlTable)table).GetName(), outerAlias, ((EvdeFen.Sql.SqlTable)table).GetJoin(), ((EvdeFen.Sql.SqlTable)table).GetNestedJoin(), ((EvdeFen.Sql.SqlTable)table).GetQuery(), ((EvdeFen.Sql.SqlTable)table).GetTableValueFunction()), (EvdeFen.Sql.SqlTable)innerTable, ((EvdeFen.Sql.SqlJoin)join).GetJoinType(), (EvdeFen.Sql.SqlConditionNode)joinCriteria);
                    tables[0] = (EvdeFen.Sql.SqlTable)table;
                    // The subquery's WHERE takes the place of the original predicate. If the
                    // subquery has none, RebindCondition returns null here, and the caller's
                    // AND/OR handling drops the node.
                    conditions[0] = RebindCondition((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)innerTables, innerQuery.GetCriteria());
                    // The outer select list is rebound to the outer alias, because a renamed alias
                    // would no longer match columns that were unqualified before.
                    RebindColumns((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>)outerTables, columns);
                }
            } else {
                // For a logical node each side is normalized on its own, and the node is then
                // rebuilt from whatever remains.
                if (conditions[0] is EvdeFen.Sql.SqlCondition) {
                    EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)conditions[0];
                    EvdeFen.Sql.SqlExpression left = condition.GetLeft();
                    EvdeFen.Sql.SqlConditionNode[] leftNode = { (EvdeFen.Sql.SqlConditionNode)left };
                    EvdeFen.Sql.SqlExpression right = condition.GetRight();
                    EvdeFen.Sql.SqlConditionNode[] rightNode = { (EvdeFen.Sql.SqlConditionNode)right };
                    // Both calls share the same tables slot, so a join added while normalizing the
                    // left operand is already in place when the right operand is processed.
                    NormalizeConditionNode(columns, tables, leftNode);
                    NormalizeConditionNode(columns, tables, rightNode);
                    // A side that became null (a subquery without WHERE) is dropped, so a AND b
                    // collapses to the surviving operand. If both become null, conditions[0] keeps
                    // the original node.
                    if (((EvdeFen.Sql.SqlConditionNode[])leftNode)[0] != null && ((EvdeFen.Sql.SqlConditionNode[])rightNode)[0] != null) {
                        conditions[0] = new EvdeFen.Sql.SqlCondition(((EvdeFen.Sql.SqlConditionNode[])leftNode)[0], condition.GetLogicOp(), ((EvdeFen.Sql.SqlConditionNode[])rightNode)[0]);
                    } else {
                        if (leftNode[0] != null) {
                            conditions[0] = leftNode[0];
                        } else {
                            if (rightNode[0] != null) {
                                conditions[0] = rightNode[0];
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Replaces each element of the collection in place with its rebound form; a column that
        /// cannot be resolved stays as it is.
        /// </summary>
        private static void RebindColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns) {
            for (int i = 0; i < columns.Size(); i++) {
                object rebound = RebindColumn(tables, columns.Get(i));
                columns.Set(i, rebound as EvdeFen.Sql.SqlColumn);
            }
        }
        /// <summary>
        /// Returns a rebuilt condition tree with unqualified columns bound to tables. Type checks
        /// run in the order written: IN-select, EXISTS, NOT, AND/OR, then plain criteria. Any other
        /// node, and null, is returned as is.
        /// </summary>
        private static EvdeFen.Sql.SqlConditionNode RebindCondition(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlConditionNode condition) {
            EvdeFen.Sql.SqlExpression result = condition;
            // For IN-select only the left column is rebound; the subquery is reused without
            // changes.
            if (condition is EvdeFen.Sql.SqlConditionInSelect) {
                EvdeFen.Sql.SqlConditionInSelect inSelect = (EvdeFen.Sql.SqlConditionInSelect)condition;
                EvdeFen.Sql.SqlExpression column = RebindColumn(tables, (EvdeFen.Sql.SqlColumn)inSelect.GetLeft());
                result = new EvdeFen.Sql.SqlConditionInSelect((EvdeFen.Sql.SqlColumn)column, inSelect.GetRightQuery(), inSelect.IsAll(), inSelect.GetOperator());
            } else {
                // EXISTS subqueries keep their own scope, so they are left unchanged.
                if (condition is EvdeFen.Sql.SqlConditionExists) {
                } else if (condition is EvdeFen.Sql.SqlConditionNot) {
                    EvdeFen.Sql.SqlConditionNot not = (EvdeFen.Sql.SqlConditionNot)condition;
                    result = new EvdeFen.Sql.SqlConditionNot(RebindCondition(tables, (EvdeFen.Sql.SqlConditionNode)not.GetCondition()));
                } else {
                    // Only operands that are themselves condition nodes are rebound recursively;
                    // other operands are reused as they are.
                    if (condition is EvdeFen.Sql.SqlCondition) {
                        EvdeFen.Sql.SqlCondition logical = (EvdeFen.Sql.SqlCondition)condition;
                        object left = logical.GetLeft();
                        object right = logical.GetRight();
                        if (left is EvdeFen.Sql.SqlConditionNode) {
                            left = RebindCondition(tables, (EvdeFen.Sql.SqlConditionNode)(EvdeFen.Sql.SqlExpression)left);
                        }
                        if (!((right as EvdeFen.Sql.SqlExpression) is EvdeFen.Sql.SqlConditionNode)) {
                        } else {
                            right = RebindCondition(tables, (EvdeFen.Sql.SqlConditionNode)(right as EvdeFen.Sql.SqlExpression));
                        }
                        result = new EvdeFen.Sql.SqlCondition(left as EvdeFen.Sql.SqlExpression, logical.GetLogicOp(), right as EvdeFen.Sql.SqlExpression);
                    } else {
                        // Columns that already name a table keep it, so explicit qualifiers are
                        // never overridden.
                        if (condition is EvdeFen.Sql.SqlCriteria) {
                            EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)condition;
                            object leftExpr = criteria.GetLeft();
                            object rightExpr = criteria.GetRight();
                            if ((leftExpr as EvdeFen.Sql.SqlExpression) is EvdeFen.Sql.SqlColumn) {
                                EvdeFen.Sql.SqlColumn leftColumn = (EvdeFen.Sql.SqlColumn)(leftExpr as EvdeFen.Sql.SqlExpression);
                                if (leftColumn.GetTable() == null) {
                                    leftExpr = RebindColumn(tables, leftColumn);
                                }
                            }
                            if ((rightExpr as EvdeFen.Sql.SqlExpression) is EvdeFen.Sql.SqlColumn) {
                                EvdeFen.Sql.SqlColumn rightColumn = (EvdeFen.Sql.SqlColumn)(rightExpr as EvdeFen.Sql.SqlExpression);
                                if (rightColumn.GetTable() == null) {
                                    rightExpr = RebindColumn(tables, rightColumn);
                                }
                            }
                            result = new EvdeFen.Sql.SqlCriteria(leftExpr as EvdeFen.Sql.SqlExpression, criteria.GetOperator(), criteria.GetCustomOp(), rightExpr as EvdeFen.Sql.SqlExpression);
                        }
                    }
                }
            }
            // A rebuilt node is new, but its unchanged parts still refer to the same objects as
            // the input.
            return (EvdeFen.Sql.SqlConditionNode)result;
        }
        /// <summary>
        /// Resolves a column against the given tables. Unqualified general and wildcard columns are
        /// rebuilt with the table that FindTableForColumn returns, and they are left unchanged when
        /// no table matches. Columns that already carry a table are not touched.
        /// </summary>
        private static EvdeFen.Sql.SqlColumn RebindColumn(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlColumn column) {
            EvdeFen.Sql.SqlExpression result = column;
            if (column is EvdeFen.Sql.SqlGeneralColumn) {
                if (null == column.GetTable()) {
                    object table = FindTableForColumn(column, tables);
                    if (table as EvdeFen.Sql.SqlTable != null) {
                        // A wildcard is rebuilt as table.*, since it has no column name or alias
                        // to carry over.
                        if (column is EvdeFen.Sql.SqlWildcardColumn) {
                            result = new EvdeFen.Sql.SqlWildcardColumn(table as EvdeFen.Sql.SqlTable);
                        } else {
                            object general = (EvdeFen.Sql.SqlGeneralColumn)column;
                            // Keeps the alias only when the column has one, so a AS x becomes t.a
                            // AS x, and a plain a becomes t.a.
                            result = ((EvdeFen.Sql.SqlGeneralColumn)general).HasAlias() ? new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable)table, ((EvdeFen.Sql.SqlGeneralColumn)general).GetColumnName(), ((EvdeFen.Sql.SqlGeneralColumn)general).GetAlias()) : new EvdeFen.Sql.SqlGeneralColumn((EvdeFen.Sql.SqlTable)table, ((EvdeFen.Sql.SqlGeneralColumn)general).GetColumnName());
                        }
                    }
                }
            } else {
                // Function columns are changed in place: each column parameter in the formula's
                // own parameter collection is replaced, and the same formula object is returned.
                if (column is EvdeFen.Sql.SqlFormulaColumn) {
                    EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)column;
                    for (int i = 0; i < formula.GetParameters().Size(); ++i) {
                        object parameter = formula.GetParameters().Get(i);
                        if (parameter is EvdeFen.Sql.SqlColumn) {
                            parameter = RebindColumn(tables, (EvdeFen.Sql.SqlColumn)(parameter as EvdeFen.Sql.SqlExpression));
                            // Parameters that are not columns, such as literals, keep their slot
                            // unchanged.
                            formula.GetParameters().Set(i, (EvdeFen.Sql.SqlExpression)parameter);
                        }
                    }
                } else {
                    // Operation columns, unlike formulas, are rebuilt as a new object with both
                    // operands rebound and the original alias and operator.
                    if (column is EvdeFen.Sql.SqlOperationColumn) {
                        EvdeFen.Sql.SqlOperationColumn operation = (EvdeFen.Sql.SqlOperationColumn)column;
                        object expression = (EvdeFen.Sql.SqlOperationExpression)operation.GetExpr();
                        object left = ((EvdeFen.Sql.SqlOperationExpression)expression).GetLeft();
                        object right = ((EvdeFen.Sql.SqlOperationExpression)expression).GetRight();
                        if ((left as EvdeFen.Sql.SqlExpression) is EvdeFen.Sql.SqlColumn) {
                            left = RebindColumn(tables, (EvdeFen.Sql.SqlColumn)(EvdeFen.Sql.SqlExpression)left);
                        }
                        if ((right as EvdeFen.Sql.SqlExpression) is EvdeFen.Sql.SqlColumn) {
                            right = RebindColumn(tables, (EvdeFen.Sql.SqlColumn)(right as EvdeFen.Sql.SqlExpression));
                        }
                        // A wrapped expression that is not a SqlOperationExpression makes the cast
                        // above throw before this line is reached.
                        result = new EvdeFen.Sql.SqlOperationColumn(operation.GetAlias(), new EvdeFen.Sql.SqlOperationExpression(((EvdeFen.Sql.SqlOperationExpression)expression).GetOperator(), (EvdeFen.Sql.SqlExpression)left, (EvdeFen.Sql.SqlExpression)right));
                    }
                }
            }
            // Any other column type, such as constants, comes back unchanged.
            return (EvdeFen.Sql.SqlColumn)result;
        }
        /// <summary>
        /// Decides whether a derived table can be merged into its outer select. All of these must
        /// hold: the inner query is a select with at most one FROM entry; not both queries have
        /// joins; the aggregation levels fit; an inner LIMIT meets neither an outer join nor outer
        /// aggregation; and the inner query is not DISTINCT.
        /// </summary>
        private static bool CanMergeQueries(EvdeFen.Sql.SqlQueryStatement outer, EvdeFen.Sql.SqlQueryStatement inner) {
            bool innerIsSelect = inner is EvdeFen.Sql.SqlSelectStatement;
            // An outer filter counts as simple only when it is absent or an EXISTS, which matters
            // when it would be applied over an aggregated inner query.
            bool outerCriteriaSimple = outer.GetCriteria() == null || outer.GetCriteria() is EvdeFen.Sql.SqlConditionExists;
            bool innerHasNoJoins = !HasJoins2(inner);
            bool outerHasNoJoin = !outer.GetTable().HasJoin();
            // Joins are allowed on one side only; merging two join trees is not supported.
            bool joinsCompatible = innerHasNoJoins || outerHasNoJoin;
            bool outerPlain = !ContainsAggregation(outer.GetColumns()) && 0 == outer.GetGroupBy().Size();
            bool innerPlain = !ContainsAggregation(inner.GetColumns()) && 0 == inner.GetGroupBy().Size();
            bool aggregationCompatible = false;
            bool singleTable = true;
            bool innerHasLimit = inner.GetLimitExpr() != null;
            // An inner LIMIT trims rows before the outer join or aggregate runs, so merging in
            // those cases would apply the limit at the wrong level.
            bool limitConflict = innerHasLimit && (outer.IsJoinQuery() || !outerPlain);
            bool innerDistinct = inner.IsDistinct();
            if (inner is EvdeFen.Sql.SqlSelectStatement) {
                // Non-select inner statements keep singleTable true, but innerIsSelect already
                // rejects them.
                singleTable = ((EvdeFen.Sql.SqlSelectStatement)inner).GetTables().Size() <= 1;
            }
            // Both plain means the columns can be merged directly. For example, SELECT a FROM
            // (SELECT a FROM t) qualifies.
            if (outerPlain && innerPlain) {
                aggregationCompatible = true;
            } else {
                // A plain outer query over an aggregated inner query only merges when the outer
                // has no join and its filter is simple. SELECT * FROM (SELECT COUNT(*) c FROM t)
                // qualifies, but adding WHERE c > 1 does not.
                if (outerPlain) {
                    if (outerHasNoJoin && outerCriteriaSimple) {
                        aggregationCompatible = true;
                    }
                } else {
                    // An aggregating outer query over a plain inner query can merge. For example,
                    // SELECT COUNT(*) FROM (SELECT a FROM t) qualifies.
                    if (innerPlain) {
                        aggregationCompatible = true;
                    }
                }
            }
            // All conditions are combined with AND, so a single failing check is enough to block
            // the merge.
            return innerIsSelect && joinsCompatible == true && aggregationCompatible == true && singleTable == true && !limitConflict && !innerDistinct;
        }
        /// <summary>
        /// For an aggregate query, returns a new dialect-less select that holds only the column
        /// list. Otherwise it changes the query in place, replacing constant-argument aggregates by
        /// their constant, and returns the same query.
        /// </summary>
        private static EvdeFen.Sql.SqlQueryStatement SimplifyAggregateColumns(EvdeFen.Sql.SqlQueryStatement query) {
            // Only the select list is carried over, so the tables, filters and grouping of an
            // aggregate query are not part of the result.
            if (QueryJoinAnalyzer.IsAggregateQuery(query)) {
                object simplified = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
                ((EvdeFen.Sql.SqlSelectStatement)simplified).SetColumns(query.GetColumns());
                return simplified as EvdeFen.Sql.SqlQueryStatement;
            } else {
                object columns = query.GetColumns();
                for (int i = 0; i < (columns as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>).Size(); ++i) {
                    object column = (columns as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>).Get(i);
                    if ((object)(column as EvdeFen.Sql.SqlColumn) is EvdeFen.Sql.SqlFormulaColumn) {
                        EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn)(EvdeFen.Sql.SqlColumn)column;
                        object name = formula.GetColumnName();
                        // SUM and COUNT depend on how many rows there are: SUM(5) over three rows
                        // is 15 and COUNT(5) is 3. So they are never folded to their argument.
                        bool sumOrCount = StringUtil.EqualsIgnoreCase("SUM", StringUtil.NormalizeFunctionName((string)name)) || StringUtil.EqualsIgnoreCase("COUNT", StringUtil.NormalizeFunctionName((string)name)) || StringUtil.EqualsIgnoreCase("COUNT_BIG", StringUtil.NormalizeFunctionName((string)name));
                        if (sumOrCount) {
                            continue;
                        }
                        // Formulas that are not recognised aggregations, such as scalar functions,
                        // are left alone.
                        if (!EvdeFen.Sql.SqlUtilities.IsKnownAggragation((string)name)) {
                            continue;
                        }
                        // Only a literal first argument is folded. For example, MAX(7) AS m
                        // becomes the constant 7 AS m, since MAX, MIN or AVG of a constant is that
                        // constant.
                        if (!(((EvdeFen.Sql.SqlFormulaColumn)formula).GetParameters().Get(0) is EvdeFen.Sql.SqlValueExpression)) {
                            continue;
                        }
                        ((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns).Set(i, new EvdeFen.Sql.SqlConstantColumn(((EvdeFen.Sql.SqlFormulaColumn)formula).GetAlias(), (EvdeFen.Sql.SqlValueExpression)(((EvdeFen.Sql.SqlFormulaColumn)formula).GetParameters().Get(0) as EvdeFen.Sql.SqlExpression)));
                    }
                }
                // The same query object is returned, with its column collection changed in place.
                return query;
            }
        }
        /// <summary>
        /// Handles two shapes in order. First, the first FROM table is itself a derived table,
        /// which is merged via RewriteSelectOverQuery when CanMergeQueries allows it. Second, a
        /// join whose first joined table holds a derived table, which is handed to
        /// NormalizeJoinedTables. Any shape that fails these checks raises the not-supported error,
        /// and non-select statements are returned unchanged.
        /// </summary>
        private static EvdeFen.Sql.SqlQueryStatement NormalizeTableExpression(EvdeFen.Sql.SqlQueryStatement query) {
            EvdeFen.Sql.SqlQueryStatement select;
            if (query is EvdeFen.Sql.SqlSelectStatement) {
                select = (EvdeFen.Sql.SqlSelectStatement)query;
                // Searches the first table's whole tree, including nested joins and the join
                // chain, before trying either rewrite.
                if (HasNestedQueryTable(query.GetTable())) {
                    if (query.GetTable().IsNestedQueryTable()) {
                        EvdeFen.Sql.SqlStatement nested = query.GetTable().GetQuery();
                        // The inner statement is cast to a query statement before the merge check;
                        // CanMergeQueries then rejects inner statements that are not selects.
                        bool canMerge = CanMergeQueries(query, (EvdeFen.Sql.SqlQueryStatement)nested);
                        if (canMerge) {
                            select = (EvdeFen.Sql.SqlSelectStatement)RewriteSelectOverQuery((EvdeFen.Sql.SqlSelectStatement)query, query.GetTable());
                        } else {
                            ThrowNormalizationNotSupported("normalizeTableExprWithQuery", query);
                        }
                    }
                    // Only the first link of the join chain is inspected here; later joined tables
                    // are not checked by this condition.
                    bool joinsNestedQuery = HasJoins2(query) && HasNestedQueryTable(query.GetTable().GetJoin().GetTable());
                    if (joinsNestedQuery) {
                        object joinedTable = query.GetTable().GetJoin().GetTable();
                        // The joined derived table must have no joins of its own and must not be a
                        // parenthesised nested join, or normalization is refused.
                        bool canNormalize = !HasJoins2(((EvdeFen.Sql.SqlTable)joinedTable).GetQuery()) && !((EvdeFen.Sql.SqlTable)joinedTable).IsNestedJoinTable();
                        if (canNormalize) {
                            object first = ((EvdeFen.Sql.SqlSelectStatement)select).GetTable();
                            // One-element array so NormalizeJoinedTables can hand back a
                            // replacement first table.
                            EvdeFen.Sql.SqlTable[] firstTables = { first as EvdeFen.Sql.SqlTable };
                            select = NormalizeJoinedTables((EvdeFen.Sql.SqlSelectStatement)select, firstTables);
                        } else {
                            ThrowNormalizationNotSupported("normalizeTableExprWithQuery", query);
                        }
                    }
                }
                return (EvdeFen.Sql.SqlSelectStatement)select;
            } else {
                // Statements other than selects have no FROM tree to normalize.
                return query;
            }
        }
        /// <summary>
        /// Reports whether a table, its nested join, or any table along its join chain (searched
        /// recursively) wraps a subquery. Null gives false. For a JOIN (SELECT ...) b the loop
        /// reaches b and returns true.
        /// </summary>
        private static bool HasNestedQueryTable(EvdeFen.Sql.SqlTable table) {
            bool found = false;
            if (null == table) {
                return found;
            }
            // A direct subquery ends the search, without looking at the nested join.
            if (table.GetQuery() != null) {
                found = true;
            } else {
                if (table.GetNestedJoin() != null) {
                    found = HasNestedQueryTable(table.GetNestedJoin());
                }
            }
            if (!found) {
                // Each joined table is searched recursively, including its own nested joins; the
                // loop stops at the first hit.
                for (object join = table.GetJoin(); null != join; join = ((EvdeFen.Sql.SqlJoin)join).GetTable().GetJoin()) {
                    if (HasNestedQueryTable((EvdeFen.Sql.SqlTable)(object)((EvdeFen.Sql.SqlJoin)join).GetTable()) == true) {
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }
        /// <summary>
        /// True when any entry in the FROM list contains a derived table anywhere in its tree; an
        /// empty collection gives false.
        /// </summary>
        private static bool AnyTableHasNestedQuery(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables) {
            bool found = false;
            foreach (EvdeFen.Sql.SqlTable table in tables) {
                if (HasNestedQueryTable(table)) {
                    found = true;
                    break;
                }
            }
            return found;
        }
    }
}
