/*
 * Adapts a generic relational data-access layer to Oracle: it connects through a configurable
 * ADO.NET driver, reads catalog, schema, table, column, key and procedure metadata from provider
 * schema tables and Oracle dictionary views, and rewrites statements into Oracle SQL. Every
 * metadata call first upper-cases its identifiers when the rebuild options say so, and shortens
 * long table names through BuildIdentifer using the limit that Connect stores in portNumber. Table
 * names are shortened the same way when metadata is read, when tables are merged or copied, and
 * when OracleNameModifier rewrites SQL. Column lookups fall back to ALL_SYNONYMS when a name has
 * no columns of its own. Paging is emulated with rownum, and merges and temporary tables are built
 * from generated MERGE and DDL text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text;

using EvdeFen.Sql;
using Asn1Codec;
using StatementType = EvdeFen.Sql.StatementType;
using ByteConverter = Asn1Codec.ByteConverter;

namespace dbops
{
    /// Oracle data access implementation.
    /// 
    public partial class OracleDataAccess
    :
        RealDbDataAccess
    {
        /// Default driver name.
        /// 
        private const String DRIVER_NAME1 = "Oracle.DataAccess.Client";
        
        /// System driver name.
        /// 
        private const String DRIVER_NAME2 = "System.Data.OracleClient";
        
        /// Property that hold the synonym table name.
        /// 
        private const String SYNONYM_TABLE_NAME = "SynonymTableName";
        
        /// Property that hold the synonym table schema.
        /// 
        private const String SYNONYM_TABLE_SCHEMA = "SynonymTableSchema";

        /// Internal original value of max size for table name.
        /// 
        private static readonly int INTERNAL_TABLE_NAME_MAX_SIZE = 30;
        
        /// User defined driver name
        /// 
        private string DriverName;
        
        /// Primary key column of the last table whose columns were retrieved.
        /// 
        private string tableName;

        /// Initial driver with designated driver name.
        /// 
        /// @param driverName: designated driver name.
        public OracleDataAccess(string driverName)
        {
            // In this class portNumber holds the maximum identifier length passed to
            // BuildIdentifer, BuildSpecialTableName and OracleNameModifier, not a network port; -1
            // marks it as unset until Connect reads the limit.
            portNumber = -1;
            // DriverName is the only input GetDbFactory uses to create the connection provider, so
            // it decides which of the two driver names, or a user-supplied one, is loaded.
            this.DriverName = driverName;
        }

        /// Intial with default driver.
        /// 
        public OracleDataAccess() : this(DRIVER_NAME1)
        {
        }
        
        /// Establish connection to the database.
        /// 
        public override void Connect()
        {
            // The base connection is opened before the limit is read, and
            // INTERNAL_TABLE_NAME_MAX_SIZE is passed to ToInt as the fallback for a missing
            // TableNameMaxSize property.
            base.Connect();
            portNumber = StringUtil.ToInt(GetConnectionProperty("TableNameMaxSize"), INTERNAL_TABLE_NAME_MAX_SIZE);
            // The configured limit may only lower the internal maximum: a value of 50 becomes 30,
            // 20 stays 20, and -1 also becomes 30; values of zero or below other than -1 pass
            // through and turn name shortening off, because BuildIdentifer only shortens when max
            // is positive.
            if (!(portNumber <= INTERNAL_TABLE_NAME_MAX_SIZE && portNumber != -1))
            {
                portNumber = INTERNAL_TABLE_NAME_MAX_SIZE;
            }
        }
        
        /// <summary>
        /// Retrieves the catalog names available from the metadata info.
        /// </summary>
        /// <returns>The list of catalog</returns>
        public override string[] GetCatalogs()
        {
            // The connection is checked for consistency with the other metadata calls, but the
            // result does not depend on the database: there is always exactly one catalog.
            CheckConnection();

            Log("Invoking getCatalogs()", RealDbDataAccess.VERBOSITY_INFO);

            // The same fixed catalog name is returned by GetCatalogNameFromResultSet and written
            // into every SchemaInfo, SpInfo and SpParameterInfo built here, so callers can pass it
            // back and match.
            Log("Single Catalog:EvdeFen", RealDbDataAccess.VERBOSITY_INFO);
            return new string[] { "EvdeFen" };
        }
        
        /// Retrieves the schema names available from the metadata info.
        /// 
        /// @param catalog: Catalog name.
        /// <returns>The list of schema</returns>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            CheckConnection();

            // The catalog is upper-cased before it is compared, so the comparison with the fixed
            // catalog name ignores case. A null catalog is treated as a match
            // and lists every user.
            catalog = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(catalog) : catalog;

            Log(StringUtil.Format("Invoking getSchemas({0})", new string[] {catalog}), RealDbDataAccess.VERBOSITY_INFO);

            // Any catalog other than the fixed one names nothing in this model, so an empty array
            // is returned without querying the server.
            if (catalog != null && (!StringUtil.EqualsIgnoreCase(catalog, "EvdeFen")))
            {
                return new SchemaInfo[] {};
            }

            // Schemas come from the provider's Users schema table; each user row becomes one
            // schema under the fixed catalog.
            IListSource src = DecryptingStream.ReadSchemaTable<DbConnection, string>(connection, "Users", 716, 735);
            SchemaInfo[] sis = new SchemaInfo[EncryptedDataDecryptor.ComputeSignature<InternalDataCollectionBase>(RsaPrivateCrtKeySpec.GetTableRows<DataTable>((DataTable) src, 157, 159), 778, 770)];
            for (int i = 0; i < ((DataTable) src).Rows.Count; i++)
            {
                // Rows are read by index from the same Users table whose rows were counted to size
                // the array.
                object row = MelmeTro.publish_rst.GetRowAt<DataRowCollection>(RsaPrivateCrtKeySpec.GetTableRows<DataTable>((DataTable) src, 85, 87), i, '\u032B', 895);
                // Only the Name column is used; it becomes the schema name and the third
                // SchemaInfo argument is left null.
                sis[i] = new SchemaInfo("EvdeFen", ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "Name", 290, 302) as string, null);
            }
            return sis;
        }
        
        /// Retrieves the index info to the table names.
        /// 
        /// @param catalog: catalog name.
        /// @param schema: schema name.
        /// @param table: table name.
        /// <returns>The index info.</returns>
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            // Catalog and schema are upper-cased only when the rebuild options store upper-case
            // identifiers, which GetRebuildOptions turns on by default.
            catalog = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(catalog) : catalog;
            schema = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(schema) : schema;
            // The table name is shortened before it is upper-cased, giving the same form that
            // CreateTemporaryTable and GetColumns use, so an index lookup finds a table created
            // under a shortened name.
            table = BuildIdentifer(table, portNumber);
            table = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(table) : table;

            // The normalized names are handed to the base implementation, which does the actual
            // index lookup.
            return base.GetIndexes(catalog, schema, table);
        }
        
        /// Retrieves the column info for table names.
        /// 
        /// @param catalog: catalog name.
        /// @param schema: schema name.
        /// @param table: teble name.
        /// <returns>The column info.</returns>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            CheckConnection();

            // Normalization follows the same order as GetIndexes: upper-case catalog and schema,
            // shorten the table name to portNumber, then upper-case it.
            catalog = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(catalog) : catalog;
            schema = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(schema) : schema;
            table = BuildIdentifer(table, portNumber);
            table = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(table) : table;
            
            // The first primary-key column of the table, ordered by position, is kept in the
            // tableName field; the lookup matches on table name alone, across all owners.
            tableName = GetTablePKey(table);

            // A second cut to portNumber characters guards the name that is logged and queried;
            // after BuildIdentifer a positive limit already holds, so this step only trims when
            // the name still measures longer than the limit.
            if (portNumber > 0 && table != null && ValueHelper.MeasureStringLength<string>(table, 239, 250) > portNumber)
            {
                table = ByteConverter.Substring(table, 0, portNumber);
            }

            Log(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string [] {catalog, schema, table}), RealDbDataAccess.VERBOSITY_INFO);

            // Primary keys are fetched first because GetColumnInfo marks a column as a key only
            // when its name is in this list.
            object pKeys = GetPrimaryKeys(catalog, schema, table);
            // The provider's Columns schema table is filtered by schema and table;
            // GetColumnInfosFromResultSet then calls GetColumnInfo once per row.
            object rs = new SafeResultSet(CipherBase.GetSchemaTable<DbConnection, string>(connection, "Columns", new string[] {schema, table}, 978, '\u03DB'));
            ColumnInfo[] cis = GetColumnInfosFromResultSet(rs as SafeResultSet, (TypedList<String>) pKeys, catalog, schema, table);
            // A name that yields no columns may be a synonym, so the synonym path resolves its
            // target and returns the target's columns relabelled with the requested schema and
            // name.
            if (cis == null || cis.Length == 0)
            {
                return GetOracleSynonymColumnsInfo(catalog, schema, table);
            }
            return cis;
        }
        
        /// Retrieves procedure metadata for the given catalog, schema and procedure.
        /// 
        /// @param catalog: catalog.
        /// @param schema: schema.
        /// @param procedure: procedure name. 
        /// <returns>procedure info.</returns>
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            CheckConnection();
            
            // Only catalog and schema are normalized here; the rows are filtered by schema alone.
            catalog = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(catalog) : catalog;
            schema = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(schema) : schema;
            
            Log(StringUtil.Format("Invoking getProcedures({0}, {1})", new string[] {catalog, schema}), RealDbDataAccess.VERBOSITY_INFO);
            
            // The provider's Procedures schema table supplies one row per procedure for the
            // schema.
            object rs = CipherBase.GetSchemaTable<DbConnection, string>(connection, "Procedures", new string[] {schema}, 790, '\u031F');
            SpInfo[] sis = new SpInfo[EncryptedDataDecryptor.ComputeSignature<InternalDataCollectionBase>(RsaPrivateCrtKeySpec.GetTableRows<DataTable>((DataTable) rs, 570, 568), 435, 443)];
            for (int i = 0; i < ((DataTable) rs).Rows.Count; i++)
            {
                object row = MelmeTro.publish_rst.GetRowAt<DataRowCollection>(RsaPrivateCrtKeySpec.GetTableRows<DataTable>(rs as DataTable, 135, 133), i, '\u018F', 475);
                
                // OWNER becomes the schema and OBJECT_NAME the procedure name; the catalog is
                // always the fixed one and the last three SpInfo arguments stay null.
                sis[i] = new SpInfo("EvdeFen", (string) ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "OWNER", 557, 545), (string) ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "OBJECT_NAME", 460, 448), null, null, null);
                
                Log(StringUtil.Format("SpInfo Catalog:{0}, Schema:{1}, Name:{2}", new string[]{sis[i].GetCatalogName(), sis[i].GetSchemaName(), sis[i].GetProcedureName()}), RealDbDataAccess.VERBOSITY_INFO);
            }
            
            Log("Success getProcedures. Count:" + sis.Length, RealDbDataAccess.VERBOSITY_INFO);
            
            return sis;
        }

        /// Retrieves procedure parameters metadata for the given catalog, schema and procedure.
        /// 
        /// @param catalog: catalog.
        /// @param schema: schema.
        /// @param procedure: procedure name.
        /// <returns>The procedure parameters metadata info.</returns>
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            CheckConnection();

            // The procedure name is upper-cased as well, because here it is part of the
            // schema-table filter together with the schema.
            catalog = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(catalog) : catalog;
            schema = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(schema) : schema;
            procedure = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(procedure) : procedure;
            
            Log(StringUtil.Format("Invoking getProcedureParameters({0}, {1}, {2})", new string[] {catalog, schema, procedure}), RealDbDataAccess.VERBOSITY_INFO);
            
            // Each row of the ProcedureParameters schema table describes one argument of the
            // procedure.
            object rs = CipherBase.GetSchemaTable<DbConnection, string>(connection, "ProcedureParameters", new string[] {schema, procedure}, 532, '\u021D');
            SpParameterInfo[] spis = new SpParameterInfo[EncryptedDataDecryptor.ComputeSignature<InternalDataCollectionBase>(RsaPrivateCrtKeySpec.GetTableRows<DataTable>(rs as DataTable, 186, 184), 729, 721)];
            for(int i = 0; i < ((DataTable) rs).Rows.Count; i++)
            {
                object row = MelmeTro.publish_rst.GetRowAt<DataRowCollection>(RsaPrivateCrtKeySpec.GetTableRows<DataTable>((DataTable) rs, 817, 819), i, '\u00F1', 165);

                object cataName = "EvdeFen";
                // OWNER, OBJECT_NAME and ARGUMENT_NAME give the schema, procedure and parameter
                // names used both in the qualified id and as separate fields.
                IEnumerable schName = (string) ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "OWNER", 1016, 1012);
                IEnumerable spName = (string) ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "OBJECT_NAME", 514, 526);
                IComparable parName = (string) ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "ARGUMENT_NAME", 544, 556);
                // DATA_TYPE text is mapped to a type code through GetTypeCode, so TIMESTAMP(n) and
                // BLOB get this class's codes and other names fall to the base mapping.
                int parType = GetTypeCode((string) ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "DATA_TYPE", 746, 742));
                // A null DATA_LENGTH gives a default size of 2000, the same default GetColumnInfo
                // uses for a missing LENGTH; otherwise the column value is converted through
                // RunStateMachine.
                int parSize = ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "DATA_LENGTH", 503, 507) == (object) DBNull.Value ? 2000 : ConsoleFeedWriter.RunStateMachine<object>(ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "DATA_LENGTH", 207, 195), 530, 561);
                // The IN_OUT text is turned into the parameter direction code by
                // ConvertToSpParameterType.
                int parSpType = ConvertToSpParameterType((string) ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "IN_OUT", 378, 374));
                // RADIX is used as the precision, with 0 when it is null.
                int parPrecision = ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "RADIX", 67, 79) == (object) DBNull.Value ? 0 : ConsoleFeedWriter.RunStateMachine<object>(ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "RADIX", 532, 536), 452, 487);
                // POSITION supplies the ordinal, and the id takes the form
                // [catalog].[schema].[procedure].[@parameter]; with the fixed catalog, schema S,
                // procedure P and argument X this gives the fixed catalog name in the first
                // brackets followed by .[S].[P].[@X].
                spis[i] = new SpParameterInfo(ConsoleFeedWriter.RunStateMachine<object>(ProcessState.ReadColumnValue<string, DataRow>(row as DataRow, "POSITION", 580, 584), 164, 135), StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", new string[] {cataName as string, schName as string, spName as string, parName as string}), cataName as string, schName as string, spName as string, parName as string, parSpType, parType, parSize, SchemaInfo2.AdjustForLength(parType, parSize), parPrecision, false, RealDbDataAccess.GetDataTypeName(parType), null, null);
                
                Log(StringUtil.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", new string[]{spis[i].GetProcedureName(), spis[i].GetParameterName(), spis[i].GetDataTypeName(), spis[i].GetDataType() + ""}), RealDbDataAccess.VERBOSITY_INFO);
            }
            Log("Success getProcedureParameters. Count:" + spis.Length, RealDbDataAccess.VERBOSITY_INFO);
            
            return spis;
        }

        /// Retrieves primary keys.
        /// 
        /// @param catalog: catalog name.
        /// @param schema: schema name.
        /// @param: table: table name.
        /// <returns>The primary keys.</returns>
        public override TypedList<string> GetPrimaryKeys(string catalog, string schema, string table)
        {
            Log(StringUtil.Format("Invoking getPrimaryKeys({0}, {1}, {2})", new string[] {catalog, schema, table}), RealDbDataAccess.VERBOSITY_INFO);
            
            // The list built here is returned only for an empty table name; the other paths return
            // a list from the query or a new empty list.
            TypedList<string> pKeys = new TypedList<string>();

            // An empty or null table name yields no keys and returns before the connection is
            // checked.
            if (StringUtil.IsNullOrEmpty(table))
            {
                return pKeys;
            }

            CheckConnection();
            // The PrimaryKeys schema table is read only to discover the name of a primary-key
            // constraint for the schema and table.
            object rs = new SafeResultSet(CipherBase.GetSchemaTable<DbConnection, string>(connection, "PrimaryKeys", new string[]{schema, table}, 462, '\u01C7'));
            // Each filter value is bound twice so the SQL can say "COL = :X1 or :X2 is null"; a
            // null value turns that filter off, so a null schema matches every owner.
            object pStatement = new QueryParameterCollection();
            ((QueryParameterCollection) pStatement).Add(new QueryParameter("OWNER1", schema));
            ((QueryParameterCollection) pStatement).Add(new QueryParameter("OWNER2", schema));
            ((QueryParameterCollection) pStatement).Add(new QueryParameter("TABLE_NAME1", table));
            ((QueryParameterCollection) pStatement).Add(new QueryParameter("TABLE_NAME2", table));
            ((QueryParameterCollection) pStatement).Add(new QueryParameter("CONSTRAINT_NAME1", null));
            ((QueryParameterCollection) pStatement).Add(new QueryParameter("CONSTRAINT_NAME2", null));
            
            // Rows whose CONSTRAINT_NAME is empty are skipped; the first row with a name decides
            // the result.
            while (((SafeResultSet) rs).Next())
            {
                IEnumerable constraintName = ((SafeResultSet) rs).GetString("CONSTRAINT_NAME");
                if (StringUtil.IsNullOrEmpty(constraintName as string))
                {
                    continue;
                }
                
                ((QueryParameterCollection) pStatement).Get(4).SetValue(constraintName as string);
                ((QueryParameterCollection) pStatement).Get(5).SetValue(constraintName as string);
                
                // The constraint name fills the fifth and sixth entries added above, the
                // constraint pair, and the matching ALL_CONS_COLUMNS rows are turned into key
                // names through GetPrimaryKeysFromResultSet and GetPrimaryKey.
                return GetPrimaryKeysFromResultSet(ExecuteSimpleQuery("select * from ALL_CONS_COLUMNS where (OWNER=:OWNER1 or :OWNER2 is null) and (TABLE_NAME=:TABLE_NAME1 or :TABLE_NAME2 is null) and (CONSTRAINT_NAME=:CONSTRAINT_NAME1 or :CONSTRAINT_NAME2 is null)", (QueryParameterCollection) pStatement), catalog, schema, table);
            }
            
            // When no row carries a constraint name, the table has no primary key and an empty
            // list is returned.
            return new TypedList<string>();
        }

        /// Merges source table and destination table.
        /// 
        /// @param source: source table.
        /// @param destination: destination table.
        public override void MergeTableRows(SqlTable source, SqlTable destination)
        {
            // Merging is refused with a localized BridgeException when IsSupportMerge reports no
            // support, before any metadata is read.
            if (!IsSupportMerge())
            {
                throw new BridgeException(RealDbExceptions.LocalizedMessage("The merge operation is not supported in {0} data base.", new object[] {GetName()}));
            }

            // Destination columns come from GetColumns, so names are normalized and a synonym
            // resolves to its target table's columns.
            ColumnInfo[] destColumns = GetColumns(destination.GetCatalog(), destination.GetSchema(), destination.GetName());
            TypedList<string> destColumnsNames = new TypedList<string>();
            TypedList<int> destKeyColumnsIndexes = new TypedList<int>();
            // Column names keep metadata order, and key columns are recorded by their index in
            // that order, which BuildMergeQuery uses to split join columns from updated columns.
            for (int i = 0; i < destColumns.Length; i++)
            {
                ColumnInfo oci = destColumns[i];
                destColumnsNames.Add(oci.GetColumnName());
                if (oci.GetIsKey())
                {
                    destKeyColumnsIndexes.Add(i);
                }
            }
            int[] destKeyColumnsIndexesArray = new int[destKeyColumnsIndexes.GetCount()];
            for (int i = 0; i < destKeyColumnsIndexesArray.Length; i++)
            {
                destKeyColumnsIndexesArray[i] = destKeyColumnsIndexes.Get(i);
            }

            // Both table names go through BuildSpecialTableName before quoting, so tables created
            // under shortened names are addressed the same way here.
            IConvertible destinationTableName = BuildTableName(BuildSpecialTableName(destination, portNumber));
            IConvertible sourceTableName = BuildTableName(BuildSpecialTableName(source, portNumber));
            
            IEquatable <string> sql = BuildMergeQuery((string) destinationTableName, (string) sourceTableName, destColumnsNames, destKeyColumnsIndexesArray);
            // The MERGE text is parsed as an UNKNOWN statement and executed directly, without
            // parameters.
            ExecuteQuery(new SQLQuery(new SqlParser((string) sql, null, StatementType.UNKNOWN), 1), null, 0);
        }
        
        /// Creates a temporary table.
        /// 
        /// @param orgTable: the source table.
        /// @param tempTable: the destination table.
        /// @param forceNew: True if remove destination table first, False otherwise.
        /// <returns>The temporary table.</returns>
        public override SqlTable CreateTemporaryTable(SqlTable orgTable, SqlTable tempTable, bool forceNew)
        {
            // The original name is normalized by IdentifierQuoter, shortened to portNumber and
            // then upper-cased, matching the form GetColumns uses, so the dictionary lookup below
            // finds it.
            IEquatable <string> orgTableName = BuildIdentifer(IdentifierQuoter.Normalize(orgTable.GetName(), rebuildOptions), portNumber);
            orgTableName = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper((string) orgTableName) : (string) orgTableName;
            IComparable <string> orgTableSchema = IdentifierQuoter.Normalize(orgTable.GetSchema(), rebuildOptions);
            orgTableSchema = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(orgTableSchema as string) : (string) orgTableSchema;
            // The temporary name is normalized and shortened the same way, and the new table is
            // placed in the original table's schema with no catalog and its own name as alias.
            IEnumerable tmpTableName = IdentifierQuoter.Normalize(tempTable.GetName(), rebuildOptions);
            tmpTableName = BuildIdentifer((string) tmpTableName, portNumber);
            tmpTableName = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(tmpTableName as string) : (string) tmpTableName;
            SqlTable newTempTable = new SqlTable(null, (string) orgTableSchema, (string) tmpTableName, (string) tmpTableName);

            // With forceNew the target is dropped first; DropTable ignores the error for a table
            // that does not exist, so a first run does not fail.
            if (forceNew)
            {
                DropTable(newTempTable);
            }

            IEnumerable getQuery;
            object getParameters = new QueryParameterCollection();
            // The test is on the raw schema of orgTable: without one, DBMS_METADATA.GET_DDL is
            // called with the table name only and resolves it in the session's default schema.
            if (orgTable.GetSchema() != null)
            {
                getQuery = "SELECT dbms_metadata.get_ddl( 'TABLE', :TABLE_NAME, :SCHEMA_NAME) as SQL FROM DUAL";
                ((QueryParameterCollection) getParameters).Add(new QueryParameter("TABLE_NAME", orgTableName as string));
                ((QueryParameterCollection) getParameters).Add(new QueryParameter("SCHEMA_NAME", orgTableSchema as string));
            }
            else
            {
                getQuery = "SELECT dbms_metadata.get_ddl( 'TABLE', :TABLE_NAME) as SQL FROM DUAL";
                ((QueryParameterCollection) getParameters).Add(new QueryParameter("TABLE_NAME", orgTableName as string));
            }

            object rs = null;
            object create = null;
            try
            {
                rs = ExecuteSimpleQuery((string) getQuery, getParameters as QueryParameterCollection);
                // Only the first row's SQL column is used; ChangeToTempTable swaps the table name
                // in the returned CREATE TABLE statement for the quoted temporary name.
                if (((SafeResultSet) rs).Next())
                {
                    IConvertible sql = ((SafeResultSet) rs).GetString("SQL");
                    create = ChangeToTempTable((string) sql, BuildTableName(newTempTable));
                }
            }
            finally
            {
                // The result set is closed in finally so it is released even when reading the DDL
                // or rewriting it throws.
                if (rs != null)
                {
                    ((SafeResultSet) rs).Close();
                }
            }

            // No row, or an empty rewrite, means the original table could not be described, and
            // the operation fails with an exception naming the temporary table.
            if (StringUtil.IsNullOrEmpty(create as string))
            {
                throw RealDbExceptions.Exception(GetName(), "The create '{0}' temp table operation failed.", new object[] {newTempTable.GetFullName()});
            }
            
            // The rewritten DDL runs as an UNKNOWN statement, and the returned SqlTable carries
            // the shortened, upper-cased name that was created.
            ExecuteQuery(new SQLQuery(new SqlParser((string) create, null, StatementType.UNKNOWN), 1), null, 0);
            
            return newTempTable;
        }

        /// Build native SQL based on the given SQL statement.
        /// 
        /// @param statement: SqlStatement.
        /// <returns>The native SQL</returns>
        public override string BuildNativeSQL(SqlStatement statement)
        {
            // The statement is parsed once, and the same parser is changed in place by the
            // modifier before it is rebuilt.
            object parser = new SqlParser(statement);

            SqlModifier modifier = GetRealDbModifier();
            // GetRealDbModifier returns an OracleNameModifier that shortens over-long table names
            // in the parsed tree; the null check guards the cast to RealDbModifier.
            if (modifier as RealDbModifier != null)
            {
                (modifier as RealDbModifier).Modify((SqlParser) parser);
            }

            // A new OracleDialect is given the current rebuild options so identifier case in the
            // built SQL follows the same settings as the metadata calls.
            Dialect dialect = new OracleDialect();
            ((OracleDialect) dialect).SetRebuildOptions(rebuildOptions);
            return BuildNativeSql(parser as SqlParser, rebuildOptions, dialect);
        }
        
        /// Retrieves table respecting to its identity.
        /// 
        /// @param catalog: the catalog.
        /// @param schema: the schema.
        /// @param isTableOnly: True if only retrieve Table type tables, False for views.
        /// <returns>The table info.</returns>
        protected internal override TableInfo[] GetTables(string catalog, string schema, bool isTableOnly)
        {
            // Catalog and schema are normalized before logging and before the schema filter is
            // applied.
            catalog = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(catalog) : catalog;
            schema = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(schema) : schema;

            TableInfo[] tables = null;

            CheckConnection();
            Log(StringUtil.Format("Invoking getTables({0}, {1})", new string[] {catalog, schema}), RealDbDataAccess.VERBOSITY_INFO);

            // Either the Tables or the Views schema table is read, and GetTableInfo picks the
            // matching name column for each row.
            object rs = new SafeResultSet(CipherBase.GetSchemaTable<DbConnection, string>(connection, isTableOnly ? "Tables" : "Views", new string[] {schema}, 146, '\u009B'));
            tables = GetTableInfosFromResultSet((SafeResultSet) rs, catalog, schema, isTableOnly);

            // Synonyms are fetched for the whole schema whether tables or views were asked for,
            // and are always reported as TABLE.
            TableInfo[] tableSynonyms = GetTableSynonyms(catalog, schema, null);
            // Tables come first and synonyms follow in a combined array; with no tables, only the
            // synonym array is returned, and that may be empty.
            if (tables != null && (tables.Length > 0))
            {
                if (tableSynonyms != null && tableSynonyms.Length > 0)
                {
                    TypedList<TableInfo> temp = new TypedList<TableInfo>();
                    foreach (TableInfo ti in tables)
                    {
                        temp.Add(ti);
                    }
                    foreach (TableInfo ti in tableSynonyms)
                    {
                        temp.Add(ti);
                    }
                    return temp.ToArrayOf(typeof(TableInfo));
                }
                else
                {
                    return tables;
                }
            }

            return tableSynonyms;
        }
        
        /// Retrieves the data base name.
        /// 
        /// <returns>The name.</returns>
        protected internal override String GetName()
        {
            // This name appears in the merge error message and in the temporary-table error.
            return "Oracle";
        }

        /// <summary>
        /// Get DbFactory instance.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="connectionString"></param>
        /// <param name="connProps"></param>
        /// <returns>DbFactory instance</returns>
        protected internal override ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps)
        {
            // The provider, connection string and properties are not used; the factory depends
            // only on the driver name given to the constructor.
            return ConnectionProvider.Create(DriverName);
        }

        /// Retrieves realdb modifer instance.
        /// 
        /// <returns>The realdb modifier instance.</returns>
        protected internal override RealDbModifier GetRealDbModifier()
        {
            // The modifier gets the current identifier limit, with false for the first base flag
            // and true for forceAlias.
            return new OracleNameModifier(portNumber, false, true);
        }
        
        /// Retrieves catalog from result set.
        /// 
        /// @param rs: result set to search the catalog.
        /// <returns>The catalog name.</returns>
        protected internal override string GetCatalogNameFromResultSet(SafeResultSet rs)
        {
            // Result sets carry no catalog column; every object is placed in the single fixed
            // catalog.
            return "EvdeFen";
        }
        
        /// Retrieves schema from the result set.
        /// 
        /// @param rs: result set to search the schema.
        /// <returns>The schema name.</returns>
        protected internal override string GetSchemaNameFromResultSet(SafeResultSet rs)
        {
            // Oracle reports the schema as the OWNER column.
            return rs.GetString("OWNER");
        }

        /// Retrieves connection string from connection properties.
        /// 
        /// @param connProps: connection properties.
        /// <returns>The connection string.</returns>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> connProps)
        {
            object builder = new StringBuilder();

			// An empty or missing "user" falls back to "userid"; the User Id entry is written only
			// if one of them has a value.
			IConvertible user = connProps.Get2("user");
			if (user as string == null || ValueHelper.MeasureStringLength<string>(user as string, 342, 323) <= 0)
			{
				user = connProps.Get2("userid");
			}
			if (user is string && ValueHelper.MeasureStringLength<string>(user as string, 300, 313) > 0)
			{
				((StringBuilder) builder).Append("User Id=").Append(user as string).Append(";");
			}

			// Password is added only when non-empty, so a property set to an empty string leaves
			// it out.
			IConvertible password = connProps.Get2("password");
			if (password is string && ValueHelper.MeasureStringLength<string>(password as string, 245, 224) > 0)
			{
				((StringBuilder) builder).Append("Password=").Append(password as string).Append(";");
			}

			// A non-empty datasource is used as given, and host, protocol, port, service name and
			// SID are then ignored.
			IConvertible dataSource = connProps.Get2("datasource");
            if (dataSource != null && ValueHelper.MeasureStringLength<string>(dataSource as string, 876, 889) > 0)
            {
                ((StringBuilder) builder).Append("Data Source=").Append(dataSource as string).Append(";");
            }
            else 
            {
                // Without a datasource, server, protocol and port are each required and the first
                // missing one raises MIRORELException, checked in that order.
                IConvertible host = connProps.Get2("server");
                if (host == null || ValueHelper.MeasureStringLength<string>(host as string, 910, 923) <= 0)
                {
                    throw new MelmeTro.MIRORELException("Oracle", "To connect please provide a value for host.");
                }
                IEnumerable protocol = connProps.Get2("protocol");
                if (!(protocol is string && ValueHelper.MeasureStringLength<string>(protocol as string, 252, 233) > 0))
                {
                    throw new MelmeTro.MIRORELException("Oracle", "To connect please provide a value for protocol.");
                }
                IEnumerable port = connProps.Get2("port");
                if (port == null || ValueHelper.MeasureStringLength<string>(port as string, 440, 429) <= 0)
                {
                    throw new MelmeTro.MIRORELException("Oracle", "To connect please provide a value for port.");
                }
                IEnumerable serviceName = connProps.Get2("servicename");
                IEnumerable sid = connProps.Get2("sid");
                // At least one of servicename or sid must be non-empty; when both are set, the
                // service name wins.
                if (!((serviceName != null && ValueHelper.MeasureStringLength<string>(serviceName as string, 666, 655) > 0) || (sid != null && ValueHelper.MeasureStringLength<string>(sid as string, 170, 191) > 0)))
                {
                    throw new MelmeTro.MIRORELException("Oracle", "To connect please provide a value for ServiceName or SID.");
                }
                
                // Placeholders are filled as protocol, host, port and connect data; with TCP, host
                // h, port 1521 and a service name, this gives
                // (DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=h)(PORT=1521))(CONNECT_DATA=(SERVICE_NAME=...))).
                object connTemp = "(DESCRIPTION=(ADDRESS=(PROTOCOL={0})(HOST={1})(PORT={2}))(CONNECT_DATA=({3})))";
                string connData = "";
                if (serviceName != null && ValueHelper.MeasureStringLength<string>(serviceName as string, 848, 837) > 0)
                {
                    connData = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("SERVICE_NAME=", serviceName as string, 873, '\u0350');
                }
                else
                {
                    connData = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("SID=", sid as string, 288, '\u0119');
                }
                ((StringBuilder) builder).Append("Data Source=");
                ((StringBuilder) builder).Append(StringUtil.Format(connTemp as string, new string[] {protocol as string, host as string, port as string, connData}));
            }
            
            // Integrated security authenticates through Windows.
            IEnumerable integrated = connProps.Get2("integratedsecurity");
            // Integrated security is added only when the property parses as true, with false as
            // the ToBool default for any other text; the entry starts with its own semicolon.
            if (integrated is string && ((string) integrated).Length >= 0 && StringUtil.ToBool((string) integrated, false) == true)
            {
                ((StringBuilder) builder).Append(";Integrated Security=yes;");
            }
            
            // The result is a semicolon-separated list, such as "User Id=u;Password=p;Data
            // Source=...".
            return ((StringBuilder) builder).ToString();
        }
        
        /// Retrieves column info from result set.
        /// 
        /// <param name="rs">data base meta info.</param>
        /// <param name="pKeys">primary keys names in the table.</param>
        /// <param name="catalog">catalog name for the table.</param>
        /// <param name="schema">schema name for the table.</param>
        /// <param name="table">table name.</param>
        /// <returns>The ColumnInfo.</returns>
        protected internal override ColumnInfo GetColumnInfo(SafeResultSet rs, TypedList<string> pKeys, string catalog, string schema, string table)
        {
            // OWNER and TABLE_NAME fall back to the requested schema and table when the row lacks
            // them, so the column id is still fully qualified.
            IEnumerable cataName = catalog;
            IEquatable <string> schName = rs.GetString("OWNER", schema);
            IComparable <string> tabName = rs.GetString("TABLE_NAME", table);
            IEnumerable colName = rs.GetString("COLUMN_NAME");
            // DATATYPE is mapped through GetTypeCode, and a missing LENGTH gives a size of 2000.
            int dataType = GetTypeCode(rs.GetString("DATATYPE"));
            int columnSize = rs.GetInt("LENGTH", 2000);
            // The searchable flag is computed from the raw DATATYPE text and travels to callers
            // only in the extras table under "isSearchable".
            IConvertible isSearchable = IsSearchableType(-99, rs.GetString("DATATYPE"));
            object extras = new ObjectHashtable();
            (extras as ObjectHashtable).Put("isSearchable", (string) isSearchable);
            // ID becomes the ordinal, PRECISION is adjusted against the column size by
            // AdjustForLength, NULLABLE is parsed with false as default, and the key flag is true
            // only if the column name is in pKeys, so an empty key list marks no column as key.
            return new ColumnInfo(rs.GetInt("ID"), StringUtil.Format("[{0}].[{1}].[{2}].[{3}]", new string[] {cataName as string, schName as string, tabName as string, colName as string}), cataName as string, schName as string, tabName as string, null, colName as string, null, dataType, columnSize, SchemaInfo2.AdjustForLength(rs.GetInt("PRECISION"), columnSize), rs.GetInt("SCALE"), RealDbDataAccess.GetDataTypeName(dataType), false, true, false, StringUtil.ToBool(rs.GetString("NULLABLE"), false), false, pKeys.Contains((string) colName), false, null, null, (ObjectHashtable) extras);
        }
        
        /// Retrieves primary key belong the table.
        /// 
        /// @param table: table to retrieve.
        /// @return The primary key belong to the table.
        /// @private
        private string GetTablePKey(String table)
        {
            // The query joins constraints to their columns for constraint type 'P' and orders by
            // position, so the first row is the first primary-key column; owner is matched only
            // between the two views, not to a schema.
            String sql =
                "SELECT cols.column_name, cols.position\n" +
                "FROM all_constraints cons, all_cons_columns cols\n" +
                "WHERE cols.table_name = :TABLE_NAME\n" +
                "AND cons.constraint_type = 'P'\n" +
                "AND cons.constraint_name = cols.constraint_name\n" +
                "AND cons.owner = cols.owner\n" +
                "ORDER BY cols.table_name, cols.position";
            object parameters = new QueryParameterCollection();
            ((QueryParameterCollection) parameters).Add(new QueryParameter("TABLE_NAME", table));

            object rs = null;
            try
            {
                // Only the first row is read, so for a composite key just the leading column is
                // returned.
                rs = ExecuteSimpleQuery(sql, parameters as QueryParameterCollection);
                if ((rs as SafeResultSet).Next())
                {
                    return ((SafeResultSet) rs).GetString("column_name");
                }
            }
            catch (Exception ex)
            {
                // Any failure, from the query or from reading the row, is rethrown as
                // MIRORELException tagged "GetIdentityColumn", with the original exception's text.
                throw new MelmeTro.MIRORELException("GetIdentityColumn", MimeCodecException.GetExceptionText(ex));
            }
            finally
            {
                // The reader is closed in finally, also after the early return inside the try.
                if (rs as SafeResultSet != null)
                {
                    (rs as SafeResultSet).Close();
                }
            }
            // No primary-key row yields null, which GetColumns stores in the tableName field.
            return null;
        }
        
        /// Retrieves type code based on the corresponding data type.
        /// 
        /// @param dataType: to translate.
        /// <returns>The type code.</returns>
        protected internal override int GetTypeCode(string dataType)
        {
            // Only names with a digit count in parentheses, such as TIMESTAMP(6), get type code 6
            // here; a bare TIMESTAMP goes to the base mapping.
            if (MelmeTro.Formatters.flattenxml.IsRegexMatch<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(dataType, 0, 86), "TIMESTAMP\\([0-9]+\\)", 522, 637))
            {
                return 6;
            }
            else if (StringUtil.AreEqual("BLOB", dataType))
            {
                return 1;
            }
            else
            {
                return base.GetTypeCode(dataType);
            }
        }
        
        /// Normalizes the value based on its datatype.
        /// 
        /// @param value: to be normalized.
        /// @param dbType: type to normalize.
        /// @param options: options to normalize.
        /// <returns>object after normalized.</returns>
        protected internal override Object NormalizeValue(Object value, int dbType, int options)
        {
            // A FlexDate is cloned and turned into a DateTime before the type checks, so it leaves
            // as a DateTime for any target type.
            if (value is FlexDate)
            {
                value = ((FlexDate) value).Clone().ToDateTime();
            }
            // For type 6, the code GetTypeCode gives TIMESTAMP(n), a string is parsed with
            // FlexDate.TryParse and converted to a DateTime.
            if (dbType == 6)
            {
                if (value is string)
                {
                    value = FlexDate.TryParse(value as string).ToDateTime();
                }
            }
            else if (dbType == 3)
            {
                // For type 3, booleans become numbers: true gives 1 and false gives 0; other
                // values pass through unchanged.
                if (value is bool)
                {
                    value = ((bool) value) == true ? 1 : 0;
                }
            }

            return value;
        }
        
        /// Retrieves the value based on the column index in the datareader.
        /// 
        /// @param reader: the datareader to retrieve.
        /// @param columnIndex: the column index to search.
        /// @param datatype: the type of the value.
        /// <returns>The value in the target column.</returns>
        protected internal override object GetValueWithType(IDataReader reader, int columnIndex, int dataType)
        {
            // Only type 6 is handled here; every other type goes to the base reader logic.
            if (dataType == 6)
            {
                object value = reader.GetValue(columnIndex);
                // A DateTime is rebuilt from the ticks returned by CommandBase.GetTicks and marked
                // as UTC; DBNull or any non-DateTime value is returned as read.
                if (value is DateTime)
                {
                    DateTime v = (DateTime) value;
                    return new DateTime(CommandBase.GetTicks(ref v, 645, '\u0282'), DateTimeKind.Utc);
                }
                return value;
            }

            return base.GetValueWithType(reader, columnIndex, dataType);
        }

        /// <summary>
        /// Identifier case comes from the connection properties: lower-case defaults to false and
        /// upper-case to true, so unless configured otherwise every metadata call in this class
        /// upper-cases the names it is given.
        /// </summary>
        protected internal override RebuildOptions GetRebuildOptions()
        {
            object options = base.GetRebuildOptions();
            (options as RebuildOptions).SetStoresLowercaseIdentifiers(StringUtil.ToBool(GetConnectionProperty("StoresLowerCaseIdentifiers"), false));
            (options as RebuildOptions).SetStoresUpperCaseIdentifiers(StringUtil.ToBool(GetConnectionProperty("StoresUpperCaseIdentifiers"), true));
            return options as RebuildOptions;
        }

        protected internal override IBulkTransfer CreateBulkTransfer()
        {
            // The bulk transfer gets this data access and the shared logger, so it sees the same
            // connection and settings.
            return new OracleBulkTransfer(this, logger) as IBulkTransfer;
        }

        /// <summary>
        /// Get identity value sql
        /// </summary>
        /// <param name="identityColumn">identity column</param>
        /// <param name="catalog">catalog name</param>
        /// <param name="schema">schema name</param>
        /// <param name="table">table name</param>
        protected internal string GetIdentityValueSql(string identityColumn, string catalog, string schema, string table)
        {
            /* use MAX(identity) instead of LAST_INSERT_ID for running in multi-thread condition */
            table = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(table) : table;
            // Names are upper-cased like the rest of the metadata, then any double quote is
            // doubled so the name stays inside its quoted identifier; a table named my"tab is
            // written as "my""tab".
            identityColumn = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(identityColumn) : identityColumn;
            table = table == null ? null : table.Replace("\"", "\"\"");
            identityColumn = identityColumn == null ? null : identityColumn.Replace("\"", "\"\"");
            // The column name is both selected and used as the alias, so the result column carries
            // the identity column's own name.
            return StringUtil.Format("SELECT MAX(\"{0}\") AS \"{1}\" FROM \"{2}\"", new string[] {identityColumn, identityColumn, table});
        }

        protected internal override DbParameter AddSPParam(DbCommand statement, QueryParameter p, SpParameterInfo info, int index)
        {
            // The base builds and adds the parameter; only direction codes 1 and 2 get extra
            // settings here.
            IDataParameter parameter = base.AddSPParam(statement, p, info, index);
            if (p.GetDirection() == 2 || p.GetDirection() == 1)
            {
                // Direction 1 also starts with DBNull.Value as its value.
                if (p.GetDirection() == 1)
                {
                    ColumnMetadataResolver.SetParameterValue<object, DbParameter>(parameter as DbParameter, DBNull.Value, '\u02FA', 740);
                }
                // Both directions get a size of 8000, set after the base call so it overrides
                // whatever size the base assigned.
                SessionHelper.SetParameterSize<DbParameter>(parameter as DbParameter, 8000, 738, 655);
            }
            
            return (DbParameter) parameter;
        }

        protected internal override TableInfo GetTableInfo(SafeResultSet rs, string catalog, string schema, bool isTableOnly)
        {
            IComparable <string> tableName = null;
            IComparable <string> tableType = null;
            // Table rows name the object in table_name and view rows in view_name, and the type
            // string is fixed to match the requested kind.
            if (isTableOnly == true)
            {
                tableName = rs.GetString("table_name");
                tableType = "TABLE";
            }
            else
            {
                tableName = rs.GetString("view_name");
                tableType = "VIEW";
            }
            // OWNER wins over the requested schema, which is used only when the row has no owner.
            return new TableInfo(catalog, StringUtil.Coalesce(rs.GetString("OWNER"), schema), tableName as string, tableType as string, null, null, false, null);
        }
        
        /// Retrieves primary key from result set.
        /// 
        /// @param rs
        /// @param catalog
        /// @param schema
        /// @param table
        /// <returns>pKey</returns>
        /// @private
        protected internal override string GetPrimaryKey(SafeResultSet rs, string catalog, string schema, string table)
        {
            // Each ALL_CONS_COLUMNS row fetched by GetPrimaryKeys gives one key column name.
            return rs.GetString("COLUMN_NAME");
        }

        private void DropTable(SqlTable table)
        {
            // The DROP runs inside a PL/SQL block so that SQLCODE -942 is swallowed and every
            // other error is raised again.
            IEnumerable <char> setSQL = "BEGIN\n  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n  EXCEPTION\n  WHEN OTHERS THEN\n  IF SQLCODE != -942 THEN\n    RAISE;\n  END IF;\nEND;";
            // The quoted table name sits inside a single-quoted string passed to EXECUTE
            // IMMEDIATE, so its single quotes are doubled first.
            string quotedName = BuildTableName(table);
            quotedName = quotedName == null ? null : quotedName.Replace("'", "''");
            object withsql = StringUtil.Format(setSQL as string, new string[] {quotedName});
            object query = new SQLQuery(new SqlParser(withsql as string, null, StatementType.UNKNOWN), 1);
            // The block is run as an UNKNOWN statement with an empty parameter list, since the
            // name is already written into the text.
            ExecuteQuery(query as SQLQuery, new QueryParameterCollection(), 0);
        }

        private string ChangeToTempTable(string orgSql, string tableName)
        {
            // The tokenizer must find CREATE then TABLE at the start of the DDL; EnsureNextToken
            // is relied on to reject other statements.
            object tokenizer = new SqlTokenizer(orgSql);
            ((SqlTokenizer) tokenizer).EnsureNextToken("CREATE");
            (tokenizer as SqlTokenizer).EnsureNextToken("TABLE");
            // Parsing the qualified name, such as "SCHEMA"."TABLE", moves the tokenizer past the
            // original name using the dialect's identifier rules.
            IntParser.ParseQualifiedName(tokenizer as SqlTokenizer, dbFactory.GetDialect());
            // Everything after the original name, such as the column list and storage clauses, is
            // kept and placed after the new name, so "CREATE TABLE "S"."T" (...)" becomes "CREATE
            // TABLE <tableName> (...)".
            return ParameterHandlerBase.ConcatStrings<string, string, string, string>("CREATE TABLE ", tableName, " ", ByteConverter.SubstringFrom(orgSql, (tokenizer as SqlTokenizer).CurrentPosition()), '\u0015', 60);
        }
        
        /// Returns update sql code that merges selected data from source into destination.
        /// 
        /// @param destinationTable: table to save data.
        /// @param sourceTable: table to query data from.
        /// @param destColumnsNames: list of destination table column names which must be updated.
        /// @param destKeyColumnsIndexes: list of indexes of key columns in destColumnsNames.
        /// <returns>updated sql.</returns>
        /// @private
        private string BuildMergeQuery(string destinationTable, string sourceTable, TypedList<string> destColumnsNames, int[] destKeyColumnsIndexes )
        {
            // Four pieces are built in one pass over the destination columns: the ON join, the
            // UPDATE SET list, the INSERT column list and the INSERT VALUES list.
            object updateUsingValues = new StringBuilder();
            object updateUsingInsertValues = new StringBuilder();
            object insertColumnsNames = new StringBuilder();
            object insertValues = new StringBuilder();

            // Every column, key or not, goes into the insert column list and the insert values
            // list, so a new row receives all columns from the source alias B.
            for (int i = 0; i < destColumnsNames.GetCount(); i++)
            {
                IComparable <string> columnName = destColumnsNames.Get(i);
                // insert
                if (((StringBuilder) insertColumnsNames).Length > 0)
                {
                    (insertColumnsNames as StringBuilder).Append(",");
                }
                (insertColumnsNames as StringBuilder).Append(QuoteColumnName((string) columnName));
                
                bool isKeyColumn = false;
                // A column is a key when its index appears in destKeyColumnsIndexes; key columns
                // are joined with AND into the ON condition as A.col=B.col.
                for (int j = 0; j < destKeyColumnsIndexes.Length; j++)
                {
                    if (destKeyColumnsIndexes[j] == i)
                    {
                        isKeyColumn = true;
                        // using
                        if (((StringBuilder) updateUsingValues).Length > 0)
                        {
                            (updateUsingValues as StringBuilder).Append(" AND ");
                        }
                        ((StringBuilder) updateUsingValues).Append("A.").Append(QuoteColumnName((string) columnName)).Append("=B.").Append(QuoteColumnName((string) columnName));
                        break;
                    }
                }
                // Only non-key columns are updated, since key columns are already equal through
                // the join.
                if (!isKeyColumn)
                {
                    // update
                    if (((StringBuilder) updateUsingInsertValues).Length > 0)
                    {
                        ((StringBuilder) updateUsingInsertValues).Append(",");
                    }
                    ((StringBuilder) updateUsingInsertValues).Append("A.").Append(QuoteColumnName((string) columnName)).Append("=B.").Append(QuoteColumnName((string) columnName));
                }
                // insert values
                if (((StringBuilder) insertValues).Length > 0)
                {
                    (insertValues as StringBuilder).Append(",");
                }
                ((StringBuilder) insertValues).Append("B.").Append(QuoteColumnName((string) columnName));
            }
            
            // For columns ID (key) and NAME this produces MERGE INTO dest A USING src B ON
            // (A.ID=B.ID) WHEN MATCHED THEN UPDATE SET A.NAME=B.NAME WHEN NOT MATCHED THEN INSERT
            // (ID,NAME) VALUES (B.ID,B.NAME), with names quoted by QuoteColumnName; when every
            // column is a key, the WHEN MATCHED clause is left out.
            return string.Concat(new string[] {"MERGE INTO ", destinationTable, " A USING ", sourceTable, " B ON (", ValueHelper2.ConvertToString<object>((StringBuilder) updateUsingValues, '\u0271', 594), ")", ((StringBuilder) updateUsingInsertValues).Length > 0 ? MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(" WHEN MATCHED THEN UPDATE SET ", ValueHelper2.ConvertToString<object>((StringBuilder) updateUsingInsertValues, '\u02E3', 704), 190, '\u0087') : "", " WHEN NOT MATCHED THEN INSERT (", ValueHelper2.ConvertToString<object>(insertColumnsNames as StringBuilder, '\u0253', 624), ") VALUES (", insertValues.ToString(), ")"});
        }
        
        /// Builds sql statements supported by Oracle, with row number based paging.
        /// 
        /// @param sqlParser: parsed sql strings.
        /// @param options: rebuild options.
        /// @param dialect: dialect, in this case OracleDialect.
        /// <returns>The sql string supported by current version of Oracle.</returns>
        private string BuildNativeSql(SqlParser sqlParser, RebuildOptions options, Dialect dialect)
        {
            // Only statements with a SELECT part can be paged; any other statement is built as it
            // is.
            SqlQueryStatement select = sqlParser.GetSelect();
            // The builder uses the given dialect and rebuild options, so identifiers are written
            // the same way as in the paged and unpaged paths.
            SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
            builder.SetBuildOptions(options);

            IConvertible sql;
            if (select != null)
            {
                // A select with neither limit nor offset greater than zero leaves this template
                // unused, and the plain built statement is returned.
                sql = "SELECT * FROM ( SELECT sql.*, rownum row_number FROM ({0}) sql ) WHERE row_number {1}";

                // The built query is wrapped so rownum is numbered as row_number in an outer
                // query; with offset 20 and limit 10 the filter becomes "> 20 and row_number <=
                // 30", rows 21 to 30, since rownum starts at 1.
                if (select.GetLimit() > 0 && select.GetOffset() > 0)
                {
                    // both LIMIT and OFFSET
                    IConvertible limit = ColumnLookup.ConcatAll(new object[] {"> ", select.GetOffset(), " and row_number <= ", select.GetLimit() + select.GetOffset()}, '\u0012', 27);
                    sql = StringUtil.Format(sql as string, new string[] {builder.Build(sqlParser.GetStatement()), limit as string});
                }
                else if (select.GetLimit() > 0 || select.GetOffset() > 0)
                {
                    // Offset alone skips rows: offset 20 gives "row_number > 20".
                    if (select.GetOffset() > 0)
                    {
                        // only OFFSET
                        IConvertible offset = ColumnVisitor.ConcatToString<object, object>("> ", select.GetOffset(), 601, 533);
                        sql = StringUtil.Format(sql as string, new string[] {builder.Build(sqlParser.GetStatement()), offset as string});
                    }
                    else if (select.GetLimit() > 0)
                    {
                        // only LIMIT
                        IEnumerable <char> limit = ColumnVisitor.ConcatToString<object, object>("<= ", select.GetLimit(), 700, 752);
                        sql = StringUtil.Format(sql as string, new string[] {builder.Build(sqlParser.GetStatement()), limit as string});
                    }
                }
                else
                {
                    sql = builder.Build(sqlParser.GetStatement());
                }
            }
            else
            {
                sql = builder.Build(sqlParser.GetStatement());
            }

            return sql as string;
        }
        
        /// Retrieves the synonyms for table.
        /// 
        /// @param catalog: catalog.
        /// @param schema: schema.
        /// @param synonym: synonym name.
        /// <returns>The synonym tables.</returns>
        /// @private
        private TableInfo[] GetTableSynonyms(String catalog, String schema, String synonym)
        {
        	// Only the schema is upper-cased here; the catalog is used for logging only, since the
        	// result rows carry the fixed catalog.
        	CheckConnection();

        	schema = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(schema) : schema;

        	// A given synonym name is shortened and upper-cased like table names, so a synonym
        	// created under a shortened name can be found.
        	if (!StringUtil.IsNullOrEmpty(synonym))
        	{
        		synonym = BuildIdentifer(synonym, portNumber);
        		synonym = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(synonym) : synonym;
        	}

        	Log(StringUtil.Format("Invoking getSynonyms({0}, {1})", new string[] {catalog, schema}), RealDbDataAccess.VERBOSITY_INFO);

        	object pStatement = new QueryParameterCollection();
        	object buffer = new StringBuilder();
        	((StringBuilder) buffer).Append("SELECT * FROM ALL_SYNONYMS");
        	// The filter depends on what is given: owner and name, owner only, name only, or no
        	// WHERE clause at all, which lists every synonym visible to the session.
        	if (!StringUtil.IsNullOrEmpty(synonym) && !StringUtil.IsNullOrEmpty(schema))
        	{
        		(buffer as StringBuilder).Append(" WHERE OWNER = :OWNER AND SYNONYM_NAME = :SYNONYM_NAME");
        		((QueryParameterCollection) pStatement).Add(new QueryParameter("OWNER", schema));
        		((QueryParameterCollection) pStatement).Add(new QueryParameter("SYNONYM_NAME", synonym));
        	}
        	else if (!StringUtil.IsNullOrEmpty(schema))
        	{
        		(buffer as StringBuilder).Append(" WHERE OWNER = :OWNER");
        		((QueryParameterCollection) pStatement).Add(new QueryParameter("OWNER", schema));
        	}
        	else if (!StringUtil.IsNullOrEmpty(synonym))
        	{
        		((StringBuilder) buffer).Append(" WHERE SYNONYM_NAME = :SYNONYM_NAME");
        		(pStatement as QueryParameterCollection).Add(new QueryParameter("SYNONYM_NAME", synonym));
        	}
        	// The query is run with the parameters added for the chosen filter; with no filter the
        	// collection stays empty.
        	object rs = ExecuteSimpleQuery(ValueHelper2.ConvertToString<object>((StringBuilder) buffer, '\u033F', 796), pStatement as QueryParameterCollection);

        	object temp = new TypedList<TableInfo>();
        	while ((rs as SafeResultSet).Next())
        	{
        		// SYNONYM_NAME and OWNER identify the synonym itself; TABLE_NAME and TABLE_OWNER
        		// name the object it points to.
        		IComparable table_name = (rs as SafeResultSet).GetString("SYNONYM_NAME");
        		IConvertible table_owner = ((SafeResultSet) rs).GetString("OWNER");
        		IComparable target_table = ((SafeResultSet) rs).GetString("TABLE_NAME");
        		IEnumerable target_owner = ((SafeResultSet) rs).GetString("TABLE_OWNER");
        		// The target name and owner are stored in the extras under SYNONYM_TABLE_NAME and
        		// SYNONYM_TABLE_SCHEMA, the keys GetOracleSynonymColumnsInfo reads back to resolve
        		// columns.
        		object extra = new ObjectHashtable();
        		(extra as ObjectHashtable).Put(SYNONYM_TABLE_NAME, target_table as string);
        		(extra as ObjectHashtable).Put(SYNONYM_TABLE_SCHEMA, target_owner as string);

        		// Each synonym becomes a TABLE-typed TableInfo in the fixed catalog, owned by the
        		// synonym's owner.
        		object tableInfo = new TableInfo(GetCatalogNameFromResultSet(rs as SafeResultSet), table_owner as string, table_name as string, "TABLE", null, null, false, (ObjectHashtable) extra);
        		(temp as TypedList<TableInfo>).Add(tableInfo as TableInfo);
        	}
        	(rs as SafeResultSet).Close();

        	// The result is an array, empty when no synonym matched, never null.
        	return (temp as TypedList<TableInfo>).ToArrayOf(typeof(TableInfo));
        }
        
        /// Retrieves the ColumnInfo based on the synonym given.
        /// 
        /// @param catalog: catalog.
        /// @param schema: schema.
        /// @param synonym: synonym name.
        /// <returns>The ColumnInfo.</returns>
        private ColumnInfo[] GetOracleSynonymColumnsInfo(String catalog, String schema, String synonym)
        {
            CheckConnection();

            // The names are normalized again, and BuildIdentifer leaves an already-shortened name
            // unchanged.
            catalog = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(catalog) : catalog;
            schema = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(schema) : schema;
            synonym = BuildIdentifer(synonym, portNumber);
            synonym = rebuildOptions.GetStoresUpperCaseIdentifiers() ? StringUtil.ToUpper(synonym) : synonym;

            Array sisTable = null;
            object synonymInfo = null;
            
            // An empty synonym name is not looked up, so the result is an empty array.
            if (!StringUtil.IsNullOrEmpty(synonym))
            {
                object tableSynonyms = GetTableSynonyms(catalog, schema, synonym);
                if ((tableSynonyms as TableInfo[]) != null && ((tableSynonyms as TableInfo[]).Length > 0))
                {
                    // Only the first matching synonym is used.
                    synonymInfo = (tableSynonyms as TableInfo[])[0];
                }
            }
            if ((synonymInfo as TableInfo) != null)
            {
                // The target table and owner come from the extras written by GetTableSynonyms.
                IEnumerable targetTable = ((TableInfo) synonymInfo).GetExtraInfo(SYNONYM_TABLE_NAME);
                IConvertible targetOwner = ((TableInfo) synonymInfo).GetExtraInfo(SYNONYM_TABLE_SCHEMA);
                // use this information to call the original getColumns method with the synonym-
                // less, data-containing table
                sisTable = GetColumns(null, targetOwner as string, targetTable as string);
            }
            
            object sis = new TypedList<ColumnInfo>();
            // With no target or no target columns the method returns an empty array, which
            // GetColumns passes back to its caller.
            if (sisTable as ColumnInfo[] != null && sisTable.Length > 0)
            {
                for (int i = 0; i < ((ColumnInfo[]) sisTable).Length; i++)
                {
                    object sisTableColumn = ((ColumnInfo[])sisTable)[i];
                    // Every column of the target is copied with all of its properties, except that
                    // schema and table name are replaced by the requested schema and synonym, so
                    // callers see the columns under the name they asked for.
                    object si = new ColumnInfo(((ColumnInfo) sisTableColumn).GetOrdinal(), (sisTableColumn as ColumnInfo).GetId(), (sisTableColumn as ColumnInfo).GetCatalogName(), schema, synonym, ((ColumnInfo) sisTableColumn).GetTableAlias(), ((ColumnInfo) sisTableColumn).GetColumnName(), ((ColumnInfo) sisTableColumn).GetColumnAlias(), (sisTableColumn as ColumnInfo).GetDataType(), ((ColumnInfo) sisTableColumn).GetColumnSize(), (sisTableColumn as ColumnInfo).GetPrecision(), ((ColumnInfo) sisTableColumn).GetScale(), (sisTableColumn as ColumnInfo).GetDataTypeName(), (sisTableColumn as ColumnInfo).GetIsDbGenerated(), (sisTableColumn as ColumnInfo).GetIsOwnedByDB(), ((ColumnInfo) sisTableColumn).GetIsHidden(), ((ColumnInfo) sisTableColumn).GetIsNullable(), (sisTableColumn as ColumnInfo).GetIsReadonly(), ((ColumnInfo) sisTableColumn).GetIsKey(), (sisTableColumn as ColumnInfo).GetIsAutoIncrement(), ((ColumnInfo) sisTableColumn).GetDescription(), ((ColumnInfo) sisTableColumn).GetReference(), (sisTableColumn as ColumnInfo).GetExtraInfo());
                    (sis as TypedList<ColumnInfo>).Add(si as ColumnInfo);
                }
            }
            
            return (sis as TypedList<ColumnInfo>).ToArrayOf(typeof(ColumnInfo));
        }
        
        /// Determine if the provider is current data base.
        /// 
        /// @param provider: to be verified.
        /// <returns>True if current provider, False otherwise.</returns>
        public static bool ProviderEquals(string provider)
        {
            // A null or empty provider never matches; otherwise the comparison ignores case
            // against "oracle database" and the two built-in driver names.
            return !StringUtil.IsNullOrEmpty(provider) && (StringUtil.EqualsIgnoreCase(provider, "oracle database") || StringUtil.EqualsIgnoreCase(provider, DRIVER_NAME1) || StringUtil.EqualsIgnoreCase(provider, DRIVER_NAME2));
        }

        /// <summary>
        /// Adjust the name of table so that its size within the maximum size
        /// allowed by Oracle.
        /// </summary>
        /// <param name="tableName">The table name to adjust.</param>
        /// <param name="max">The maximum length of the table name.</param>
        private static string BuildIdentifer(string tableName, int max)
        {
            // Names no longer than max, or any name when max is zero or below, are returned
            // unchanged.
            IConvertible name = tableName;
            if (max > 0 && ValueHelper.MeasureStringLength<string>(name as string, 889, 876) > max)
            {
                string truncatedTableName = "_";
                // The hash is reduced modulo 65535 and written as four upper-case hex digits after
                // "_", so the suffix is always five characters, and names with the same prefix but
                // different endings will usually end differently.
                uint hashValue = (uint) RdnSequenceElement.GetHashCodeOf<object>(name as string, 907, 983) % 65535u;
                IEnumerable <char> hash = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(truncatedTableName, SignatureInfoBuilder.FormatValue<string>(ref hashValue, "X4", 263, 273), 118, 'O');
                // The kept prefix length is measured against max, so a shortened name always
                // comes out at max length. For example, a 40-character name with the limit at 30
                // keeps its first 25
                // characters and gains "_" plus four hex digits, giving 30 characters.
                name = ByteConverter.Substring(name as string, 0, max - ValueHelper.MeasureStringLength<string>(hash as string, 882, 871));
                // The kept prefix is followed by the suffix; the same input and limit give the
                // same result, so every caller that shortens a name reaches the same identifier.
                name = (name as string) + (hash as string);
            }
            return name as string;
        }

        /// <summary>
        /// Builds a table information that holds the shortened table name when its name is too long.
        /// </summary>
        /// <param name="table">The table information to build.</param>
        /// <param name="max">The maximum length of the table name.</param>
        private static SqlTable BuildSpecialTableName(SqlTable table, int max)
        {
            // A table whose name fits is returned as the same instance; OracleNameModifier relies
            // on that reference to tell whether anything changed.
            IEnumerable <char> name = table.GetName();
            if (ValueHelper.MeasureStringLength<string>(name as string, 994, 1015) > max)
            {
                // Only the name is shortened; catalog, schema, join, nested join, query and
                // table-valued function are carried over into a new SqlTable.
                name = BuildIdentifer(name as string, max);
                object tableName = null;
                // The alias is copied only when the table has one; otherwise null is passed.
                if (table.HasAlias())
                {
                    tableName = new SqlTable(table.GetCatalog(), table.GetSchema(), name as string, table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
                }
                else
                {
                    tableName = new SqlTable(table.GetCatalog(), table.GetSchema(), name as string, null, table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
                }
                return tableName as SqlTable;
            }
            else
            {
                return table;
            }
        }
        
        /// Custom modifier for Oracle specific sql.
        /// 
        /// Shortens table names that exceed the maximum length.
        private sealed class OracleNameModifier : RealDbModifier
        {
            /// <summary>
            /// The holder keeps the identifier limit passed in at construction, used for every
            /// table and column visited.
            /// </summary>
            private ProviderLimits.ValueHolder unt;

            public OracleNameModifier(int maxLength, bool ctas, bool forceAlias) : base(ctas, forceAlias)
            {
                unt = new ProviderLimits.ValueHolder();
                unt.Value = -1;
                unt.Value = maxLength;
            }

            protected override SqlColumn Visit(SqlColumn c)
            {
                object table;
                // Only general columns that name a table are checked; their table is shortened
                // with the same rule used for table references.
                if (c is SqlGeneralColumn && c.GetTable() != null)
                {
                    table = OracleDataAccess.BuildSpecialTableName(c.GetTable(), unt.Value);
                    // Only replace the target table if its name was shortened
                    if ((object) (table as SqlTable) != (object) c.GetTable())
                    {
                        // Cannot set the target of a column - recreate it instead
                        if (c is SqlWildcardColumn)
                        {
                            // A wildcard is rebuilt from the new table alone, such as T.* pointing
                            // at the shortened T.
                            c = new SqlWildcardColumn((SqlTable) table);
                        }
                        else
                        {
                            // Other columns keep their name and value expression, and their alias
                            // when they have one.
                            if (c.HasAlias())
                            {
                                c = new SqlGeneralColumn(table as SqlTable, c.GetColumnName(), c.GetAlias(), c.GetValueExpr());
                            }
                            else
                            {
                                c = new SqlGeneralColumn((SqlTable) table, c.GetColumnName(), c.GetValueExpr());
                            }
                        }
                    }
                }
                // The base visit always runs, on the rebuilt column or on the original one.
                object sqlStat = base.Visit(c);
                return (SqlColumn) sqlStat;
            }

            protected override SqlTable Visit(SqlTable c)
            {
                // The table reference is shortened here as well, so FROM clauses and column
                // qualifiers get the same name.
                SqlTable processedTable = OracleDataAccess.BuildSpecialTableName(c, unt.Value);
                if ((object) processedTable != (object) c)
                {
                    object table = base.Visit(processedTable);
                    return (SqlTable) table;
                }
                else
                {
                    object table = base.Visit(c);
                    return (SqlTable) table;
                }
            }

            protected override string[] ConvertColumnDefinitionTypeInfos(string sqlType, string typeParameterLength, string typeParameterPrecision, bool typePassScale)
            {
                // The result always has three entries: the Oracle type name, a length that only
                // the text case fills, and a third entry left empty by every case here.
                object parameters = new string[3] {"", "", ""};
                // The SQL type name is mapped to an internal code first, and that code decides the
                // Oracle type.
                int type = RealDbDataAccess.ConvertSQLTypeToTypeCode(sqlType);
                // Length and precision that are missing or not numeric become -1.
                Int32 width = StringUtil.ToInt(typeParameterLength, -1);
                Int32 precission = StringUtil.ToInt(typeParameterPrecision, -1);
                switch (type)
                {
                    case 1:
                        (parameters as string[])[0] = "BLOB";
                        break;
                    // Codes 6 and 17 both map to TIMESTAMP, and 1 to BLOB, the reverse of
                    // GetTypeCode's special cases.
                    case 6:
                        (parameters as string[])[0] = "TIMESTAMP";
                        break;
                    // Every numeric-like code here, including 8 and 11 below, becomes NUMBER with
                    // no length or precision.
                    case 2:
                    case 3:
                    case 7:
                    case 10:
                    case 12:
                    case 15:
                        (parameters as string[])[0] = "NUMBER";
                        break;
                    case 5:
                        (parameters as string[])[0] = "DATE";
                        break;
                    case 8:
                    case 11:
                        (parameters as string[])[0] = "NUMBER";
                        break;
                    case 16:
                        // Text with a known width becomes VARCHAR2(width) when the width is at
                        // most 4000 or typePassScale is set; width 255 gives {"VARCHAR2", "255",
                        // ""}, while width 5000 without typePassScale, or no width at all, gives
                        // CLOB.
                        if (width != -1 && (typePassScale || width <= 4000))
                        {
                            (parameters as string[])[0] = "VARCHAR2";
                            (parameters as string[])[1] = width.ToString();
                        }
                        else
                        {
                            (parameters as string[])[0] = "CLOB";
                        }
                        break;
                    case 17:
                        (parameters as string[])[0] = "TIMESTAMP";
                        break;
                    default:
                        // Any other type code stops DDL generation with an exception naming the
                        // SQL type.
                        throw RealDbExceptions.Exception("OracleDataAccess", "The data type {0} is not supported in DDL statement.", new object[]{sqlType});
                }
                return parameters as string[];
            }
        }

        /// Custom bulk transfer for Oracle.
        private sealed class OracleBulkTransfer : CommandTimeoutSetter
        {
            /// <summary>
            /// The base is given this data access, the logger and 0 as its third argument.
            /// </summary>
            public OracleBulkTransfer(RealDbDataAccess access, ILogger logger) : base(access, logger, 0)
            {
            }

            protected internal override int CompareColumns(ColumnInfo src, ColumnInfo dest)
            {
                // When the destination is type 16 wider than 255, the comparison reports a match
                // with 0 without checking the source column; all other pairs use the base
                // comparison.
                if (dest.GetDataType() == 16 && dest.GetColumnSize() > 255)
                {
                    // Large text columns are not compared.
                    return 0;
                }
                else
                {
                    return base.CompareColumns(src, dest);
                }
            }
        }
    }
}
