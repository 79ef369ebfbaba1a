/*
 * Collects the formula, operation, constant and subquery columns of a parsed SQL statement into
 * two lookup tables keyed by normalized column alias, so later code can fetch a column's
 * SqlFormula or constant value by name. ResolveParser or ResolveColumns must run first. They reset
 * both tables and walk the statement recursively through CollectFormulas, which builds each
 * SqlFormula through SqlFormula.Create. Table column metadata comes from the connection and is
 * cached per table in the caller's tables map. A source given to SetFunctionSource replaces the
 * configured function source for every formula built afterwards.
 */
namespace Asn1Codec
{
    public class FormulaRegistry : FormulaLookup {
        private ApiServerConnectionBase connection;
        /// <summary>
        /// Holds the values of constant columns, evaluated once during collection and read back
        /// through FindValue.
        /// </summary>
        private TypedHashtable<string, EvdeFen.Sql.SqlValue> constants;
        /// <summary>
        /// Carries the formula table created in the constructor and the function source set through
        /// SetFunctionSource.
        /// </summary>
        private FormulaRegistryHolders.FormulaStore store;

        /// <summary>
        /// Starts with empty tables and no function source, so formulas built before any
        /// SetFunctionSource call fall back to the configured default.
        /// </summary>
        public FormulaRegistry(ApiServerConnectionBase connection) {
            store = new FormulaRegistryHolders.FormulaStore();
            store.o = new TypedHashtable<string, EvdeFen.Sql.IFormula>();
            constants = new TypedHashtable<string, EvdeFen.Sql.SqlValue>();
            this.connection = connection;
            store.W = null;
        }

        /// <summary>
        /// Returns null both when no entry exists and when the stored object is not an IFormula.
        /// The key comes from NormalizeName, as it does when CollectFormulas stores a formula, so a
        /// lookup matches only names that NormalizeName maps to the same key as the registered
        /// alias.
        /// </summary>
        public EvdeFen.Sql.IFormula FindFormula(string name)
        {
            string key = MelmeTro.unauth_rst.NormalizeName<string>(name, 710, 656);
            object formula;
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(store.o, key, 379, 324)) {
                formula = store.o.Get2(key);
            } else {
                formula = null;
            }
            return formula as EvdeFen.Sql.IFormula;
        }

        /// <summary>
        /// Same lookup as FindFormula, done over the constants table; returns null for a missing
        /// name or for an entry that is not a SqlValue.
        /// </summary>
        public EvdeFen.Sql.SqlValue FindValue(string name)
        {
            string key = MelmeTro.unauth_rst.NormalizeName<string>(name, 855, 769);
            object value;
            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(constants, key, 319, 256)) {
                value = constants.Get2(key);
            } else {
                value = null;
            }
            return value as EvdeFen.Sql.SqlValue;
        }

        /// <summary>
        /// Read each time CollectFormulas builds a formula; passing null brings back the
        /// DbOptions.SourceResolvesFunctions setting.
        /// </summary>
        public void SetFunctionSource(string source)
        {
            store.W = source;
        }

        /// <summary>
        /// Resolves the statement held by the parser; ResolveColumns does the work.
        /// </summary>
        public void ResolveParser(EvdeFen.Sql.SqlParser parser, TypedHashtable<string, ColumnInfoCollection> tables)
        {
            ResolveColumns(parser.GetStatement(), tables);
        }

        /// <summary>
        /// A null tables map is replaced by a fresh one, so metadata fetched during this call is
        /// not visible to the caller. Both registries go through ResetTable before collection, so
        /// each call rebuilds them from this statement. Exceptions from SqlFormula.Create, such as
        /// an unknown function or a wrong argument count, propagate out of this call.
        /// </summary>
        public void ResolveColumns(EvdeFen.Sql.SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tables)
        {
            if (tables == null) {
                tables = new TypedHashtable<string, ColumnInfoCollection>();
            }
            ConnectionObserver.ResetTable<System.Collections.Hashtable>(store.o, 26, 70);
            ConnectionObserver.ResetTable<System.Collections.Hashtable>(constants, 571, 615);
            CollectFormulas(statement, tables);
        }

        /// <summary>
        /// Reads only SELECT statements and cache statements that wrap a statement; anything else
        /// leaves columns null and registers nothing. Recursion into nested formulas and subqueries
        /// shares the same tables cache and the same two registries.
        /// </summary>
        private void CollectFormulas(EvdeFen.Sql.SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tables)
        {
            object columns = null;
            EvdeFen.Sql.ISqlElement table = null;
            if (statement is EvdeFen.Sql.SqlSelectStatement) {
                columns = statement.GetColumns();
                table = statement.GetTable();
            } else if (statement is EvdeFen.Sql.SqlCacheStatement && ((EvdeFen.Sql.SqlCacheStatement)statement).GetCacheStatement() != null) {
                columns = ((EvdeFen.Sql.SqlCacheStatement)statement).GetCacheStatement().GetColumns();
                table = ((EvdeFen.Sql.SqlCacheStatement)statement).GetCacheStatement().GetTable();
            }
            // The cast yields null for any other column container, and then the whole loop is
            // skipped.
            var columnList = columns as EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>;
            if (columnList != null) {
                string catalog = null;
                string schema = null;
                string tableName = "";
                // Without a SqlTable, catalog and schema stay null and tableName stays empty, and
                // every formula built below receives that empty name.
                var sqlTable = table as EvdeFen.Sql.SqlTable;
                if (sqlTable != null) {
                    catalog = sqlTable.GetCatalog();
                    schema = sqlTable.GetSchema();
                    tableName = sqlTable.GetValidName();
                }
                for (var i = 0; i < columnList.Size(); i++) {
                    EvdeFen.Sql.SqlColumn column = columnList.Get(i);
                    object tableInfo = null;
                    // Formula columns and operation columns both become SqlFormula entries; an
                    // operation column is first wrapped as an EXPR formula.
                    if (column is EvdeFen.Sql.SqlFormulaColumn || column is EvdeFen.Sql.SqlOperationColumn) {
                        if (!StringUtil.aR(tableName)) {
                            string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 909, 954);
                            // Metadata is cached under the derived key, so a table is fetched from
                            // the connection only on its first miss during the whole recursive
                            // walk, including nested selects and subqueries.
                            if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tables, key, 479, 480)) {
                                tableInfo = tables.Get2(key);
                            } else {
                                tableInfo = connection.FindColumns(catalog, schema, tableName);
                                tables.Put(key, tableInfo as ColumnInfoCollection);
                            }
                        }
                        EvdeFen.Sql.SqlFormulaColumn formulaColumn;
                        if (column is EvdeFen.Sql.SqlFormulaColumn) {
                            formulaColumn = column as EvdeFen.Sql.SqlFormulaColumn;
                            // Each parameter that is itself a formula is put into a synthetic
                            // single-column SELECT over the same table and collected recursively.
                            // It is registered under its own alias before the outer formula, and
                            // its SqlFormula gets the synthetic SELECT as its statement.
                            for (var j = 0; j < formulaColumn.GetParameters().Size(); j++) {
                                var parameter = formulaColumn.GetParameters().Get(j);
                                var nested = parameter as EvdeFen.Sql.SqlFormulaColumn;
                                if (nested == null) {
                                    continue;
                                }
                                if (StringUtil.ru(nested.GetColumnName(), "DISTINCT")) {
                                    continue;
                                }
                                var select = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
                                var nestedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                                nestedColumns.Add(nested);
                                select.SetColumns(nestedColumns);
                                select.SetTable(sqlTable);
                                CollectFormulas(select, tables);
                            }
                        } else {
                            // The operation's expression becomes the single parameter of an EXPR
                            // formula, and the column's alias is carried over onto it when one
                            // exists.
                            var expressions = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression>();
                            expressions.Add(column.GetExpr());
                            string alias = null;
                            if (column.HasAlias()) {
                                alias = column.GetAlias();
                            }
                            if (!StringUtil.aR(alias)) {
                                formulaColumn = new EvdeFen.Sql.SqlFormulaColumn("EXPR", alias, expressions);
                            } else {
                                formulaColumn = new EvdeFen.Sql.SqlFormulaColumn("EXPR", expressions);
                            }
                        }
                        string functionSource;
                        // A source set through SetFunctionSource takes precedence over the
                        // DbOptions.SourceResolvesFunctions setting, whose default here is the
                        // empty string.
                        if (store.W == null) {
                            functionSource = AppConfig.ConfigReader.GetConfigAsString(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, "");
                        } else {
                            functionSource = store.W;
                        }
                        // The key is the column's alias, normalized as in FindFormula. tableInfo
                        // stays null when the table lookup above was skipped.
                        store.o.Put(MelmeTro.unauth_rst.NormalizeName<string>(column.GetAlias(), 571, 621), SqlFormula.Create(connection, statement, formulaColumn, tableName, tableInfo as ColumnInfoCollection, functionSource));
                    } else if (column is EvdeFen.Sql.SqlConstantColumn) {
                        // Constant columns are evaluated here, once per collection, not once per
                        // row.
                        constants.Put(MelmeTro.unauth_rst.NormalizeName<string>(column.GetAlias(), 675, 757), column.Evaluate());
                    } else if (column is EvdeFen.Sql.SqlSubQueryColumn) {
                        // Subquery columns add no entry of their own; the columns of their inner
                        // query are registered into the same registries.
                        var subQuery = ((EvdeFen.Sql.SqlSubQueryColumn)column).GetExpr() as EvdeFen.Sql.SqlSubQueryExpression;
                        if (subQuery != null) {
                            CollectFormulas(subQuery.GetQuery(), tables);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigns the point to the control's Location; the type constraint limits T0 to Windows
        /// Forms controls.
        /// </summary>
        internal static void SetLocation<T0>(T0 control, System.Drawing.Point location, short key1, int key2) where T0 : System.Windows.Forms.Control
        {
            control.Location = location;
        }
    }
}
