/*
 * Wraps an IResultCursor as a result set: navigation, closing, row counts and paging calls go to
 * the cursor, while Q counts the current row position. During construction UY fills K with one cn
 * per output column, holding the matching cursor index or -1 and the column name. ReadValue needs
 * a prior successful Next, Previous or Absolute so that Q is not -1. It then reads the cursor
 * directly when the index is known, and otherwise computes the value through the column's T or w
 * and converts it. Exceptions from the cursor are rethrown as ua tagged "WrapperResultSet".
 */
using System;
using System.Collections;

namespace kwo170n
{
    /// <summary>
    /// Variant built with useAlternateName true whose UY replaces the metadata lookup with
    /// position-based indexes, so output column i maps to cursor column i.
    /// </summary>
    sealed internal class nHa : nHY
    {
        public nHa(IResultCursor lC, ERE e, nvL V) : base(lC, e, V, true) { }

        /// <summary>
        /// Runs from the base constructor, so R is already set, but no nHa constructor body has run
        /// yet.
        /// </summary>
        protected internal override void UY()
        {
            var v = t.nt();
            // K gets one slot per output column, in the same order ReadValue later uses to index
            // it.
            K = new cn[v.v()];

            for (int i = 0; i < v.v(); i++)
            {
                var pj = v.u(i);

                if (pj is EFR)
                {
                    // EFR columns get -1, so ReadValue never reads them from the cursor by
                    // position; they go through the T or w branches instead.
                    K[i] = new cn(-1, ((ERj)pj).f());
                }
                else
                {
                    // Any other column maps to its own position, e.g. the third column (i = 2)
                    // reads cursor index 2.
                    K[i] = new cn(i, ((ERj)pj).f());
                }
            }
        }
    }

    internal class nHY : nHj, nHw
    {
        /* 
         * We don't need to hold a dataQuery here since this class is always initialized from one existing.
         */
        protected internal IResultCursor R;

        /// <summary>
        /// Per-output-column cursor index and name, built by UY; an index of -1 means the value is
        /// not read from the cursor.
        /// </summary>
        protected internal cn[] K;

        /// <summary>
        /// Chooses whether EFg columns are matched by P() rather than f() in UY.
        /// </summary>
        private bool useAlternateName;

        public nHY(IResultCursor lC, ERE e, nvL V)
            : this(lC, e, V, false)
        {
        }

        public nHY(IResultCursor lC, ERE e, nvL V, bool D)
            :
            base(e, V, null)
        {
            useAlternateName = D;
            // Assigned before UY() because the virtual UY reads R's metadata to build K.
            R = lC;
            UY();
        }

        public override void AddNextPageWatcher(IPageWatcher n)
        {
            R.AddNextPageWatcher(n);
        }
        /// <summary>
        /// Row position: -1 until a navigation call succeeds, then moved by Next, Previous and
        /// Absolute and returned by tz.
        /// </summary>
        protected internal int Q = -1;

        public override object tU(int index)
        {
            // -99 is the sentinel meaning no explicit target type, so the column's own described
            // type is used.
            object value = ReadValue(index, -99);
            return value;
        }

        public override object en(int index, int cIndex)
        {
            object value = ReadValue(index, cIndex);
            return value;
        }

        private object ReadValue(int col, int targetType)
        {
            // Reading before any successful move fails here rather than returning stale or empty
            // data.
            if (Q == -1)
                throw new ua("WrapperResultSet", ProviderMessages.f("You must iterate through the result set and check for the next row before reading from it.", new object[0]));
            object value = null;
            var pj = t.nt().u(col);
            object obj = ((ERj) pj).a();
            if (obj is BoundColumnInfo && R != null && Q != -1)
            {
                object entry = K[col];
                // K[col] was built in the same column order as t.nt(), so col selects the matching
                // cn.
                var index = ((cn) entry).i();
                if (index > -1)
                {
                    try
                    {
                        // Example: tU(2) with K[2].i() == 5 and a ColumnDescription whose m() is
                        // some type code gives R.GetValue(5, that code); without a description it
                        // calls R.GetValue(5).
                        if (targetType == -99)
                        {
                            object columnType = ((BoundColumnInfo) obj).y();
                            if (columnType != null)
                                value = R.GetValue(index, (columnType as ColumnDescription).m());
                            else
                                value = R.GetValue(index);
                        }
                        else
                            value = R.GetValue(index, targetType);
                    }
                    catch (Exception e)
                    {
                        throw new ua("WrapperResultSet", vk.L(e));
                    }
                }
                else if (((BoundColumnInfo) obj).T != null && ((BoundColumnInfo) obj).j)
                {
                    // No cursor index but a T with j set: the value is computed by T from the
                    // cursor, then converted if the caller asked for a different type.
                    object columnType;
                    if (targetType == -99)
                    {
                        columnType = ((BoundColumnInfo) obj).y();
                        if (columnType != null)
                        {
                            // With no explicit target, the column's described type becomes the
                            // target; if it differs from the converter's type, the conversion
                            // below still runs.
                            targetType = (columnType as ColumnDescription).m();
                        }
                    }
                    object converter = ((BoundColumnInfo) obj).T.kc();
                    int type;
                    if (converter != null)
                    {
                        // The converter's own type is compared with the target. When the converter
                        // is nvi and tR() holds, the column's described type replaces it.
                        type = (converter as nvO).tx();
                        if (converter is nvi && ((nvi) converter).tR())
                        {
                            columnType = ((BoundColumnInfo) obj).y();
                            if (columnType as ColumnDescription != null)
                            {
                                type = (columnType as ColumnDescription).m();
                            }
                        }
                    }
                    else
                        type = 16;
                    try
                    {
                        value = (((BoundColumnInfo) obj).T).kU(R);
                    }
                    catch (Exception e)
                    {
                        throw new ua("WrapperResultSet", vk.L(e));
                    }
                    try
                    {
                        object db = ((BoundColumnInfo) obj).y();
                        // Converts only for an explicit target that differs from the computed
                        // type: the value goes through npZ.x.X, is cast to string and passed to
                        // npZ.x.y with the described length, or 0 without a description.
                        if (targetType != -99 && targetType != type)
                        {
                            value = npZ.x.X(value);
                            int length = db != null ? (db as ColumnDescription).X() : 0;
                            value = npZ.x.y((string) value, targetType, length);
                        }
                    }
                    catch (Exception e)
                    {
                        // For target types accepted by base.Q, a failed conversion is reported
                        // through cursorConnection when present and yields null. For any other type the
                        // original exception propagates.
                        if (base.Q(targetType))
                        {
                            if (cursorConnection != null)
                            {
                                cursorConnection.et(vk.L(e), 0);
                            }
                            return null;
                        }
                        throw;
                    }
                }
                else if (((BoundColumnInfo) obj).w != null && ((BoundColumnInfo) obj).dpk)
                {
                    // Third source: w.T(null) produces the value, which is then converted to the
                    // described type, or to the requested one unless that is -1 or -99.
                    value = ((BoundColumnInfo) obj).w.T(null);
                    object db = ((BoundColumnInfo) obj).y();
                    if (targetType == -1 || targetType == -99)
                    {
                        targetType = (db as ColumnDescription).m();
                    }
                    int length = (db as ColumnDescription).X();
                    value = dek.y((string) value, targetType, length);
                }
            }
            // Stays null when the column is not BoundColumnInfo or no branch applies.
            return value;
        }

        public override int UA()
        {
            // Only an nau cursor can report this; any other cursor gives -1.
            if (R is nau)
                return ((nau) R).UA();
            return -1;
        }

        public override bool Previous()
        {
            bool result;
            try
            {
                result = R.Previous();
                // Q moves only on success, so a failed step keeps the position in step with the
                // cursor.
                if (result)
                {
                    Q--;
                }
            }
            catch (Exception e)
            {
                throw new ua("WrapperResultSet", vk.L(e));
            }

            return result;
        }

        public override bool Next()
        {
            bool result;
            try
            {
                result = R.Next();
                if (result)
                {
                    Q++;
                }
            }
            catch (Exception e)
            {
                throw new ua("WrapperResultSet", vk.L(e));
            }

            return result;
        }

        public override bool Absolute(int row)
        {
            bool result;
            try
            {
                result = R.Absolute(row);
                if (result)
                {
                    // Q takes the requested row as given, not an offset from the current one.
                    Q = row;
                }
            }
            catch (Exception e)
            {
                throw new ua("WrapperResultSet", vk.L(e));
            }

            return result;
        }

        public override void Close()
        {
            try
            {
                R.Close();
            }
            catch (Exception e)
            {
                throw new ua("WrapperResultSet", vk.L(e as Exception));
            }
        }

        public override int tz()
        {
            int P = Q;
            return P;
        }

        public override int GetRowsAffected()
        {
            // -1 signals that no cursor is present.
            if (R != null)
                return R.GetRowsAffected();
            return -1;
        }

        /// <summary>
        /// The nHw members below are supported only when the wrapped cursor is itself nHw;
        /// otherwise each throws ua naming the unsupported operation.
        /// </summary>
        public bool tp(int index)
        {
            if (R is nHw)
                return ((nHw) R).tp(index);

            throw new ua("WrapperResultSet", ProviderMessages.f("The method '{0}' is not supported yet.", new object[] { "setIndexWithinPage" }));
        }

        public void tn(int size)
        {
            if (R is nHw)
                ((nHw) R).tn(size);
            else
                throw new ua("WrapperResultSet", ProviderMessages.f("The method '{0}' is not supported yet.", new object[] { "setCacheSize" }));
        }

        public int Ux()
        {
            if (R is nHw)
                return ((nHw) R).Ux();
            throw new ua("WrapperResultSet", ProviderMessages.f("The method '{0}' is not supported yet.", new object[] { "getRowsInPage" }));
        }

        public int Ue()
        {
            if (R is nHw)
                return ((nHw) R).Ue();
            throw new ua("WrapperResultSet", ProviderMessages.f("The method '{0}' is not supported yet.", new object[] { "getCacheSize" }));
        }

        public bool Uc()
        {
            if (R is nHw)
                return ((nHw) R).Uc();
            throw new ua("WrapperResultSet", ProviderMessages.f("The method '{0}' is not supported yet.", new object[] { "moveToFirstPage" }));
        }

        public bool UI()
        {
            if (R is nHw)
                return ((nHw) R).UI();
            throw new ua("WrapperResultSet", ProviderMessages.f("The method '{0}' is not supported yet.", new object[] { "nextPage" }));
        }

        public bool UR()
        {
            // Unlike its siblings, this returns false instead of throwing when the cursor is not
            // nHw.
            return R is nHw && ((nHw) R).UR();
        }

        public override nHj Ul()
        {
            // No nested result set is exposed; callers get null.
            return null;
        }

        /// <summary>
        /// Builds a map from cursor column name (optionally qualified by table path) to cursor
        /// ordinal, then resolves each output column against it by kind (EFg, ERi, EFR, EgE).
        /// Columns that find no entry, or for which there is no map, keep index -1.
        /// </summary>
        protected internal virtual void UY()
        {
            nk map = null;
            // When t.g() holds, map keys and lookup names both carry a table-path prefix, so the
            // two sides must be qualified the same way.
            bool qualify = t.g();
            if (R != null)
            {
                try
                {
                    var metaData = R.GetMetadata();
                    if (metaData is ColumnDescription[] && ((ColumnDescription[]) metaData).Length > 0)
                    {
                        map = new nk();

                        int kf = 0;
                        foreach (ColumnDescription db in (ColumnDescription[]) metaData)
                        {
                            string name = Http2ConnectionState.T<string>(db.r(), 742, 'ˁ');
                            if (qualify)
                            {
                                // Table path fallback order: the InternalTableName property, then
                                // db.y() as a string, then N() of the statement's StatementTable.
                                var tableName = db.v("InternalTableName");
                                string tablePath;
                                if (!StringTools.jd(tableName as string))
                                {
                                    tablePath = tableName as string;
                                }
                                else
                                {
                                    tablePath = db.y() as string;
                                    if (StringTools.jd(tablePath))
                                    {
                                        var source = t.nk();
                                        tablePath = source is StatementTable ? ((StatementTable) source).N() as string : null;
                                    }
                                }
                                string metaColumnMap;
                                if (StringTools.jd(tablePath))
                                {
                                    // With no table path the bare name is the key even in
                                    // qualified mode.
                                    metaColumnMap = name;
                                }
                                else
                                {
                                    metaColumnMap = RvB.J<string, string, string>(Http2ConnectionState.T<string>(tablePath, 542, 'ȹ'), ".", name, '\u0323', 789);
                                }
                                // The ordinal is stored only when OrdinalKeyList.b reports false
                                // for the key.
                                if (!OrdinalKeyList.b<object, Hashtable>(map, metaColumnMap, 364, 'Ũ'))
                                {
                                    map.R(metaColumnMap, kf);
                                }
                            }
                            else
                            {
                                if (!OrdinalKeyList.b<object, Hashtable>(map, name, 459, 'Ǐ'))
                                {
                                    map.R(name, kf);
                                }
                            }

                            // kf advances for every column, including skipped ones, so stored
                            // ordinals always equal cursor positions.
                            kf++;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Metadata failures surface as ua, leaving K unbuilt.
                    throw new ua("WrapperResultSet", vk.L(e));
                }
            }

            var stringT = t.nk();
            K = new cn[t.nt().v()];

            for (int i = 0; i < t.nt().v(); i++)
            {
                int colIndex = -1;
                object found = null;
                var pj = t.nt().u(i);
                var target = ((ERj) pj).a();

                string tableName = null, columnName = ((ERj) pj).f();

                if (target is BoundColumnInfo && ((BoundColumnInfo) target).y() != null)
                    tableName = (((BoundColumnInfo) target).y()).v("InternalTableName") as string;

                var name = ((ERj) pj).f();

                if (map != null)
                {
                    if (pj is EFg)
                    {
                        // Computed EFg columns (j set with a T) are not looked up, so ReadValue
                        // takes the T branch for them.
                        if ((BoundColumnInfo) target != null && ((BoundColumnInfo) target).j && ((BoundColumnInfo) target).T != null)
                        {
                            found = null;
                        }
                        else
                        {
                            columnName = useAlternateName ? ((ERj) pj).P() : ((ERj) pj).f();
                            if (qualify)
                            {
                                // A column without its own InternalTableName is prefixed with N()
                                // of its own no() table or, failing that, of the statement's
                                // table; otherwise its own table name is used.
                                if (StringTools.jd(tableName))
                                {
                                    var efc = ((ERj) pj).no();
                                    if (efc == null)
                                        efc = stringT as StatementTable;

                                    if (efc is StatementTable)
                                    {
                                        var schemaName = ((StatementTable) efc).N() as string;
                                        if (!StringTools.jd(schemaName))
                                        {
                                            columnName = RvB.J<string, string, string>(Http2ConnectionState.T<string>(schemaName, 24, '?'), ".", columnName, 'Ƥ', 402);
                                        }
                                    }
                                }
                                else
                                {
                                    columnName = RvB.J<string, string, string>(Http2ConnectionState.T<string>(tableName, 741, '˂'), ".", columnName, 'ȳ', 517);
                                }
                            }
                            if (columnName != null)
                                found = map.K(Http2ConnectionState.T<string>(columnName, 546, 'ȅ'));
                        }
                    }
                    else if (pj is ERi)
                    {
                        // ERi columns are always looked up by P(), unqualified.
                        columnName = ((ERj) pj).P();
                        if (columnName != null)
                            found = map.K(Http2ConnectionState.T<string>(columnName, 360, 'ŏ'));
                    }
                    else if (pj is EFR)
                    {
                        // EFR columns whose T has a converter with tI() false stay unmapped and
                        // are computed rather than read.
                        if ((BoundColumnInfo) target != null && ((BoundColumnInfo) target).T != null && ((BoundColumnInfo) target).T.kc() != null && !((BoundColumnInfo) target).T.kc().tI())
                        {
                            found = null;
                        }
                        else
                        {
                            columnName = ((ERj) pj).P();
                            if (qualify)
                            {
                                if (StringTools.jd(tableName))
                                {
                                    if (stringT is StatementTable)
                                    {
                                        var schemaName = ((StatementTable) stringT).N() as string;
                                        if (!StringTools.jd(schemaName))
                                        {
                                            columnName = RvB.J<string, string, string>(Http2ConnectionState.T<string>(schemaName, 635, 'ɜ'), ".", columnName, 'ʤ', 658);
                                        }
                                    }
                                }
                                else
                                {
                                    columnName = RvB.J<string, string, string>(Http2ConnectionState.T<string>(tableName, 786, '\u0335'), ".", columnName, '\u0338', 782);
                                }
                            }
                            found = map.K(Http2ConnectionState.T<string>(columnName, 296, 'ď'));
                        }
                    }
                    else if (pj is EgE)
                    {
                        columnName = ((ERj) pj).P();
                        // EgE columns are looked up by the lower-cased P() name, without
                        // qualification.
                        found = map.K(columnName.ToLower());
                    }
                }

                if (found != null)
                    colIndex = (int) found;
                // The stored name is f(), not the qualified lookup key.
                K[i] = new cn(colIndex, name);
            }
        }


        /// <summary>
        /// Pairs a cursor index (-1 for none) with an output column name, kept in fields y and u of
        /// a Fu.C.
        /// </summary>
        protected internal sealed class cn
        {
            private Fu.C o = new Fu.C();

            public cn(int beforeLength, string groupByColumn)
            {
                o.y = beforeLength;

                o.u = groupByColumn;
            }

            public int i()
            {
                // Returns the cursor index ReadValue uses; negative means no direct cursor read.
                int P = o.y;
                return P;
            }

            public string w()
            {
                var N = o.u;
                return N as string;
            }
        }
    }
}
