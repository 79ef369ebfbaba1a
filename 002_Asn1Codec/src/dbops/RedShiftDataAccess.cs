/*
 * Adapts a generic metadata and data-access layer to an Npgsql-based database by overriding
 * catalog, schema, table, column, index, key and procedure lookups, plus DDL type mapping and
 * connection-string building. Connect must run first: it stores the database name, which stands as
 * the single catalog, and reads the case-folding flag and bytes-per-character ratio that later
 * lookups use. Most lookup methods fold their name arguments to lower or upper case per that flag,
 * then either query the system catalogs or delegate to the base class. GetColumns looks up the
 * identity column into the inherited userName field before converting rows, and GetColumnInfo then
 * reads that field for each column.
 */
using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.Common;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Security.Principal;
using System.Web;
using Microsoft.Win32;
using System.IO;
using MelmeTro;
using Asn1Codec;

namespace dbops
{
    // Implementation of the RealDbDataAccess object
    public partial class RedShiftDataAccess : RealDbDataAccess
    {
        // Provider name.
        private const string PROVIDER = "Npgsql";

        /// <summary>
        /// Divisor that turns byte lengths reported for string columns and parameters into
        /// character counts; stays 1 unless Connect reads a "BytesPerCharacter" value.
        /// </summary>
        private int _bytesPerChar;

        // Holds the catalog (database) name.
        private FtpSession.ScratchHolder _connectionInfo;

        /// <summary>
        /// Until Connect reads the connection properties, names are folded to lower case and each
        /// character counts as one byte.
        /// </summary>
        public RedShiftDataAccess()
		{
            _connectionInfo = new FtpSession.ScratchHolder();
            isConnectionOpen = true;
            _bytesPerChar = 1;
        }
        /// <summary>
        /// There is always exactly one catalog, the database name stored by Connect; before Connect
        /// it is whatever Payload holds on a fresh holder.
        /// </summary>
        public override string[] GetCatalogs()
        {
            CheckConnection();
            Log("Invoking getCatalogs()", VERBOSITY_INFO);

            Log("Single Catalog:" + _connectionInfo.Payload, VERBOSITY_INFO);
            return new string[] { _connectionInfo.Payload };
        }

        public override SchemaInfo[] GetSchemas(string catalog)
        {
            CheckConnection();
            // isConnectionOpen carries the "StoresLowerCaseIdentifiers" setting, so "Sales"
            // becomes "sales" when it is true and "SALES" otherwise.
            if(isConnectionOpen)
                catalog = StringUtil.NormalizeLower(catalog);
            else
                catalog = StringUtil.NormalizeUpper(catalog);

            Log(String.Format("Invoking getSchemas({0})", catalog), VERBOSITY_INFO);

            // Every namespace row is labelled with the stored database name as its catalog, with
            // single quotes doubled so the name stays one SQL string literal; the normalized
            // catalog goes to GetSchemaInfosFromResultSet, not into the SQL.
            SchemaInfo[] schemas = GetSchemaInfosFromResultSet(ExecuteSimpleQuery(
                @"select '" + (_connectionInfo.Payload ?? "").Replace("'", "''") + 
                "' as TABLE_CATALOG, nspname as TABLE_SCHEMA from pg_namespace",
                 null), catalog);         
            return schemas;
        }

        /// <summary>
        /// Only folds the name filters to the stored case before the base class does the table
        /// lookup.
        /// </summary>
        protected override internal TableInfo[] GetTables(string catalog, string schema, bool isTableOnly)
        {
            if (isConnectionOpen)
            {
                catalog = StringUtil.NormalizeLower(catalog);
                schema = StringUtil.NormalizeLower(schema);
            }
            else
            {
                catalog = StringUtil.NormalizeUpper(catalog);
                schema = StringUtil.NormalizeUpper(schema);
            }
            return base.GetTables(catalog, schema, isTableOnly);
        }

        /// <summary>
        /// Lists functions with their schema and description; the procedure argument is folded and
        /// logged but takes no part in the SQL filter, only the schema does.
        /// </summary>
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            CheckConnection();

            if (isConnectionOpen)
            {
                catalog = StringUtil.NormalizeLower(catalog);
                schema = StringUtil.NormalizeLower(schema);
            }
            else
            {
                catalog = StringUtil.NormalizeUpper(catalog);
                schema = StringUtil.NormalizeUpper(schema);
            }
            Log(String.Format("Invoking getProcedures({0}, {1})", catalog, schema), VERBOSITY_INFO);

            // The query yields NULL as the catalog; GetProcedureCatalogNameFromResultSet in this
            // class returns the stored database name for any row, and the description joins are
            // left joins so functions without a comment still appear.
            string getProceduresSql = @"SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type " +
                " FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p " +
                " LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid) " +
                " LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc') " +
                " LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog') " +
                " WHERE p.pronamespace=n.oid ";
            QueryParameterCollection parameters = new QueryParameterCollection();
            // A null or empty schema drops the filter so all schemas are listed; a non-empty one
            // is matched with LIKE, so "pub%" matches every schema starting with "pub".
            if (!String.IsNullOrEmpty(schema))
            {
                getProceduresSql += " AND n.nspname LIKE @schema ";
                parameters.Add(new QueryParameter("schema", schema));
            }
            getProceduresSql += " ORDER BY specific_schema, specific_name ";

            object resultSet = ExecuteSimpleQuery(getProceduresSql, parameters);
            return GetSpInfosFromResultSet(resultSet as SafeResultSet, catalog, schema);
        }

        /// <summary>
        /// Reads parameter rows from information_schema, joining routines to get the routine name,
        /// and turns each row into an SpParameterInfo through GetSpParameterInfo.
        /// </summary>
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            CheckConnection();

            if (isConnectionOpen){
                catalog = StringUtil.NormalizeLower(catalog);
                schema = StringUtil.NormalizeLower(schema);
                procedure = StringUtil.NormalizeLower(procedure);
            }
            else
            {
                catalog = StringUtil.NormalizeUpper(catalog);
                schema = StringUtil.NormalizeUpper(schema);
                procedure = StringUtil.NormalizeUpper(procedure);
            }
            Log(String.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), VERBOSITY_INFO);

            string sql = @"select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog,
				information_schema.PARAMETERS.specific_schema as specific_schema,
				information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name,
				information_schema.PARAMETERS.data_type as data_type, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS
				LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name
                Where information_schema.PARAMETERS.specific_catalog = @catalog";
            QueryParameterCollection parameters = new QueryParameterCollection();
            // The catalog filter is bound to the stored database name, not to the catalog
            // argument, so parameters of other databases never match.
            parameters.Add(new QueryParameter("catalog", _connectionInfo.Payload));
            if (!String.IsNullOrEmpty(schema))
            {
                sql += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
                parameters.Add(new QueryParameter("schema", schema));
            }
            // Schema and procedure filters are added only when non-empty and use LIKE, so wildcard
            // patterns in either argument widen the match.
            if (!String.IsNullOrEmpty(procedure))
            {
                sql += " AND information_schema.routines.routine_name LIKE @procedure ";
                parameters.Add(new QueryParameter("procedure", procedure));
            }

            object resultSet     = ExecuteSimpleQuery(sql, parameters);
            return GetSpParameterInfosFromResultSet(resultSet as SafeResultSet, catalog, schema, procedure);
        }

        /// <summary>
        /// Retrieves database columns from the datasource using the given criteria. Override to handle custom naming conventions.
        /// </summary>
        /// <key>b6d0f61aa3ac4828b271d3dea0ced969</key>
        /// <param name="catalog">The catalog to use as a filter.  The catalog matches the catalog names returned from getCatalogs().</param>
        /// <param name="schema">The schema to use as a filter. The schema matches the schema names returned from 
        /// getSchemas().</param>
        /// <param name="table">The table to use as a filter. The table matches the table names that are returned from
        /// getTables().</param>
        /// <returns>ColumnInfo[] for every column that matches the criteria, and empty array if none are found.</returns>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            // Names are folded to the stored case before any query, so the key, identity and
            // column lookups all search with the same spelling.
            CheckConnection();
            if (isConnectionOpen){
                catalog = StringUtil.NormalizeLower(catalog);
                schema = StringUtil.NormalizeLower(schema);
                table = StringUtil.NormalizeLower(table);
            }
            else
            {
                catalog = StringUtil.NormalizeUpper(catalog);
                schema = StringUtil.NormalizeUpper(schema);
                table = StringUtil.NormalizeUpper(table);
            }
            Log(String.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), VERBOSITY_INFO);

            // Primary keys and the identity column must be known before conversion: GetColumnInfo
            // compares each column name against userName, which is set on the next line.
            TypedList<string> primaryKeys = GetPrimaryKeys(catalog, schema, table);
            userName = GetIdentityColumnName(table);
            // The restriction array follows the ADO.NET "Columns" schema order of catalog, schema,
            // table.
            SafeResultSet columns = new SafeResultSet(connection.GetSchema("Columns", new string[] { catalog, schema, table }));
            return GetColumnInfosFromResultSet(columns, primaryKeys, catalog, schema, table);
        }


        /// <summary>
        /// Retrieves the database indexes from the datasource using the given criteria.
        /// </summary>
        /// <param name="catalog">The catalog to use as a filter.  The catalog matches the catalog names returned from getCatalogs</param>
        /// <param name="schema">The schema to use as a filter.  The schema matches the schema names returned from
        /// getSchemas</param>
        /// <param name="table">The table to use as a filter.  The table matches the table names returned from the
        /// getTables method.</param>
        /// <returns>An array of matching index info objects for every index that is matched with the criteria</returns>  
        public override IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            // Only folds the name filters to the stored case before the base class does the index
            // lookup.
            if (isConnectionOpen)
            {
                catalog = StringUtil.NormalizeLower(catalog);
                schema = StringUtil.NormalizeLower(schema);
                table = StringUtil.NormalizeLower(table);
            }
            else
            {
                catalog = StringUtil.NormalizeUpper(catalog);
                schema = StringUtil.NormalizeUpper(schema);
                table = StringUtil.NormalizeUpper(table);
            }
            return base.GetIndexes(catalog, schema, table);
        }

        /// <summary>
        /// Returns primary-key column names in key order; an empty list comes back when nothing
        /// matches.
        /// </summary>
        public override TypedList<string> GetPrimaryKeys(string catalog, string schema, string table)
        {
            Log(String.Format("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, table), VERBOSITY_INFO);
            TypedList<string> primaryKeys = new TypedList<string>();

            // A null or empty table returns the empty list before the connection is checked or any
            // query runs.
            if (String.IsNullOrEmpty(table))
                return primaryKeys;

            CheckConnection();
            // _pg_expandarray spreads each index's key array into one row per column, with x as
            // the column number joined to pg_attribute and n as its position, so ordering by
            // key_seq gives the key's column order; only primary indexes are kept.
            string getPrimaryKeysSql = @"SELECT n.nspname AS TABLE_SCHEM,   ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME,   (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME FROM pg_catalog.pg_class ct   JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid)   JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid)   JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary,              information_schema._pg_expandarray(i.indkey) AS keys         FROM pg_catalog.pg_index i) i     ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid)   JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) WHERE true " + 
                " AND (n.nspname=@schema or @schema is null) " +
                " AND ct.relname = @table "+
                @" AND i.indisprimary " + 
                @" ORDER BY table_name, pk_name, key_seq";

            object primaryKeysResultSet = null;

            QueryParameterCollection parameters = new QueryParameterCollection();
            // A null schema satisfies "@schema is null", so the table name is matched in every
            // schema.
            parameters.Add(new QueryParameter("schema", schema));
            parameters.Add(new QueryParameter("table", table));
            try
            {
                
                primaryKeysResultSet = ExecuteSimpleQuery(getPrimaryKeysSql, parameters);
                primaryKeys = GetPrimaryKeysFromResultSet((SafeResultSet)primaryKeysResultSet, catalog, schema, table);
            }
            catch (Exception e)
            {
                throw new MIRORELException("GetPrimaryKeysMetaData", MimeCodecException.GetExceptionText(e));
            }
            finally
            {
                // The result set is closed in the finally block whether the read succeeded or
                // threw; any failure surfaces as a wrapped exception.
                if (primaryKeysResultSet is SafeResultSet)
                {
                    ((SafeResultSet)primaryKeysResultSet).Close();
                }
            }
            return primaryKeys;

        }

        protected internal override string GetName()
        {
            return "PostGreSQL";
        }

        /// <summary>
        /// The provider, connection string and properties are ignored; the factory is always
        /// created for the Npgsql provider name.
        /// </summary>
        protected internal override ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps)
        {
            return ConnectionProvider.Create(PROVIDER);
        }

        /// <summary>
        /// Creates a shared connection, for later use.
        /// </summary>
        public override void Connect()
        {
            // The base connection must exist first, because the database name and connection
            // properties are read from it below.
            base.Connect();

            // An empty database name stops the connection here, since catalog lookups, schema rows
            // and the procedure-parameter filter all report or bind this name.
            _connectionInfo.Payload = connection.Database;
            if (string.IsNullOrEmpty(_connectionInfo.Payload))
            {
                throw Exception("The database name is empty.");
            }
            // Missing or unparseable properties fall back to lower-case identifiers and one byte
            // per character.
            isConnectionOpen = StringUtil.ParseBool(GetConnectionProperty("StoresLowerCaseIdentifiers"), true);
            _bytesPerChar = StringUtil.ParseInt(GetConnectionProperty("BytesPerCharacter"), 1);
        }

        /// <summary>
        /// Returns an instance of the RealDbModifier class.
        /// </summary>
        /// <key>782a28aa12304eb599b9fcd82f8f9462</key>
        /// <returns>An instance of the RealDbModifier class.</returns>
        protected internal override RealDbModifier GetRealDbModifier()
        {
            // Both constructor flags are passed as true, matching the multiSchema and multiCatalog
            // parameters of the modifier.
            return new RedshiftDdlModifier(true, true);
        }

        /// <summary>
        /// Maps internal type codes to DDL column types, clamping decimal precision and scale to
        /// the limits declared below.
        /// </summary>
        internal sealed class RedshiftDdlModifier : RealDbModifier
        {
            // Maximum precision of a decimal column.
            private const int MaxPrecision = 31;

            // Maximum scale of a decimal column.
            private const int MaxScale = 31;

            public RedshiftDdlModifier(bool multiSchema, bool multiCatalog):base(multiSchema, multiCatalog)
            {
            }

            /// <summary>
            /// Returns three parts to be joined as type name, first suffix and second suffix;
            /// unused parts stay empty strings, so "varchar" with precision 100 yields "varchar",
            /// "(100)", "".
            /// </summary>
            protected override string[] ConvertColumnDefinitionTypeInfos(string sqlType, string precision, string scale, bool textAsVarChar)
            {
                string[] resultSqlTypeProperties = new string[] { "", "", "" };

                int sqlTypeCode = ConvertSQLTypeToTypeCode(sqlType);
                // An unparseable or missing precision or scale becomes -1, which the string and
                // decimal cases treat as absent.
                int precisionAsInt = StringUtil.ParseInt(precision, -1);
                int scaleAsInt = StringUtil.ParseInt(scale, -1);
                switch (sqlTypeCode)
                {
                    case 16: // String = varchar
                        // No precision gives text; so does a precision above 4000 when
                        // textAsVarChar is false, so 5000 gives text, but gives varchar (5000)
                        // when it is true.
                        if (precisionAsInt == -1 || (!textAsVarChar && precisionAsInt > 4000))
                        {
                            resultSqlTypeProperties[0] = "text";
                        }
                        else
                        {
                            resultSqlTypeProperties[0] = "varchar";
                            resultSqlTypeProperties[1] = "(" + precisionAsInt.ToString() + ")";
                        }
                        break;
                    case 11: // Integer = integer
                        resultSqlTypeProperties[0] = "integer";
                        break;
                    case 8: // Double = double
                        resultSqlTypeProperties[0] = "float";
                        break;
                    case 6: // DateTime = timestamp
                        resultSqlTypeProperties[0] = "timestamp";
                        break;
                    case 17: // Time = time
                        resultSqlTypeProperties[0] = "time";
                        break;
                    case 12: // Long = bigint
                        resultSqlTypeProperties[0] = "bigint";
                        break;
                    case 5: // Date = date
                        resultSqlTypeProperties[0] = "date";
                        break;
                    case 7: // BigDecimal = Decimal
                        resultSqlTypeProperties[0] = "decimal";
                        // decimal ( P, S ) The maximum precision is 31 and the maximum scale is 31.
                        if (precisionAsInt < 1)
                            precisionAsInt = 1;
                        if (precisionAsInt > MaxPrecision)
                            precisionAsInt = MaxPrecision;
                        if (scaleAsInt < 0)
                            scaleAsInt = 0;
                        if (scaleAsInt > MaxScale)
                            scaleAsInt = MaxScale;
                        // Clamping runs in order: precision 40 and scale 50 become 31 and 31;
                        // precision 5 and scale 8 become 5 and 5; absent values become precision 1
                        // and scale 0.
                        if (scaleAsInt > precisionAsInt)
                            scaleAsInt = precisionAsInt;

                        // The opening parenthesis and comma go in the second part and the scale
                        // with the closing parenthesis in the third, so precision 10 and scale 2
                        // give "(10," and "2)".
                        resultSqlTypeProperties[1] = "(" + precisionAsInt.ToString() + ",";
                        resultSqlTypeProperties[2] = scaleAsInt.ToString() + ")";
                        break;
                    case 1: // Array = ByteArray
                        resultSqlTypeProperties[0] = "bytea";
                        break;
                    case 3: // Boolean = Boolean
                        resultSqlTypeProperties[0] = "boolean";
                        break;
                    case 15: // Float = Float
                        // The second part here is "24" with no parentheses, unlike the varchar and
                        // decimal cases.
                        resultSqlTypeProperties[0] = "float";
                        resultSqlTypeProperties[1] = "24";
                        break;
                    // Code 10 is what GetTypeCode returns for "int2", so such columns map back to
                    // smallint.
                    case 10:
                        resultSqlTypeProperties[0] = "smallint";
                        break;
                    case 2:
                        resultSqlTypeProperties[0] = "smallint";
                        break;
                    // Any code without a case is rejected with the original SQL type name in the
                    // message.
                    default:
                        throw RealDbExceptions.Exception(
                                "RedShiftDataAccess",
                                "The data type {0} is not supported in DDL statement.", sqlType);
                }
                return resultSqlTypeProperties;
            }
        }

        /// <summary>
        /// Rows carry no usable catalog, so every row reports the stored database name.
        /// </summary>
        protected internal override string GetCatalogNameFromResultSet(SafeResultSet rs)
        {
            return _connectionInfo.Payload;
        }
        protected internal override string GetProcedureCatalogNameFromResultSet(SafeResultSet rs)
        {
            return _connectionInfo.Payload;
        }

        /// <summary>
        /// DbCommand.CommandTimeout is in seconds, so the value is applied unchanged.
        /// </summary>
        protected internal override void ApplyStatementTimeout(DbCommand statement, int timeout)
        {
            statement.CommandTimeout = timeout;
        }

        /// <summary>
        /// Builds the connection string to be used to Connect().
        /// </summary>
        /// <key>e8e974131e4b40aa9f6e15c1bc719259</key>
        /// <param name="connProps">The connection properties.</param>
        /// <returns>The connection string to be used to Connect().</returns>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> connProps)
        {
            // Host and port are required and throw when missing or empty; database, user and
            // password are appended only when non-empty, so host "dbhost", port "1234" and
            // database "sales" give "Host=dbhost;Port=1234;Database=sales;".
            TextBuilder retVal = new TextBuilder();

            // Get the server (required).
            object tempVal = connProps.Get2("host");
            // A value that is not a string counts the same as a missing one, since the as-cast
            // yields null.
            if (tempVal as string == null || (tempVal as string).Length <= 0)
                throw new MIRORELException("PostgreSQL", "You must provide a server to connect.");

            retVal.Append("Host=").Append(tempVal as string).Append(";");

            tempVal = connProps.Get2("port");
            if (tempVal as string == null || (tempVal as string).Length <= 0)
                throw new MIRORELException("PostgreSQL", "To connect please provide a value for port.");
            retVal.Append("Port=").Append(tempVal as string).Append(";");

            tempVal = connProps.Get2("database");
            if (tempVal as string != null && (tempVal as string).Length > 0)
            {
                retVal.Append("Database=").Append(tempVal as string).Append(";");

            }
            tempVal = connProps.Get2("userid");
            if (tempVal as string != null && (tempVal as string).Length > 0)
            {
                // The "userid" property is written under the "UserName" key of the connection
                // string.
                retVal.Append("UserName=").Append(tempVal as string).Append(";");

            }

            object passwordVal = connProps.Get2("password");
            if (passwordVal as string != null && (passwordVal as string).Length > 0)
                retVal.Append("Password=").Append(passwordVal as string).Append(";");

            return retVal.ToString();
        }

        protected internal override ColumnInfo GetColumnInfo(SafeResultSet rs, TypedList<string> primaryKeys, string catalog, string schema, string table)
        {
            // Starts from the base conversion and rebuilds the object only when the column is the
            // identity column, a numeric column, or has string code 16; other columns are returned
            // as the base built them.
            var ci = base.GetColumnInfo(rs, primaryKeys, catalog, schema, table);
            bool isNumeric = StringUtil.AreEqual(rs.GetString("data_type"), "numeric");
            bool isIdentity = StringUtil.AreEqual(ci.GetColumnName(), userName);
            if (isIdentity || isNumeric || ci.GetDataType() == 16)
            {
                var ds = ci.GetColumnSize();
                // String sizes are byte counts, so with four bytes per character a size of 256
                // becomes 64 characters.
                if (ci.GetDataType() == 16)
                    ds = ds / _bytesPerChar;
                // Numeric columns are reported as decimal with code 7, which the DDL mapping turns
                // back into decimal.
                string dataTypeName = isNumeric ? "decimal" : ci.GetDataTypeName();
                int dataType = isNumeric ? 7 : ci.GetDataType();
                return new ColumnInfo(ci.GetOrdinal(), ci.GetId(), ci.GetCatalogName(), ci.GetSchemaName(), ci.GetTableName(),
                    ci.GetTableAlias(), ci.GetColumnName(), ci.GetColumnAlias(),
                    dataType, ds, ci.GetPrecision(), ci.GetScale(), dataTypeName, ci.GetIsDbGenerated(), ci.GetIsOwnedByDB(), ci.GetIsHidden(), ci.GetIsNullable(), ci.GetIsReadonly(), ci.GetIsKey(), isIdentity,
                    ci.GetDescription(), ci.GetReference(), ci.GetExtraInfo());
            }
            return ci;
            
        }

        /// <summary>
        /// Convert a particular object to SP Parameter Info object.
        /// </summary>
        /// <param name="rs">Returned from get metadata.</param>
        /// <param name="catalog">The catalog name for the sp.</param>
        /// <param name="schema">The schema name for the sp.</param>
        /// <param name="procedure">The procedure name for the sp.</param>
        /// <returns>SP Parameter Info containing result set's info.</returns>
        protected internal override SpParameterInfo GetSpParameterInfo(SafeResultSet rs, string catalog, string schema, string procedure)
        {
            // The routine name is read from specific_name and used as the third part of the
            // parameter's bracketed identifier.
            string spCatalog = rs.GetString("specific_name");
            string tempSchema = rs.GetString("specific_schema", schema);
            string spName = rs.GetString("parameter_name");
            int dataType = GetTypeCode(rs.GetString("data_type"));
            // Each nested GetInt supplies the default for the outer call, so the size comes from
            // datetime_precision, then numeric_precision, then character_maximum_length, ending at
            // 2000.
            int size = (rs.GetInt("datetime_precision", rs.GetInt("numeric_precision", rs.GetInt("character_maximum_length", 2000))));
            // Boolean parameters (code 3) always get size 1; string parameters (code 16) get their
            // byte size divided by bytes per character, so 400 with 4 bytes per character gives
            // 100.
            if (dataType == 3)
            {
                size = 1;
            }
            else if (dataType == 16)
            {
                size = size / _bytesPerChar;
            }
            int direction = GetParameterTypeByName(rs.GetString("parameter_mode"));
            int tempOrdinal = rs.GetInt("ordinal_position");


            // The identifier takes the form [catalog].[schema].[routine].[@parameter], for example
            // [sales].[public].[f].[@x].
            SpParameterInfo tempInfo = new SpParameterInfo(tempOrdinal, string.Format("[{0}].[{1}].[{2}].[@{3}]", catalog, tempSchema, spCatalog, spName),
                catalog, tempSchema, spCatalog, spName, direction, dataType, size, SchemaInfo2.AdjustForLength(dataType, size), rs.GetInt("numeric_scale"), false, GetDataTypeName(dataType), null, null);
            return tempInfo;
        }

        private string GetIdentityColumnName(string table)
        {
            // Only the first column whose default is an identity expression is used; a table
            // with no such column gives null. The query filters by table name only, not by schema.
            string identColumnSql = "SELECT column_name, column_default FROM information_schema.columns WHERE table_name = @table AND column_default LIKE '\"identity\"%'";
            QueryParameterCollection parameters = new QueryParameterCollection();
            // A null table is bound as an empty string instead of a null parameter.
            parameters.Add(new QueryParameter("table", table ?? ""));
            object resultSet = null;
            try
            {
                resultSet = ExecuteSimpleQuery(identColumnSql, parameters);
                // Only the first matching row is read; later identity columns are ignored.
                if ((resultSet as SafeResultSet).Next())
                    return ((SafeResultSet)resultSet).GetString("column_name");
            }
            catch (Exception e)
            {
                throw new MIRORELException("GetIdentityColumn", MimeCodecException.GetExceptionText(e));

            }
            finally
            {
                // The result set is closed whether a name was returned, none was found or the
                // query threw.
                if (resultSet as SafeResultSet != null)
                {
                    ((SafeResultSet)resultSet).Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Date values of the FlexDate type are cloned and converted to DateTime before use; every
        /// other value passes through unchanged.
        /// </summary>
        protected internal override object NormalizeValue(object value, int dbType, int options)
        {
            if (value is FlexDate) 
                value = ((FlexDate)value).Clone().ToDateTime();
            
            return value;
        }

        protected internal override object GetValueWithType(IDataReader reader, int columnIndex, int dataType)
        {
            object obj;
            // For code 6 the DateTime keeps its ticks and only its Kind becomes Utc, so 10:00
            // unspecified becomes 10:00 UTC with no shift; non-DateTime values such as DBNull are
            // returned as read.
            if (dataType == 6)
            {
                obj = reader.GetValue(columnIndex);
                if (obj is DateTime)
                {
                    DateTime dt = (DateTime)obj;
                    return new DateTime(dt.Ticks, DateTimeKind.Utc);
                }
                else
                {
                    return obj;
                }
            }
            return base.GetValueWithType(reader, columnIndex, dataType);
        }

        /// <summary>
        /// Builds an unqualified max query with the column doubling as its alias, so column "id"
        /// and table "orders" give "SELECT MAX(id) AS id FROM orders"; catalog and schema are not
        /// used.
        /// </summary>
        protected internal override string GetIdentityValueSql(string identityColumn, string catalog, string schema, string table)
        {
            string sqlMaxIdentity = "SELECT MAX({0}) AS {1} FROM {2}";
            return string.Format(sqlMaxIdentity, identityColumn, identityColumn, table);
        }


        /// <summary>
        /// Determines if the given provider name matches this driver.
        /// </summary>
        /// <key>254199279ec04760b7b12adf9b137053</key>
        /// <param name="provider">The provider name to test.</param>
        /// <returns>True if this driver can work with provider. False otherwise.</returns>
        public static bool ProviderEquals(String provider)
        {
            // Null or empty names never match; otherwise "redshift" or the Npgsql provider name
            // match in any letter case.
            if (String.IsNullOrEmpty(provider))
            {
                return false;
            }

            return StringUtil.EqualsIgnoreCase(provider, "redshift") || StringUtil.EqualsIgnoreCase(provider, PROVIDER);
        }


        /// <summary>
        /// Maps "int2", "int4" and "int8" in any case to codes 10, 11 and 12, which the DDL mapping
        /// turns into smallint, integer and bigint; all other names go to the base mapping.
        /// </summary>
        protected internal override int GetTypeCode(string dataType)
        {
            // return types that differ for our purposes
            if (StringUtil.EqualsIgnoreCase(dataType, "int2"))
            {
                return 10;
            }
            else if (StringUtil.EqualsIgnoreCase(dataType, "int4"))
            {
                return 11;
            }
            else if (StringUtil.EqualsIgnoreCase(dataType, "int8"))
            {
                return 12;
            }
            return base.GetTypeCode(dataType);
        }
    }

}
