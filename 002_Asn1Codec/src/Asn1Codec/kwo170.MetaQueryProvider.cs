using System.IO;
using System;
namespace Asn1Codec
{
    internal sealed class MetaQueryProvider : CacheCommandBase
    {
        private const int StringParameter = 16;
        private const int IntParameter = 11;
        /// <summary>
        /// Builder created on first call to BuildTableName and reused by every later call; it is
        /// used only to render table names for DROP TABLE.
        /// </summary>
        private static EvdeFen.Sql.SqlBuilder tableBuilder;
        private static string TablesTable = "asys_tables";
        private static string TableColumnsTable = "asys_tablecolumns";
        private static string ConstraintsTable = "asys_constraints";
        private static string ConstraintColumnsTable = "asys_constraintcolumns";
        private static string ProceduresTable = "asys_procedures";
        private static string ProcedureParametersTable = "asys_procedureparameters";
        /// <summary>
        /// The six metadata tables a meta query may read from. PrepareParser checks the queried
        /// table against this list, and CreateResultSet drops every entry when building or querying
        /// fails.
        /// </summary>
        protected internal static string[] SupportedTables = new string[] {
            TablesTable,
            TableColumnsTable,
            ProceduresTable,
            ProcedureParametersTable,
            ConstraintsTable,
            ConstraintColumnsTable
        };
        private static EvdeFen.Sql.SqlColumnDefinition[] ConstraintColumnDefinitions = new EvdeFen.Sql.SqlColumnDefinition[] {
            DefineColumn("Id", "string", false, 200),
            DefineColumn("ConstraintId", "string", true, 200),
            DefineColumn("ColumnId", "string", false, 200)
        };
        /// <summary>
        /// Columns of asys_constraints. InsertConstraints fills them as p0..p3 in this order: Id,
        /// TableName, ConstraintName, ConstraintType.
        /// </summary>
        private static EvdeFen.Sql.SqlColumnDefinition[] ConstraintDefinitions = new EvdeFen.Sql.SqlColumnDefinition[] {
            DefineColumn("Id", "string", true, 200),
            DefineColumn("TableName", "string", false, 200),
            DefineColumn("ConstraintName", "string", false, 200),
            DefineColumn("ConstraintType", "string", false, 40)
        };
        /// <summary>
        /// Columns of asys_procedureparameters. Each entry gets a size of 200, including the int
        /// columns, because DefineColumn sets ColumnSize for any nonzero size.
        /// </summary>
        private static EvdeFen.Sql.SqlColumnDefinition[] ProcedureParameterDefinitions = new EvdeFen.Sql.SqlColumnDefinition[] {
            DefineColumn("Id", "string", true, 200),
            DefineColumn("ParentId", "string", false, 200),
            DefineColumn("CatalogName", "string", false, 200),
            DefineColumn("SchemaName", "string", false, 200),
            DefineColumn("ProcedureName", "string", false, 200),
            DefineColumn("ParameterName", "string", false, 200),
            DefineColumn("Ordinal", "int", false, 200),
            DefineColumn("Direction", "string", false, 10),
            DefineColumn("DataType", "string", false, 200),
            DefineColumn("Scale", "int", false, 200)
        };
        /// <summary>
        /// Columns of asys_procedures, filled by InsertProcedure as p0..p4.
        /// </summary>
        private static EvdeFen.Sql.SqlColumnDefinition[] ProcedureDefinitions = new EvdeFen.Sql.SqlColumnDefinition[] {
            DefineColumn("Id", "string", true, 200),
            DefineColumn("CatalogName", "string", false, 200),
            DefineColumn("SchemaName", "string", false, 200),
            DefineColumn("ProcedureName", "string", false, 200),
            DefineColumn("ProcedureType", "string", false, 200)
        };
        /// <summary>
        /// Columns of asys_tablecolumns. The int columns pass size 0, so DefineColumn leaves their
        /// ColumnSize unset. InsertColumn adds eleven parameters, p0..p10, matching these eleven
        /// entries in order.
        /// </summary>
        private static EvdeFen.Sql.SqlColumnDefinition[] TableColumnDefinitions = new EvdeFen.Sql.SqlColumnDefinition[] {
            DefineColumn("Id", "string", true, 200),
            DefineColumn("ParentId", "string", false, 200),
            DefineColumn("CatalogName", "string", false, 200),
            DefineColumn("SchemaName", "string", false, 200),
            DefineColumn("ColumnName", "string", false, 200),
            DefineColumn("Ordinal", "int", false, 0),
            DefineColumn("IsNullable", "int", false, 0),
            DefineColumn("DataType", "string", false, 200),
            DefineColumn("IsDbGenerated", "int", false, 0),
            DefineColumn("IsOwnedByDB", "int", false, 0),
            DefineColumn("Scale", "int", false, 0)
        };
        /// <summary>
        /// Columns of asys_tables. Id is the bracketed catalog/schema/table string from BuildId,
        /// and table-column rows point back to it through their ParentId.
        /// </summary>
        private static EvdeFen.Sql.SqlColumnDefinition[] TableDefinitions = new EvdeFen.Sql.SqlColumnDefinition[] {
            DefineColumn("Id", "string", true, 200),
            DefineColumn("TableName", "string", false, 200),
            DefineColumn("TableType", "string", false, 200),
            DefineColumn("CatalogName", "string", false, 200),
            DefineColumn("SchemaName", "string", false, 200)
        };
        /// <summary>
        /// Checks the meta query before it runs. The query text is parsed again on its own, and it
        /// must be a SELECT whose table name matches one of SupportedTables under StringUtil.ru;
        /// otherwise an error naming the query or table is thrown.
        /// </summary>
        protected internal override void PrepareParser()
        {
            base.PrepareParser();
            EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(Parser.GetMetaQuery().GetQuery());
            // A query with no SELECT part, for example an INSERT or UPDATE, is rejected here
            // before any table-name check.
            if (parser.GetSelect() == null) {
                throw ErrorFactory2.Y("MetaQueryStatement", "The '{0}' is invalid meta query.", new object[]{Parser.GetMetaQuery().GetQuery()});
            }
            string tableName = parser.GetSelect().GetTableName();
            bool supported = false;
            int index = 0;
            // The loop keeps going after a match. The result is only whether any entry matched.
            while (index < (SupportedTables == null ? 0 : SupportedTables.Length))
            {
                if (StringUtil.ru(tableName, SupportedTables[index])) {
                    supported = true;
                }
                index++;
            }
            if (!supported) {
                throw ErrorFactory2.Y("MetaQueryStatement", "The '{0}' table is not supported in metaquery.", new object[]{tableName});
            }
        }
        /// <summary>
        /// Makes sure the cache file exists, fills the metadata tables if needed, and then runs the
        /// caller's parsed query with its Parameters against the cache.
        /// </summary>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            SqlCacheManager cacheManager = ConnectionContext.UB();
            // Called before fileAccess is read from the cache manager.
            cacheManager.EnsureCacheFile();
            CacheDataAccess access = cacheManager.fileAccess;
            try {
                access.OpenConnection();
                // PopulateMetadata opens the connection itself and closes it in its finally block.
                PopulateMetadata(access);
                if (access != null)
                    return access.ExecuteQuery(new EvdeFen.Sql.SQLQuery(Parser, 1), Parameters, 0);
            } catch (System.Exception error) {
                // On any failure, every supported metadata table is dropped. The next call then
                // finds MetaTablesExist false and rebuilds the tables from scratch instead of
                // reusing rows that may be only partly written.
                int index = 0;
                while (index < (SupportedTables == null ? 0 : SupportedTables.Length))
                {
                    try {
                        // Each drop failure is swallowed, so a table that was never created does
                        // not stop the others from being dropped or the first error from being
                        // rethrown.
                        access.DropTable(new EvdeFen.Sql.SqlTable(SupportedTables[index]));
                    } catch (System.Exception) {}
                    index++;
                }
                access.CloseConnection();
                // The first error is rethrown through SqlErrors.AsComException, after the
                // connection is closed.
                throw SqlErrors.AsComException(error);
            }
            // Reached only when access is null after the try block; an empty ColumnLookup is
            // returned as the result set.
            return new ColumnLookup();
        }
        /// <summary>
        /// Fills the metadata tables from ConnectionContext, but only when MetaTablesExist reports
        /// them missing. If they exist, the rows already cached are kept and nothing is queried.
        /// Tables are written first, then views, then procedures.
        /// </summary>
        private void PopulateMetadata(CacheDataAccess access)
        {
            try {
                access.OpenConnection();
                if (!this.MetaTablesExist(access)) {
                    this.CreateMetaTables(access);
                    // The collection returned is cast to TableInfoCollection and read by index.
                    // Each entry's catalog, schema and name are used to fetch its column
                    // collection.
                    LookupCollection<EvdeFen.Sql.TableInfo> tables = ConnectionContext.d(null, null, null);
                    for (int i = 0; i < ((TableInfoCollection) tables).Count(); ++i)
                    {
                        string tableName = ((TableInfoCollection) tables).GetTableNameByIndex(i);
                        string catalogName = ((TableInfoCollection) tables).GetCatalogNameByIndex(i);
                        string schemaName = ((TableInfoCollection) tables).GetSchemaNameByIndex(i);
                        LookupCollection<EvdeFen.Sql.ColumnInfo> columns = ConnectionContext.S(catalogName, schemaName, tableName);
                        // isView is false here, so InsertTable stores TableType "TABLE".
                        this.CreateTableMetadata(access, catalogName, schemaName, tableName, false, (ColumnInfoCollection) columns);
                    }
                    // Views go through the same path as tables. The only difference is isView
                    // true, which stores TableType "VIEW".
                    LookupCollection<EvdeFen.Sql.TableInfo> views = ConnectionContext.w((string) null, (string) null, (string) null);
                    for (int i = 0; i < ((TableInfoCollection) views).Count(); ++i)
                    {
                        string viewName = ((TableInfoCollection) views).GetTableNameByIndex(i);
                        string catalogName = ((TableInfoCollection) views).GetCatalogNameByIndex(i);
                        string schemaName = ((TableInfoCollection) views).GetSchemaNameByIndex(i);
                        LookupCollection<EvdeFen.Sql.ColumnInfo> columns = ConnectionContext.S(catalogName, schemaName, viewName);
                        this.CreateTableMetadata(access, catalogName, schemaName, viewName, true, (ColumnInfoCollection) columns);
                    }
                    LookupCollection<EvdeFen.Sql.SpInfo> procedures = ConnectionContext.Q((string) null, (string) null, (string) null);
                    // The procedure collection is read through the AuthResult cast. Each entry's
                    // name, catalog and schema are passed on to fetch its parameter rows.
                    for (int i = 0; i < ((AuthResult) procedures).Count(); ++i)
                    {
                        string procedureName = ((AuthResult) procedures).g(i);
                        string catalogName = ((AuthResult) procedures).J(i);
                        string schemaName = ((AuthResult) procedures).e(i);
                        IParameterRows parameters = ConnectionContext.o(catalogName, schemaName, procedureName);
                        this.CreateProcedureMetadata(access, catalogName, schemaName, procedureName, parameters);
                    }
                }
            } finally {
                // Runs even when an insert throws, so the connection is closed before
                // CreateResultSet's handler drops the tables.
                access.CloseConnection();
            }
        }
        /// <summary>
        /// Only asys_tables and asys_tablecolumns are checked. If both exist, all six tables count
        /// as present and PopulateMetadata writes nothing.
        /// </summary>
        private bool MetaTablesExist(CacheDataAccess access)
        {
            return access.TableExists(new EvdeFen.Sql.SqlTable(TablesTable)) && access.TableExists(new EvdeFen.Sql.SqlTable(TableColumnsTable));
        }
        /// <summary>
        /// Creates all six metadata tables, each through CreateTable, which first drops any table
        /// with the same name.
        /// </summary>
        public void CreateMetaTables(CacheDataAccess access)
        {
            this.CreateTable(access, ToSqlTable(TablesTable), TableDefinitions);
            this.CreateTable(access, ToSqlTable(TableColumnsTable), TableColumnDefinitions);
            this.CreateTable(access, ToSqlTable(ProceduresTable), ProcedureDefinitions);
            this.CreateTable(access, ToSqlTable(ProcedureParametersTable), ProcedureParameterDefinitions);
            this.CreateTable(access, ToSqlTable(ConstraintsTable), ConstraintDefinitions);
            this.CreateTable(access, ToSqlTable(ConstraintColumnsTable), ConstraintColumnDefinitions);
        }
        /// <summary>
        /// Recreates one table. An existing table with that name is dropped, then a CREATE TABLE
        /// with a null Dialect is built from the column definitions in array order and executed.
        /// </summary>
        private void CreateTable(CacheDataAccess access, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumnDefinition[] definitions)
        {
            if (access.TableExists(table)) {
                // Runs DROP TABLE followed by the name rendered by the shared tableBuilder, with
                // no parameters.
                this.Execute(access, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("DROP TABLE ", BuildTableName(table), 174, '\u0097'), (EvdeFen.Sql.QueryParameterCollection) null);
            }
            EvdeFen.Sql.SqlCreateTableStatement statement = new EvdeFen.Sql.SqlCreateTableStatement((EvdeFen.Sql.Dialect) null);
            statement.SetTable(table);
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columnDefinitions = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
            // A null definitions array gives a CREATE TABLE with no column definitions.
            for (int i = 0; i < (definitions == null ? 0 : definitions.Length); ++i)
            {
                columnDefinitions.Add(definitions[i]);
            }
            statement.SetColumnDefinition(columnDefinitions);
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            this.Execute(access, builder.Build(), (EvdeFen.Sql.QueryParameterCollection) null);
        }
        /// <summary>
        /// Writes one asys_tables row, one asys_tablecolumns row per column, and then the
        /// key-constraint rows. All of them share the bracketed id built from catalog, schema and
        /// table.
        /// </summary>
        public void CreateTableMetadata(CacheDataAccess access, string catalogName, string schemaName, string tableName, bool isView, ColumnInfoCollection columns)
        {
            InsertTable(access, catalogName, schemaName, tableName, isView ? "VIEW" : "TABLE");
            for (int i = 0; i < columns.Count(); ++i)
            {
                InsertColumn(access, tableName, columns, i);
            }
            // Constraints are written last and read the same columns collection again.
            InsertConstraints(access, tableName, columns);
        }
        /// <summary>
        /// Each key column gets its own primary-key constraint. A table keyed on two columns
        /// therefore gets two constraint rows and two constraint-column rows, not one composite
        /// constraint.
        /// </summary>
        private void InsertConstraints(CacheDataAccess access, string tableName, ColumnInfoCollection columns)
        {
            for (int i = 0; i < columns.Count(); ++i)
            {
                if (columns.IsKeyAt(i)) {
                    string insert = BuildInsert(ToSqlTable(ConstraintsTable), BuildValueColumns(ConstraintDefinitions));
                    string columnName = columns.ColumnNameAt(i);
                    EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
                    // For example, table "Orders" with key column "Id" gives the constraint name
                    // "pk_Orders_Id". That name is used both as the row Id and as ConstraintName.
                    string constraintName = "pk_" + tableName + "_" + columnName;
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p0", StringParameter, constraintName));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p1", StringParameter, tableName));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p2", StringParameter, constraintName));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p3", StringParameter, "PRIMARY KEY"));
                    this.Execute(access, insert, parameters);
                    // The collection is cleared and reused, so the second insert starts again at
                    // p0.
                    parameters.Clear();
                    insert = BuildInsert(ToSqlTable(ConstraintColumnsTable), BuildValueColumns(ConstraintColumnDefinitions));
                    // Id and ConstraintId both get the constraint name. ColumnId gets the same
                    // four-part id that InsertColumn stored as the column's Id, which links the
                    // two rows.
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p0", StringParameter, constraintName));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p1", StringParameter, constraintName));
                    parameters.Add(new EvdeFen.Sql.QueryParameter("p2", StringParameter, BuildId(new string[] {
                        columns.CatalogNameAt(i),
                        columns.SchemaNameAt(i),
                        columns.TableNameAt(i),
                        columns.ColumnNameAt(i)
                    })));
                    this.Execute(access, insert, parameters);
                }
            }
        }
        /// <summary>
        /// Inserts one asys_tablecolumns row for the column at index. Values p0..p10 follow
        /// TableColumnDefinitions position by position.
        /// </summary>
        private void InsertColumn(CacheDataAccess access, string tableName, ColumnInfoCollection columns, int index)
        {
            string insert = BuildInsert(ToSqlTable(TableColumnsTable), BuildValueColumns(TableColumnDefinitions));
            string typeName = columns.DataTypeNameAt(index);
            string normalizedType = MelmeTro.includes.infoModal_rst.GetPathPart<string>(typeName, 620, 603);
            // The rewrites to "boolean" and "double" change only the local typeName. That name
            // feeds the Scale value (p10), while the DataType value (p7) comes from DataTypeAt
            // through GetSqlTypeName.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalizedType, "bool", 891, 774)) {
                typeName = "boolean";
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(normalizedType, "decimal", 624, 525)) {
                typeName = "double";
            }
            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
            // The column Id is the ParentId below plus the bracketed column name, e.g.
            // "[cat][dbo][Orders][Id]" if no part is skipped by BuildId.
            parameters.Add(new EvdeFen.Sql.QueryParameter("p0", StringParameter, BuildId(new string[] {
                columns.CatalogNameAt(index),
                columns.SchemaNameAt(index),
                columns.TableNameAt(index),
                columns.ColumnNameAt(index)
            })));
            // ParentId is built from the same three parts as InsertTable's Id, so a column row
            // joins to its table row.
            parameters.Add(new EvdeFen.Sql.QueryParameter("p1", StringParameter, BuildId(new string[] {
                columns.CatalogNameAt(index),
                columns.SchemaNameAt(index),
                columns.TableNameAt(index)
            })));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p2", StringParameter, columns.CatalogNameAt(index)));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p3", StringParameter, columns.SchemaNameAt(index)));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p4", StringParameter, columns.ColumnNameAt(index)));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p5", IntParameter, columns.OrdinalAt(index)));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p6", IntParameter, columns.IsNullableAt(index)));
            // When GetSqlTypeName has no name for the type, "varchar" is passed as its fallback
            // argument.
            parameters.Add(new EvdeFen.Sql.QueryParameter("p7", StringParameter, SchemaInfo2.GetSqlTypeName(columns.DataTypeAt(index), "varchar")));
            // A column counts as generated when it is either database-generated or read-only.
            parameters.Add(new EvdeFen.Sql.QueryParameter("p8", IntParameter, IsGenerated(index, columns)));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p9", IntParameter, columns.IsOwnedByDbAt(index)));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p10", IntParameter, SqlMetadataHelper.DecimalOrDoubleCode(typeName)));
            this.Execute(access, insert, parameters);
        }
        /// <summary>
        /// Inserts one asys_tables row with p0..p4 in TableDefinitions order: Id, TableName,
        /// TableType, CatalogName, SchemaName.
        /// </summary>
        private void InsertTable(CacheDataAccess access, string catalogName, string schemaName, string tableName, string tableType)
        {
            string insert = BuildInsert(ToSqlTable(TablesTable), BuildValueColumns(TableDefinitions));
            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
            string id = BuildId(new string[] {
                catalogName,
                schemaName,
                tableName
            });
            parameters.Add(new EvdeFen.Sql.QueryParameter("p0", StringParameter, id));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p1", StringParameter, tableName));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p2", StringParameter, tableType));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p3", StringParameter, catalogName));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p4", StringParameter, schemaName));
            this.Execute(access, insert, parameters);
        }
        /// <summary>
        /// Writes one procedure row, then one parameter row per distinct normalized parameter name.
        /// When several rows share a name, one is chosen by the rule below.
        /// </summary>
        public void CreateProcedureMetadata(CacheDataAccess access, string catalogName, string schemaName, string procedureName, IParameterRows parameters)
        {
            InsertProcedure(access, catalogName, schemaName, procedureName, "PROCEDURE");
            TypedHashtable<string, int> positions = new TypedHashtable<string, int>();
            for (int i = 0; i < parameters.B(); ++i)
            {
                string key = MelmeTro.unauth_rst.NormalizeName<string>(parameters.h(i), 775, 849);
                // When the normalized name has been seen before, the stored row is replaced only
                // if its Uc value is 1 and the current row's is not. A row later written as
                // "INOUT" therefore wins over one written as "IN", and otherwise the first row is
                // kept.
                if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(positions, key, 319, 256)) {
                    int existingDirection = parameters.Uc(positions.Get2(key));
                    int currentDirection = parameters.Uc(i);
                    if (existingDirection == 1 && currentDirection != 1) {
                        positions.Put(key, i);
                    }
                } else {
                    positions.Put(key, i);
                }
            }
            // Rows are inserted in the order the hashtable's key list returns them, not in the
            // source row order.
            object keys = positions.GetKeyList();
            while (((ArrayListEnumerator) keys).HasNext())
            {
                string key = (string) ((ArrayListEnumerator) keys).Next();
                int position = positions.Get2(key);
                this.InsertProcedureParameter(access, procedureName, parameters, position);
            }
        }
        /// <summary>
        /// Inserts one asys_procedureparameters row for the row at index. Ten values are added as
        /// p0..p9 to match ProcedureParameterDefinitions in order.
        /// </summary>
        private void InsertProcedureParameter(CacheDataAccess access, string procedureName, IParameterRows parameters, int index)
        {
            string insert = BuildInsert(ToSqlTable(ProcedureParametersTable), BuildValueColumns(ProcedureParameterDefinitions));
            EvdeFen.Sql.QueryParameterCollection values = new EvdeFen.Sql.QueryParameterCollection();
            // The Id column gets the value of h(index) alone, not a bracketed id like the other
            // metadata tables.
            values.Add(new EvdeFen.Sql.QueryParameter("p0", StringParameter, parameters.h(index)));
            values.Add(new EvdeFen.Sql.QueryParameter("p1", StringParameter, BuildId(new string[] {
                parameters.e(index),
                parameters.a(index),
                parameters.Y(index)
            })));
            values.Add(new EvdeFen.Sql.QueryParameter("p2", StringParameter, parameters.e(index)));
            values.Add(new EvdeFen.Sql.QueryParameter("p3", StringParameter, parameters.a(index)));
            values.Add(new EvdeFen.Sql.QueryParameter("p4", StringParameter, parameters.Y(index)));
            values.Add(new EvdeFen.Sql.QueryParameter("p5", StringParameter, parameters.x(index)));
            // The Ordinal value is turned into a string by concatenating it with an empty string,
            // although it is declared with the int parameter type.
            values.Add(new EvdeFen.Sql.QueryParameter("p6", IntParameter, ColumnVisitor.ConcatToString<object, object>(parameters.UY(index), "", 294, 362)));
            // A Uc value of 1 is written as "IN". Every other value is written as "INOUT".
            values.Add(new EvdeFen.Sql.QueryParameter("p7", StringParameter, parameters.Uc(index) == 1 ? "IN" : "INOUT"));
            string typeName = parameters.UM(index);
            values.Add(new EvdeFen.Sql.QueryParameter("p8", StringParameter, typeName));
            // The Scale column gets the code that SqlMetadataHelper.DecimalOrDoubleCode returns
            // for the parameter's type name.
            values.Add(new EvdeFen.Sql.QueryParameter("p9", IntParameter, SqlMetadataHelper.DecimalOrDoubleCode(typeName)));
            this.Execute(access, insert, values);
        }
        /// <summary>
        /// Inserts one asys_procedures row whose Id is the bracketed catalog/schema/procedure
        /// string. CreateProcedureMetadata always passes "PROCEDURE" as the type.
        /// </summary>
        private void InsertProcedure(CacheDataAccess access, string catalogName, string schemaName, string procedureName, string procedureType)
        {
            string insert = BuildInsert(ToSqlTable(ProceduresTable), BuildValueColumns(ProcedureDefinitions));
            EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
            parameters.Add(new EvdeFen.Sql.QueryParameter("p0", StringParameter, BuildId(new string[] {
                catalogName,
                schemaName,
                procedureName
            })));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p1", StringParameter, catalogName));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p2", StringParameter, schemaName));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p3", StringParameter, procedureName));
            parameters.Add(new EvdeFen.Sql.QueryParameter("p4", StringParameter, procedureType));
            this.Execute(access, insert, parameters);
        }
        private void Execute(CacheDataAccess access, string query, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            access.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(query), 1), parameters, 0);
        }
        private EvdeFen.Sql.SqlTable ToSqlTable(string name)
        {
            return new EvdeFen.Sql.SqlTable(name);
        }
        /// <summary>
        /// Joins the parts into one id by wrapping each in square brackets, e.g.
        /// {"cat","dbo","Orders"} gives "[cat][dbo][Orders]". A part for which StringUtil.aR
        /// returns true is left out entirely, and a null array gives an empty builder.
        /// </summary>
        private static string BuildId(string[] parts)
        {
            TextBuilder builder = new TextBuilder();
            int index = 0;
            while (index < (parts == null ? 0 : parts.Length))
            {
                if (!StringUtil.aR(parts[index])) {
                    builder.Append("[").Append(parts[index]).Append("]");
                }
                index++;
            }
            return ValueHelper2.ConvertToString<object>(builder, '\u015D', 382);
        }
        /// <summary>
        /// True when the column is marked either database-generated or read-only. Either flag alone
        /// is enough.
        /// </summary>
        private static bool IsGenerated(int index, ColumnInfoCollection columns)
        {
            bool isReadonly = columns.IsReadonlyAt(index);
            bool isDbGenerated = columns.IsDbGeneratedAt(index);
            return isDbGenerated || isReadonly;
        }
        private static string BuildTableName(EvdeFen.Sql.SqlTable table)
        {
            if (tableBuilder == null) {
                tableBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            }
            return tableBuilder.BuildTable(table);
        }
        /// <summary>
        /// Builds one column definition. A size of 0 leaves ColumnSize unset; any other size is
        /// stored as its string form, e.g. 200 becomes "200".
        /// </summary>
        private static EvdeFen.Sql.SqlColumnDefinition DefineColumn(string name, string dataType, bool isKey, int size)
        {
            EvdeFen.Sql.SqlColumnDefinition definition = new EvdeFen.Sql.SqlColumnDefinition();
            definition.ColumnName = name;
            definition.DataType = dataType;
            definition.IsKey = isKey;
            if (size != 0) {
                definition.ColumnSize = ColumnVisitor.ConcatToString<object, object>(size, "", 829, 881);
            }
            return definition;
        }
        private static EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> BuildValueColumns(EvdeFen.Sql.SqlColumnDefinition[] definitions)
        {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            for (int i = 0; i < (definitions == null ? 0 : definitions.Length); ++i)
            {
                columns.Add(new EvdeFen.Sql.SqlGeneralColumn(definitions[i].ColumnName, new EvdeFen.Sql.SqlValueExpression(ColumnVisitor.ConcatToString<object, object>("@p", i, 1001, 933))));
            }
            return columns;
        }
        /// <summary>
        /// Renders an INSERT for the table and column/value list with a null Dialect. It is rebuilt
        /// on every call, including once per inserted row.
        /// </summary>
        private static string BuildInsert(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
        {
            EvdeFen.Sql.SqlInsertStatement statement = new EvdeFen.Sql.SqlInsertStatement((EvdeFen.Sql.Dialect) null);
            statement.SetTable(table);
            statement.SetColumns(columns);
            EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
            builder.SetStatement(statement);
            return builder.Build();
        }
    }
}
