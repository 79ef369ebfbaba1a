/*
 * Turns a parsed SELECT statement into executor operator trees and records, for each column
 * reference, where in those trees a table's data has to be plugged in. OnCollectSources drives
 * compilation in this order: explicit joins, then the column list, WHERE, GROUP BY and ORDER BY
 * together, HAVING, and finally OFFSET/LIMIT. ConvertImpl turns each clause into operator nodes.
 * ResolvePluggedOperand binds their plugged operands to a source table and registers them in the
 * shared sourceMap. OnAnalyzeSources later links this map with the enclosing statement's map,
 * validates star and grouping usage, and hands the feeding map and the HavingClause flag to the
 * compilation result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

using Asn1Codec;
using EvdeFen.Sql;

namespace execmodel
{
    /**
     * Compiles a SELECT statement into the tree of executors.
     */
    public partial class SelectStatement : Statement<IDataConnection>
    {
        /**
         * Paths of the source columns collected for this statement.
         */
        private SourceMap sourceMap;

        /**
         * Data access handed over to the subquery executors.
         */
        private IDataAccessExt dataAccess;

        /**
         * Set when the ordering cannot be merged into the grouping.
         */
        private bool HavingClause;

        internal SelectStatement(IDataConnection connection, IDataAccessExt dataAccess, SqlStatement statement, Statement<IDataConnection> parent)
            : base(connection, statement, parent)
        {
            // The map is created before Init() so that anything Init triggers, such as the OnInit
            // override that clears it, finds an instance.
            this.sourceMap = new SourceMap();
            this.HavingClause = false;
            Init();
            // dataAccess is only read later, when subquery and EXISTS executors are built during
            // conversion.
            this.dataAccess = dataAccess;
        }

        /**
		 * Returns true if the given function names indicates an aggregate function.
		 */
        public static bool IsAggregateFunction(string formulaName)
        {
            // Matching is case-insensitive against ten aggregate names, so "sum", "Sum" and "SUM"
            // all select the AggregateColumn branch of ConvertColumn.
            return 
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.Avg) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.Count) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.CountBig) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.Min) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.Max) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.Sum) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.Var) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.Stdev) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.StdevP) ||
                Utilities.EqualsIgnoreCase__ (formulaName, EvdeFen.Functions.DummyAggregate.VarP);
        }

        /**
		 * Throw the descriptive exception for a column with ambiguous source nodes in the quering operator.
         */
        public static void RaiseAmbiguousColumn(string column, SqlTable table)
        {
            // The table part is appended only when a table with a full name is given; for column
            // "id" and table "dbo.t" the message reads "Column 'id' was specified multiple times
            // for 'dbo.t'".
            throw new Exception("Column '" + column + "' was specified multiple times" + (
                table == null || table.GetFullName() == null ? "" : " for '" + table.GetFullName() + "'"));
        }

        /**
		 * Throw the descriptive exception for a table without appropriate source provided to the executors stack.
         */
        private static void RaiseUnknownTable(string table, Exception inner)
        {
            throw new Exception("Unknown table '"+table+"'", inner);
        }

        /**
		 * Throw the descriptive exception for * in the inappropriate clause.
         */
        private static void RaiseSourceNotAllowed(IPlugOperand path)
        {
            // The loop climbs from the offending operand to the topmost operator, whose Name()
            // identifies the clause used in the message.
            IOperator parent = path == null ? null : path.Parent();
            while (parent != null && parent.Parent() != null)
            {
                parent = parent.Parent();
            }

            throw new Exception("* cannot be put into clause " + parent.Name());
        }

        /**
		 * Throw the descriptive exception for a column with nor appropriate source provided to the executors stack.
         */
        private static void RaiseUnknownColumn(IPlugOperand feedingOperand, Exception inner)
        {
            // ".." stands in for the column name when no operand is given, so the message can
            // still be built.
            string column = feedingOperand == null ? ".." : feedingOperand.SourcColumn();
            IOperator parent = feedingOperand == null ? null : feedingOperand.Parent();
            // As in RaiseSourceNotAllowed, the topmost operator names the clause; without a parent
            // the clause part of the message is left out.
            while (parent != null && parent.Parent() != null)
            {
                parent = parent.Parent();
            }

            if (parent != null)
                throw new Exception("Unknown column name '" + column + "'in " + parent.Name(), inner);
            else
                throw new Exception("Unknown column name '" + column + "'", inner);
        }

        /**
		 * Throw the descriptive exception for the column out of group or aggregate method.
         */
        private static void RaiseGroupByClauseRequired(string column, string clauseName)
        {
            // The message is assembled piece by piece: column name, then clause name, then the
            // fixed explanation, e.g. "Column or expression 'a' is invalid in the ORDER BY clause
            // because ...".
            Object excBuild = new StringBuilder();
            ((StringBuilder)excBuild).Append("Column or expression '").Append(column).Append("' is invalid in the ");
            ((StringBuilder)excBuild).Append(clauseName);
            ((StringBuilder)excBuild).Append(" clause because it is not contained in either an aggregate function or the GROUP BY clause.");
            throw new Exception(((StringBuilder)excBuild).ToString());
        }

        /**
		 * Makes resolution of plug references.
		 * 
		 * INPUT:
		 *  left - Path description of the outer statement (if any).
		 *  right - Path description of this statement. 
		 * OUTPUT:
		 *  - none
		 * RETURN:
		 *  - Nothing 
		 */
        private void AnalyzeOperatorTree(SourceMap left, SourceMap right, int nestingLevel)
        {
            // A statement without an enclosing statement has no outer map, so there is nothing to
            // link.
            if (left == null)
                return;

            //1. Repath all nested subqueries.
            #region NESTED SUBQUERY RE-PATHING
            TypedList<IPlugOperand> nestedPlugRefs = new TypedList<IPlugOperand>();
            // The outer paths are copied into a separate list first, because the loop below
            // removes and adds paths in the outer map while it runs.
            foreach (SourceMap.SourceNode sourceNode in left.Values)
            {
                foreach (IPlugOperand plug in sourceNode.Paths())
                {
                    nestedPlugRefs.Add(plug);
                }  
            }

            foreach (IPlugOperand nestedPath in nestedPlugRefs)
            {
                string column = nestedPath.SourcColumn();
                string table = nestedPath.SourceTable().GetName();
                // A star in the outer statement is replaced by one projection path per column of
                // this statement, numbered upward from the star's own rank. For example, a star at
                // rank 2 over inner columns a and b yields paths at ranks 2 and 3.
                if (string.Equals(column, "*"))
                {//Expand the star by the columns of the nested query.
                    int rank = nestedPath.GetTargetRank();
                    left.RemovePath(nestedPath);

                    foreach (SourceMap.SourceNode resolvedNode in right.Values)
                    {
                        // A star cannot be expanded over an inner column that has more than one
                        // non-criteria path, because it would be unclear which one to project.
                        if (resolvedNode.IsMulptiple())
                            RaiseAmbiguousColumn(nestedPath.SourcColumn(), nestedPath.SourceTable());

                        foreach (IPlugOperand resolvedPath in resolvedNode.Paths())
                        {
                            // Criteria paths are not projected outward. The break below takes just
                            // the first non-criteria path of each inner column.
                            if (resolvedPath.IsCriteria())
                                continue;

                            left.CreateColumnProjectionPath(
                                resolvedPath.NestedLevel(),
                                rank++,
                                resolvedPath);
                            break;
                        }
                    }
                }
                else
                {
                    // The key matches the "recordset.name" key that SourceMap.GetPathKey builds,
                    // so an outer reference t.x finds the inner column registered under the same
                    // key.
                    string nestedKey = table + "." + column;
                    if (right.ContainsKey(nestedKey))
                    {//Nested source has been found
                        SourceMap.SourceNode nestedNode = right.Get3(nestedKey);

                        if (nestedNode.IsMulptiple())
                            RaiseAmbiguousColumn(nestedPath.SourcColumn(), nestedPath.SourceTable());

                        foreach (IPlugOperand nesterSource in nestedNode.Paths())
                        {
                            if (nesterSource.IsCriteria())
                                continue;

                            // Each non-criteria path of the inner column feeds the outer
                            // reference, which connects the outer operand to the inner query's
                            // result.
                            nestedPath.FeedBy(nesterSource);
                        }
                    }
                }
            }
            #endregion

            //2. Now update this maps.
            foreach (SourceMap.SourceNode sourceNode in right.Values)
            {
                // Inner criteria paths are copied into the outer map with rank -1.
                // NormalizePathValue turns that rank into int.MaxValue because they are criteria,
                // so they sit after all projected columns.
                foreach (IPlugOperand source in sourceNode.Paths())
                {
                    if (!source.IsCriteria())
                        continue;

                    left.CreateColumnProjectionPath(
                        source.NestedLevel(),
                        -1,
                        source);
                }
            }
        }

        /**
		 * Registers the path of a resolved source column.
		 */
        private void RegisterPluggedOperand(IPlugOperand operand)
        {
            // GetFeedingMap groups paths by SourceTable().GetFullName(), so every registered path
            // needs a table.
            Debug.Assert(operand.SourceTable() != null);
            // Paths are registered at this statement's nesting level; rank -1 lets
            // NormalizePathValue choose the rank.
            this.sourceMap.CreateColumnProjectionPath(GetLevel(), -1, operand);
        }

        /**
		 * Assigns the source table to the plugged operand and registers its path.
		 */
        protected void ResolvePluggedOperand(IPlugOperand feedingOperand, TypedList<SqlTable> queriedTables)
        {
            Debug.Assert(feedingOperand != null);
            Debug.Assert(feedingOperand.IsStaticValue() || !Utilities.IsNullOrEmpty__(feedingOperand.SourcColumn()));

            SqlTable table = feedingOperand.SourceTable();
            // Operands written with an explicit table already carry it, so only unqualified
            // references are resolved against the queried tables.
            if (table == null)
            {
                string column = feedingOperand.SourcColumn();
                // With no queried tables an unqualified column cannot be resolved at all, and
                // RaiseUnknownColumn throws.
                if (queriedTables.GetCount() == 0)
                    RaiseUnknownColumn(feedingOperand, null);

                // An unqualified column is ambiguous when several tables are queried, except for
                // pseudo sources, which fall through to the first table.
                if (queriedTables.GetCount() > 1 && !feedingOperand.IsPseudoSrc())
                {
                    // For example, SELECT * FROM a JOIN b registers one copy of the star for a and
                    // one for b. A table with a nested join contributes one copy per table behind
                    // that join.
                    if (ByteConverter.EqualsOrdinalIgnoreCase(column, "*"))
                    {//Star is fed by every queried table.
                        foreach (SqlTable queriedTable in queriedTables)
                        {
                            foreach (SqlTable nestedTable in ExtractNestedSources(queriedTable))
                            {
                                IPlugOperand copy = feedingOperand.MakeCopy(feedingOperand.NestedLevel(), feedingOperand.AssociatedNode());
                                copy.SetSourceTable(nestedTable);
                                RegisterPluggedOperand(copy);
                            }
                        }
                        // The original star operand is not registered; only its per-table copies
                        // are.
                        return;
                    }

                    RaiseAmbiguousColumn(column, null);
                }
                else
                {
                    // A single queried table, or a pseudo source, is bound to the first table in
                    // the list.
                    feedingOperand.SetSourceTable(queriedTables.Get(0));
                }
            }

            RegisterPluggedOperand(feedingOperand);
        }

        /**
		 * Collects the tables joined to the given table.
		 */
        private static void CollectNestedSources(TypedList<SqlTable> sources, SqlTable table)
        {
            // The joined table is collected before the current one. For T joined to U, neither
            // nested, the list becomes [U, T].
            if (table.HasJoin())
                CollectNestedSources(sources, table.GetJoin().GetTable());

            SqlTable nestedJoin = table.GetNestedJoin();
            // A table with a nested join stands for the tables inside it, so the nested join is
            // collected in its place and the table itself is not added.
            if (nestedJoin != null)
                CollectNestedSources(sources, nestedJoin);
            else
                sources.Add(table);
        }

        /**
		 * Returns the tables hidden behind a nested join of the given table, or the table itself.
		 */
        public static TypedList<SqlTable> ExtractNestedSources(SqlTable table)
        {
            TypedList<SqlTable> sources = new TypedList<SqlTable>();
            // Without a nested join the table is its own single source; otherwise only the tables
            // found behind the nested join are returned.
            if (table.GetNestedJoin() != null)
                CollectNestedSources(sources, table.GetNestedJoin());
            else
                sources.Add(table);

            return sources;
        }

        /**
		 * Converts a column clause into an executor node.
		 */
        private IOperand ConvertColumn(SqlColumn column, IOperator parent, bool havingClause, TypedList<SqlTable> tables)
        {
            if (column is SqlFormulaColumn)
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;
                IOperand result = null;
                string name = formula.GetColumnName();
                // Names are normalized before any comparison, so the aggregate, DISTINCT and
                // marker checks and the function lookup see the same form.
                if (name != null)
                    name = MelmeTro.unauth_rst.NormalizeName(name);

                // Set only for the ColumnList case, where the parameters are converted without a
                // parent.
                bool detachParameters = false;
                if (IsAggregateFunction(name))
                {
                    result = new AggregateColumn(formula, parent);
                }
                else if (Utilities.EqualsIgnoreCase__(name, "DISTINCT"))
                {
                    result = new DistinctOperator(formula, parent);
                }
                else if (Utilities.EqualsIgnoreCase__(name, FormulaColumnSource.FunctionValueMarker))
                {
                    result = new FormulaColumnSource(name, parent);
                }
                else
                {
                    IDataConnection context = Context();
                    // Names that are not aggregates, DISTINCT or the function value marker are
                    // looked up as functions on the connection.
                    IFunction function = context.ResolveFunction(name);
                    Debug.Assert(function != null);

                    if (function != null && function.IsEvaluatedOnServer())
                    {//Server side function may refer a single table only.
                        // Parameters are converted here just to collect the tables they reference,
                        // keyed by normalized alias, so repeated references to one table count
                        // once. f(t.a, t.b) passes the check, while f(t.a, u.b) throws.
                        TypedHashtable<string, SqlTable> serverTables = new TypedHashtable<string, SqlTable>();
                        foreach (SqlExpression parameter in formula.GetParameters())
                        {
                            IOperand argument = ConvertImpl(parameter, formula.GetAlias(), null, null, havingClause, tables);
                            CollectSourceTables(argument, serverTables);
                        }

                        if (serverTables.GetCount() > 1)
                            throw new Exception("Statement clause with server-side function is not supported: " + SqlBuilder.CreateBuilder().BuildExpr(formula));

                        // The single collected table, or null when the parameters reference no
                        // table, becomes the source of the ServerSourcePath; the parameters
                        // themselves are not attached to it.
                        SqlTable serverTable = null;
                        foreach (SqlTable sourceTable in serverTables.GetValueCollection())
                        {
                            serverTable = sourceTable;
                            break;
                        }

                        return new ServerSourcePath(formula, parent, serverTable);
                    }

                    // Inside a formula source, an aggregate, a criteria, or a GROUP BY or ORDER BY
                    // branch, a function becomes a PredicateFunc. Elsewhere, such as at the top of
                    // the column list, it becomes a ColumnList.
                    bool isPredicate = parent != null
                        && (parent is FormulaColumnSource || parent.IsAggregatable() || parent.IsCriteria() || parent.IsGroupBy() || parent.IsOrderBy());
                    if (isPredicate)
                    {
                        result = new PredicateFunc(formula, name, parent, function);
                    }
                    else
                    {
                        result = new ColumnList(name, parent);
                        detachParameters = true;
                    }
                }

                // ReplaceChild is called with null as the replaced child to add each converted
                // argument to the node. In the ColumnList case the arguments are converted with a
                // null parent.
                foreach (SqlExpression parameter in formula.GetParameters())
                {
                    IOperand argument = ConvertImpl(parameter, formula.GetAlias(), detachParameters ? null : result, null, havingClause, tables);
                    result.ReplaceChild(null, argument);
                }

                return result;
            }

            // A plain column stands for itself (its GetExpr is the column): it becomes a source path.
            SqlExpression expr = column.GetExpr();
            // A wrapping column (for example an aliased expression) is converted through its inner
            // expression, keeping the column's alias.
            if (expr != null && !ReferenceEquals(expr, column))
                return ConvertImpl(expr, column.GetAlias(), parent, null, havingClause, tables);

            // A plain general column becomes a SourcePath bound to the column's own table, which
            // may be null and then gets resolved by ResolvePluggedOperand.
            if (column is SqlGeneralColumn)
                return new SourcePath(column, parent, column.GetTable());

            throw new Exception("Not supported clause: " + column.GetColumnName());
        }

        /**
		 * Collects the tables referenced by the plugged operands of the given node.
		 */
        private void CollectSourceTables(IOperator op, TypedHashtable<string, SqlTable> tables)
        {
            // Children are visited before the node itself, so every plugged operand anywhere below
            // op contributes its table.
            if (op.Children() != null)
            {
                foreach (IOperand child in op.Children())
                {
                    CollectSourceTables(child, tables);
                }
            }

            if (op is IPlugOperand)
            {
                SqlTable table = ((IPlugOperand)op).SourceTable();
                if (table != null)
                {
                    string alias = table.GetAlias();
                    // Operands with no alias or with the constant-reference alias do not count as
                    // table references.
                    if (alias != null && !ByteConverter.EqualsOrdinalIgnoreCase(alias, SourceColumn.ConstantReference))
                        tables.Put(MelmeTro.unauth_rst.NormalizeName(alias), table);
                }
            }
        }

        /**
		 * Converts a condition clause into an executor node.
		 */
        private IOperand ConvertCondition(SqlConditionNode condition, string alias, IOperator parent, SqlJoin join, bool havingClause, TypedList<SqlTable> tables)
        {
            if (condition is SqlCondition)
            {
                // Both operands are converted with the executor as parent, so nodes inside them
                // see a criteria context.
                ConditionExecutor executor = new ConditionExecutor((SqlCondition)condition, parent, join, havingClause);
                executor.SetLeft(ConvertImpl(((SqlCondition)condition).GetLeft(), null, executor, null, havingClause, tables));
                executor.SetRight(ConvertImpl(((SqlCondition)condition).GetRight(), null, executor, null, havingClause, tables));
                return executor;
            }

            if (condition is SqlCriteria)
            {
                CriteriaExecutor executor = new CriteriaExecutor((SqlCriteria)condition, parent, join, havingClause);
                SqlExpression left = ((SqlCriteria)condition).GetLeft();
                SqlExpression right = ((SqlCriteria)condition).GetRight();
                // A criteria with one side missing gets a boolean true literal on that side. If
                // both sides are missing, both stay null and ConvertImpl turns each into a NULL
                // literal.
                if (left == null && right != null)
                    left = new SqlValueExpression(SqlValueType.BOOLEAN, "true");
                if (right == null && left != null)
                    right = new SqlValueExpression(SqlValueType.BOOLEAN, "true");

                IOperand leftNode = ConvertImpl(left, null, executor, null, havingClause, tables);
                IOperand rightNode = ConvertImpl(right, null, executor, null, havingClause, tables);
                executor.SetLeft(leftNode);
                executor.SetRight(rightNode);
                return executor;
            }

            if (condition is SqlConditionNot)
            {
                NotExecutor executor = new NotExecutor((SqlConditionNot)condition, parent, join, havingClause);
                // The inner condition keeps the same join and HAVING context as the NOT itself.
                executor.ReplaceChild(null, ConvertImpl(((SqlConditionNot)condition).GetCondition(), null, executor, join, havingClause, tables));
                return executor;
            }

            if (condition is SqlConditionExists)
            {
                SqlQueryStatement subQuery = ((SqlConditionExists)condition).GetSubQuery();
                // The subquery is compiled in a standalone statement, with no parent and no data
                // access, to learn which of its plugs point at outer tables.
                SelectStatement subStatement = new SelectStatement(Context(), null, subQuery, null);
                ICompilationResult subResult = new CompilationResult();
                subStatement.CompileSources(subResult);
                subResult.InitQueryContext(null, null, null);

                TypedList<IPlugOperand> pushedPlugs = new TypedList<IPlugOperand>();
                // Plugs that the subquery pushes towards any of the currently queried tables'
                // aliases are handed to the ExistsExecutor.
                foreach (SqlTable table in tables)
                {
                    foreach (IPlugOperand plug in subResult.GetQueryContext().GetPushedSelectPlugs(table.GetAlias()))
                    {
                        pushedPlugs.Add(plug);
                    }
                }

                SqlSubQueryExpression subQueryExpr = new SqlSubQueryExpression(subQuery);
                // The executor is built over this statement's SQL and data access, not over the
                // temporary statement compiled above.
                return new ExistsExecutor((SqlSelectStatement)GetSqlStatement(), subQueryExpr, pushedPlugs, alias, parent, this.dataAccess, Context());
            }

            throw new Exception("Expression is not supported by condition clause: " + condition);
        }

        /**
		 * Converts an expression into an executor node.
		 */
        private IOperand ConvertImpl(SqlExpression expr, string alias, IOperator parent, SqlJoin join, bool havingClause, TypedList<SqlTable> tables)
        {
            // A missing expression is treated as the NULL value, so callers may pass null
            // operands.
            if (expr == null)
                expr = new SqlValueExpression(SqlValue.GetNullValueInstance());

            if (expr is SqlColumn)
                return ConvertColumn((SqlColumn)expr, parent, havingClause, tables);

            if (expr is SqlConditionNode)
                return ConvertCondition((SqlConditionNode)expr, alias, parent, join, havingClause, tables);

            if (expr is SqlValueExpression)
                return new ExpressionSourceColumn((SqlValueExpression)expr, parent, alias);

            // Only subqueries whose query is a SELECT are converted; anything else reaches the
            // exception below.
            if (expr is SqlSubQueryExpression && ((SqlSubQueryExpression)expr).GetQuery() is SqlSelectStatement)
                return ConvertSubQuery((SqlSubQueryExpression)expr, alias, parent);

            if (expr is SqlExpressionList)
                return ConvertExpressionList((SqlExpressionList)expr, alias, parent, join, havingClause, tables);

            throw new Exception("Expression is not supported: " + expr);
        }

        /**
		 * Converts a subquery into a scalar executor, or a list executor within IN clause.
		 */
        private IOperand ConvertSubQuery(SqlSubQueryExpression subQuery, string alias, IOperator parent)
        {
            // A subquery directly under an IN criteria yields a list of values; in every other
            // position it must yield a single value.
            bool inList = parent != null && parent is CriteriaExecutor && ((CriteriaExecutor)parent).IsInSelect();
            if (!inList)
                return new ScalarSubQuery(subQuery, alias, parent, this.dataAccess, Context());

            return new ScalarListSubQuery(subQuery, alias, parent, this.dataAccess, Context());
        }

        /**
		 * Converts an expression list into IN list executor.
		 */
        private IOperand ConvertExpressionList(SqlExpressionList list, string alias, IOperator parent, SqlJoin join, bool havingClause, TypedList<SqlTable> tables)
        {
            SqlExpression[] items = list.GetExprList();
            // Each list item becomes a child of a ColumnList named "IN", converted with that list
            // as parent.
            ColumnList inList = new ColumnList("IN", parent);
            foreach (SqlExpression item in items)
            {
                inList.ReplaceChild(null, ConvertImpl(item, alias, inList, join, havingClause, tables));
            }

            return inList;
        }

        /**
		 * Returns the plugged operands of the given node; references to the column list are substituted by the columns' expressions.
		 */
        protected TypedList<IPlugOperand> ExtractSourcePluggedOperands(IOperator op, SqlCollection<SqlColumn> selectColumns, SqlJoin join, bool havingClauseBranch, TypedList<SqlTable> tables)
        {
            TypedList<IPlugOperand> plugs = new TypedList<IPlugOperand>();
            if (op == null)
                return plugs;

            TypedList<IOperand> children = op.Children();
            if (children != null)
            {
                // The children are copied to an array first, because substituting a select-list
                // reference replaces a child of op while the loop is running.
                IOperand[] items = children.ToArrayOf(typeof(IOperand));
                foreach (IOperand child in items)
                {
                    plugs.AddRange(ExtractSourcePluggedOperands(child, selectColumns, join, havingClauseBranch, tables));
                }
            }

            // ExistsExecutor is a plugged operand but is not collected; its plugs were gathered
            // when it was built.
            if (op is IPlugOperand && !(op is ExistsExecutor))
            {
                IPlugOperand plug = (IPlugOperand)op;
                int ordinal = -1;
                if (plug.IsOrderBy())
                    ordinal = AsColumnNumberOrDefault(plug.TargetName());

                // ORDER BY, GROUP BY and HAVING operands that are not positions may still name a
                // select-list alias.
                if (ordinal < 0 && (plug.IsOrderBy() || plug.IsGroupBy() || plug.IsHavingCriteria()))
                    ordinal = GetColumnAbsOrdinal(plug, selectColumns);

                if (ordinal >= 0)
                {//Reference to the column list.
                    SqlColumn column = selectColumns.Get(ordinal);
                    IOperator parent = op.Parent();
                    // The select-list expression is converted anew under the plug's parent and
                    // swapped in place of the plug.
                    IOperand substitute = ConvertImpl(column, column.GetAlias(), parent, join, havingClauseBranch, tables);
                    if (parent != null)
                        parent.ReplaceChild(plug, substitute);

                    // Plugs of the substitute are extracted with no select list, so a substituted
                    // expression is never itself looked up in the select list again.
                    return ExtractSourcePluggedOperands(substitute, null, join, havingClauseBranch, tables);
                }

                plugs.Add(plug);
            }

            return plugs;
        }

        private SqlTable TreatImplicitJoins(SqlStatement sql, SqlTable rootTable)
        {
            // The following Treat methods forward to virtual hooks so derived statements can
            // change one compilation step without changing OnCollectSources.
            return OnTreatImplicitJoins(sql, rootTable);
        }

        private void TreatGroups(SqlStatement sql, TypedList<SqlTable> tables)
        {
            OnTreatGroups(sql, tables);
        }

        private void TreatHaving(SqlStatement sql, TypedList<SqlTable> tables)
        {
            OnTreatHaving(sql, tables);
        }

        private void TreatOffsetLimit(SqlStatement sql, ICompilationResult result)
        {
            OnTreatOffsetLimit(sql, result);
        }

        private void TreatExplicitJoins(TypedList<SqlTable> tables)
        {
            // Explicit join handling is skipped when no table was collected, since
            // OnTreatExplicitJoins starts from the first table.
            if (tables.GetCount() > 0)
                OnTreatExplicitJoins(tables);
        }

        private void CollectColumnListSources(SqlStatement sql, TypedList<SqlTable> tables)
        {
            // Column list analysis receives the statement's select columns together with the
            // tables collected so far.
            OnCollectColumnListSources(sql.GetColumns(), tables);
        }

        /**
		 * Resolves the absolute rank of specified column as per the column list.
		 */
        private int GetColumnAbsOrdinal(IPlugOperand column, SqlCollection<SqlColumn> columns)
        {
            // Only operands directly under a clause branch (whose own parent is null) are matched
            // against the select list; references nested inside expressions return -1. A null
            // column list also returns -1.
            if (columns == null || column.Parent() != null && column.Parent().Parent() != null)
                return -1;

            string alias = column.TargetName();
            SqlTable table = column.SourceTable();
            string tableAlias = table == null ? null : table.GetAlias();
            int srcOrdinal = -1, matchingOrdinal = -1;
            foreach (SqlColumn columnClause in columns)
            {
                ++srcOrdinal;
                // Aliases compare case-insensitively. When both the reference and the select
                // column carry table aliases, a matching table returns at once and a different
                // table is skipped.
                if (Utilities.EqualsIgnoreCase__ (alias, columnClause.GetAlias ()))
                {
                    if (tableAlias != null)
                    {
                        Object columnsTable = columnClause.GetTable();
                        if (columnsTable is SqlTable)
                        {
                            string columnTableAlias = ((SqlTable)columnsTable).GetAlias();
                            if (!Utilities.IsNullOrEmpty__ (columnTableAlias))
                            {
                                if (Utilities.EqualsIgnoreCase__ (columnTableAlias, tableAlias))
                                    return srcOrdinal;
                                else
                                    continue; //Skip irreleveant references.
                            }
                        }
                    }

                    // A second unqualified match is ambiguous. SELECT a.x AS x, b.x AS x ... ORDER
                    // BY x throws, while ORDER BY b.x returns 1.
                    if (matchingOrdinal >= 0)
                        SelectStatement.RaiseAmbiguousColumn(alias, table);

                    matchingOrdinal = srcOrdinal; //Preserve matching column reference.                     
                }
            }

            return matchingOrdinal;
        }

        /**
		 * Makes GROUP BY and ORDER BY clauses resolution of plug references.
		 */
        private void OrderByClauseAnalysisScope(SqlCollection<SqlExpression> groupBy, SqlCollection<SqlOrderSpec> orderBy, TypedList<SqlTable> tables, SqlCollection<SqlColumn> columns)
        {
            // Nothing is done unless at least one of GROUP BY and ORDER BY has items.
            if (!(groupBy != null && groupBy.Size() != 0 || orderBy != null && orderBy.Size() != 0))
                return;

            TypedList<IPlugOperand> orderByPath = null;
            OrderGroupOperator orderByBranch = null;
            TypedHashtable<IOperator, SqlOrderSpec> orderMap = null;

            // The flag is recomputed here, so a value left from an earlier run does not leak into
            // this one.
            HavingClause = false; //Reset aggregate level if any
            //ORDER BY SECTION
            if (orderBy != null && orderBy.Size() > 0)
            {
                // orderMap links each converted ORDER BY node to its specification, such as its
                // direction, for the OrderGroupOperator.
                orderMap = new TypedHashtable<IOperator, SqlOrderSpec>();
                orderByBranch = new OrderGroupOperator(null, orderBy);
                orderByBranch.SetOperatorOrderMap(orderMap);

                foreach (SqlOrderSpec clause in orderBy)
                {
                    IOperand column = ConvertImpl(clause.GetExpr(), null, orderByBranch, null, false/*Having clause branch*/, tables);
                    orderByBranch.ReplaceChild(null, column);
                    orderMap.Put(column, clause);
                }

                // The first pass substitutes select-list references (positions or aliases) and
                // binds the remaining plugs to tables.
                orderByPath = ExtractSourcePluggedOperands(orderByBranch, columns, null/*Join clause*/, false/*Having clause branch*/, tables);
                foreach (IPlugOperand arg in orderByPath)
                {
                    //Resolve initial feed
                    ResolvePluggedOperand(arg, tables);
                }

                // The second pass, without a select list, collects the plugs that remain after
                // substitution. An aggregate among them means the ordering cannot be done by the
                // grouping.
                orderByPath = ExtractSourcePluggedOperands(orderByBranch, null, null, false/*Having clause branch*/, tables);
                foreach (IPlugOperand arg in orderByPath)
                {
                    if (arg.IsAggregatable())
                    {
                        HavingClause = true;
                        break;
                    }
                }
            }

            TypedList<IPlugOperand> groupByPath = null;
            OrderGroupOperator groupByBranch = null;
            //GROUP BY SECTION
            if (groupBy != null && groupBy.Size() > 0)
            {
                // The group branch takes the ORDER BY items as well unless ordering needs
                // aggregates.
                groupByBranch = new OrderGroupOperator(groupBy, HavingClause ? null : orderBy);

                foreach (SqlExpression clause in groupBy)
                {
                    IOperand column = ConvertImpl(clause, null, groupByBranch, null, false/*Having clause branch*/, tables);
                    groupByBranch.ReplaceChild(null, column);
                }

                // As for ORDER BY, select-list references are substituted first and the remaining
                // plugs are bound to tables.
                groupByPath = ExtractSourcePluggedOperands(groupByBranch, columns, null/*Join clause*/, false/*Having clause branch*/, tables);
                foreach (IPlugOperand arg in groupByPath)
                {
                    //Resolve initial feed
                    ResolvePluggedOperand(arg, tables);
                }

                // Re-extracted after substitution; below it serves only to tell whether a GROUP BY
                // branch exists.
                groupByPath = ExtractSourcePluggedOperands(groupByBranch, null, null, false/*Having clause branch*/, tables);
            }

            // Merging is tried only when both clauses exist and the ordering uses no aggregates.
            if (HavingClause || orderByPath == null || groupByPath == null)
                return;

            TypedList<IOperand> orderByNodes = orderByBranch.Children();
            TypedList<IOperand> groupByNodes = groupByBranch.Children();

            // The ORDER BY items are walked from the last one backwards so that removing an item
            // does not shift the ones still to visit.
            for (int i = orderByNodes.GetCount() - 1; i >= 0; i--)
            {//Locking update group by paths into order by paths.
                IOperand orderByElement = orderByNodes.Get(i);
                bool orderByElementUsedAggregate = false;
                int y;
                for (y = 0; y < groupByNodes.GetCount(); y++)
                {
                    IOperand groupByElement = groupByNodes.Get(y);
                    if (orderByElement.EqualsToGroup(groupByElement))
                    {//Order branch element has actually been used by group.
                        // The matching group element is promoted and the ORDER BY copy is dropped
                        // together with its source paths, so the column is fed once through the
                        // grouping.
                        groupByBranch.PromoteOperand(groupByElement);
                        foreach (IPlugOperand arg in ExtractSourcePluggedOperands(orderByElement, null, null, false, tables))
                        {//Remove redundant path
                            this.sourceMap.RemovePath(arg);
                        }

                        orderByBranch.RemoveOrderItem(orderByElement);
                        orderByElementUsedAggregate = true;
                        break;
                    }
                }

                // One ORDER BY item that matches no GROUP BY element stops the merge and sets the
                // flag; items already merged in this loop stay merged.
                if (!orderByElementUsedAggregate)
                {//Ordering cannot be merged into grouping.
                    HavingClause = true;
                    return;
                }
            }
        }

        /**
		 * Tries to convert (map) a string that may represent alias for column ordinal.
		 * 
		 * RETURNS: 
		 *  Returns -1 if argin does not conform [0-9]+ pattern, or the mapping number otherwise.
		 */
        private int AsColumnNumberOrDefault(string argin)
        {
            // Only pure digit strings qualify; "2a" or "-1" give -1.
            if (argin == null || !Regex.IsMatch(argin, "^\\d+$"))
                return -1;

            // Positions are 1-based in SQL: "3" maps to index 2, and "0" maps to -1, which callers
            // treat as no position.
            int tmpValue = -1;
            // The pattern allows digit strings too long for int; TryParse then fails and returns
            // 0, so no column index is used.
            int.TryParse(argin, out tmpValue);
            return tmpValue - 1;
        }

        /**
		 * Makes conditional expressions (aka GROUP BY, HAVING etc) resolution of plug references.
		 */
        private void UnboundCriteriaAnalysisScope(SqlConditionNode condition, TypedList<SqlTable> tables, SqlJoin join, bool havingClause, SqlCollection<SqlColumn> columns)
        {
            if (condition == null)
                return;

            // The condition is converted as its own root with no parent, so its top node heads the
            // criteria tree.
            IOperand rootNode = ConvertImpl(condition, null, null, join, havingClause, tables);
            // The select list is passed only for HAVING, letting HAVING refer to select-list
            // aliases; WHERE and join conditions pass null.
            TypedList<IPlugOperand> uninitializedPlugs = ExtractSourcePluggedOperands(rootNode, columns, join, havingClause, tables);
            foreach (IPlugOperand arg in uninitializedPlugs)
            {
                ResolvePluggedOperand(arg, tables);
            }
        }

        /**
		 * Checks the usage of star and aggregates within the feeding map.
		 */
        private static void ValidateFeedingMap(DefaultSortedMap<string, ISourceList> feedingMap)
        {
            // Three tables gather the top-level elements of GROUP BY, ORDER BY and non-aggregated
            // HAVING operands, so the clauses can be checked against the grouping once all paths
            // are known.
            bool hasAggregates = false;
            TypedHashtable<IOperand, IOperand> groupByElements = new TypedHashtable<IOperand, IOperand>();
            TypedHashtable<IOperand, IOperand> orderByElements = new TypedHashtable<IOperand, IOperand>();
            TypedHashtable<IOperand, IOperand> havingElements = new TypedHashtable<IOperand, IOperand>();

            foreach (ISourceList sources in feedingMap.Values)
            {
                foreach (IPlugOperand plug in sources.ActiveSources())
                {
                    hasAggregates = hasAggregates || plug.IsAggregatable();

                    // A star may not appear in criteria or GROUP BY. Under an aggregate it is
                    // accepted only when the outermost operator is COUNT, as in COUNT(*).
                    if (Utilities.EqualsIgnoreCase__(plug.SourcColumn(), "*"))
                    {
                        if (plug.IsCriteria() || plug.IsGroupBy())
                            RaiseSourceNotAllowed(plug);

                        if (plug.IsAggregatable())
                        {
                            IOperator root = plug;
                            while (root.Parent() != null)
                            {
                                root = root.Parent();
                            }

                            if (root.IsAggregatable() && !((IAggregate)root).IsCount())
                                RaiseSourceNotAllowed(plug);
                        }
                    }

                    if (plug.IsGroupBy())
                    {
                        if (plug.IsAggregatable())
                            throw new Exception("Cannot use an aggregate in GROUP BY clause");

                        // The element stored is the expression directly under the clause root, not
                        // the bare column, so GROUP BY a + b is compared as a whole.
                        CollectGroupElement(plug, groupByElements);
                    }
                    else if (plug.IsOrderBy())
                    {
                        CollectGroupElement(plug, orderByElements);
                    }
                    else if (!plug.IsAggregatable() && !plug.IsStaticValue() && plug.IsCriteria() && plug.IsHavingCriteria())
                    {
                        CollectGroupElement(plug, havingElements);
                    }
                }
            }

            // ORDER BY is checked only in grouped or aggregating queries. With GROUP BY b, ORDER
            // BY a raises "Column or expression 'a' is invalid in the ORDER BY clause ...".
            if (hasAggregates || groupByElements.GetCount() > 0)
                ValidateGroupedElements(orderByElements, groupByElements, "ORDER BY");

            // HAVING is checked in every case; with no GROUP BY elements, any non-aggregated,
            // non-static HAVING operand fails.
            ValidateGroupedElements(havingElements, groupByElements, "HAVING");
        }

        /**
		 * Stores the clause element that holds the given operand.
		 */
        private static void CollectGroupElement(IPlugOperand plug, TypedHashtable<IOperand, IOperand> elements)
        {
            IOperand element = plug;
            IOperator node = plug;
            // The walk stops at the root, leaving element as the node directly below it; an
            // operand without a parent is its own element.
            while (node is IOperand && node.Parent() != null)
            {
                element = (IOperand)node;
                node = node.Parent();
            }

            // The table is keyed by the element itself, so several columns within one expression
            // record it once.
            elements.Put(element, element);
        }

        /**
		 * Raises an error for a non aggregated element which is not covered by the GROUP BY clause.
		 */
        private static void ValidateGroupedElements(TypedHashtable<IOperand, IOperand> elements, TypedHashtable<IOperand, IOperand> groupElements, string clauseName)
        {
            foreach (IOperand element in elements.GetKeyCollection())
            {
                // Aggregated expressions are valid without appearing in GROUP BY.
                if (element.IsAggregatable())
                    continue;

                if (!IsCoveredByGroup(element, groupElements))
                    RaiseGroupByClauseRequired(element.Name(), clauseName);
            }
        }

        /**
		 * Returns true if the node or all its non static children are contained in the GROUP BY clause.
		 */
        private static bool IsCoveredByGroup(IOperator node, TypedHashtable<IOperand, IOperand> groupElements)
        {
            // A node is covered if it equals any GROUP BY element, or if each of its non-static
            // children is. With GROUP BY a, b, the expression a + b is covered through its
            // children.
            foreach (IOperand groupElement in groupElements.GetKeyCollection())
            {
                if (node.EqualsToGroup(groupElement))
                    return true;
            }

            TypedList<IOperand> children = node.Children();
            // A leaf that equals no group element is not covered; a node whose children are all
            // static values is.
            if (children == null)
                return false;

            foreach (IOperand child in children)
            {
                if (child.IsStaticValue())
                    continue;

                if (!IsCoveredByGroup(child, groupElements))
                    return false;
            }

            return true;
        }

        private DefaultSortedMap<string, ISourceList> GetFeedingMap()
        {
            return this.sourceMap.GetFeedingMap();
        }

        protected override TypedList<SqlTable> OnCollectSources(ICompilationResult result, SqlStatement sql)
        {
            // The order matters: explicit joins add the joined tables to the list before the
            // column list, WHERE, grouping and HAVING are resolved against it.
            TypedList<SqlTable> tables = base.OnCollectSources(result, sql);
            TreatExplicitJoins(tables);
            CollectColumnListSources(sql, tables);
            // WHERE is analyzed with no join, outside HAVING, and without select-list
            // substitution.
            UnboundCriteriaAnalysisScope(sql.GetCriteria(), tables, (SqlJoin)null, false, (SqlCollection<SqlColumn>)null);
            TreatGroups(sql, tables);
            TreatHaving(sql, tables);
            TreatOffsetLimit(sql, result);
            return tables;
        }

        protected override void OnInit(TypedList<IElement<IDataConnection>> children)
        {
            base.OnInit(children);
            // The map is emptied on every initialization so paths from an earlier compilation are
            // not kept.
            this.sourceMap.Clear();
        }

        protected override void OnAnalyzeSources(int currentLevel, ICompilationResult result)
        {
            // A parent, when present, is cast to SelectStatement, so the enclosing statement is
            // expected to be a SELECT; its map is the outer one.
            AnalyzeOperatorTree(Parent() == null ? null : ((SelectStatement)Parent()).sourceMap, this.sourceMap, currentLevel);
            // Validation runs on the map after linking, so the outer map also holds criteria paths
            // copied up from nested statements.
            ValidateFeedingMap(GetFeedingMap());
            // The flag tells the result whether ordering could not be merged into the grouping.
            result.AssignFeeding(GetFeedingMap(), HavingClause);
        }

        protected override SqlTable OnExtractRootTable(SqlStatement sql)
        {
            SqlTable rootTable = base.OnExtractRootTable(sql);
            // Comma-separated FROM lists are rewritten into a join chain here, before sources are
            // collected.
            return TreatImplicitJoins(sql, rootTable);
        }

        protected virtual void OnCollectColumnListSources(SqlCollection<SqlColumn> columns, TypedList<SqlTable> tables)
        {
            foreach (SqlColumn column in columns)
            {
                // Each select column is converted as a separate root with no parent, and its plugs
                // are bound to the tables collected so far.
                IOperand rootNode = ConvertImpl(column, column.GetAlias(), null, null, false, tables);
                foreach (IPlugOperand arg in ExtractSourcePluggedOperands(rootNode, null, null, false, tables))
                {
                    ResolvePluggedOperand(arg, tables);
                }
            }
        }

        protected virtual void OnTreatGroups(SqlStatement sql, TypedList<SqlTable> tables)
        {
            SqlSelectStatement select = (SqlSelectStatement)sql;
            // GROUP BY and ORDER BY are analyzed together because ORDER BY items may be merged
            // into the grouping.
            OrderByClauseAnalysisScope(select.GetGroupBy(), select.GetOrderBy(), tables, sql.GetColumns());
        }

        protected virtual void OnTreatHaving(SqlStatement sql, TypedList<SqlTable> tables)
        {
            SqlSelectStatement select = (SqlSelectStatement)sql;
            // HAVING is analyzed with the HAVING flag set and with the select list, so select-list
            // aliases and positions can be substituted.
            UnboundCriteriaAnalysisScope(select.GetHavingClause(), tables, (SqlJoin)null, true, sql.GetColumns());
        }

        protected virtual void OnTreatOffsetLimit(SqlStatement sql, ICompilationResult compilationResult)
        {
            SqlSelectStatement select = (SqlSelectStatement)sql;
            // Limit and offset are passed through unchanged; the result applies them.
            compilationResult.SetLimit(select.GetLimit());
            compilationResult.SetOffset(select.GetOffset());
        }

        protected virtual void OnTreatExplicitJoins(TypedList<SqlTable> sourceTables)
        {
            // The list is expected to hold just the root table at this point; the joined tables
            // are appended while walking the chain.
            Debug.Assert(sourceTables.GetCount() == 1);
            SqlTable table = sourceTables.Get(0);
            SqlJoin join = table.GetJoin();
            while (join != null)
            {
                table = join.GetTable();
                sourceTables.Add(table);
                // Each join condition is analyzed against the tables joined up to and including
                // that join, so an unqualified reference in it is checked only against those
                // tables.
                UnboundCriteriaAnalysisScope(join.GetCondition(), sourceTables, join, false, (SqlCollection<SqlColumn>)null);
                join = table.GetJoin();
            }
        }

        protected virtual SqlTable OnTreatImplicitJoins(SqlStatement sql, SqlTable rootTable)
        {
            SqlSelectStatement select = (SqlSelectStatement)sql;
            SqlConditionNode criteria = sql.GetCriteria();
            SqlCollection<SqlTable> tables = select.GetTables();
            // For FROM a, b, c the chain is built from the end: b is joined to c with the WHERE
            // criteria, then a is joined to that b with no condition. The result is a -> b -> c,
            // with the criteria on the last join.
            if (rootTable.GetJoin() == null && tables.Size() > 1)
            {//Comma separated tables are joined by the criteria.
                SqlTable joined = tables.Get(tables.Size() - 1);
                for (int i = tables.Size() - 2; i >= 0; i--)
                {
                    SqlJoin join = new SqlJoin(JoinType.INNER, joined, criteria);
                    SqlTable table = tables.Get(i);
                    // A new table object is created because the join is fixed at construction;
                    // catalog, schema, name, alias and query are copied from the original.
                    joined = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, (SqlTable)null, table.GetQuery(), (SqlFormulaColumn)null);
                    criteria = null;
                }

                rootTable = joined;
            }

            return rootTable;
        }

        /// <summary>
        /// Contains information where specific source column that can be feeded 
        /// is to located within the operator statement.
        /// </summary>
        public partial class SourceMap : DefaultSortedMap<string, SelectStatement.SourceMap.SourceNode>
        {
            /// <summary>
            /// Describes available path in the executor's nodes those can be subsitude by 
            /// a column value. <see cref="SelectStatement.SourceMap"/> uses this path 
            /// collection to make substitutions within expression.
            /// </summary>
            public partial class SourceNode
            {
                /// <summary>
                /// Available paths for this source column.
                /// </summary>
                private TypedList<IPlugOperand> paths;

                /// <summary>
                /// Initilaizes a source node.
                /// </summary>
                public SourceNode()
                {
                    // A path list starts empty; CreatePath appends to it and RemovePath takes
                    // paths out again.
                    this.paths = new TypedList<IPlugOperand>();
                }

                /// <summary>
                /// Gets the collection of all available paths for this source column.
                /// </summary>
                /// <returns>see description.</returns>
                public TypedList<IPlugOperand> Paths()
                {
                    return this.paths;
                }


                /// <summary>
                /// Creates the new path for this source column.
                /// </summary>
                /// <param name="nestingLevel">Nesting level of this source column.</param>
                /// <param name="targetRank">Where to this source column is targeted within record.</param>
                /// <param name="feedingOperand">Source column which has not substituted by another column yet.</param>
                public void CreatePath(int nestingLevel, int targetRank, IPlugOperand feedingOperand)
                {
                    Debug.Assert(feedingOperand != null);
                    
                    Object parent = feedingOperand.Parent();
                    // The registered path is a copy bound to this node and level. The copy takes
                    // the original's place in its parent, so the operator tree holds the
                    // registered path and the original is detached.
                    IValue feedingValue = feedingOperand.MakeCopy(nestingLevel, this);
                    (feedingValue as IPlugOperand).SetTargetRank(targetRank);

                    if (parent != null)
                    {
                        ((IOperator)parent).ReplaceChild(feedingOperand, feedingValue as IPlugOperand);
                    }

                    this.paths.Add(feedingValue as IPlugOperand);
                }

                /// <summary>
                /// Returns true if this source column has more than one path for substituion.
                /// </summary>
                /// <returns>see description.</returns>
                public bool IsMulptiple()
                {
                    //Skip all criteria paths from counting.
                    int pathCount = 0;
                    // Criteria paths are not counted, so a column used once in the select list and
                    // again in WHERE is not multiple; two select-list uses are.
                    foreach (IPlugOperand source in this.paths)
                    {
                        if (!source.IsCriteria())
                            pathCount++;
                    }

                    // With exactly one non-criteria path the column has a single projection and
                    // can be fed without ambiguity.
                    return pathCount > 1;
                }
            }

            /// <summary>
            /// Uses to cache a feeding map.
            /// </summary>
            private DefaultSortedMap<string, ISourceList> GetRefMap;

            /// <summary>
            /// Last rank given to a column without expected place.
            /// </summary>
            private int UninitOrdinal;

            /// <summary>
            /// Returns available places in the executors tree where source tables' columns can be substituted by table's data feeding.
            /// </summary>
            /// <returns>see description.</returns>
            public DefaultSortedMap<string, ISourceList> GetFeedingMap()
            {
                // The per-table view is built on first use and kept until RemovePath clears it.
                if (this.GetRefMap == null)
                {//Cache all plug references.
                    // Table full names compare case-insensitively, so "T" and "t" share one
                    // SourceList.
                    DefaultSortedMap<string, ISourceList> refMap = new DefaultSortedMap<string, ISourceList>((IComparer<string>)new InsensitiveComparator());
                    foreach (SourceNode refElement in this.Values)
                    {
                        foreach (IPlugOperand arg in refElement.Paths())
                        {
                            // Paths are grouped by the full name of their source table, giving one
                            // list of operands per table to feed.
                            string mapKey = arg.SourceTable().GetFullName();
                            ISourceList list;
                            if (refMap.ContainsKey(mapKey))
                                list = refMap.Get3(mapKey);
                            else
                            {
                                list = new SourceList();
                                refMap.Replace(mapKey, list);
                            }

                            list.AddSource(arg);
                        }
                    }

                    this.GetRefMap = refMap;
                }

                return this.GetRefMap;
            }

            /// <summary>
            /// Returns a collection of all available paths.
            /// </summary>
            /// <returns>see description.</returns>
            public TypedList<IPlugOperand> GetAvailablePlugs()
            {
                // A flat list of every path from all source nodes.
                TypedList<IPlugOperand> plugs = new TypedList<IPlugOperand>();

                //Scan all plug references.
                foreach (SourceNode refElement in this.Values)
                {
                    foreach (IPlugOperand arg in refElement.Paths())
                    {
                        plugs.Add(arg);
                    }
                }
               
                return plugs;
            }

            /// <summary>
            /// Creates the new path for this source column.
            /// </summary>
            /// <param name="level">Nesting level of this column.</param>
            /// <param name="expectedRank">Where to this source column is targeted within record.</param>
            /// <param name="feedingOperand">Source column which has not substituted by another column yet.</param>
            public void CreateColumnProjectionPath(int level, int expectedRank, IPlugOperand feedingOperand)
            {
                Object node;
                // Columns with the same target name and recordset share one node. For recordset
                // "t" and name "id" the key is "t.id".
                Object mapKey = GetPathKey(feedingOperand.TargetName(), feedingOperand.TargetRecordset());
                if (this.ContainsKey(mapKey as string))
                {//Key is already mapped
                    node = this.Get3(mapKey as string);
                }
                else
                {//Create new key
                    node = new SourceNode();
                    this.Replace((string)mapKey, node as SourceNode);
                }
                              
                //Create a new path for the operator
                (node as SourceNode).CreatePath(level, NormalizePathValue(expectedRank, feedingOperand), feedingOperand);
            }

            /// <summary>
            /// Resolves the expected place in the executors stack for the column.
            /// </summary>
            /// <param name="expectedRank">Rank wheere specified column should be placed.</param>
            /// <param name="feedingOperand">Feeding operand.</param>
            /// <returns>Return expectede position.</returns>
            private int NormalizePathValue(int expectedRank, IOperand feedingOperand)
            {
                if (feedingOperand != null
                    && (feedingOperand.IsCriteria() || feedingOperand.IsGroupBy() || feedingOperand.IsOrderBy()))
                {//Criteria branches put at the end.
                    // Criteria, GROUP BY and ORDER BY paths all get the highest rank.
                    return int.MaxValue;
                }

                if (expectedRank >= 0)
                    return expectedRank;
                else
                {
                    // Unranked columns get 10000, 20000 and so on, which keeps them in
                    // registration order among themselves.
                    this.UninitOrdinal = this.UninitOrdinal + 10000;
                    return UninitOrdinal;
                }
            }

            /// <summary>
            /// Returns the name for path node which uniquely identifies the source column.
            /// </summary>
            /// <param name="column">Source column named.</param>
            /// <param name="table">Owner table (or Alias if the column does not carry any information about an owner).</param>
            /// <returns>see description.</returns>
            private string GetPathKey(string column, string table)
            {
                // The key format "table.column" is also relied on by AnalyzeOperatorTree when it
                // looks up outer references.
                return table + "." + column;
            }

            /// <summary>
            /// Removes path from the source column.
            /// </summary>
            /// <param name="path">A source operator that has been created in 
            /// the <see cref="execmodel.SelectStatement.SourceMap.CreateColumnProjectionPath"/>.</param>
            public void RemovePath(IPlugOperand path)
            {
                // The node recorded in the path by CreatePath is used, so the path is removed from
                // the node that really holds it.
                Object node = path.AssociatedNode();
                Debug.Assert(node as SourceNode != null, "Associated node is not assigned");

                string mapKey = GetPathKey(path.TargetName(), path.TargetRecordset());
                (node as SourceNode).Paths().Remove(path);
                // An emptied node is removed so that its key no longer appears in the map.
                if ((node as SourceNode).Paths().GetCount() == 0)
                {
                    this.Remove(mapKey);
                }

                // The cached per-table view is cleared because it may still list the removed path.
                this.GetRefMap = null;
            }
        }

        /// <summary>
        /// Collection of the operands fed by a single source table.
        /// </summary>
        public partial class SourceList : TypedList<IPlugOperand>, ISourceList
        {
            /// <summary>
            /// -1 means no external length has been set.
            /// </summary>
            private int externalLength;

            public SourceList()
            {
                this.externalLength = -1;
            }

            public int ExternalLength()
            {
                return this.externalLength;
            }

            public void SetExternalLength(int len)
            {
                this.externalLength = len;
            }

            public TypedList<IPlugOperand> ActiveSources()
            {
                // The list itself is returned, not a copy.
                return this;
            }

            public void AddSource(IPlugOperand column)
            {
                Add(column);
            }
        }
    }
}
