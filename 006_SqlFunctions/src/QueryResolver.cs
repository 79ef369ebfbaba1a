/*
 * Resolves the column references of a query tree against table metadata and generates one SELECT
 * statement per table or nested join. GetOrderedNodes lazily derives the distinct root nodes from
 * the groups given by SetTableMap and sorts them by sort key. It splits off an optional root into
 * the left list and, when separateGrouped is set, an unbound grouped root into the right list.
 * ResolveAllColumns binds column nodes to ColumnInfo and expands star columns in place, and
 * UpdateColumns pushes the collected column nodes into the command created by Initialize.
 * InitializeTableResolver creates the clause builder that BuildSelectStatement, ContainsTable,
 * GetQueryParameters and GetJoinConditions need, so Initialize, SetTableMap and
 * InitializeTableResolver must run before those.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal class QueryResolver : IBindingSource
    {
        /// <summary>
        /// Node groups keyed by string, set by SetTableMap. GetOrderedNodes walks each member up to
        /// its root.
        /// </summary>
        private ComparerStore<String, NodeGroupSet> nodeGroups;
        /// <summary>
        /// Cache of the sorted roots. It is null until GetOrderedNodes first runs, is returned as
        /// is afterwards, and is edited in place by ResolveAllColumns.
        /// </summary>
        private ExpressionList<ColumnSource> orderedNodes;
        private QueryCommand command;
        private QueryClauseBuilder clauseBuilder;
        /// <summary>
        /// Exposed through SetFlag and GetFlag only. No other member of this class reads it.
        /// </summary>
        private bool flag = false;
        /// <summary>
        /// Count of sorted roots that are neither parent-bound, parent-grouped nor terminal, raised
        /// by the extra columns each star expansion adds.
        /// </summary>
        private int selectCount = 0;
        /// <summary>
        /// Optional root followed by its flattened leaves. The list stays empty if no optional root
        /// is found.
        /// </summary>
        private ExpressionList<ColumnSource> leftNodes = new ExpressionList<ColumnSource>();
        /// <summary>
        /// Unbound grouped root followed by its flattened leaves. It is filled only when
        /// separateGrouped is true.
        /// </summary>
        private ExpressionList<ColumnSource> rightNodes = new ExpressionList<ColumnSource>();
        private bool separateGrouped = false;
        /// <summary>
        /// Table lists keyed by nesting level. The level 0 list seeds the clause builder in
        /// InitializeTableResolver.
        /// </summary>
        private TypedHashtable<int, ExpressionList<SqlTable>> tablesByLevel = new TypedHashtable<int, ExpressionList<SqlTable>>();
        private int depth = 0;
        private int position = 0;
        private SqlValueCache valueCache;
        public QueryResolver ()
        {
        }

        /// <summary>
        /// Gathers the column nodes under every ordered root, then under the first left and first
        /// right node, and hands the combined list to the command. The command must already exist,
        /// so Initialize has to come first.
        /// </summary>
        private void UpdateColumns ()
        {
            ExpressionList<BaseQueryNode> columns = new ExpressionList<BaseQueryNode>();
            ExpressionList<BaseQueryNode> extra;
            foreach (ColumnSource node in orderedNodes)
            {
                columns.AddRange(CollectColumnNodes(node));
            }
            extra = new ExpressionList<BaseQueryNode>();
            foreach (ColumnSource node in leftNodes)
            {
                extra.AddRange(this.CollectColumnNodes(node));
                // Only the first entry is visited because it is the side root, and the leaves
                // stored after it already lie inside its subtree.
                break;
            }
            foreach (ColumnSource node in rightNodes)
            {
                extra.AddRange(this.CollectColumnNodes(node));
                break;
            }
            foreach (BaseQueryNode column in extra)
            {
                columns.Add(column);
            }
            command.SetColumns(columns);
        }

        /// <summary>
        /// Recursively replaces each expression by its leaf operands. Aggregates are kept whole
        /// without descending into them, and nodes with null or empty operand lists count as
        /// leaves. For example, a parent with operands aggregate A and constant c yields [A, c].
        /// </summary>
        private ExpressionList<ColumnSource> FlattenLeaves (ExpressionList<Expression> expressions)
        {
            ExpressionList<ColumnSource> leaves = new ExpressionList<ColumnSource>();
            ColumnSource node;
            ExpressionList<Expression> children;
            ExpressionList<ColumnSource> result;
            foreach (Expression item in expressions)
            {
                node = item;
                if (node is IAggregate)
                {
                    leaves.Add(node);
                }
                else
                {
                    children = node.GetOperands();
                    if (children == null || children.GetCount() == 0)
                    {
                        leaves.Add(node);
                    }
                    else
                    {
                        leaves.AddRange(FlattenLeaves(children));
                    }
                }
            }
            result = leaves;
            return result;
        }

        /// <summary>
        /// Binds the column nodes in the subtree of node that belong to table, working bottom-up.
        /// Children are resolved first, and any expansion a child returns is substituted into the
        /// parent. The method returns null for a column of another table alias and for a column
        /// bound in place. For a star column it returns one clone per matching ColumnInfo, since
        /// only that branch sets expanded. Ordinals are offset plus the ColumnInfo ordinal, so
        /// offset 3 and ordinal 2 give 5.
        /// </summary>
        private ExpressionList<BaseQueryNode> ResolveNodeColumns (bool adaptInfo, bool qualifyNames, TypedHashtable<String, ColumnInfo> columnsByName, ColumnInfo[] columns, ColumnSource node, SqlTable table, int offset)
        {
            ExpressionList<Expression> children = node.GetOperands();
            ExpressionList<BaseQueryNode> expanded = null;
            Expression child;
            BaseQueryNode column;
            bool recognized;
            ColumnInfo info;
            BaseQueryNode copy;
            int ordinal;
            ColumnInfo match;
            String key;
            ExpressionList<BaseQueryNode> result;
            if (children != null)
            {
                foreach (Expression item in children)
                {
                    child = item;
                    expanded = this.ResolveNodeColumns(adaptInfo, qualifyNames, columnsByName, columns, child, table, offset);
                    if (expanded != null)
                    {
                        foreach (BaseQueryNode replacement in expanded)
                        {
                            column = replacement;
                            // Each clone is passed to ReplaceOperand with the original child as
                            // the operand being replaced.
                            node.ReplaceOperand(child, column);
                        }
                        // Reset so that a child's expansion is never mistaken for this node's own
                        // result.
                        expanded = null;
                    }
                }
            }
            if (node is BaseQueryNode)
            {
                column = (BaseQueryNode) node;
                // Column nodes whose table alias differs, compared case-insensitively, are left
                // untouched for the call made with their own table.
                if (!StringHelpers.AreEqualIgnoreCase(column.GetTable().GetAlias(), table.GetAlias()))
                {
                    result = null;
                    return result;
                }
                recognized = false;
                if (StringHelpers.AreEqualIgnoreCase(column.GetName2(), "*"))
                {
                    expanded = new ExpressionList<BaseQueryNode>();
                    recognized = true;
                    foreach (ColumnInfo item in columns)
                    {
                        info = item;
                        // When names are qualified, only ColumnInfo entries with this table's
                        // alias are expanded. Otherwise every entry in the array produces a clone.
                        if (qualifyNames && !StringHelpers.AreEqualIgnoreCase(info.GetTableAlias(), table.GetAlias()))
                        {
                            continue;
                        }
                        // Each clone keeps the star node's position and scope.
                        copy = column.CloneWithScope(column.GetPosition(), column.GetScope());
                        expanded.Add(copy);
                        ordinal = offset + info.GetOrdinal();
                        copy.ApplyColumnInfo(ordinal, this.AdaptColumnInfo(adaptInfo, info, table.GetAlias()));
                    }
                }
                else
                {
                    match = null;
                    // Derived columns are first matched by column alias against the array, taking
                    // the first case-insensitive hit.
                    if (column.IsDerived())
                    {
                        foreach (ColumnInfo item in columns)
                        {
                            info = item;
                            if (StringHelpers.AreEqualIgnoreCase(info.GetColumnAlias(), column.GetAlias()))
                            {
                                match = info;
                                break;
                            }
                        }
                    }
                    if (match == null)
                    {
                        // The key is the lowercased name, with '::' and the table alias appended
                        // when qualifying, so column Id of alias T becomes 'id::t'. Keys in
                        // columnsByName must have this lowercase form to be found.
                        key = qualifyNames ? column.GetName2() + "::" + column.GetTable().GetAlias() : column.GetName2();
                        key = key.ToLower();
                        if (columnsByName.ContainsKey(key))
                        {
                            match = columnsByName.Get(key);
                        }
                    }
                    if (match != null)
                    {
                        recognized = true;
                        ordinal = offset + match.GetOrdinal();
                        column.ApplyColumnInfo(ordinal, this.AdaptColumnInfo(adaptInfo, match, table.GetAlias()));
                    }
                }
                // An unmatched name is an error unless the node is a pseudo column, which then
                // stays unbound.
                if (!recognized && !column.IsPseudoColumn())
                {
                    throw new Exception("Column or function '" + node.GetName() + "' is not recognized");
                }
            }
            result = expanded;
            return result;
        }

        /// <summary>
        /// With adaptInfo false the info is returned as is. Otherwise the info is copied, a
        /// non-empty InternalTableName extra value is blanked, and the copy is rewrapped under the
        /// given table alias.
        /// </summary>
        private ColumnInfo AdaptColumnInfo (bool adaptInfo, ColumnInfo info, String tableAlias)
        {
            String internalName;
            Asn1Codec.ObjectHashtable extraInfo;
            ColumnInfo result;
            if (!adaptInfo)
            {
                result = info;
                return result;
            }
            internalName = info.GetExtraInfo("InternalTableName");
            // The extra info stays null when there is no internal table name, and that null is
            // what the copy constructor receives.
            extraInfo = null;
            if (internalName != null && internalName.Length > 0)
            {
                extraInfo = info.GetExtraInfo();
                extraInfo.Put("InternalTableName", "");
            }
            info = new ColumnInfo(info, extraInfo);
            result = new ColumnInfo(info.GetOrdinal(), info.GetId(), info.GetTableName(), tableAlias, info);
            return result;
        }

        /// <summary>
        /// For a plain table, this records the table in tables and asks the command for the columns
        /// with its alias. For a nested join, it walks the full column list and moves every column
        /// accepted by StringUtil.n for a joined table's alias into the result, recording each
        /// joined table. Because taken columns are removed, each column is claimed at most once.
        /// </summary>
        private ExpressionList<BaseQueryNode> GetTableColumns (SqlTable table, ExpressionList<SqlTable> tables, bool nested)
        {
            ExpressionList<BaseQueryNode> allColumns;
            ExpressionList<SqlTable> joinedTables;
            ExpressionList<BaseQueryNode> selected;
            String alias;
            int index;
            BaseQueryNode column;
            ExpressionList<BaseQueryNode> result;
            if (!nested)
            {
                tables.Add(table);
                result = command.BuildColumnList(table.GetAlias());
                return result;
            }
            allColumns = command.BuildColumnList(null);
            joinedTables = SelectResolver.GetJoinedTables(table);
            selected = new ExpressionList<BaseQueryNode>();
            foreach (SqlTable joined in joinedTables)
            {
                tables.Add(joined);
                alias = joined.GetAlias();
                index = 0;
                // index advances only when nothing was removed, because RemoveAt shifts the next
                // column into the current slot.
                while (index < allColumns.GetCount())
                {
                    column = allColumns.GetAt(index);
                    if (StringUtil.n(alias, column.GetAlias()))
                    {
                        allColumns.RemoveAt(index);
                        selected.Add(column);
                    }
                    else
                    {
                        index++;
                    }
                }
            }
            result = selected;
            return result;
        }

        public void SetFlag (bool value)
        {
            flag = value;
        }

        public bool GetFlag ()
        {
            bool result = flag;
            return result;
        }

        /// <summary>
        /// Must be called before GetOrderedNodes, which iterates these groups. An already cached
        /// orderedNodes is not cleared.
        /// </summary>
        public void SetTableMap (ComparerStore<String, NodeGroupSet> groups, bool separateGrouped)
        {
            nodeGroups = groups;
            this.separateGrouped = separateGrouped;
        }

        /// <summary>
        /// Resolves each ordered root against every table, then the first left and first right node
        /// against each table, and finally pushes the columns to the command. An expanded root is
        /// replaced in place by its columns, and index skips past them. For example, a star root at
        /// index 2 that expands to 4 columns fills indexes 2 to 5, index moves to 5 and then 6, and
        /// selectCount grows by 3.
        /// </summary>
        public void ResolveAllColumns (bool adaptInfo, bool qualifyNames, ExpressionList<SqlTable> tables, TypedHashtable<String, ColumnInfo> columnsByName, ColumnInfo[] columns, int offset)
        {
            // GetOrderedNodes returns the cached list itself, so the insertions below change
            // orderedNodes.
            ExpressionList<ColumnSource> nodes = this.GetOrderedNodes();
            int index = 0;
            while (index < nodes.GetCount())
            {
                ColumnSource node = nodes.GetAt(index);
                foreach (SqlTable table in tables)
                {
                    ExpressionList<BaseQueryNode> expanded = this.ResolveNodeColumns(adaptInfo, qualifyNames, columnsByName, columns, node, table, offset);
                    if (expanded != null && expanded.GetCount() > 0)
                    {
                        nodes.RemoveAt(index);
                        int insertAt = index;
                        foreach (BaseQueryNode column in expanded)
                        {
                            nodes.InsertAt(insertAt++, column);
                        }
                        int added = -1 + expanded.GetCount();
                        index += added;
                        selectCount += added;
                    }
                }
                index++;
            }
            foreach (SqlTable table in tables)
            {
                foreach (ColumnSource node in leftNodes)
                {
                    // The returned list is not used here, so an expansion only reaches the parent
                    // of the expanded child, not the side list.
                    this.ResolveNodeColumns(adaptInfo, qualifyNames, columnsByName, columns, node, table, offset);
                    break;
                }
                foreach (ColumnSource node in rightNodes)
                {
                    this.ResolveNodeColumns(adaptInfo, qualifyNames, columnsByName, columns, node, table, offset);
                    break;
                }
            }
            UpdateColumns();
        }

        /// <summary>
        /// Creates the command that UpdateColumns, GetTableColumns and InitializeTableResolver use,
        /// so this call must come before them.
        /// </summary>
        public void Initialize (QueryParameterCollection parameters, QueryPlanner planner, SqlValueCache cache)
        {
            command = new QueryCommand(parameters, planner);
            valueCache = cache;
        }

        public ParameterSource GetQueryBuilder ()
        {
            // Ensures the ordered nodes, and with them the command's column list, are built before
            // the command is handed out.
            this.GetOrderedNodes();
            ParameterSource result = command;
            return result;
        }

        /// <summary>
        /// Post-order walk: a node's descendant column nodes come before the node itself. A column
        /// node with two column children therefore yields child1, child2, node.
        /// </summary>
        private ExpressionList<BaseQueryNode> CollectColumnNodes (ColumnSource node)
        {
            ExpressionList<BaseQueryNode> columns = new ExpressionList<BaseQueryNode>();
            ExpressionList<Expression> children = node.GetOperands();
            ExpressionList<BaseQueryNode> result;
            if (children != null)
            {
                foreach (Expression child in children)
                {
                    columns.AddRange(this.CollectColumnNodes(child));
                }
            }
            if (node is BaseQueryNode)
            {
                columns.Add((BaseQueryNode)node);
            }
            result = columns;
            return result;
        }

        /// <summary>
        /// Writes the catalog, schema and name as quoted parts joined by dots, skipping null parts,
        /// then ' AS ' and the quoted alias if the alias is not empty. With only schema S, name T
        /// and alias a, this gives quoted S, '.', quoted T, ' AS ', quoted a.
        /// </summary>
        private TextBuilder AppendTableName (TextBuilder sql, SqlTable table)
        {
            bool qualified = false;
            String alias;
            TextBuilder result;
            if (table.GetCatalog() != null)
            {
                sql = ColumnNode.AppendQuoted(sql, table.GetCatalog());
                qualified = true;
            }
            if (table.GetSchema() != null)
            {
                if (qualified)
                {
                    // A dot is written only after an earlier part has been written.
                    sql.TO(".");
                }
                sql = ColumnNode.AppendQuoted(sql, table.GetSchema());
                qualified = true;
            }
            if (table.GetName() != null)
            {
                if (qualified)
                {
                    sql.TO(".");
                }
                sql = ColumnNode.AppendQuoted(sql, table.GetName());
            }
            alias = table.GetAlias();
            if (!StringHelpers.IsNullOrEmpty(alias))
            {
                sql.TO(" AS ");
                sql = ColumnNode.AppendQuoted(sql, alias);
            }
            result = sql;
            return result;
        }

        private String BuildClauses (ExpressionList<SqlTable> tables)
        {
            // clauseBuilder must already exist, which InitializeTableResolver ensures.
            String result = clauseBuilder.BuildWhereClause(this.GetOrderedNodes(), tables);
            return result;
        }

        /// <summary>
        /// Builds the cache on the first call. Each group member is followed up GetSource to its
        /// root. Optional roots, and parent-grouped roots that are not parent-bound when
        /// separateGrouped is true, go to the side lists, and all other roots are deduplicated.
        /// Only the last optional root and the last grouped root seen are kept. The remaining roots
        /// are sorted by ascending sort key.
        /// </summary>
        public ExpressionList<ColumnSource> GetOrderedNodes ()
        {
            if (orderedNodes != null)
            {
                return orderedNodes;
            }
            ColumnSource optionalRoot = null;
            ColumnSource groupedRoot = null;
            Dictionary<ColumnSource, Object> roots = new Dictionary<ColumnSource, Object>();
            foreach (NodeGroupSet group in nodeGroups.Values)
            {
                foreach (Expression member in group.AsList())
                {
                    ColumnSource root = member;
                    while (root.GetSource() != null)
                    {
                        root = root.GetSource();
                    }
                    if (root.IsOptional())
                    {
                        optionalRoot = root;
                    }
                    else if (separateGrouped && root.IsParentGrouped() && ! root.IsParentBound())
                    {
                        groupedRoot = root;
                    }
                    else if (!roots.ContainsKey(root))
                    {
                        // The dictionary serves as a set of roots, with Marker as the placeholder
                        // value.
                        roots.Add(root, Marker);
                    }
                }
            }
            if (optionalRoot != null)
            {
                leftNodes = FlattenLeaves(optionalRoot.GetOperands());
                // The root goes ahead of its leaves, the position that UpdateColumns and
                // ResolveAllColumns read when they visit only the first entry.
                leftNodes.Insert(0, optionalRoot);
            }
            if (groupedRoot != null)
            {
                rightNodes = FlattenLeaves(groupedRoot.GetOperands());
                rightNodes.Insert(0, groupedRoot);
            }
            ExpressionList<ColumnSource> nodes = new ExpressionList<ColumnSource>();
            foreach (ColumnSource node in roots.Keys)
            {
                nodes.Add(node);
            }
            ColumnSource[] sorted = (ColumnSource[]) nodes.ToTypedArray(typeof(ColumnSource));
            Array.Sort<ColumnSource>(sorted, new QueryResolver.DepthComparer());
            // Recomputed from scratch over the sorted roots, which discards any earlier
            // star-expansion additions.
            selectCount = 0;
            foreach (ColumnSource node in sorted)
            {
                if (node.IsParentBound() || node.IsParentGrouped() || node.IsTerminal())
                {
                    continue;
                }
                selectCount++;
            }
            nodes.Clear();
            nodes.AddRange(sorted);
            orderedNodes = nodes;
            // Pushing the columns here requires command, so Initialize must have run.
            UpdateColumns();
            return nodes;
        }

        public int GetSelectCount ()
        {
            int result = selectCount;
            return result;
        }

        public int GetDepth ()
        {
            int result = depth;
            return result;
        }

        public void SetDepth (int value)
        {
            depth = value;
        }

        public int GetPosition ()
        {
            int result = position;
            return result;
        }

        public void SetPosition (int value)
        {
            position = value;
        }

        public ExpressionList<ColumnSource> GetLeftNodes ()
        {
            ExpressionList<ColumnSource> result = leftNodes;
            return result;
        }

        public ExpressionList<ColumnSource> GetRightNodes ()
        {
            ExpressionList<ColumnSource> result = rightNodes;
            return result;
        }

        public ExpressionList<SqlTable> GetTables (int level)
        {
            ExpressionList<SqlTable> result = tablesByLevel.Get(level);
            return result;
        }

        /// <summary>
        /// Level 0 must be set before InitializeTableResolver, which seeds the clause builder with
        /// that list.
        /// </summary>
        public void SetTables (int level, ExpressionList<SqlTable> tables)
        {
            if (tablesByLevel == null)
            {
                tablesByLevel = new TypedHashtable<int, ExpressionList<SqlTable>>();
            }
            tablesByLevel.Replace(level, tables);
        }

        /// <summary>
        /// Creates the clause builder only once, so later calls with a different level or different
        /// options have no effect. It seeds the builder with the ordered nodes and the level 0
        /// tables, so SetTableMap and SetTables(0, ...) should come first.
        /// </summary>
        public void InitializeTableResolver (int level, int options)
        {
            if (clauseBuilder == null)
            {
                clauseBuilder = new QueryClauseBuilder(level, options, command.GetPlanner());
                clauseBuilder.Initialize(this.GetOrderedNodes(), tablesByLevel.Get(0));
            }
        }

        public bool ContainsTable (SqlTable table)
        {
            // Returns what the clause builder's IsAlwaysFalse reports for the table.
            bool result = clauseBuilder.IsAlwaysFalse(table);
            return result;
        }

        public SqlValueCache GetContext ()
        {
            SqlValueCache result = valueCache;
            return result;
        }

        public QueryParameterCollection GetQueryParameters (SqlTable table)
        {
            QueryParameterCollection result = clauseBuilder.GetParameters(table);
            return result;
        }

        public ComparerStore<BaseQueryNode, FlaggedColumns> GetJoinConditions (SqlTable table, int level)
        {
            // Delegates to the clause builder's join plan for the table at the given level, over
            // the ordered nodes.
            ComparerStore<BaseQueryNode, FlaggedColumns> result = clauseBuilder.GetJoinPlan(this.GetOrderedNodes(), table, level);
            return result;
        }

        /// <summary>
        /// Builds and parses a SELECT for one table or nested join. The column list comes from
        /// GetTableColumns, the FROM part from the quoted table name or the nested join, and the
        /// trailing text from the clause builder for the tables collected along the way. If a
        /// statement is given, the parsed result is normalized through it.
        /// </summary>
        public SqlParser BuildSelectStatement (SqlTable table, bool nested, IDataStatement statement)
        {
            ExpressionList<SqlTable> tables = new ExpressionList<SqlTable>();
            ExpressionList<BaseQueryNode> columns = GetTableColumns(table, tables, nested);
            TextBuilder sql = new TextBuilder();
            sql.TO("SELECT ");
            // An empty column list selects everything.
            bool selectAll = columns.GetCount() == 0;
            bool hasComputed = false;
            BaseQueryNode column;
            bool wroteColumn;
            String clauses;
            SqlParser parsed, result;
            foreach (BaseQueryNode item in columns)
            {
                column = item;
                selectAll = selectAll || StringHelpers.AreEqualIgnoreCase(column.GetAlias(), "*");
                hasComputed = hasComputed || column.IsPseudoColumn() || column.IsDerived();
            }
            wroteColumn = false;
            if (selectAll)
            {
                sql.TO("[*]");
                wroteColumn = true;
            }
            // Under a star only pseudo or derived columns are added. For example, plain column a
            // plus pseudo column p writes 'a, p', while a star column plus p writes '[*], p'.
            if (!selectAll || hasComputed)
            {
                foreach (BaseQueryNode item in columns)
                {
                    column = item;
                    if (selectAll && !(column.IsPseudoColumn() || column.IsDerived()))
                    {
                        continue;
                    }
                    if (wroteColumn)
                    {
                        sql.TO(", ");
                    }
                    sql = column.AppendSql(sql);
                    wroteColumn = true;
                }
            }
            sql.TO(" FROM ");
            if (nested)
            {
                sql.TO(SqlBuilder.CreateBuilder().BuildTable(table.GetNestedJoin()));
            }
            else
            {
                sql = AppendTableName(sql, table);
            }
            // tables now holds the plain table or the joined tables recorded by GetTableColumns.
            clauses = BuildClauses(tables);
            sql.TO(" ").TO(clauses);
            parsed = SqlParser.Parse(sql.ToString());
            if (statement != null)
            {
                statement.Normalize(parsed);
            }
            result = parsed;
            return result;
        }
        /// <summary>
        /// Shared placeholder value for the root set in GetOrderedNodes.
        /// </summary>
        static private Object Marker = new Object();
        /// <summary>
        /// Orders nodes by ascending GetSortKey.
        /// </summary>
        public sealed class DepthComparer : IComparer<ColumnSource>
        {
            public int Compare (ColumnSource left, ColumnSource right)
            {
                int result = left.GetSortKey() - right.GetSortKey();
                return result;
            }
        }
    }

}
