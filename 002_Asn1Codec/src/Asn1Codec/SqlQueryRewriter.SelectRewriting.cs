/*
 * Rewrites parsed SQL query trees and builds join chains as static helpers on SqlQueryRewriter.
 * Most passes change the given statement in place and return it, so their result and their
 * argument are usually the same object. RewriteSelect and RewriteCountDistinct follow the chain of
 * joined tables and recurse into each derived table and nested join. ResolveColumn binds column
 * references against a collection of available columns, recursing through formula and operation
 * columns. AppendJoin and BuildJoinCriteria work on tables, adding a join at the end of a chain or
 * pairing neighbouring tables for join criteria.
 */
namespace Asn1Codec
{
    using EvdeFen.Sql;

    public sealed partial class SqlQueryRewriter
    {

        /// <summary>
        /// Builds a new collection holding only the SqlGeneralColumn entries, in their original
        /// order, and leaves the input unchanged; an empty input gives an empty result.
        /// </summary>
        public static SqlCollection<SqlColumn> CopyNonGeneralColumns(SqlCollection<SqlColumn> columns)
        {
            SqlCollection<SqlColumn> resColumns = new SqlCollection<SqlColumn>();
            //FROM columns. Allow only SqlGeneralColumn Table.columnname
            foreach (SqlColumn column in columns)
            {
                if (column is SqlGeneralColumn)
                    resColumns.Add(column);
            }

            return resColumns;
        }

        /// <summary>
        /// Returns a column bound against cs, recursing into formula parameters and operation
        /// operands. Wildcard, constant and subquery columns, and general columns with no match in
        /// cs, come back as the same instance.
        /// </summary>
        public static SqlColumn ResolveColumn(SqlColumn c, SqlCollection<SqlColumn> cs)
        {
            SqlColumn column = c;

            if (c is SqlFormulaColumn)
            {
                SqlFormulaColumn c_fc = (SqlFormulaColumn)c;
                SqlCollection<SqlExpression> c_fc_params = new SqlCollection<SqlExpression>();
                bool changed = false;
                // Each parameter is resolved on its own: columns recurse through this method,
                // condition nodes go to BindCondition, and any other expression is kept as it is.
                foreach (SqlExpression param in c_fc.GetParameters())
                {
                    if (param is SqlColumn)
                    {
                        SqlColumn param_n = ResolveColumn((SqlColumn)param, cs);
                        c_fc_params.Add((SqlExpression)param_n);
                        // This compares references, so the formula counts as changed only when a
                        // resolution step returned a different object.
                        if ((object)param_n != (object)param)
                            changed = true;
                    }
                    else if (param is SqlConditionNode)
                    {
                        SqlExpression param_n = BindCondition((SqlConditionNode)param, cs);
                        c_fc_params.Add(param_n);
                        if ((object)param_n != (object)param)
                            changed = true;
                    }
                    else
                    {
                        c_fc_params.Add(param);
                    }
                }
                // If no parameter changed, column is still c, and callers get the original
                // instance back.
                if (changed)
                {
                    // The rebuilt formula keeps its name, alias and over clause, with only the
                    // parameter list replaced.
                    column = new SqlFormulaColumn(c_fc.GetColumnName(), c_fc.GetAlias(), c_fc_params, c_fc.GetOverClause());
                }
            }
            else if (c is SqlOperationColumn)
            {
                SqlOperationColumn c0_oc = (SqlOperationColumn)c;
                // The cast expects every operation column to wrap an SqlOperationExpression.
                SqlOperationExpression operationexpr = (SqlOperationExpression)c0_oc.GetExpr();
                object left = operationexpr.GetLeft();
                object right = operationexpr.GetRight();
                if (left is SqlColumn)
                {
                    left = ResolveColumn((SqlColumn)left, cs);
                }
                if (right is SqlColumn)
                {
                    right = ResolveColumn((SqlColumn)right, cs);
                }
                // Unlike the formula branch, this always builds a new column, even when neither
                // operand changed.
                column = new SqlOperationColumn(c0_oc.GetAlias(), new SqlOperationExpression(operationexpr.GetOperator(), (SqlExpression)left, (SqlExpression)right));
            }
            else if (c is SqlWildcardColumn)
            { 
            }
            else if (c is SqlGeneralColumn)
            {
                SqlGeneralColumn c0_c = (SqlGeneralColumn)c;
                // Here column is still c. An aliased reference is rebuilt from its table and name
                // only, which drops the alias, and is not looked up in cs.
                if (column.HasAlias())
                {
                    column = new SqlGeneralColumn(c0_c.GetTable(), c0_c.GetColumnName());
                    return column;
                }
                else
                {
                    // The first column in cs that ColumnMatcher finds joinable wins. If none
                    // matches, output stays null, none of the branches below apply, and c is
                    // returned unchanged.
                    ColumnMatchBase modifier = new ColumnMatcher();
                    object output = null;
                    foreach (object column_ in cs)
                    {
                        if (modifier.AreColumnsJoinable(c0_c, (SqlColumn)column_))
                        {
                            output = (SqlColumn)column_;
                            break;
                        }
                    }

                    if (output is SqlGeneralColumn)
                    {
                        // The reference keeps its own table when it has one, else it takes the
                        // match's table. For example, unqualified price matched to orders.price
                        // gives orders.price.
                        if (c0_c.GetTable() != null)
                            column = new SqlGeneralColumn(c0_c.GetTable(), ((SqlColumn)output).GetColumnName());
                        else
                            column = new SqlGeneralColumn(((SqlColumn)output).GetTable(), ((SqlColumn)output).GetColumnName());
                        return column;
                    }
                    else if (output is SqlFormulaColumn && ((SqlColumn)output).HasAlias())
                    {
                        // An aliased formula match is rebuilt from its column name, parameters and
                        // over clause through the constructor that takes no alias argument.
                        column = new SqlFormulaColumn(((SqlColumn)output).GetColumnName(), ((SqlFormulaColumn)((SqlColumn)output)).GetParameters(), ((SqlFormulaColumn)((SqlColumn)output)).GetOverClause());
                        return column;
                    }
                    else if (output is SqlColumn)
                    {
                        // Any other kind of matched column is returned as the same instance taken
                        // from cs.
                        column = (SqlColumn)output;
                        return column;
                    }
                }
            }
            else if (c is SqlConstantColumn)
            {
            }
            else if (c is SqlSubQueryColumn)
            {
            }
            return column;
        }

        /// <summary>
        /// Rewrites the where condition with PredictTrueRewriter and stores the result back on the
        /// same statement. A statement with no criteria is returned untouched.
        /// </summary>
        private static SqlQueryStatement NormalizeCriteria(SqlQueryStatement ss)
        {
            SqlQueryStatement selectStmt = ss;
            SqlConditionNode condition = selectStmt.GetCriteria();
            if (condition != null)
            {
                PredictTrueRewriter condrecur = new PredictTrueRewriter();
                condrecur.TryRewrite((SqlExpression)condition);
                selectStmt.SetCriteria((SqlConditionNode)(object)condrecur.GetRewritten());
                return selectStmt;
            }
            return selectStmt;
        }

        /// <summary>
        /// Turns DISTINCT into GROUP BY on select statements, then recurses into derived tables and
        /// nested joins along the join chain. Other statement kinds are returned as they are.
        /// </summary>
        private static SqlQueryStatement RewriteSelect(SqlQueryStatement ss)
        {
            if (ss is SqlSelectStatement)
            {
                SqlSelectStatement ssec = (SqlSelectStatement)ss;
                // With aggregates, the query is split in two. For example, SELECT DISTINCT a,
                // COUNT(b) AS n FROM t becomes SELECT a, n FROM (SELECT a, COUNT(b) AS n FROM t)
                // GROUP BY a, n, where the derived table takes t's alias.
                if (ssec.IsDistinct() && ContainsAggregation(ssec.GetColumns()))
                {
                    SqlCollection<SqlColumn> newcolumns = new SqlCollection<SqlColumn>();

                    SqlCollection<SqlColumn> innerColumns = new SqlCollection<SqlColumn>();

                    //Prepare new columns and inner columns
                    foreach (object column in ssec.GetColumns())
                    {
                        if (column is SqlFormulaColumn)
                        {
                            innerColumns.Add((SqlColumn)column);
                            // The outer query refers to an inner formula only by its alias, as a
                            // plain column name.
                            newcolumns.Add(new SqlGeneralColumn(((SqlColumn)column).GetAlias()));
                        }
                        else
                        {
                            innerColumns.Add((SqlColumn)column);
                            newcolumns.Add((SqlColumn)column);
                        }
                    }
                    // Grouping by every outer column gives the same rows DISTINCT would.
                    SqlCollection<SqlExpression> newgroupby = new SqlCollection<SqlExpression>();
                    foreach (SqlColumn c in newcolumns)
                    {
                        newgroupby.Add((SqlExpression)c);
                    }

                    // The inner copy keeps the clauses of the original except limit and offset,
                    // which stay on the outer query, and has distinct set to false. The outer
                    // statement is then rewritten in place, without the where and having the
                    // inner copy applies.
                    SqlSelectStatement selectStmt_ = new SqlSelectStatement(innerColumns, ssec.GetHavingClause(), ssec.GetCriteria(), ssec.GetOrderBy(), ssec.GetGroupBy(), ssec.GetEachGroupBy(), ssec.GetTable(), ssec.GetParameterList(), ssec.GetFromLast(), null, null, false, ssec.GetDialectProcessor());
                    // The inner statement becomes a derived table under the original table's
                    // alias, so outer references to that alias still resolve.
                    SqlTable newtable = new SqlTable((SqlQueryStatement)selectStmt_, ssec.GetTable().GetAlias());

                    ssec.SetColumns(newcolumns);
                    ssec.SetGroupByClause(newgroupby, ssec.GetEachGroupBy());
                    ssec.SetTable(newtable);
                    ssec.SetCriteria(null);
                    ssec.SetHavingClause(null);
                    ssec.SetDistinct(false);

                    // This branch returns early, so nested tables are not visited after a split.
                    return (SqlQueryStatement)ssec;
                }
                else if (ssec.IsDistinct())
                {
                    // The existing GROUP BY collection is extended in place. For example, SELECT
                    // DISTINCT a, b AS x adds a and x.
                    object originalgroupby = ssec.GetGroupBy();
                    foreach (SqlColumn column in ssec.GetColumns())
                    {
                        if (column.HasAlias())
                            ((SqlCollection<SqlExpression>)originalgroupby).Add((SqlExpression)(new SqlGeneralColumn(column.GetAlias())));
                        else
                            ((SqlCollection<SqlExpression>)originalgroupby).Add((SqlExpression)column);
                    }
                    ssec.SetDistinct(false);
                    ssec.SetGroupByClause((SqlCollection<SqlExpression>)originalgroupby, ssec.GetEachGroupBy());
                }
                // The walk starts at the FROM table and moves through each joined table until one
                // has no further join.
                SqlTable tableseek = ssec.GetTable();
                while (true)
                {
                    if (tableseek.IsNestedQueryTable())
                    {
                        SqlStatement virtualquery = tableseek.GetQuery();
                        RewriteSelect((SqlQueryStatement)virtualquery);
                    }
                    else if (tableseek.IsNestedJoinTable())
                    {
                        object nestedjointable = tableseek.GetNestedJoin();
                        // A nested join is wrapped in a throwaway SELECT * so this method can
                        // visit it. The wrapper is discarded, and only in-place changes to the
                        // nested tables' queries persist.
                        SqlQueryStatement NestedJoinStatement = new SqlSelectStatement((Dialect)null);
                        ((SqlSelectStatement)NestedJoinStatement).SetTable((SqlTable)nestedjointable);
                        object nestedcolumns = new SqlCollection<SqlColumn>();
                        ((SqlCollection<SqlColumn>)nestedcolumns).Add((SqlColumn)new SqlWildcardColumn());
                        ((SqlSelectStatement)NestedJoinStatement).SetColumns((SqlCollection<SqlColumn>)nestedcolumns);
                        RewriteSelect(NestedJoinStatement);
                    }
                    if (tableseek.HasJoin())
                    {
                        object joinTable = tableseek.GetJoin();
                        // Move to the next table in the join chain.
                        tableseek = ((SqlJoin)joinTable).GetTable();
                    }
                    else
                    {
                        break;
                    }
                }

                return (SqlQueryStatement)ssec;
            }
            return ss;

        }

        /// <summary>
        /// Replaces COUNT(DISTINCT ...) columns with a single COUNT_DISTINCT formula, then applies
        /// the same pass to derived tables and nested joins along the join chain.
        /// </summary>
        private static SqlQueryStatement RewriteCountDistinct(SqlQueryStatement ss)
        {
            if (ss is SqlSelectStatement)
            {
                SqlSelectStatement ssec = (SqlSelectStatement)ss;

                if (ContainsAggregation(ssec.GetColumns()))
                {
                    for (int i = 0; i < ssec.GetColumns().Size(); i++)
                    {
                        object o = ssec.GetColumns().Get(i);
                        // COUNT and DISTINCT are matched by name, ignoring case.
                        if (((SqlColumn)o) is SqlFormulaColumn && (StringUtil.EqualsIgnoreCase("COUNT", ((SqlColumn)o).GetColumnName())))
                        {
                            object countformalucolumn = ((SqlColumn)o);
                            // Only the first parameter of COUNT is checked for the DISTINCT
                            // formula.
                            object countformalucolumn_param0 = ((SqlFormulaColumn)countformalucolumn).GetParameters().Get(0);
                            if (countformalucolumn_param0 is SqlFormulaColumn && (StringUtil.EqualsIgnoreCase("DISTINCT", ((SqlFormulaColumn)countformalucolumn_param0).GetColumnName())))
                            {
                                // For example, COUNT(DISTINCT x) AS c becomes COUNT_DISTINCT(x) AS
                                // c. It keeps COUNT's alias and DISTINCT's parameters, and the
                                // column is replaced at the same position.
                                SqlFormulaColumn newDistinctCountClause = new SqlFormulaColumn("COUNT_DISTINCT", ((SqlFormulaColumn)countformalucolumn).GetAlias(), ((SqlFormulaColumn)countformalucolumn_param0).GetParameters());
                                ssec.GetColumns().Set(i, newDistinctCountClause);

                            }

                        }
                    }
                }


                // Unlike RewriteSelect, this walk always runs, whether or not any column was
                // replaced.
                SqlTable tableseek = ssec.GetTable();
                while (true)
                {
                    if (tableseek.IsNestedQueryTable())
                    {
                        SqlStatement virtualquery = tableseek.GetQuery();
                        // Derived tables are rewritten recursively by this pass too.
                        RewriteCountDistinct((SqlQueryStatement)virtualquery);
                    }
                    else if (tableseek.IsNestedJoinTable())
                    {
                        object nestedjointable = tableseek.GetNestedJoin();
                        SqlQueryStatement NestedJoinStatement = new SqlSelectStatement((Dialect)null);
                        ((SqlSelectStatement)NestedJoinStatement).SetTable((SqlTable)nestedjointable);
                        object nestedcolumns = new SqlCollection<SqlColumn>();
                        ((SqlCollection<SqlColumn>)nestedcolumns).Add((SqlColumn)new SqlWildcardColumn());
                        ((SqlSelectStatement)NestedJoinStatement).SetColumns((SqlCollection<SqlColumn>)nestedcolumns);
                        RewriteCountDistinct((SqlSelectStatement)NestedJoinStatement);
                    }

                    if (tableseek.HasJoin())
                    {
                        object joinTable = tableseek.GetJoin();
                        tableseek = ((SqlJoin)joinTable).GetTable();
                    }
                    else
                    {
                        break;
                    }
                }

                return (SqlQueryStatement)ssec;

            }
            return ss;

        }

        /// <summary>
        /// Builds a new select statement from the clauses the source returns, including its tables
        /// collection, limit, offset and distinct flag, and then carries over the WITH clause,
        /// which the constructor does not take. Non-select statements are returned as they are.
        /// </summary>
        private static SqlQueryStatement CloneSelectWithClause(SqlQueryStatement ss)
        {
            if (ss is SqlSelectStatement)
            {
                SqlSelectStatement ssec = (SqlSelectStatement)ss;
                object columns = ssec.GetColumns();
                object having = ssec.GetHavingClause();
                object condition = ssec.GetCriteria();
                object orderby = ssec.GetOrderBy();
                object groupby = ssec.GetGroupBy();
                object tables = ssec.GetTables();
                object parameterlist = ssec.GetParameterList();
                bool fromlast = ssec.GetFromLast();
                object limitexpr = ssec.GetLimitExpr();
                object offsetexpr = ssec.GetOffsetExpr();

                // QualifyDuplicateAliases runs on the column collection before it is passed to the
                // new statement.
                QualifyDuplicateAliases((SqlCollection<SqlColumn>)columns, ssec.GetTable());

                //Processing building select statement.
                object s = new SqlSelectStatement((SqlCollection<SqlColumn>)columns, (SqlConditionNode)having, (SqlConditionNode)condition, (SqlCollection<SqlOrderSpec>)orderby, (SqlCollection<SqlExpression>)groupby, ssec.GetEachGroupBy(), (SqlCollection<SqlTable>)tables, (SqlCollection<SqlValueExpression>)parameterlist, fromlast, (SqlExpression)limitexpr, (SqlExpression)offsetexpr, ssec.IsDistinct(), ss.GetDialectProcessor());

                //Transfer with clause
                ((SqlQueryStatement)s).SetWithClause(ss.GetWithClause());

                return (SqlQueryStatement)s;

            }
            return ss;

        }

        /// <summary>
        /// Gives an unaliased formula column an alias equal to its function name, but only when no
        /// other formula column has the same name, ignoring case. For example, in SUM(a), SUM(b) AS
        /// s, MAX(c) only MAX(c) gains the alias MAX. The collection is changed in place.
        /// </summary>
        private static SqlQueryStatement RenameDuplicateFormulas(SqlQueryStatement ss)
        {
            object columns = ss.GetColumns();
            // The first pass gathers every formula column, aliased or not, so each unaliased
            // formula can be compared against all of them.
            object funcolumncontainer = new TypedList<SqlFormulaColumn>();
            for(int i = 0 ; i < ((SqlCollection<SqlColumn>)columns).Size() ; i ++)
            {
                object column = ((SqlCollection<SqlColumn>)columns).Get(i);
                if (column is SqlFormulaColumn)
                {
                    ((TypedList<SqlFormulaColumn>)funcolumncontainer).Add((SqlFormulaColumn)(SqlColumn)column);
                }
            }

            for (int i = 0; i < ((SqlCollection<SqlColumn>)columns).Size(); i++)
            {
                object column = ((SqlCollection<SqlColumn>)columns).Get(i);
                if (column is SqlFormulaColumn)
                {
                    SqlFormulaColumn fcolumn = (SqlFormulaColumn)(SqlColumn)column;
                    if (!fcolumn.HasAlias())
                    {
                        // The count includes the column itself, so a match count of 1 means its
                        // function name is unique.
                        int match = 0;
                        for (int j = 0; j < ((TypedList<SqlFormulaColumn>)funcolumncontainer).GetCount(); j++)
                        {
                            object presentColumn = ((TypedList<SqlFormulaColumn>)funcolumncontainer).Get(j);
                            if(StringUtil.EqualsIgnoreCase(((SqlFormulaColumn)presentColumn).GetColumnName(), fcolumn.GetColumnName()))
                            {
                                match++;
                            }
                        }
                        if (1 == match)
                        {
                            // The replacement keeps the parameters and over clause and uses the
                            // function name as the alias.
                            SqlColumn newFunColumn = new SqlFormulaColumn(fcolumn.GetColumnName(), fcolumn.GetColumnName(), fcolumn.GetParameters(), fcolumn.GetOverClause());
                            ((SqlCollection<SqlColumn>)columns).Set(i, (SqlFormulaColumn)newFunColumn);
                        }
                    }

                }
            }

            return ss;

        }

        /// <summary>
        /// Runs FormulaSimplifier over a parser built from the statement. The caller gets the
        /// parser's select back, which may be a different object than ss.
        /// </summary>
        private static SqlQueryStatement ModifyQuery(SqlQueryStatement ss)
        {
            SqlModifier modifier = new FormulaSimplifier();
            object ssParser = new SqlParser((SqlStatement)ss);
            ((FormulaSimplifier)modifier).Modify((SqlParser)ssParser);
            return ((SqlParser)ssParser).GetSelect();

        }


        /// <summary>
        /// Appends a join to right, with the given type and condition, at the end of the table's
        /// join chain. For example, A joined to B, with C appended, gives the chain A, B, C.
        /// </summary>
        private static SqlTable AppendJoin(SqlTable table, SqlTable right, JoinType type, SqlConditionNode cond)
        {
            SqlTable res = table;
            if (table.GetJoin() != null)
            {
                SqlJoin join = table.GetJoin();
                // Recursion reaches the last table in the chain. Each table on the way back is
                // rebuilt with a new SqlJoin that keeps the existing join's type, condition, each
                // flag and outer flag.
                object innerjoined = AppendJoin(join.GetTable(), right, type, cond);
                 SqlJoin newjoin = new SqlJoin(join.GetJoinType(), (SqlTable)innerjoined, join.GetCondition(), join.IsEach(), join.HasOuter());
                // The rebuilt table copies catalog, schema, name, alias, nested join, query and
                // table-valued function, and swaps in only the new join.
                res = new SqlTable(res.GetCatalog(), res.GetSchema(), res.GetName(), res.GetAlias(), newjoin, res.GetNestedJoin(), res.GetQuery(), res.GetTableValueFunction());
            }
            else
            {
                // This is the last table in the chain, so the new join is attached here.
                SqlJoin join = new SqlJoin(type, right, cond);
                res = new SqlTable(res.GetCatalog(), res.GetSchema(), res.GetName(), res.GetAlias(), join, res.GetNestedJoin(), res.GetQuery(), res.GetTableValueFunction());
            }

            return res;
        }

        /// <summary>
        /// Returns one criteria entry for each pair of neighbouring tables, taken from
        /// ExtractJoinCriteria. Three tables give two entries: for tables 0 and 1, then tables 1
        /// and 2.
        /// </summary>
        private static SqlCriteria[] BuildJoinCriteria(SqlConditionNode[] c, SqlCollection<SqlTable> tables)
        {
            // The length is one less than the table count, so one table gives an empty array, and
            // an empty collection gives a negative length that the allocation rejects with an
            // exception.
            SqlCriteria[] cc = new SqlCriteria[tables.Size() - 1];

            for (int i = 0; i + 1 < tables.Size(); i++)
            {
                cc[i] = ExtractJoinCriteria(c, tables.Get(i), tables.Get(i + 1));
            }

            return cc;
        }

    }
}
