/*
 * Adapts a generic relational data-access layer to SQL Server by reading metadata from the sys and
 * INFORMATION_SCHEMA views and reshaping what the base class returns. GetCatalogs, GetSchemas and
 * GetColumns call CheckConnection before touching the shared connection field. Procedure and table
 * listings are filtered and renamed after the base call, while column rows from GetColumns flow
 * back through the GetColumnInfo override. Write paths qualify destination tables, build merge,
 * temporary-table and rename T-SQL, and adjust dates and booleans in NormalizeValue before they
 * reach the provider. The nested modifier turns internal type codes into SQL Server DDL type text.
 */
namespace dbops
{
    using System;
    using System.Data;
    using System.Text;
    using EvdeFen.Sql;

    /// <summary>
    /// Specialized database operation class for dealing with SQL Server data.
    /// </summary>
    public class SQLServerDataAccess : RealDbDataAccess
    {
        /// <summary>
        /// Provider invariant name, used both to create the connection factory and to recognise
        /// this provider in ProviderEquals.
        /// </summary>
        private const string CONST_PROVIDER = "System.Data.SqlClient";
        private static Asn1Codec.DateFormatter dateFormat = new Asn1Codec.DateFormatter("yyyy/MM/dd HH:mm:ss");
        /// <summary>
        /// Upper bound for NormalizeValue's date range check; 9999-12-31 23:59:59 is the last whole
        /// second the SQL Server datetime type can hold.
        /// </summary>
        private static DateTime DATE_TIME_MAX = new DateTime(9999, 12, 31, 23, 59, 59, 0);
        /// <summary>
        /// Lower bound for the same check; 1753-01-01 is the earliest date the SQL Server datetime
        /// type accepts.
        /// </summary>
        private static DateTime DATE_TIME_MIN = new DateTime(1753, 1, 1, 0, 0, 0, 0);

        public SQLServerDataAccess() : base()
        {
        }

        public override string[] GetCatalogs()
        {
            CheckConnection();

            Log("Invoking getCatalogs()", RealDbDataAccess.VERBOSITY_INFO);

            // SqlClient's Databases schema collection holds one row per database on the server,
            // with the name in database_name; an empty collection gives an empty array.
            var schemaTable = connection.GetSchema("DataBases");
            var ret = new string[schemaTable.Rows.Count];

            for (int r = 0; r < schemaTable.Rows.Count; r++)
            {
                object item = schemaTable.Rows[r];
                // The `as string` cast turns a DBNull cell into null rather than throwing.
                ret[r] = (item as DataRow)["database_name"] as string;

                Log(string.Format("CatalogInfo Catalog:{0}", ret[r]), RealDbDataAccess.VERBOSITY_INFO);
            }

            Log("Success getCatalogs. CatalogCount:" + ret.Length, RealDbDataAccess.VERBOSITY_INFO);

            return ret;
        }

        public override SchemaInfo[] GetSchemas(string catalog)
        {
            CheckConnection();

            Log(string.Format("Invoking getSchemas({0})", catalog), RealDbDataAccess.VERBOSITY_INFO);

            // Passes a null schema, so GetSchemasSql adds no name filter and no @schemaName
            // parameter has to be supplied.
            object ret = GetSchemaInfosFromResultSet(ExecuteSimpleQuery(GetSchemasSql(catalog, null), null), catalog);

            return (SchemaInfo[])ret;
        }

        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            // The base call does the lookup; this loop only drops system entries and strips the
            // numbered suffix from each name.
            var spInfos = base.GetProcedures(catalog, schema, procedure);
            var tmpList = new Asn1Codec.TypedStack<SpInfo>();

            for (int i = 0; i < spInfos.Length; i++)
            {
                var spInfo = spInfos[i];
                // System procedures in sys and INFORMATION_SCHEMA are dropped only when the caller
                // named no schema; an explicit schema keeps every row.
                if (string.IsNullOrEmpty(schema)
                  && (Asn1Codec.StringUtil.rP("sys", spInfo.GetSchemaName()) || Asn1Codec.StringUtil.rP("INFORMATION_SCHEMA", spInfo.GetSchemaName())))
                {
                    continue;
                }
                // A fresh SpInfo is built because only the name changes, for example "MyProc;1"
                // becomes "MyProc".
                tmpList.Add(new SpInfo(spInfo.GetCatalogName(),
                                                                  spInfo.GetSchemaName(),
                                                                  RemoveProcedureNameSuffix(spInfo.GetProcedureName()),
                                                                  spInfo.GetProcedureType(),
                                                                  spInfo.GetDescription(),
                                                                  spInfo.GetExtraInfo()));
            }
            // ToArray with an element type yields an array that can be cast straight to SpInfo[].
            return (SpInfo[])(tmpList).ToArray(typeof(SpInfo));
        }

        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            var spParameterInfos = base.GetProcedureParameters(catalog, schema, procedure);
            var tmpList = new Asn1Codec.TypedStack<SpParameterInfo>();

            for (int i = 0; i < spParameterInfos.Length; i++)
            {
                var spParamInfo = spParameterInfos[i];
                // Same rule as GetProcedures: system schemas are hidden only when no schema was
                // requested.
                if (string.IsNullOrEmpty(schema)
                  && (Asn1Codec.StringUtil.rP("sys", spParamInfo.GetSchemaName()) || Asn1Codec.StringUtil.rP("INFORMATION_SCHEMA", spParamInfo.GetSchemaName())))
                {
                    continue;
                }

                // Only one leading @ is removed, so "@id" becomes "id" and "@@x" becomes "@x";
                // names without @ are kept.
                string fixedParmName = (spParamInfo.GetParameterName().StartsWith("@")) ? spParamInfo.GetParameterName().Substring(1) : spParamInfo.GetParameterName();
                tmpList.Add(new SpParameterInfo(spParamInfo.GetOrdinal(),
                                                                            spParamInfo.GetId(),
                                                                            spParamInfo.GetCatalogName(),
                                                                            spParamInfo.GetSchemaName(),
                                                                            RemoveProcedureNameSuffix(spParamInfo.GetProcedureName()),
                                                                            fixedParmName,
                                                                            spParamInfo.GetParamType(),
                                                                            spParamInfo.GetDataType(),
                                                                            spParamInfo.GetColumnSize(),
                                                                            spParamInfo.GetPrecision(),
                                                                            spParamInfo.GetScale(),
                                                                            spParamInfo.GetIsNullable(),
                                                                            spParamInfo.GetDataTypeName(),
                                                                            spParamInfo.GetDescription(),
                                                                            spParamInfo.GetExtraInfo()));
            }
            return (SpParameterInfo[])tmpList.ToArray(typeof(SpParameterInfo));
        }

        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            CheckConnection();

            // A catalog such as "Sales" becomes the prefix "[Sales]." so the views below are read
            // from that database; a null catalog leaves the prefix empty and the current database
            // is used.
            string catalogName = (catalog == null) ? "" : (QuoteCatalogName(catalog) + ".");

            Log(string.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), RealDbDataAccess.VERBOSITY_INFO);

            // A null value makes its "= @X or @X is null" test pass, so any omitted part of the
            // table name matches every row.
            QueryParameterCollection parameters = new QueryParameterCollection();
            parameters.Add(new QueryParameter("TABLE_CATALOG", catalog));
            parameters.Add(new QueryParameter("TABLE_SCHEMA", schema));
            parameters.Add(new QueryParameter("TABLE_NAME", table));

            // The derived table "pk" lists primary-key columns (sys.key_constraints of type PK
            // joined to index_columns and columns). It is left-joined on column name and on
            // OBJECT_ID of the quoted three-part table name, so IS_KEY is 1 for key columns and
            // NULL otherwise, and IS_IDENTITY comes from sys.columns only for key columns.
            var rs = ExecuteSimpleQuery("SELECT *, pk.IS_IDENTITY as IS_IDENTITY, pk.IS_KEY  FROM " + catalogName + "INFORMATION_SCHEMA.COLUMNS c LEFT JOIN (SELECT c.object_id as TABLE_ID, c.name as COLUMN_NAME, c.is_identity as IS_IDENTITY, 1 as IS_KEY FROM " + catalogName + "sys.key_constraints kc  INNER JOIN " + catalogName + "sys.index_columns ic ON kc.parent_object_id = ic.object_id  and kc.unique_index_id = ic.index_id  INNER JOIN " + catalogName + "sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id WHERE kc.type = 'PK') as pk on pk.COLUMN_NAME = c.COLUMN_NAME AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) where (TABLE_CATALOG=@TABLE_CATALOG or @TABLE_CATALOG is null) and (TABLE_SCHEMA=@TABLE_SCHEMA or @TABLE_SCHEMA is null) and (TABLE_NAME=@TABLE_NAME or @TABLE_NAME is null)", parameters);

            // An empty key list is passed because key membership is read per row from IS_KEY
            // inside GetColumnInfo.
            return GetColumnInfosFromResultSet(rs, new Asn1Codec.TypedList<string>(), catalog, schema, table);
        }

        public override void MergeTableRows(SqlTable source, SqlTable destination)
        {
            // Fails fast with a localized message naming this database when merging is not
            // supported.
            bool support = IsSupportMerge();
            if (!(support))
            {
                throw new Asn1Codec.BridgeException(RealDbExceptions.LocalizedMessage("The merge operation is not supported in {0} data base.", new object[] { GetName() }));
            }
            // Destination columns are read from the live database; their order fixes the positions
            // stored in pkIndexList.
            var cols = GetColumns(destination.GetCatalog(), destination.GetSchema(), destination.GetName());
            Asn1Codec.TypedList<string> columnNames = new Asn1Codec.TypedList<string>();
            Asn1Codec.TypedList<int> pkIndexList = new Asn1Codec.TypedList<int>();
            // Collects every column name plus the positions of key columns; for columns Id, Name,
            // CustId with only Id as key, the positions are [0].
            for (int i = 0, count = cols.Length; i < count; i++)
            {
                var col = cols[i];
                columnNames.Add(col.GetColumnName());
                if (col.GetIsKey())
                {
                    pkIndexList.Add(i);
                }
            }

            var pkIndexArray = new int[pkIndexList.GetCount()];
            for (int i = 0; i < pkIndexArray.Length; i++)
            {
                pkIndexArray[i] = pkIndexList.Get(i);
            }

            // The factory receives destination and source names, all column names and key
            // positions, and returns one statement that is run as a single query of unknown type.
            var sql = dbFactory.BuildIndexStatement(BuildTableName(destination), BuildTableName(source), columnNames, pkIndexArray);
            ExecuteQuery(new SQLQuery(new SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
        }

        public override SqlTable CreateTemporaryTable(SqlTable orgTable, SqlTable tempTable, bool forceNew)
        {
            // Everything is sent as one T-SQL batch so the declared variables and the cursor stay
            // in scope across steps: optional drop, structure copy, key lookup, then key creation.
            var tmpQuery = new System.Text.StringBuilder();
            tmpQuery.Append("DECLARE @column_name nvarchar(255), @query nvarchar(max), @table_name nvarchar(255), @temp_table_name nvarchar(255), @primarykeys nvarchar(max), @force_new BIT\n");
            // QuoteConstant doubles single quotes so each table name fits inside a T-SQL string
            // literal.
            tmpQuery.Append("SET @table_name = '" + QuoteConstant(BuildTableName(orgTable)) + "'\n");
            tmpQuery.Append("SET @temp_table_name = '" + QuoteConstant(BuildTableName(tempTable)) + "'\n");
            tmpQuery.Append("SET @force_new = " + (forceNew ? "1" : "0") + "\n");
            tmpQuery.Append("\n");
            // The existing temporary table is dropped only when forceNew is set and a user table
            // of that name exists.
            tmpQuery.Append("IF (@force_new = 1) AND (OBJECT_ID(@temp_table_name, 'U') IS NOT NULL)\n");
            tmpQuery.Append("BEGIN\n");
            tmpQuery.Append("   SET @query = N'DROP TABLE ' + @temp_table_name\n");
            tmpQuery.Append("   EXEC sp_executesql @query;\n");
            tmpQuery.Append("END\n");
            tmpQuery.Append("\n");
            // SELECT INTO with WHERE 1=0 copies the column layout but no rows; constraints are not
            // copied, which is why the primary key is added at the end.
            tmpQuery.Append("SET @query = N'SELECT * INTO ' + @temp_table_name + ' FROM ' + @table_name + ' WHERE 1=0'\n");
            tmpQuery.Append("EXEC sp_executesql @query;\n");
            tmpQuery.Append("\n");
            // The cursor reads the primary-key column names of the original table through the same
            // sys.key_constraints joins used in GetColumns.
            tmpQuery.Append("DECLARE contact_cursor CURSOR FOR\n");
            tmpQuery.Append("SELECT c.name as COLUMN_NAME FROM sys.key_constraints kc\n");
            tmpQuery.Append("  INNER JOIN sys.index_columns ic ON kc.parent_object_id = ic.object_id  and kc.unique_index_id = ic.index_id\n");
            tmpQuery.Append("  INNER JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id WHERE kc.type = 'PK' and c.object_id = OBJECT_ID(@table_name);\n");
            tmpQuery.Append("\n");
            tmpQuery.Append("OPEN contact_cursor;\n");
            tmpQuery.Append("FETCH NEXT FROM contact_cursor\n");
            tmpQuery.Append("INTO @column_name;\n");
            tmpQuery.Append("\n");
            // Starting from NULL lets the first name stand alone; keys Id and Region end up as
            // "Id,Region".
            tmpQuery.Append("SET @primarykeys = NULL\n");
            tmpQuery.Append("WHILE @@FETCH_STATUS = 0\n");
            tmpQuery.Append("BEGIN\n");
            tmpQuery.Append("  IF @primarykeys IS NULL");
            tmpQuery.Append("  BEGIN");
            tmpQuery.Append("    SET @primarykeys = @column_name");
            tmpQuery.Append("  END");
            tmpQuery.Append("  ELSE");
            tmpQuery.Append("  BEGIN");
            tmpQuery.Append("    SET @primarykeys = @primarykeys + ',' + @column_name");
            tmpQuery.Append("  END");
            tmpQuery.Append("  FETCH NEXT FROM contact_cursor\n");
            tmpQuery.Append("    INTO @column_name;\n");
            tmpQuery.Append("END\n");
            tmpQuery.Append("\n");
            tmpQuery.Append("CLOSE contact_cursor;\n");
            tmpQuery.Append("DEALLOCATE contact_cursor;");
            // The collected list becomes the temporary table's primary key; a source without a
            // primary key leaves @primarykeys NULL.
            tmpQuery.Append("SET @query = N'ALTER TABLE ' + @temp_table_name + ' ADD PRIMARY KEY (' + @primarykeys + ')'\n");
            tmpQuery.Append("EXEC sp_executesql @query;\n");
            ExecuteQuery(new SQLQuery(new SqlParser(tmpQuery.ToString(), null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
            // The caller's tempTable object is returned as given; no new table description is
            // built.
            return tempTable;
        }

        public override Asn1Codec.RunStatus Write(IResultSet srcResultSet, SqlTable destTable, Asn1Codec.SyncOptions options)
        {
            string catalog = (destTable).GetCatalog();
            string schema = (destTable).GetSchema();

            // Qualification is completed only when a catalog or schema was given; a bare table
            // name is passed on unqualified.
            if (!string.IsNullOrEmpty(catalog) || !string.IsNullOrEmpty(schema))
            {

                if (string.IsNullOrEmpty(catalog))
                {
                    // A missing catalog falls back to the database of the open connection.
                    catalog = connection.Database;
                }

                if (string.IsNullOrEmpty(schema))
                {
                    // A missing schema defaults to dbo, so (null, "sales", "Orders") becomes
                    // (current database, "sales", "Orders").
                    schema = "dbo";
                }

                destTable = new SqlTable(catalog, schema, (destTable).GetName());
            }

            var ret = base.Write(srcResultSet, destTable, options);

            return (object)ret as Asn1Codec.RunStatus;
        }


        /// <summary>
        /// Name used in this provider's messages, such as the merge-not-supported error.
        /// </summary>
        protected internal override string GetName()
        {
            return "SQLServer";
        }

        /// <summary>
        /// All arguments are ignored; the factory is always created from CONST_PROVIDER.
        /// </summary>
        protected internal override Asn1Codec.ConnectionProvider GetDbFactory(string provider, string connectionString, Asn1Codec.TypedHashtable<string, string> connProps)
        {
          Asn1Codec.ConnectionProvider factory = Asn1Codec.ConnectionProvider.Create(CONST_PROVIDER);
          return factory; 
        }

        protected internal override RealDbModifier GetRealDbModifier()
        {
            return new SQLServerDataAccess.SqlServerModifier(true, true);
        }

        protected internal override TableInfo GetTableInfo(SafeResultSet rs, string catalog, string schema, bool isTableOnly)
        {
            // Tables in sys or INFORMATION_SCHEMA are replaced by null when no schema filter was
            // given; otherwise the base result is returned unchanged.
            var tableInfo = base.GetTableInfo(rs, catalog, schema, isTableOnly);
            TableInfo ti = null;
            if (string.IsNullOrEmpty(schema)
                && (Asn1Codec.StringUtil.rP("sys", tableInfo.GetSchemaName()) || Asn1Codec.StringUtil.rP("INFORMATION_SCHEMA", tableInfo.GetSchemaName())))
            {
                ti = null;
            }
            else
            {
                ti = tableInfo;
            }

            return ti;
        }

        /// <summary>
        /// Each setting accepts one or two key spellings, and empty values are left out;
        /// {server:"db1", database:"Sales", user:"u", password:"p"} yields "Data Source=db1;Initial
        /// Catalog=Sales;User Id=u;Password=p;".
        /// </summary>
        protected internal override string BuildConnectionString(Asn1Codec.TypedHashtable<string, string> connProps)
        {
          Asn1Codec.TextBuilder sb = new Asn1Codec.TextBuilder();
            string server = connProps.Get2("server");
            // The datasource alias is consulted only when "server" is absent (null), so an empty
            // "server" entry reaches the exception below.
            if (server == null)
            {
                server = connProps.Get2("datasource");
            }
            if (string.IsNullOrEmpty(server))
            {
                throw Exception("You must provide a database to connect.");
            }
            sb.Append("Data Source=")
             .Append(server)
             .Append(";");

            IConvertible database = connProps.Get2("database");
            // Same null-only fallback: "initialcatalog" is read only when "database" yields no
            // string.
            if (!((object)(database as string) != null))
            {
                database = connProps.Get2("initialcatalog");
            }
            if (!string.IsNullOrEmpty(database as string))
            {
                sb.Append("Initial Catalog=")
                 .Append(database as string)
                 .Append(";");
            }

            // Integrated Security has a single key and its value is copied as given.
            IConvertible integratedsecurity = (connProps.Get2("integratedsecurity"));
            if ((!string.IsNullOrEmpty(integratedsecurity as string)))
            {
                sb.Append("Integrated Security=")
                 .Append(integratedsecurity as string)
                 .Append(";");
            }

            IConvertible sqluser = (connProps.Get2("user"));
            // "userid" is consulted only when "user" is null.
            if (!((string)(sqluser) != null))
            {
                sqluser = connProps.Get2("userid");
            }
            if (!string.IsNullOrEmpty(sqluser as string))
            {
                sb.Append("User Id=")
                 .Append(sqluser as string)
                 .Append(";");
            }

            IConvertible sqlpassword = (connProps.Get2("password"));
            if (!string.IsNullOrEmpty(sqlpassword as string))
            {
                sb.Append("Password=")
                 .Append(sqlpassword as string)
                 .Append(";");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns a normalized {@link ColumnInfo} instance for the given SQL Server column descriptor.
        /// </summary>
        protected internal override ColumnInfo GetColumnInfo(SafeResultSet rs, Asn1Codec.TypedList<string> pKeys, string catalog, string schema, string table)
        {

            // The table-level values come from the current row, with the method's own catalog,
            // schema and table arguments supplied as the second argument to GetString.
            var colCatalog = rs.GetString("table_catalog", catalog);
            var colSchema = rs.GetString("table_schema", schema);
            var colTable = rs.GetString("table_name", table);
            var colName = rs.GetString("column_name");

            object typeName = rs.GetString("data_type");
            // GetTypeCode runs first; uniqueidentifier is then forced to code 9 whatever the base
            // mapping gave.
            int typeCode = GetTypeCode(typeName as string);
            if (Asn1Codec.StringUtil.ru("uniqueidentifier", typeName as string))
            {
                typeCode = 9; // Guid
            }

            var identity = (rs.GetInt("is_identity", 0) > 0);
            // Nested defaults try datetime_precision, then numeric_precision, then
            // character_maximum_length, ending at 2000; an nvarchar(50) column has no precisions
            // and gets 50.
            var colSize = rs.GetInt("datetime_precision", rs.GetInt("numeric_precision", rs.GetInt("character_maximum_length", 2000)));
            var isKey = (rs.GetInt("IS_KEY", 0) == 1);

            // A negative length, as INFORMATION_SCHEMA reports for (max) types, and a size of
            // exactly 16 are both replaced by 4000.
            if ((colSize == 16) || (colSize < 0))
            {
                colSize = 4000;
            }
            var colIsReadonly = rs.GetBool("ISREADONLY");
            // Identity columns are always marked read-only, whatever ISREADONLY says.
            if (identity)
            {
                colIsReadonly = true;
            }

            // The -99 code is ignored by this class's override, which decides from the type name
            // alone before delegating.
            string isSearchable = IsSearchableType(-99, rs.GetString("data_type"));
            var colDescr = new Asn1Codec.ObjectHashtable();
            colDescr.Put("isSearchable", isSearchable);

            // Code 3 is what GetTypeCode returns for bit, so such columns get size 1 regardless of
            // the precision chain above.
            if (typeCode == 3)
            {
                colSize = 1;
            }
            // The full name is a bracketed four-part identifier, for example
            // "[Sales].[dbo].[Orders].[Id]".
            return new ColumnInfo(rs.GetInt("ordinal_position"),
                                         "[" + colCatalog + "].[" + colSchema + "].[" + colTable + "].[" + colName + "]",
                                         colCatalog,
                                         colSchema,
                                         colTable,
                                         null,
                                         colName,
                                         null,
                                         typeCode,
                                         colSize,
                                         Asn1Codec.SchemaInfo2.AdjustForLength(typeCode, colSize),
                                         rs.GetInt("numeric_scale"),
                                         RealDbDataAccess.GetDataTypeName(typeCode),
                                         false,
                                         true,
                                         false,
                                         Asn1Codec.StringUtil.rg(rs.GetString("is_nullable"), false),
                                         colIsReadonly,
                                         isKey,
                                         identity,
                                         null,
                                         null,
                                         colDescr);
        }

        protected internal override string GetIdentityValueSql(string identityColumn, string catalog, string schema, string table)
        {
            // Produces a one-row SELECT of the IDENT_CURRENT formula applied to the table's full
            // name as a string constant, read from that same table.
            SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
            builder.SetBuildOptions(RebuildOptions.SQL);
            builder.SetStatement(new SqlSelectStatement(builder.GetDialectProcessor()));
            builder.SetLimitOrTop(new SqlValueExpression(SqlValueType.NUMBER, "1"), null);
            var cols = new SqlCollection<SqlColumn>();
            var exp = new SqlCollection<SqlExpression>();
            var table_ = new SqlTable(catalog, schema, table);
            exp.Add(new SqlValueExpression(SqlValueType.STRING, table_.GetFullName()));
            var col = new SqlFormulaColumn("IDENT_CURRENT", identityColumn, exp);
            cols.Add(col as SqlColumn);
            builder.SetColumns(cols);
            builder.SetTable(table_);
            return builder.Build();
        }

        protected internal override string IsSearchableType(int typeCode, string typeName)
        {
            string isSearchable;
            // xml columns are never searchable; every other type is decided by the base class.
            if (Asn1Codec.StringUtil.ru("xml", typeName))
            {
                isSearchable = "false";
            }
            else
            {
                isSearchable = base.IsSearchableType(typeCode, typeName);
            }
            return isSearchable;
        }

        protected internal override object GetValueWithType(IDataReader reader, int columnIndex, int dataType)
        {

            // Code 6 is what GetTypeCode gives for datetime2, datetimeoffset and smalldatetime.
            if (dataType == 6)
            {
                var val = reader.GetValue(columnIndex);
                if (val is DateTime)
                {
                    DateTime tmpVal = Convert.ToDateTime(val);
                    // The ticks are kept and only the kind is set to Utc, so 10:00 stays 10:00
                    // with no time-zone shift; values that are not DateTime, such as DBNull, pass
                    // through unchanged.
                    return new DateTime(tmpVal.Ticks, DateTimeKind.Utc);
                }
                else
                {
                    return val;
                }

            }
            return base.GetValueWithType(reader, columnIndex, dataType);
        }

        protected internal override int GetTypeCode(string dataType)
        {

            // Only SQL Server type names the base mapping lacks are handled here; any name not
            // matched below goes to the base class.
            if (Asn1Codec.StringUtil.rP(dataType, "bit"))
            {
                return 3; // Boolean
            }
            else if (Asn1Codec.StringUtil.rP(dataType, "datetimeoffset"))
            {
                return 6; // DateTime
            }
            else if (Asn1Codec.StringUtil.rP(dataType, "datetime2"))
            {
                return 6; // DateTime
            }
            else if (Asn1Codec.StringUtil.rP(dataType, "smalldatetime"))
            {
                return 6; // DateTime
            }
            else if (Asn1Codec.StringUtil.rP(dataType, "money"))
            {
                return 7; // Decimal
            }
            else if (Asn1Codec.StringUtil.rP(dataType, "smallmoney"))
            {
                return 7; // Decimal
            }
            else if (Asn1Codec.StringUtil.rP(dataType, "varbinary"))
            {
                return 1; // Bytes
            }
            else if (Asn1Codec.StringUtil.rP(dataType, "binary"))
            {
                return 1; // Bytes
            }
            return base.GetTypeCode(dataType);
        }

        protected internal override object NormalizeValue(object value, int dbType, int options)
        {

            // FlexDate values are cloned and converted to DateTime first, so later steps and the
            // return value see a plain DateTime.
            var tmpVal = value;
            if ((value is Asn1Codec.FlexDate))
            {
                tmpVal = (((Asn1Codec.FlexDate)value).Clone()).ToDateTime();
            }

            switch (dbType)
            {
                case 5: //DATE
                case 6: //DATETIME
                case 27: //TIMESTAMP
                    // Only DATE, DATETIME and TIMESTAMP codes get the DATE_TIME_MIN/DATE_TIME_MAX
                    // range check.
                    if (value is DateTime)
                    {
                        DateTime dt = (DateTime)(value);
                        if (Asn1Codec.StringUtil.ee(dt, DATE_TIME_MAX) || Asn1Codec.StringUtil.eI(dt, DATE_TIME_MIN))
                        {
                            // With NV_REPLACE_INVALID_DATES_WITH_NULL set in options an
                            // out-of-range date becomes null; without it a RealDbException is
                            // thrown.
                            if ((options & RealDbDataAccess.NV_REPLACE_INVALID_DATES_WITH_NULL) > 0)
                            {
                                return null;
                            }
                            else
                            {
                                throw RealDbExceptions.Exception("RealDbException", "Data time [{0}] does not fall within the expected range.", new object[] { value.ToString() });
                            }
                        }
                    }
                    break;
                case 3: //BOOLEAN
                    if (tmpVal is Boolean)
                    {
                        // Booleans are sent to bit columns as 1 or 0; values of other types under
                        // this code are returned unchanged.
                        tmpVal = ((bool)(tmpVal)) ? 1 : 0;
                    }
                    break;
                default:
                    break;
            }
            return tmpVal;
        }

        public override string BuildNativeSQL(SqlStatement statement)
        {
            var sql = (string)null;

            // Only table and column renames get native T-SQL; any other statement or alter action
            // leaves sql null and falls through to the base builder.
            if (statement != null && statement is SqlAlterTableStatement)
            {
                SqlAlterTableStatement alter = ((SqlAlterTableStatement)(statement));
                if (alter.GetAlterTableAction() is EvdeFen.Sql.ReNameTableAction)
                {
                    EvdeFen.Sql.ReNameTableAction renameAction = (EvdeFen.Sql.ReNameTableAction)alter.GetAlterTableAction();
                    // The old name is the built table name and the new name is the bare table name
                    // only, because sp_rename takes the new name without schema; both are
                    // quote-escaped.
                    sql = Asn1Codec.StringUtil.FM("EXEC sp_rename '{0}', '{1}'", new string[] { QuoteConstant(BuildTableName(alter.GetTable())), QuoteConstant(renameAction.GetNameToTable().GetName()) });

                }
                else if ((statement as SqlAlterTableStatement).GetAlterTableAction() is EvdeFen.Sql.ReNameColumnAction)
                {
                    EvdeFen.Sql.ReNameColumnAction renameAction = (ReNameColumnAction)(((SqlAlterTableStatement)(statement)).GetAlterTableAction());
                    // The old column is addressed as table name plus quoted column name, and the
                    // third argument 'COLUMN' tells sp_rename that a column is renamed.
                    var tableName = BuildTableName((statement as SqlAlterTableStatement).GetTable()) + "." + rebuildOptions.QuoteIdentifierWithDot(renameAction.GetSrcColumn().GetColumnName());
                    sql = Asn1Codec.StringUtil.FM("EXEC sp_rename '{0}', '{1}', 'COLUMN'", new string[] { QuoteConstant(tableName), QuoteConstant(renameAction.GetNameToColumn().GetColumnName()) });

                }
            }

            if (((object)sql) == null)
            {
                return base.BuildNativeSQL(statement);
            }

            return sql;
        }

        public static bool ProviderEquals(string provider)
        {
            // Null never matches; otherwise the provider string is tested against "microsoft sql
            // server" and the SqlClient invariant name.
            return ((provider != null) && (Asn1Codec.StringUtil.rP(provider, "microsoft sql server") || Asn1Codec.StringUtil.rP(provider, CONST_PROVIDER)));
        }

        private string GetSchemasSql(string catalog, string schema)
        {
            // Built-in schemas and fixed database-role schemas, treated as system entries that get
            // a null TABLE_CATALOG.
            string exSchemas = " ('guest','INFORMATION_SCHEMA','sys','db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin' "
                          + " ,'db_backupoperator','db_datareader','db_datawriter','db_denydatareader','db_denydatawriter') ";
            string metaTableName = ("sys.schemas");
            string metaCoulmn = ("sys.schemas.name");
            // A named catalog prefixes both the view and the column, giving for "Sales" the table
            // [Sales].sys.schemas.
            if ((catalog != null))
            {
                metaTableName = QuoteCatalogName(catalog) + "." + metaTableName;
                metaCoulmn = QuoteCatalogName(catalog) + "." + metaCoulmn;
            }
            var sql = "select " + metaCoulmn + " 'TABLE_SCHEMA',";

            // An empty catalog gives every row a null TABLE_CATALOG and, below, restricts the
            // result to the built-in schemas.
            if ("".Equals(catalog))
            {
                sql += "null 'TABLE_CATALOG' ";
            }
            else
            {
                // For null or named catalogs, built-in schemas get a null catalog and user schemas
                // get the catalog name, or DB_NAME() for the current database.
                sql += " CASE WHEN " + metaCoulmn + "  IN " + (exSchemas) + " THEN null ELSE ";
                if (catalog != null)
                {
                    sql += "'" + QuoteConstant(catalog) + "' ";
                }
                else
                {
                    sql += " DB_NAME() ";
                }
                sql += " END 'TABLE_CATALOG' ";

            }
            sql += "   from " + (metaTableName);

            if ("".Equals(catalog))
            {
                if ((null != schema))
                {
                    // A non-null schema adds a LIKE filter, so the caller must supply an
                    // @schemaName parameter.
                    sql += " where " + metaCoulmn + " like @schemaName  and ";
                }
                else
                {
                    sql += (" where ");
                }
                sql += metaCoulmn + " in " + exSchemas;
            }
            else
            {
                if ((null != schema))
                {
                    sql += " where " + metaCoulmn + " like @schemaName  ";
                }
            }

            // Rows are sorted by catalog then schema, so the built-in schemas with a null catalog
            // come first.
            sql += " order by 2, 1";

            return sql;
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a T-SQL string literal: O'Brien
        /// becomes O''Brien; null is returned as is.
        /// </summary>
        private string QuoteConstant(string s)
        {
            if (s != null && (s).IndexOf("'") >= 0)
            {
                s = s.Replace("'", "''");
            }
            return s;
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket, so a]b becomes [a]]b]; null or
        /// empty names are returned unchanged.
        /// </summary>
        private string QuoteCatalogName(string catalog)
        {
            if (string.IsNullOrEmpty(catalog))
            {
                return catalog;
            }
            return "[" + catalog.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Cuts the name at its first semicolon, so "Proc;1" becomes "Proc"; names without one, and
        /// null or empty names, are returned unchanged.
        /// </summary>
        private string RemoveProcedureNameSuffix(string procedureName)
        {
            if (!string.IsNullOrEmpty(procedureName))
            {
                var index = procedureName.IndexOf(";");
                if (index >= 0)
                {
                    procedureName = (procedureName).Substring(0, index);
                }
            }
            return procedureName;
        }

        /// <summary>
        /// Returns a three-element array of type name, length or precision, and scale, with "" in
        /// slots a type does not use.
        /// </summary>
        internal sealed class SqlServerModifier : RealDbModifier
        {

            private const int MaxPrecision = 38;
            private const int MaxScale = 38;

            public SqlServerModifier(bool eval, bool lite) : base(eval, lite)
            {
            }

            protected override string[] ConvertColumnDefinitionTypeInfos(string type, string precision, string scale, bool isAutoIncrement)
            {

                var typeInfo = new string[] { "", "", "" };

                int typeCode = RealDbDataAccess.ConvertSQLTypeToTypeCode(type);
                // -1 is given to rW as the fallback for both values, and the branches below treat
                // -1 as not given.
                var prec = Asn1Codec.StringUtil.rW(precision, -1);
                var sc = Asn1Codec.StringUtil.rW(scale, -1);
                switch (typeCode)
                {
                    case 16:
                        // Code 16 becomes nvarchar(max) when no length is given or it exceeds 4000
                        // on a non-auto-increment column: 255 gives nvarchar(255), 5000 gives
                        // nvarchar(max), and 5000 with isAutoIncrement gives nvarchar(5000).
                        if ((prec == -1) || (!(isAutoIncrement) && ((prec) > 4000)))
                        {
                            typeInfo[0] = ("nvarchar");
                            typeInfo[1] = ("max");
                        }
                        else
                        {
                            typeInfo[0] = ("nvarchar");
                            typeInfo[1] = (prec) + "";
                        }
                        break;
                    case 11:
                        typeInfo[0] = ("int");
                        break;
                    case 8:
                        // Code 8 maps to float(53) and code 15 further down to float(24).
                        typeInfo[0] = ("float");
                        typeInfo[1] = ("53");
                        break;
                    case 6:
                        typeInfo[0] = ("datetime");
                        break;
                    case 17:
                        typeInfo[0] = ("time");
                        break;
                    case 12:
                        typeInfo[0] = ("bigint");
                        break;
                    case 5:
                        typeInfo[0] = ("date");
                        break;
                    case 7:
                        typeInfo[0] = ("decimal");
                        // Precision is held to 1..38 and scale to 0..38 and at most the precision:
                        // precision 50 with scale 40 gives (38, 38), and an absent precision with
                        // scale 5 gives (1, 1).
                        if ((prec) < 1)
                        {
                            prec = 1;
                        }
                        if ((prec) > 38)
                        {
                            prec = 38;
                        }
                        if ((sc) < 0)
                        {
                            sc = 0;
                        }
                        if ((sc) > 38)
                        {
                            sc = 38;
                        }
                        if ((sc) > (prec))
                        {
                            sc = prec;
                        }
                        typeInfo[1] = (prec) + "";
                        typeInfo[2] = (sc) + "";
                        break;
                    case 1:
                        typeInfo[0] = ("binary");
                        // The precision text is used as the binary length exactly as parsed.
                        typeInfo[1] = (prec) + "";
                        break;
                    case 3:
                        typeInfo[0] = ("bit");
                        break;
                    case 15:
                        typeInfo[0] = ("float");
                        typeInfo[1] = ("24");
                        break;
                    case 10:
                        typeInfo[0] = ("smallint");
                        break;
                    case 2:
                        typeInfo[0] = ("tinyint");
                        break;
                    default:
                        // Any code without a branch aborts DDL generation with an exception naming
                        // the original type.
                        throw RealDbExceptions.Exception("SQLServerDataAccess", "The data type {0} is not supported in DDL statement.", new object[] { type });
                }
                return typeInfo;
            }
        }
    }
}
