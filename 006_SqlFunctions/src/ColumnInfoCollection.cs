/*
 * Keeps an ordered list of ColumnInfo metadata. It can be read by position or by column name,
 * searched by column name, column alias and table alias, and copied in filtered form. FindColumn
 * and FindColumnIndex are thin entry points over SearchColumnIndex. FilterColumns builds a new
 * collection and leaves this one as it is. The overrides at the end give SearchableList the column
 * name as item key, a few named fields, ordering by column name, and the SqlException messages for
 * a bad index or name.
 */
using System;

namespace SqlFunctions {
    internal class ColumnInfoCollection : SearchableList<EvdeFen.Sql.ColumnInfo> {
        public ColumnInfoCollection(EvdeFen.Sql.ColumnInfo[] columns) : base(columns) {
        }
        public ColumnInfoCollection() : base(new EvdeFen.Sql.ColumnInfo[0]) {
        }
        public EvdeFen.Sql.ColumnInfo GetColumnAt(int index) {
            return base.GetAt(index);
        }
        public EvdeFen.Sql.ColumnInfo Remove(string columnName) {
            return Get(columnName);
        }
        public int GetOrdinalAt(int index) {
            return base.GetAt(index).GetOrdinal();
        }
        public int GetOrdinalOf(string columnName) {
            return Get(columnName).GetOrdinal();
        }
        public string GetCatalogNameAt(int index) {
            return base.GetAt(index).GetCatalogName();
        }
        public string GetAt(int index) {
            return base.GetAt(index).GetSchemaName();
        }
        public string GetTableNameAt(int index) {
            return base.GetAt(index).GetTableName();
        }
        public string GetColumnNameAt(int index) {
            return base.GetAt(index).GetColumnName();
        }
        public string IndexOf(string columnName) {
            return Get(columnName).GetColumnName();
        }
        public string GetColumnAliasAt(int index) {
            return base.GetAt(index).GetColumnAlias();
        }
        public int Add(int index) {
            return base.GetAt(index).GetDataType();
        }
        public int GetDataTypeOf(string columnName) {
            return Get(columnName).GetDataType();
        }
        public string GetDataTypeNameAt(int index) {
            return base.GetAt(index).GetDataTypeName();
        }
        public bool IsDbGeneratedAt(int index) {
            return base.GetAt(index).GetIsDbGenerated();
        }
        public bool IsOwnedByDbAt(int index) {
            return base.GetAt(index).GetIsOwnedByDB();
        }
        public bool IsNullableAt(int index) {
            return base.GetAt(index).GetIsNullable();
        }
        public bool IsReadonlyAt(int index) {
            return base.GetAt(index).GetIsReadonly();
        }
        public bool IsReadonlyOf(string columnName) {
            return Get(columnName).GetIsReadonly();
        }
        public bool IsKeyAt(int index) {
            return base.GetAt(index).GetIsKey();
        }
        public bool IsKeyOf(string columnName) {
            return Get(columnName).GetIsKey();
        }
        public bool ContainsColumn(string columnName, string alias) {
            return FindColumn(columnName, alias) != null;
        }
        /// <summary>
        /// Maps CatalogName, SchemaName, TableName and ColumnName, matched through
        /// Utilities.EqualsIgnoreCase, to the column's values. Any other field name returns the
        /// table name.
        /// </summary>
        protected internal override string GetValue(EvdeFen.Sql.ColumnInfo column, string name) {
            if (Utilities.EqualsIgnoreCase("CatalogName", name)) {
                return column.GetCatalogName();
            }
            if (Utilities.EqualsIgnoreCase("SchemaName", name)) {
                return column.GetSchemaName();
            }
            if (Utilities.EqualsIgnoreCase("TableName", name)) {
                return column.GetTableName();
            }
            if (Utilities.EqualsIgnoreCase("ColumnName", name)) {
                return column.GetColumnName();
            }
            return column.GetTableName();
        }
        /// <summary>
        /// Turns the -1 from FindColumnIndex into null. It also returns null if GetAt raises
        /// NamedException, so a miss never comes back as a NamedException.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo FindColumn(string columnName, string alias) {
            int index = FindColumnIndex(columnName, alias);
            try {
                return index > -1 ? base.GetAt(index) : null;
            } catch (NamedException) {
                return null;
            }
        }
        public int FindColumnIndex(string columnName, string alias) {
            return SearchColumnIndex(null, columnName, alias);
        }
        /// <summary>
        /// Linear scan that returns the first matching index. It returns -1 when nothing matches or
        /// when any exception is raised during the scan.
        /// </summary>
        public int SearchColumnIndex(string tableAlias, string columnName, string alias) {
            try {
                // Alias matching is used only when alias is non-empty and StringUtil.n(alias,
                // columnName) is false. Otherwise columnName is checked against each column's
                // name, and a null columnName then matches nothing.
                bool useAlias = !Utilities.IsNullOrEmpty(alias) && !StringUtil.n(alias, columnName);
                for (int index = 0; index < Count(); index++) {
                    EvdeFen.Sql.ColumnInfo column = base.GetAt(index);
                    // With a non-empty tableAlias, a column is skipped unless
                    // StringUtil.n(tableAlias, column.GetTableAlias()) holds. A null or empty
                    // tableAlias turns this filter off.
                    if (!Utilities.IsNullOrEmpty(tableAlias) && !StringUtil.n(tableAlias, column.GetTableAlias())) {
                        continue;
                    }
                    if (useAlias) {
                        if (StringUtil.n(alias, column.GetColumnAlias())) {
                            return index;
                        }
                    } else if (columnName != null && StringUtil.n(columnName, column.GetColumnName())) {
                        return index;
                    }
                }
            } catch (Exception) {
            }
            return -1;
        }
        public EvdeFen.Sql.ColumnInfo[] ToColumnArray() {
            return items.ToArray();
        }
        /// <summary>
        /// Returns a new collection with this one's columns in order. Hidden columns are dropped
        /// unless includeHidden is set, and so are pseudo-columns not listed in pseudoColumns for
        /// their table. A null tableName becomes an empty string, so the table used below is never
        /// null.
        /// </summary>
        public ColumnInfoCollection FilterColumns(string tableName, bool includeHidden, string pseudoColumns) {
            if (tableName == null) {
                tableName = "";
            }
            ExpressionList<EvdeFen.Sql.ColumnInfo> result = new ExpressionList<EvdeFen.Sql.ColumnInfo>();
            try {
                // Caches each table's pseudo-column list under its upper-cased name, so
                // SqlMetadataHelper.FilterByName runs once per distinct table. For example,
                // columns from orders and ORDERS share one entry.
                TypedHashtable<string, ExpressionList<PseudoColumn>> pseudoColumnsByTable = new TypedHashtable<string, ExpressionList<PseudoColumn>>();
                ItemEnumerator<EvdeFen.Sql.ColumnInfo> enumerator = items.GetCursor();
                try {
                    while (enumerator.MoveNext()) {
                        EvdeFen.Sql.ColumnInfo column = enumerator.Current;
                        // A column counts as a pseudo-column only when Utilities.ParseBool reads
                        // its IsPseudoColumn extra info as true, with false as the default. Other
                        // columns go straight to the hidden check.
                        if (Utilities.ParseBool(column.GetExtraInfo("IsPseudoColumn"), false)) {
                            // Columns with no table name of their own are matched against the
                            // tableName argument.
                            string table = column.GetTableName() == null ? tableName : column.GetTableName();
                            ExpressionList<PseudoColumn> tablePseudoColumns;
                            if (pseudoColumnsByTable.ContainsKey(table.ToUpper())) {
                                tablePseudoColumns = pseudoColumnsByTable.Get(table.ToUpper());
                            } else {
                                tablePseudoColumns = SqlMetadataHelper.FilterByName(pseudoColumns, table);
                                pseudoColumnsByTable.Replace(table.ToUpper(), tablePseudoColumns);
                            }
                            if (!SqlMetadataHelper.ContainsPseudoColumn(tablePseudoColumns, column.GetColumnName())) {
                                continue;
                            }
                        }
                        if (includeHidden || !column.GetIsHidden()) {
                            result.Add(column);
                        }
                    }
                } finally {
                    if (enumerator != null) {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            } catch (Exception ex) {
                // Any failure while filtering, including one from the helper calls, is rethrown as
                // a ConnectionException NamedException. The message is built from the original
                // exception with ErrorFormatter.k.
                throw new NamedException("ConnectionException", ErrorFormatter.k(ex));
            }
            return new ColumnInfoCollection(result.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }
        /// <summary>
        /// Returns the extra-info value stored under name for the column at index.
        /// </summary>
        public override string GetColumnName3(int index, string name) {
            return base.GetAt(index).GetExtraInfo(name);
        }
        public override string GetColumnName2(string columnName, string name) {
            return Get(columnName).GetExtraInfo(name);
        }
        public override string[] GetColumnNamesAt(int index, string name) {
            return base.GetAt(index).ListExtraInfoNames();
        }
        public override string[] GetColumnNamesFor(string columnName) {
            return Get(columnName).ListExtraInfoNames();
        }
        /// <summary>
        /// Orders by column name with string.CompareTo. If either column is null, the pair compares
        /// as equal.
        /// </summary>
        public override int Compare(EvdeFen.Sql.ColumnInfo first, EvdeFen.Sql.ColumnInfo second) {
            if (first == null || second == null) {
                return 0;
            }
            return first.GetColumnName().CompareTo(second.GetColumnName());
        }
        protected internal override string GetKey(EvdeFen.Sql.ColumnInfo column) {
            return column.GetColumnName();
        }
        /// <summary>
        /// When there are columns, the message names the table of column 0. An empty collection
        /// gets the shorter message with no table.
        /// </summary>
        protected internal override void ThrowIndexOutOfRange(int index) {
            if (Count() > 0) {
                throw new NamedException("SqlException", ErrorFactory.f("Invalid column index [{0}] for table '{1}'.", new object[] { index, this.GetTableNameAt(0) }));
            }
            throw new NamedException("SqlException", ErrorFactory.f("Invalid column index [{0}]", new object[] { index }));
        }
        /// <summary>
        /// Same rule as for indexes: the table of column 0 is named only when at least one column
        /// exists.
        /// </summary>
        protected internal override void ThrowKeyNotFound(string columnName) {
            if (Count() > 0) {
                throw new NamedException("SqlException", ErrorFactory.f("Invalid column name '{0}' for table '{1}'.", new object[] { columnName, this.GetTableNameAt(0) }));
            }
            throw new NamedException("SqlException", ErrorFactory.f("Invalid column name '{0}'.", new object[] { columnName }));
        }
    }
}
