/*
 * Adapts the shared relational data-access layer to SQLite. A single fixed catalog "EvdeFen" is
 * reported, with a single schema named "SQLite", and no stored procedures. Table and column
 * metadata come from the ADO.NET connection's GetSchema collections and are mapped into ColumnInfo
 * objects. Writes go through a parameterised REPLACE INTO command whose parameters bind to a
 * DataTable by column alias. The nested SqliteModifier maps type codes to SQLite column types for
 * DDL.
 */
using System;
using System.Data;
using System.Data.Common;
using MelmeTro;
using EvdeFen.Sql;
using Asn1Codec;

namespace dbops {
	/// <summary>
	/// This class is used to wrap the SQLite data sources.
	/// </summary>
	///<inheritdoc/>
	public partial class SQLiteDataAccess: RealDbDataAccess
	{
		/// <summary>
		/// Provider invariant name; GetDbFactory passes it to ConnectionProvider.Create, and
		/// ProviderEquals accepts it as an alias.
		/// </summary>
		private const string System_Data_SQLite = "System.Data.SQLite";

		/// <inheritdoc/>
		public override DbOption GetDbOption() {
			// The option object is created on first call and then cached in dbOption, so later
			// calls return the same instance with multiple connections disabled.
			if (dbOption == null) {
				dbOption = new DbOption(new DbOptionBuilder());
				dbOption.AllowMultipleConnections = false;
			}
			return dbOption;
		}

        /// <inheritdoc/>
        public override string[] GetCatalogs()
        {
            CheckConnection();
            Log("Invoking getCatalogs()", VERBOSITY_INFO);
            // The catalog list always holds one entry, and GetCatalogNameFromResultSet returns the
            // same name.
            string[] arr = new string[1];
			arr[0] = "EvdeFen";
			Log("Single Catalog:" + "EvdeFen", VERBOSITY_INFO);
            return arr;
        }

        /// <inheritdoc/>
        public override SchemaInfo[] GetSchemas(string catalog)
        {
            CheckConnection();
            Log(string.Format("Invoking getSchemas({0})", catalog), VERBOSITY_INFO);
            // A null catalog counts as a match; any other name than "EvdeFen" yields an empty
            // array instead of an error.
            if (catalog != null && !catalog.Equals("EvdeFen"))
            {
                return new SchemaInfo[0];
            }
			Log(string.Format("Single Schema. Catalog:{0}, Schema:{1}", "EvdeFen", GetName()),  VERBOSITY_INFO);
            return new SchemaInfo[] { new SchemaInfo("EvdeFen", GetName(), null) };
        }

        /// <inheritdoc/>
        public override DbCommand PrepareUpsertStatement(SqlTable table, ColumnInfo[] tableSchema,
                                                         out DataTable dataTable)
        {
            RebuildOptions rebuildOptions = this.rebuildOptions;
            TextBuilder queryColumns = new TextBuilder();
            TextBuilder queryValues = new TextBuilder();
            // The first pass builds the column list and the matching placeholder list in step. A
            // comma is added before every entry except the first. With two columns the query takes
            // the shape REPLACE INTO <table> (<col1>,<col2>) VALUES (<p1>,<p2>), where pN is the
            // named-parameter form of @pN.
            for (int i = 0; i < tableSchema.Length; i++)
            {
                ColumnInfo columnInfo = tableSchema[i];
                if (queryColumns.Length > 0)
                {
                    queryColumns.Append(",");
                    queryValues.Append(",");
                }
                queryColumns.Append(rebuildOptions.QuoteIdentifierWithDot(columnInfo.GetColumnAlias()));
                queryValues.Append(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(rebuildOptions));
            }
            var tblName = BuildTableName(table);
            string query = string.Concat(new string[] { "REPLACE INTO ",
                                                        tblName, " (", queryColumns.ToString(), ") VALUES (", queryValues.ToString(), ")" });
            var rebuildOption = GetRebuildOptions();
            DbCommand dbCmd = GetDbConnection().CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.UpdatedRowSource = UpdateRowSource.None;
            dataTable = new DataTable();
            // The second pass adds one parameter per column, named from the same @pN text as its
            // placeholder, so the positions line up. SourceColumn and the DataTable column both
            // use the column alias, so rows filled into dataTable bind to the parameters by name.
            for (int i = 0; i < tableSchema.Length; i++)
            {
                ColumnInfo columnInfo = tableSchema[i];
                DbParameter param = dbCmd.CreateParameter();
                param.SourceColumn =
                    columnInfo.GetColumnAlias();
                param.ParameterName = new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(rebuildOption);
                dbCmd.Parameters.Add(param);
                dataTable.Columns.Add(new DataColumn(columnInfo.GetColumnAlias(), typeof(object)));
            }
            return dbCmd;
        }

        /// <inheritdoc/>
        protected internal override TableInfo[] GetTables(string catalog, string schema, bool isTableOnly)
        {

            CheckConnection();
            Log(string.Format("Invoking getTables({0}, {1})", catalog, schema), VERBOSITY_INFO);
            // The fourth restriction picks the table type, so isTableOnly false lists views only,
            // not tables and views together.
            SafeResultSet rs = new SafeResultSet(connection.GetSchema("Tables", new String[] { null, null, null, isTableOnly ? "TABLE" : "VIEW" }));
            TableInfo[] result = GetTableInfosFromResultSet(rs, catalog, schema, isTableOnly);

            return result;
        }

        /// <inheritdoc/>
        public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            CheckConnection();
            Log(string.Format("Invoking getColumns({0}, {1}, {2})", catalog, schema, table), VERBOSITY_INFO);
            // Only the table name restricts the query; catalog and schema are just passed through
            // to the result mapping.
            SafeResultSet rs = new SafeResultSet(connection.GetSchema("Columns", new string[3] { null, null, table }));
            ColumnInfo[] result = GetColumnInfosFromResultSet(rs, new TypedList<string>(), catalog, schema, table);
            return result;
        }

        /// <inheritdoc/>
        public override SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            CheckConnection();
            Log(string.Format("Invoking getProcedures({0}, {1})", catalog, schema), VERBOSITY_INFO);
            // No stored procedures are reported; the arguments are only logged.
            return new SpInfo[0];

        }

        /// <inheritdoc/>
        public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            CheckConnection();
            Log(string.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), VERBOSITY_INFO);
            return new SpParameterInfo[0];
        }

        /// <inheritdoc/>
        protected internal override string GetName() {
            return "SQLite";
        }
        
        /// <inheritdoc/>
        protected internal override ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps) {
            // The provider and connectionString arguments are ignored; the factory is always
            // created for System.Data.SQLite.
            return ConnectionProvider.Create(System_Data_SQLite);
        }

        /// <inheritdoc/>
        protected internal override RealDbModifier GetRealDbModifier()
        {
            return new SqliteModifier(false, false);
        }

        /// <inheritdoc/>
        protected internal override string GetCatalogNameFromResultSet(SafeResultSet rs)
        {
            return "EvdeFen";
        }

        /// <inheritdoc/>
        protected internal override string GetSchemaNameFromResultSet(SafeResultSet rs)
        {
            return GetName();
        }

        /// <inheritdoc/>
        /// <exception cref="MIRORELException"></exception>
        protected internal override string BuildConnectionString(TypedHashtable<string, string> connProps)
        {
            // "database" takes precedence and "datasource" is read only when "database" is null.
            // An empty "database" value therefore does not fall back and raises the error below.
            var db = connProps.Get2("database");

            if (db == null)
            {
                db = connProps.Get2("datasource");
            }

            if (db == null || db.Length == 0)
            {
                throw new MIRORELException("SQLite", "You must provide a value for the database to connect to.");
            }

            // The database file must be accessible before a connection string is built. For a
            // database "orders.db" the result is "Data Source=orders.db".
            var f = new FileItem(db);
            if (!f.IsAccessible())
            {
                throw new MIRORELException("SQLite", "The specified database could not be found: " + db + ".");
            }

            var connStr = new TextBuilder();
            connStr.Append("Data Source=").Append(db);
            return connStr.ToString();
        }

        /// <inheritdoc/>
        protected internal override ColumnInfo GetColumnInfo(SafeResultSet rs, TypedList<string> pKeys, string catalog,
                                                             string schema, string table)
        {
            // Catalog, schema and table fall back to the caller's values when the result set lacks
            // them.
            var catalogFromRS = rs.GetString("table_catalog", catalog);
            var schemaFromRS = rs.GetString("table_schema", schema);
            var tableFromRS = rs.GetString("table_name", table);
            var columnName = rs.GetString("column_name");
            var dbtype = GetTypeCode(rs.GetString("data_type"));
            // Precision is taken from datetime_precision, else numeric_precision, else
            // character_maximum_length, else 2000.
            var precision = rs.GetInt("datetime_precision", rs.GetInt("numeric_precision", rs.GetInt("character_maximum_length", 2000)));
            var isSearchable = IsSearchableType(-99, rs.GetString("data_type"));

            var custom_properties = new ObjectHashtable();

            custom_properties.Put("isSearchable", isSearchable);

            var numeric_scale = rs.GetInt("numeric_scale");
            // An example result is "[EvdeFen].[SQLite].[orders].[id]".
            var qualifiedName = string.Format("[{0}].[{1}].[{2}].[{3}]", catalogFromRS, (schemaFromRS), (tableFromRS),(columnName));

            // The ordinal position, nullability, read-only, primary-key and autoincrement flags
            // are read straight from the schema row.
            var columnInfo = new ColumnInfo(rs.GetInt("ordinal_position"), qualifiedName, catalogFromRS, (schemaFromRS),
                tableFromRS, null, columnName, null, dbtype, precision,
                SchemaInfo2.AdjustForLength(dbtype, precision), numeric_scale, GetDataTypeName(dbtype),
                false, true, false, rs.GetBool("isnullable"), rs.GetBool("ISREADONLY"),
                rs.GetBool("PRIMARY_KEY"), rs.GetBool("AUTOINCREMENT"), null, null, custom_properties);
            return columnInfo;
        }

        /// <inheritdoc/>
        protected internal override String GetIdentityValueSql(String identityColumn, String catalog,
                                                               String schema,
                                                               String table)
        {
            // Catalog and schema are unused. For identityColumn "id" and table "orders" this gives
            // "SELECT MAX(id) AS id FROM orders".
            return string.Format("SELECT MAX({0}) AS {1} FROM {2}", identityColumn, identityColumn, table);
        }

        /// <inheritdoc/>
        protected internal override Object NormalizeValue(Object value, int dbType, int options)
        {
            if (value == null)
                return null;

            // A FlexDate is cloned before conversion, so the caller's object is not changed. The
            // conversion runs before the type checks, so a FlexDate with dbType 17 becomes a
            // DateTime and then its string form.
            if (value is FlexDate)
                value = ((FlexDate)value).Clone().ToDateTime();

            if (dbType == 17)
                return value.ToString();

            // A bool for dbType 3 is stored as an integer: true gives 1 and false gives 0. Values
            // of other types pass through unchanged.
            if (dbType == 3
                && value is bool)
                value = (bool)value ? 1 : 0;

            return value;
        }

        /// <inheritdoc/>
        protected internal override IBulkTransfer CreateBulkTransfer()
        {
            // Bulk transfers use a ColumnComparer that shares this access object and logger, with
            // verbose output turned off.
            var bulkTransfer = new ColumnComparer(this, logger);
            bulkTransfer.SetVerbose(false);
            return bulkTransfer;
        }

        public static bool ProviderEquals(string provider)
        {
            // The comparison is case-insensitive, so "SQLITE" and "system.data.sqlite" both match.
            // Null or empty input returns false.
            return !string.IsNullOrEmpty(provider)
                && (provider.Equals("sqlite", StringComparison.OrdinalIgnoreCase)
                    || provider.Equals(System_Data_SQLite, StringComparison.OrdinalIgnoreCase));
        }

		internal sealed partial class SqliteModifier : RealDbModifier
		{
			/// <summary>
			/// Both flags are only forwarded to the RealDbModifier base constructor.
			/// </summary>
			public SqliteModifier(bool convertOnDataConversion, bool convertTypedParameters)
				: base(convertOnDataConversion, convertTypedParameters)
			{
			}

			protected override string[] ConvertColumnDefinitionTypeInfos(string typeName, string length, string scale, bool small)
			{
				// Only the first slot receives a type name; the other two stay empty strings. Type
				// codes without a case throw instead of returning.
				var values = new string[]{ "", "", "" };
				var typeCode = ConvertSQLTypeToTypeCode(typeName);
				// A missing or non-numeric length becomes -1. The length is only tested for type
				// code 16, and both outcomes of that test produce TEXT.
				var lengthInt = StringUtil.ToInt(length, -1);
				var scaleInt = StringUtil.ToInt(scale, -1);
				switch (typeCode)
				{
				case 16:
					values[0] = lengthInt == -1 || (!small && lengthInt > 255) ? "TEXT" : "TEXT";
					break;
				case 8:
					values[0] = "REAL";
					break;
				case 2:
				case 3:
				case 10:
				case 11:
					values[0] = "INT";
					break;
				case 6:
					values[0] = "DATETIME";
					break;
				case 1:
					values[0] = "BLOB";
					break;
				case 5:
					values[0] = "DATE";
					break;
				case 17:
					values[0] = "TIME";
					break;
				case 12:
					values[0] = "NUMERIC";
					break;
				case 7:
				case 15:
					values[0] = "REAL";
					break;
				default:
					throw RealDbExceptions.Exception("MySQLDataAccess", "The data type {0} is not supported in DDL statement.", typeName);
				}
				return values;
			}
		}
	}
}
