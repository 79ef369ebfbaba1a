/*
 * Rewrites EFX statements whose select holds Egi entries, replacing those entries with explicit
 * EFg column lists built from per-table npw column descriptions. The public entry points T and i
 * take these descriptions from an nLX provider's tj(), and B builds them with u from a result
 * cursor's ColumnDescription metadata. HasPseudoColumns and its two helpers decide by recursion
 * over subqueries, joined tables and joins whether any rewriting is needed. ExpandPseudoColumns
 * and ExpandTableColumns then rebuild the query bottom-up, sharing name-ordered column lists that
 * each table registers. Unchanged statements are returned as the same instance.
 */
using System.Collections;

namespace kwo170n
{
    /// <summary>
    /// Stateless: every method is static and passes its working collections explicitly, so calls do
    /// not interfere through shared fields.
    /// </summary>
    internal sealed class nLw
    {
        /// <summary>
        /// Passes a null column set, so the descriptions are fetched from provider.tj() only when
        /// an expansion actually reaches a table or select that needs them.
        /// </summary>
        public static EFX T(EFX statement, nLX provider)
        {
            object ret = i(statement, null, provider);
            return (EFX)ret;
        }

        /// <summary>
        /// Unlike T, the column descriptions come from the cursor's metadata rows, which u matches
        /// against the select's Egi entries in select-list order.
        /// </summary>
        public static EFX B(EFX statement, IResultCursor provider)
        {
            object ret;
            if (statement.a() != null)
            {
                ng<ERj> outColumns = new ng<ERj>();
                // u fills outColumns as a side effect; the ownerless branch below depends on that
                // list, so this call must come before the loop.
                nn<string, npw> pseudoColumns = u(statement.a(), provider, outColumns);
                // Only the top-level EFZ select list is rewritten here; a select of any other
                // type, or one HasPseudoColumns rejects, is returned unchanged.
                if (statement.a() != null && HasPseudoColumns(statement.a()))
                {
                    EFC fromTables_ = statement.a();
                    if (fromTables_ is EFZ == true)
                    {
                        EFZ fromTables = (EFZ)fromTables_;
                        CloneableList<ERj> froms = fromTables.nt();
                        CloneableList<ERj> selectColumns = new CloneableList<ERj>();
                        for (int i = 0; i < froms.v(); i++)
                        {
                            object element = froms.u(i);
                            // Non-Egi entries fall to the else branch and are copied into the new
                            // list in their original position.
                            if (element is Egi == true)
                            {
                                StatementTable table = (StatementTable)(object)((ERj)element).no();
                                if (table != null)
                                {
                                    string tableName = StringTools.Kb(table.P());
                                    // Keyed by Kb(table.P()); if no entry exists for the owner,
                                    // the Egi entry contributes nothing and is dropped from the
                                    // new list.
                                    if (OrdinalKeyList.b<object, Hashtable>(pseudoColumns, tableName, 913, 'Ε'))
                                    {
                                        npw columns = pseudoColumns.e(tableName);
                                        for (int j = 0; j < columns.y(); j++)
                                            selectColumns.Add(new EFg(table, columns.jL(j)));
                                    }
                                }
                                else
                                {
                                    // An ownerless Egi entry is replaced by the columns of every
                                    // owned Egi in outColumns, which u built from the FROM table
                                    // and each joined table.
                                    using (nS<ERj> outColumnEnum = outColumns.x())
                                    {
                                        while (outColumnEnum.MoveNext())
                                        {
                                            ERj outColumn = outColumnEnum.i;
                                            if (outColumn is Egi == true && outColumn.no() != null)
                                            {
                                                // The key is derived the same way u derives its map
                                                // keys, so a table registered by u is found here.
                                                string ownerName = Http2ConnectionState.T<string>(outColumn.no().P(), 949, 'Β');
                                                npw columns = pseudoColumns.e(ownerName);
                                                if (columns == null) continue;
                                                // A new StatementTable is built from the first
                                                // description's i(), f(), v() and y() and used as
                                                // owner for every column of that group; with zero
                                                // descriptions nothing is added.
                                                if (columns.y() != 0)
                                                {
                                                    ColumnDescription first = (ColumnDescription)columns.P(0);
                                                    table = new StatementTable(first.i(), first.f(), first.v(), first.y());
                                                }
                                                for (int j = 0; j < columns.y(); j++)
                                                    selectColumns.Add(new EFg(table, columns.jL(j)));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                selectColumns.Add(element as ERj);
                            }
                        }
                        // Every part of the original EFZ is carried over unchanged except the
                        // column list, and the statement is rebuilt with its original C() and N().
                        ret = new EFX(statement.C(), (ERE)new EFZ(selectColumns, fromTables.D(), fromTables.nU(),
                                                        fromTables.nM(),
                                                        fromTables.nz(), fromTables.oA(),
                                                        fromTables.r(), fromTables.m(), fromTables.nF(),
                                                        fromTables.E(), fromTables.K(),
                                                        fromTables.f(), ((ERE)fromTables).f()), statement.N());
                    }
                    else ret = statement;
                }
                else ret = statement;
            }
            else ret = statement;
            return (EFX)ret;
        }

        /// <summary>
        /// A caller-supplied pseudoColumns takes priority; passing null makes the expansion fall
        /// back to provider.tj() where it needs descriptions.
        /// </summary>
        public static EFX i(EFX statement, nn<string, npw> pseudoColumns, nLX provider)
        {
            object ret;
            if (statement.a() != null && HasPseudoColumns(statement.a()))
            {
                object outColumns = ExpandPseudoColumns(statement.a(), pseudoColumns, provider);
                // ExpandPseudoColumns returns the same select when it finds nothing to rewrite,
                // yet a new EFX is still built here whenever HasPseudoColumns was true.
                ret = new EFX(statement.C(), (ERE)(outColumns as EFC), statement.N());
            }
            else ret = statement;
            return (EFX)ret;
        }

        /// <summary>
        /// True when the select itself has Q() set; otherwise searches its nk() table (including
        /// subqueries and joined tables) and then its nU() join, stopping at the first hit.
        /// </summary>
        private static bool HasPseudoColumns(EFC select)
        {
            bool ret = false;
            if (select.Q() == true)
            {
                ret = true;
            }
            else
            {
                ret = TableHasPseudoColumns(select.nk());
                if (!ret) ret = JoinHasPseudoColumns(select.nU());
            }

            return ret;
        }

        /// <summary>
        /// A null table yields false, which ends the recursion for selects without a table.
        /// </summary>
        private static bool TableHasPseudoColumns(StatementTable table)
        {
            bool ret = false;
            if (table != null)
            {
                // A subquery table is checked through its inner select, which may recurse back
                // into HasPseudoColumns.
                if (table.yA())
                {
                    ret = HasPseudoColumns(table.u());
                }
                if (!ret)
                {
                    // Walks the join chain table by table through S().Q(), checking each joined
                    // table until one reports true or yt() is false.
                    while (table.yt())
                    {
                        ISqlVisitable joinedTable = table.S().Q();
                        ret = TableHasPseudoColumns((StatementTable)(object)joinedTable);
                        if (ret) break;
                        else table = (object)joinedTable as StatementTable;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Only the ERO and ERM join kinds are examined; any other value, including null, gives
        /// false.
        /// </summary>
        private static bool JoinHasPseudoColumns(ERQ join)
        {
            bool ret = false;
            if (join is ERO == true)
            {
                ERO innerJoin = (ERO)join;
                ret = HasPseudoColumns(innerJoin.i());
            }
            else if (join is ERM == true)
            {
                ERM otherJoin = (ERM)join;
                ret = HasPseudoColumns(otherJoin.w());
            }
            return ret;
        }

        /// <summary>
        /// Returns a rebuilt table and, as side effects, appends to tableNames and tableColumns the
        /// explicit columns of every table reachable from it, keyed by alias, in discovery order.
        /// </summary>
        private static StatementTable ExpandTableColumns(StatementTable table, nn<string, npw> pseudoColumns, nLX provider, nn<string, CloneableList<ERj>> tableColumns, ng<string> tableNames)
        {
            StatementTable result = table;
            // Subquery case: the inner select is expanded first, and each of its output columns
            // becomes an EFg owned by a table named after this table's N(), so outer references go
            // through the alias.
            if (table.yA())
            {
                object subquery = table.u();
                subquery = ExpandPseudoColumns((EFC)subquery, pseudoColumns, provider);
                string alias = StringTools.Kb(table.N());
                CloneableList<ERj> columns = new CloneableList<ERj>();
                using (CloneableListEnumerator<ERj> columnEnum = (subquery as EFC).nt().g())
                {
                    while (columnEnum.MoveNext())
                    {
                        ERj column = columnEnum.i;
                        StatementTable aliasTable = new StatementTable(result.N());
                        columns.Add(new EFg(aliasTable, column.P()));
                    }
                }
                // The alias is appended to tableNames and set in tableColumns; ExpandPseudoColumns
                // later reads columns back in tableNames order.
                tableNames.Add(alias);
                tableColumns.t(alias, columns);
                result = new StatementTable(table.y(), table.v(), table.f(), table.N(), table.S(), table.J(), subquery as EFC, table.Q());
            }
            else if (table.yW() == true)
            {
                // The nested J() table is expanded with the same collections, so its registrations
                // land directly in the caller's lists.
                StatementTable nestedTable = ExpandTableColumns(table.J(), pseudoColumns, provider, tableColumns, tableNames);
                result = new StatementTable(table.y(), table.v(), table.f(), table.N(), table.S(), nestedTable, table.u(), table.Q());
            }
            else
            {
                // Plain table: descriptions are looked up by Kb(table.f()), while registration
                // below uses Kb(table.N()), so two references to one table under different N()
                // values each get their own column list.
                string tableName = StringTools.Kb(table.f());
                // Loaded lazily and only into this local, so a null from the caller may cause
                // provider.tj() to be called again in later calls.
                if (null == pseudoColumns)
                {
                    if (null != provider)
                        pseudoColumns = provider.tj();
                }
                if ((pseudoColumns != null) && (OrdinalKeyList.b<object, Hashtable>(pseudoColumns, tableName, 405, 'Ƒ') == true))
                {
                    npw metadata = pseudoColumns.e(tableName);
                    CloneableList<ERj> columns = new CloneableList<ERj>();
                    for (int k = 0; k < metadata.y(); k++)
                    {
                        object internalTableName = metadata.eq(k, "InternalTableName");
                        // Rows whose IsPseudoColumn value passes the StringTools.Fb test against
                        // "true" are skipped entirely, so they never appear in the expanded list.
                        bool isPseudoColumn = StringTools.Fb(metadata.eq(k, "IsPseudoColumn"), "true");
                        if (isPseudoColumn == true) continue;
                        // When no InternalTableName value passes the StringTools.jd test, the
                        // owner falls back to metadata.w(k).
                        if (StringTools.jd((string)internalTableName))
                        {
                            internalTableName = metadata.w(k);
                        }

                        // Any owner name that does not pass the StringTools.Fb test against the
                        // looked-up tableName is replaced by tableName.
                        if (StringTools.Fb(internalTableName as string, tableName) == false)
                            internalTableName = tableName;

                        // When yG() is set the owner becomes table.N() regardless of the steps
                        // above, so the generated columns carry the reference name.
                        if (table.yG() == true)
                        {
                            internalTableName = table.N();
                        }
                        EFg column = new EFg(new StatementTable(internalTableName as string), metadata.jL(k));
                        columns.Add(column);
                    }
                    tableNames.Add(StringTools.Kb(table.N()));
                    tableColumns.t(StringTools.Kb(table.N()), columns);
                }
            }

            // Runs after every case above, so subquery, nested and plain tables all get their
            // joined tables expanded too.
            if (table.yt() == true)
            {
                object join = table.S();
                StatementTable joinedTable = (StatementTable)((EFL)join).Q();
                nn<string, CloneableList<ERj>> joinedColumns = new nn<string, CloneableList<ERj>>();
                ng<string> joinedNames = new ng<string>();
                // The joined table is expanded into fresh collections so that names already
                // registered by the caller can be given priority in the merge below.
                StatementTable expandedTable = ExpandTableColumns(joinedTable, pseudoColumns, provider, joinedColumns, joinedNames);

                join = new EFL(((EFL)join).T(), expandedTable, ((EFL)join).w(), ((EFL)join).O(), ((EFL)join).m());

                result = new StatementTable(result.y(), result.v(), result.f(),
                                result.N(), (EFL)join, result.J(),
                                result.u(), result.Q());

                // Merge rule: a joined name is appended only if the caller's collection does not
                // already hold it, so the first registration of a name wins and order is kept.
                if (joinedColumns.K() > 0)
                {
                    using (nS<string> nameEnum = joinedNames.x())
                    {
                        while (nameEnum.MoveNext())
                        {
                            string name = nameEnum.i;
                            CloneableList<ERj> columns = joinedColumns.e(name);
                            if (false == OrdinalKeyList.b<object, Hashtable>(tableColumns, name, 463, 'ǋ'))
                            {
                                tableColumns.t(name, columns);
                                tableNames.Add(name);
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Handles EFZ by rewriting its column list and tables, and Egn by expanding both sides;
        /// anything else, or a select HasPseudoColumns rejects, comes back unchanged.
        /// </summary>
        private static EFC ExpandPseudoColumns(EFC select, nn<string, npw> pseudoColumns, nLX provider)
        {
            object ret;
            if (select is EFZ == true && HasPseudoColumns(select))
            {
                EFZ query = (EFZ)select;
                CloneableList<ERj> selectColumns = query.nt();
                object source = query.D();
                object join = query.nU();
                object sortItems = query.nM();
                object expressions = query.nz();
                object tables = query.r();
                object groups = query.m();
                bool flag = query.nF();
                object condition = query.E();
                object limit = query.K();

                CloneableList<ERj> newColumns = new CloneableList<ERj>();
                CloneableList<StatementTable> newTables = new CloneableList<StatementTable>();
                nn<string, CloneableList<ERj>> tableColumns = new nn<string, CloneableList<ERj>>();
                ng<string> tableNames = new ng<string>();

                if (null == pseudoColumns)
                {
                    if (null != provider)
                        pseudoColumns = provider.tj();
                }
                // With no descriptions at all, or a K() at or below zero, the select is returned
                // as is rather than losing its Egi entries.
                if (pseudoColumns == null || pseudoColumns.K() <= 0)
                {
                    return select;
                }

                //original froms
                using (CloneableListEnumerator<StatementTable> tableEnum = ((CloneableList<StatementTable>)tables).g())
                {
                    // Tables must be expanded before the column loop, because that loop reads
                    // tableColumns and tableNames filled here.
                    while (tableEnum.MoveNext())
                    {
                        StatementTable table = tableEnum.i;
                        StatementTable expandedTable = ExpandTableColumns(table, pseudoColumns, provider, tableColumns, tableNames);
                        newTables.Add(expandedTable);
                    }
                }
                //pseudo columns
                for (int k = 0; k < selectColumns.v(); k++)
                {
                    object column = selectColumns.u(k);
                    // Non-Egi columns are kept in place; each Egi entry is replaced by zero or
                    // more explicit columns at the same position.
                    if (column is Egi == false)
                    {
                        newColumns.Add(column as ERj);
                        continue;
                    }
                    StatementTable owner = (StatementTable)(object)((ERj)column).no();
                    // An ownerless Egi expands to all registered columns in tableNames order; if
                    // nothing was registered the entry is dropped.
                    if (null == owner)
                    {
                        if (tableColumns.K() <= 0)
                            continue;
                        using (nS<string> nameEnum = tableNames.x())
                        {
                            while (nameEnum.MoveNext())
                            {
                                string name = nameEnum.i;
                                CloneableList<ERj> columns = tableColumns.e(name);
                                using (CloneableListEnumerator<ERj> columnEnum = columns.g())
                                {
                                    while (columnEnum.MoveNext())
                                    {
                                        newColumns.Add(columnEnum.i);
                                    }
                                }
                            }
                        }
                        continue;
                    }

                    // Owner lookup first tries the owner's own N(); failing that it resolves the
                    // name through select.Ws and retries with the N() of what that returns.
                    string ownerName = StringTools.Kb(owner.N());
                    if (OrdinalKeyList.b<object, Hashtable>(tableColumns, ownerName, 543, 'ț') == false)
                    {
                        ownerName = StringTools.Kb(select.Ws(ownerName).N());
                    }

                    // If the owner still is not registered, the Egi entry is dropped without
                    // replacement.
                    if (OrdinalKeyList.b<object, Hashtable>(tableColumns, ownerName, 447, 'ƻ') == true)
                    {
                        CloneableList<ERj> columns = tableColumns.e(ownerName);
                        using (CloneableListEnumerator<ERj> columnEnum = columns.g())
                        {
                            while (columnEnum.MoveNext())
                            {
                                newColumns.Add(columnEnum.i);
                            }
                        }
                    }
                }

                // The joined select of an ERO or ERM is expanded recursively with the same
                // descriptions; other join values pass through unchanged.
                if (join is ERO == true)
                {
                    ERO innerJoin = (ERO)join;
                    join = new ERO(ExpandPseudoColumns(innerJoin.i(), pseudoColumns, provider));
                }
                else if (join is ERM == true)
                {
                    ERM otherJoin = (ERM)join;
                    join = new ERM(((ERX)otherJoin).Q(), ExpandPseudoColumns(otherJoin.w(), pseudoColumns, provider), otherJoin.Q(), otherJoin.a());
                }

                // The rebuilt EFZ takes the new column list and the expanded tables; the other
                // parts are passed on as read from query.
                ret = new EFZ(newColumns, (ERQ)source, join as ERQ, (CloneableList<EFB>)sortItems, expressions as CloneableList<SqlExpressionNode>, query.oA()
                            , newTables, groups as CloneableList<EgM>, flag, (SqlExpressionNode)condition, limit as SqlExpressionNode, select.f(), ((ERE)select).f());
            }
            else if (select is Egn == true && HasPseudoColumns(select))
            {
                // Both sides are expanded independently and then recombined, keeping T() from the
                // original.
                Egn union = (Egn)select;
                EFC left = ExpandPseudoColumns(union.N(), pseudoColumns, provider);
                EFC right = ExpandPseudoColumns(union.H(), pseudoColumns, provider);
                Egn result = new Egn(left, ((ERE)union).f());
                result.a(union.T());
                result.m(right);
                ret = result;
            }
            else
            {
                ret = select;
            }
            return (EFC)ret;
        }

        /// <summary>
        /// Returns npw groups keyed by table name, built by consuming the cursor's metadata rows in
        /// order against outColumns; outColumns receives the select list with each ownerless Egi
        /// split into one Egi per FROM and joined table.
        /// </summary>
        public static nn<string, npw> u(EFC select, IResultCursor provider, ng<ERj> outColumns)
        {
            nn<string, npw> ret = new nn<string, npw>();
            int j;
            // With no select or with Q() false, no metadata is read and an empty result is
            // returned, which B then cannot match.
            if (select == null)//from dual
            {
                return ret;
            }
            else if (select.Q() == false)
            {
                return ret;
            }
            else
            {
                j = 0;
                object metadata = provider.GetMetadata();
                using (CloneableListEnumerator<ERj> columnEnum = select.nt().g())
                {
                    while (columnEnum.MoveNext())
                    {
                        object column = columnEnum.i;
                        if (column is Egi == true)
                        {
                            Egi allColumns = (Egi)column;
                            // Ownerless Egi: one Egi per table, FROM table first, then joins in
                            // nV() order, matching the order the metadata rows are expected in.
                            if (allColumns.no() as StatementTable == null)
                            {
                                outColumns.Add(new Egi((StatementTable)select.nk().nY()));
                                if (select.g() == true)
                                {
                                    using (CloneableListEnumerator<EFL> joinEnum = select.nV().g())
                                    {
                                        while (joinEnum.MoveNext())
                                        {
                                            EFL join = joinEnum.i;
                                            outColumns.Add(new Egi((StatementTable)join.Q().nY()));
                                        }
                                    }
                                }
                            }
                            else
                            {
                                outColumns.Add(column as ERj);
                            }
                        }
                        else
                        {
                            outColumns.Add((ERj)column);
                        }
                    }
                }

                // j is the index of the first metadata row not yet consumed; each Egi consumes a
                // run of rows and every other column consumes exactly one.
                using (nS<ERj> outColumnEnum = outColumns.x())
                {
                    while (outColumnEnum.MoveNext())
                    {
                        ERj outColumn = outColumnEnum.i;
                        if (outColumn is Egi == true)
                        {
                            npw tableMetadata = new npw();
                            string tableName = null;
                            // Example: rows 0 and 1 belong to the first Egi's table and row 2 does
                            // not; the scan takes rows 0 and 1, stops at k=2, and j becomes 2 for
                            // the next column.
                            int k = j;
                            bool isInternalName = false;
                            while (k < ((ColumnDescription[])metadata).Length)
                            {
                                ColumnDescription item = ((ColumnDescription[])metadata)[k];
                                object name = item.v();
                                string internalName = (string)item.v("InternalTableName");
                                // Rows with neither a string table name nor an internal table name
                                // advance j as well as k before a run starts, so the next usable
                                // row still counts as the first of the run; once a run has started
                                // they end it.
                                if ((name is string == false) && (internalName == null))
                                {
                                    if (k > j)
                                    {
                                        break;
                                    }
                                    j++;
                                }
                                else
                                {
                                    // The first usable row of a run fixes tableName; if the Egi
                                    // has an owner whose f() matches neither the row's name nor
                                    // its internal name, the scan stops with an empty group and a
                                    // null tableName.
                                    if (k == j)
                                    {
                                        if (outColumn.no() != null)
                                        {
                                            isInternalName = NamesMatch(outColumn.no().f(), internalName);
                                            if ((StringTools.Fb(outColumn.no().f(), name as string) || isInternalName) == false)
                                            {
                                                break;
                                            }
                                        }
                                        tableName = isInternalName ? internalName : (string)name;
                                    }
                                    else
                                    {
                                        // Once the run was matched by internal name, later rows
                                        // are compared by their internal name too.
                                        if (isInternalName == true)
                                        {
                                            name = internalName;
                                        }
                                        if (!NamesMatch(tableName, (string)name))
                                        {
                                            break;
                                        }
                                        // The run also ends when tableMetadata.v reports true for
                                        // the row's P(), so that row is left for the next column.
                                        tableMetadata.a();
                                        if (tableMetadata.v(item.P()))
                                        {
                                            break;
                                        }
                                    }
                                    tableMetadata.N(item);
                                }
                                k++;
                            }

                            // The resolved name is passed to select.Ws and replaced with the P()
                            // of the result when that is an StatementTable, so the map key follows that name
                            // rather than the metadata name.
                            object found = select.Ws(tableName);
                            if (found as StatementTable != null)
                            {
                                tableName = (found as StatementTable).P();
                            }

                            // A group whose tableName fails this check is not stored, but its rows
                            // are still consumed because j moves on below.
                            if (StringTools.jd(tableName) == false)
                            {
                                string key = Http2ConnectionState.T<string>(tableName, 758, 'ˑ');
                                // The first group stored under a key is kept; a later group with
                                // the same key is discarded.
                                if (OrdinalKeyList.b<object, Hashtable>(ret, key, 388, 'ƀ') == false)
                                {
                                    ret.t(key, tableMetadata);
                                }
                            }
                            // The next column resumes at the row where this run stopped, so no row
                            // is read twice.
                            j = k;
                        }
                        else
                        {
                            // A non-Egi column is taken to occupy exactly one metadata row.
                            j++;
                        }
                    }
                }
            }
            return ret;
        }

        private static bool NamesMatch(string first, string second)
        {
            bool ret;
            // A null first name goes to FRC.F with the arguments swapped, so Ek.p is reached only
            // with a non-null first argument.
            if (first == null)
            {
                ret = FRC.F<string, string>(second, first, 747, 722);
            }
            else
            {
                ret = Ek.p(first, second);
            }
            return ret;
        }
    }
}
