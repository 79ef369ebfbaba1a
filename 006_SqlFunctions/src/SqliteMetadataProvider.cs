/*
 * Gives the DataAccessBase3 framework its SQLite metadata, connection string and upsert command.
 * Catalog and schema are fixed: one catalog, "EvdeFen", and one schema named by GetProviderName,
 * so the catalog and schema arguments mostly serve logging and filtering. Table and column lists
 * come from the open connection's GetSchema collections. Base helpers turn them into TableInfo and
 * ColumnInfo, with CreateColumnInfo handling each column row. Each metadata method calls
 * EnsureOpen first, and procedure queries return empty arrays. The nested SqliteDdlTypeMapper
 * turns standard type codes into SQLite column types for DDL.
 */
using EvdeFen.Sql;
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Text;

namespace SqlFunctions {
	internal class SqliteMetadataProvider : DataAccessBase3 {
		public override DbOption GetDbOption() {
			DbOption result;
			// The option is built lazily on the first call and cached, so later calls return the
			// same instance with AllowMultipleConnections already false.
			if (this.dbOption == null) {
				this.dbOption = new DbOption(new DbOptionBuilder());
				this.dbOption.AllowMultipleConnections = false;
			}
			result = this.dbOption;
			return result;
		}

		public override string[] GetCatalogs() {
			this.EnsureOpen();
			this.LogMessage("Invoking getCatalogs()", InfoLogLevel);
			this.LogMessage("Single Catalog:EvdeFen", InfoLogLevel);
			return new string[]
			{
				"EvdeFen"
			};
		}

		public override SchemaInfo[] GetSchemas(string catalog) {
			this.EnsureOpen();
			this.LogMessage(Utilities.FormatWith("Invoking getSchemas({0})", new string[]
			{
				catalog
			}), InfoLogLevel);
			SchemaInfo[] result;
			// A null catalog, or "EvdeFen" in any letter case, gets the single schema, so
			// "evdefen" yields one entry and "main" yields an empty array.
			if (catalog != null && !Utilities.EqualsIgnoreCase(catalog, "EvdeFen")) {
				result = new SchemaInfo[0];
			} else {
				this.LogMessage(Utilities.FormatWith("Single Schema. Catalog:{0}, Schema:{1}", new string[]
				{
					"EvdeFen",
					this.GetProviderName()
				}), InfoLogLevel);
				result = new SchemaInfo[]
				{
					new SchemaInfo("EvdeFen", this.GetProviderName(), null)
				};
			}
			return result;
		}

		public override DbCommand PrepareUpsertCommand(SqlTable table, ColumnInfo[] columns, out DataTable dataTable) {
			// Placeholders in the SQL text are formatted with this field's options, while
			// parameter names below use a fresh CreateRebuildOptions(). Both start from the same
			// "@p" plus (1 + i) value, so they match by position.
			RebuildOptions options = this.rebuildOptions;
			StringBuilder columnList = new StringBuilder();
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo columnInfo = columns[i];
				// Both builders get a comma before every column except the first, which keeps
				// column k paired with placeholder @pk.
				if (columnList.Length > 0) {
					columnList.Append(",");
					stringBuilder.Append(",");
				}
				columnList.Append(options.QuoteIdentifierWithDot(columnInfo.GetColumnAlias()));
				stringBuilder.Append(new SqlValueExpression("@p" + (1 + i)).GetValueAsNamedParameter(options));
			}
			string str = this.BuildTableName(table);
			// For columns a and b this gives REPLACE INTO, then the table name, then the two
			// quoted columns, then VALUES with the placeholders formatted from @p1 and @p2.
			string text = "REPLACE INTO " + str + " (" + columnList.ToString() + ") VALUES (" + stringBuilder.ToString() + ")";
			RebuildOptions sqlOptions = this.CreateRebuildOptions();
			DbCommand dbCommand = this.GetDbConnection().CreateCommand();
			dbCommand.CommandText = text;
			// None means no output values or returned row are mapped back onto the source row
			// after execution.
			dbCommand.UpdatedRowSource = UpdateRowSource.None;
			// The out table gets one object-typed column per alias. Each name equals a parameter's
			// SourceColumn, so its rows bind to the parameters by column name.
			dataTable = new DataTable();
			for (int i = 0; i < columns.Length; i++) {
				ColumnInfo columnInfo = columns[i];
				DbParameter dbParameter = dbCommand.CreateParameter();
				dbParameter.SourceColumn = columnInfo.GetColumnAlias();
				dbParameter.ParameterName = new SqlValueExpression("@p" + (1 + i)).GetValueAsNamedParameter(sqlOptions);
				dbCommand.Parameters.Add(dbParameter);
				dataTable.Columns.Add(new DataColumn(columnInfo.GetColumnAlias(), typeof(object)));
			}
			return dbCommand;
		}

		protected internal override TableInfo[] GetTables(string catalog, string schema, bool isTable) {
			this.EnsureOpen();
			this.LogMessage(Utilities.FormatWith("Invoking getTables({0}, {1})", new string[]
			{
				catalog,
				schema
			}), InfoLogLevel);
			// Only the fourth restriction, the table type, is set. Catalog and schema go to
			// GetTableInfos rather than to GetSchema.
			DataRowReader reader = new DataRowReader(this.dbConnection.GetSchema("Tables", new string[]
			{
				null,
				null,
				null,
				isTable ? "TABLE" : "VIEW"
			}));
			return this.GetTableInfos(reader, catalog, schema, isTable);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			this.EnsureOpen();
			this.LogMessage(Utilities.FormatWith("Invoking getColumns({0}, {1}, {2})", new string[]
			{
				catalog,
				schema,
				table
			}), InfoLogLevel);
			// Only the table name is used as a restriction. Catalog and schema are passed on to
			// GetColumnInfos.
			DataRowReader reader = new DataRowReader(this.dbConnection.GetSchema("Columns", new string[]
			{
				null,
				null,
				table
			}));
			return this.GetColumnInfos(reader, new ExpressionList<string>(), catalog, schema, table);
		}

		public override SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
			this.EnsureOpen();
			this.LogMessage(Utilities.FormatWith("Invoking getProcedures({0}, {1})", new string[]
			{
				catalog,
				schema
			}), InfoLogLevel);
			// No procedures are reported, whatever the arguments.
			return new SpInfo[0];
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
			this.EnsureOpen();
			this.LogMessage(Utilities.FormatWith("Invoking getProcedureParameters({0}, {1}, {2})", new string[]
			{
				catalog,
				schema,
				procedure
			}), InfoLogLevel);
			return new SpParameterInfo[0];
		}

		protected internal override string GetProviderName() {
			return "SQLite";
		}

		protected internal override ProviderBase CreateSchemaFactory(string catalog, string schema, TypedHashtable<string, string> properties) {
			// The factory ignores its arguments and always uses the System.Data.SQLite provider
			// name.
			return ProviderBase.ForProviderName("System.Data.SQLite");
		}

		protected internal override DdlTypeMapper CreateQueryProcessor()
		{
			return new SqliteMetadataProvider.SqliteDdlTypeMapper(false, false);
		}

		/// <summary>
		/// Every row is reported under the fixed catalog, matching GetCatalogs.
		/// </summary>
		protected internal override string GetCatalogFromRow(DataRowReader row) {
			return "EvdeFen";
		}

		protected internal override string GetSchemaFromRow(DataRowReader row) {
			return this.GetProviderName();
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
			// "database" takes priority, and "datasource" is used only when "database" is absent.
			// A null or empty value throws.
			string text = properties.Get("database");
			if (text == null) {
				text = properties.Get("datasource");
			}
			if (text == null || text.Length <= 0) {
				throw new NamedException("SQLite", "You must provide a value for the database to connect to.");
			}
			// A path that doesn't exist is rejected before any connection string is built.
			if (!new FileHandle(text).IsPresent()) {
				throw new NamedException("SQLite", "The specified database could not be found: " + text + ".");
			}
			return new TextBuilder().TO("Data Source=").TO(text).ToString();
		}

		protected internal override ColumnInfo CreateColumnInfo(DataRowReader row, ExpressionList<string> columnNames, string catalog, string schema, string table) {
			string catalogName = row.GetStringOrDefault("table_catalog", catalog);
			string schemaName = row.GetStringOrDefault("table_schema", schema);
			string tableName = row.GetStringOrDefault("table_name", table);
			string columnName = row.GetString("column_name");
			int dataType = MapSqlTypeNameToCode(row.GetString("data_type"));
			// Precision falls back from datetime_precision to numeric_precision to
			// character_maximum_length, then to 2000. A column with only character_maximum_length
			// 50 gets 50, and one with none of the three gets 2000.
			int precision = row.GetIntOrDefault("datetime_precision", row.GetIntOrDefault("numeric_precision", row.GetIntOrDefault("character_maximum_length", 2000)));
			string searchable = this.GetSearchableFlag(-99, row.GetString("data_type"));
			ExtraInfoMap extraInfo = new ExtraInfoMap();
			extraInfo.a("isSearchable", searchable);
			// Row values override the arguments. With catalog "EvdeFen", schema "SQLite", table
			// "users" and column "id", the name is "[EvdeFen].[SQLite].[users].[id]".
			// ordinal_position and numeric_scale are read without defaults, while the four flag
			// columns default to false.
			return new ColumnInfo(row.GetInt("ordinal_position"), Utilities.FormatWith("[{0}].[{1}].[{2}].[{3}]", new string[]
			{
				catalogName,
				schemaName,
				tableName,
				columnName
			}), catalogName, schemaName, tableName, null, columnName, null, dataType, precision, SchemaHelper2.AdjustLength(dataType, precision), row.GetInt("numeric_scale"), DataAccessBase3.MapCodeToTypeName(dataType), false, true, false, row.GetBoolOrFalse("isnullable"), row.GetBoolOrFalse("ISREADONLY"), row.GetBoolOrFalse("PRIMARY_KEY"), row.GetBoolOrFalse("AUTOINCREMENT"), null, null, extraInfo);
		}

		/// <summary>
		/// The identity is read back as the column's current maximum, aliased to the column's own
		/// name. Names are inserted as given, without quoting.
		/// </summary>
		protected internal override string GetIdentitySql(string column, string catalog, string schema, string table) {
			return Utilities.FormatWith("SELECT MAX({0}) AS {1} FROM {2}", new string[]
			{
				column,
				column,
				table
			});
		}

		protected internal override object UnwrapValue(object value, int typeCode, int size) {
			// The base conversion runs first, so the checks below see its output.
			value = base.UnwrapValue(value, typeCode, size);
			object result;
			if (value == null) {
				result = null;
			} else if (typeCode == 17)
			{
				result = value.ToString();
			} else {
				if (typeCode == 3 && value is bool) {
					value = ((bool)value) ? 1 : 0;
				}
				result = value;
			}
			return result;
		}

		protected internal override BaseSyncer CreateResultNodeHandler()
		{
			// The comparer is bound back to this provider, and its cache is disabled before it is
			// returned.
			ColumnComparer comparer = new ColumnComparer(this, this.Logger);
			comparer.SetCacheEnabled(false);
			return comparer;
		}

		public static bool IsSqliteProvider(string providerName) {
			// A null or empty name is false. Otherwise the name must equal "sqlite" or
			// "System.Data.SQLite", with case ignored.
			return !Utilities.IsNullOrEmpty(providerName) && (Utilities.EqualsIgnoreCase2(providerName, "sqlite") || Utilities.EqualsIgnoreCase2(providerName, "System.Data.SQLite"));
		}

		internal sealed class SqliteDdlTypeMapper : DdlTypeMapper {
			public SqliteDdlTypeMapper(bool first, bool second) : base(first, second)
			{
			}
			protected override string[] BuildTypeDefinition(string typeName, string length, string scale, bool allowLongText) {
				// Only the first slot receives a type name. The other two stay empty strings.
				string[] array = new string[3];
				array[0] = "";
				array[1] = "";
				array[2] = "";
				int typeCode = DataAccessBase3.MapStandardSqlType(typeName);
				// Length and scale fall back to -1 when they can't be parsed.
				int size = Utilities.ParseInt(length, -1);
				int scaleValue = Utilities.ParseInt(scale, -1);
				// Several standard codes share one SQLite type. For example, codes 2, 3, 10 and 11
				// all give INT, and 7, 8 and 15 all give REAL.
				switch (typeCode) {
					case 1:
						array[0] = "BLOB";
						return array;
					case 2:
					case 3:
					case 10:
					case 11:
						array[0] = "INT";
						return array;
					case 5:
						array[0] = "DATE";
						return array;
					case 6:
						array[0] = "DATETIME";
						return array;
					case 7:
					case 8:
					case 15:
						array[0] = "REAL";
						return array;
					case 12:
						array[0] = "NUMERIC";
						return array;
					case 16:
						if (size == -1 || (!allowLongText && size > 255)) {
							array[0] = "TEXT";
						} else {
							array[0] = "TEXT";
						}
						return array;
					case 17:
						array[0] = "TIME";
						return array;
				}
				// Any code without a case ends here and throws, with the original type name in the
				// message.
				string source = "MySQLDataAccess";
				string message = "The data type {0} is not supported in DDL statement.";
				object[] args = new object[1];
				args[0] = typeName;
				throw ResourceMessages.CreateException(source, message, args);
			}
		}
	}
}
