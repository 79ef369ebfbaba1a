/*
 * Adapts the generic data access layer to IBM DB2. It maps portable type codes to DB2 DDL types,
 * builds DB2 connection strings, reads catalog metadata through the ADO.NET connection's GetSchema
 * collections, and emits DB2-specific SQL for renames, merges, temporary tables and identity
 * retrieval. Connect stores the connection's database name as the only catalog, and GetCatalogs
 * and GetSchemas then rely on it. GetColumns first queries SYSCAT.COLUMNS for the table's identity
 * column and keeps it in a field that CreateColumnInfo checks, then combines the column rows with
 * the primary key names from CreateNameSet. MergeTables reads the target's columns and keys that
 * way before BuildMergeSql composes a single MERGE statement.
 */
using System;
using System.Data.Common;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	// -----------------------------------------------------------------------
	// Database schema implementation for IBM DB2.
	// -----------------------------------------------------------------------
	internal class Db2SchemaProvider : DataAccessBase3 {
		/// <summary>
		/// Name of the identity column found by the most recent GetColumns call, or null when none
		/// was found. CreateColumnInfo compares each column against it, so the value only matches
		/// the table passed to that last GetColumns call.
		/// </summary>
		private string identityColumn;
		/// <summary>
		/// Set by Connect from the connection's Database property and reported as the single
		/// catalog; it stays null until Connect has run.
		/// </summary>
		private string catalogName;

		/// <summary>
		/// Translates a type name, length and scale into DB2 DDL parts for the base DdlTypeMapper.
		/// </summary>
		internal sealed class Db2TypeMapper : DdlTypeMapper {
			public Db2TypeMapper(bool firstOption, bool secondOption) : base(firstOption, secondOption) {
			}
			/// <summary>
			/// The returned array always has three slots: DB2 type name, length and scale, with an
			/// empty string for a part the type does not take. An unknown type code throws instead
			/// of returning.
			/// </summary>
			protected override string[] BuildTypeDefinition(string typeName, string length, string scale, bool allowLongVarchar) {
				string [] result = new string[] { "", "", "" };

				int typeCode = DataAccessBase3.MapStandardSqlType(typeName);
				// Length and scale fall back to -1 when they are not given, and the cases below
				// test for -1 as "no size".
				int size = Utilities.ParseInt(length, -1);
				int scaleValue = Utilities.ParseInt(scale, -1);
				string[] definition;

				switch(typeCode) {
					case 16:
						// With no length, or with a length over 255 while allowLongVarchar is
						// false, the type becomes CLOB with no length. For example, length "100"
						// gives VARCHAR and "100", while length "1000" with allowLongVarchar false
						// gives CLOB.
						if (size == -1 || (!allowLongVarchar && size > 255)) {
							result[0] = "CLOB";
						}
						else {
							result[0] = "VARCHAR";
							result[1] = "" + size;
						}
						break;
					case 11:
						result[0] = "INT";
						break;
					case 8:
						result[0] = "DOUBLE";
						break;
					case 6:
						result[0] = "TIMESTAMP";
						break;
					case 17:
						result[0] = "TIME";
						break;
					case 12:
						result[0] = "BIGINT";
						break;
					case 5:
						result[0] = "DATE";
						break;
					case 7:
						result[0] = "DECIMAL";
						// Clamps precision to 1..31 and scale to 0..31, and never lets scale
						// exceed precision. Size "5" with scale "8" becomes DECIMAL(5,5); no size
						// and no scale becomes DECIMAL(1,0).
						if (size < 1) size = 1;
						if (size > 31) size = 31;
						if (scaleValue < 0) scaleValue = 0;
						if (scaleValue > 31) scaleValue = 31;
						if (scaleValue > size) scaleValue = size;
						result[1] = "" + size;
						result[2] = "" + scaleValue;
						break;
					case 1:
						result[0] = "BLOB";
						break;
					case 3:
						result[0] = "SMALLINT";
						break;
					case 15:
						result[0] = "FLOAT";
						break;
					case 10:
						result[0] = "SMALLINT";
						break;
					case 2:
						result[0] = "SMALLINT";
						break;
					default:
						// Any code without a case, including whatever MapStandardSqlType returns
						// for an unrecognised name, ends here with a localized exception naming
						// the original type name.
						throw ResourceMessages.CreateException("DB2DataAccess", "The data type {0} is not supported in DDL statement.", new object[] { typeName });
				}
				definition = result;
				return definition;
			}
		}
		/// <summary>
		/// Every DDL type mapping for this provider goes through a Db2TypeMapper built with both
		/// base options set to true.
		/// </summary>
		protected internal override DdlTypeMapper CreateQueryProcessor() {
			return new Db2TypeMapper(true, true);
		}
		#region Connection handling

		// ---------------------------------------------------------------
		// Connect and remember the connection's database as the catalog.
		// ---------------------------------------------------------------
		public override void Connect() {
			Db2SchemaProvider provider = this;
			// The base connect runs first because the catalog name is read from dbConnection
			// afterwards.
			base.Connect();
			provider.catalogName = dbConnection.Database;
		}
		#endregion

		#region Catalog, Schema, Table, and Procedure Info

		// ---------------------------------------------------------------
		// Return single catalog name, based off the connections default.
		// ---------------------------------------------------------------
		public override string[] GetCatalogs() {
			Db2SchemaProvider provider = this;
			EnsureOpen();
			provider.LogMessage("Invoking getCatalogs()", InfoLogLevel);
			provider.LogMessage("Single Catalog:" + provider.catalogName, InfoLogLevel);
			// The result always has exactly one element, the catalog recorded at Connect, so it
			// holds null if Connect has not run.
			return new string[]{provider.catalogName};
		}

		// ---------------------------------------------------------------
		// Return all schemas available through current connection.
		// ---------------------------------------------------------------
		public override SchemaInfo[] GetSchemas(string catalog) {
			Db2SchemaProvider provider = this;
			EnsureOpen();
			provider.LogMessage(Utilities.FormatWith("Invoking getSchemas({0})", new string[]{catalog}), InfoLogLevel);
			// A null catalog matches the connected one. Any other name that differs, ignoring
			// case, yields an empty array without querying the server.
			if (catalog != null && !Utilities.EqualsIgnoreCase(catalog, provider.catalogName)) {
				return new SchemaInfo[0];
			}

			DataTable schemaTable = provider.dbConnection.GetSchema("Schemas");
			SchemaInfo[] schemaInfoArray = new EvdeFen.Sql.SchemaInfo[schemaTable.Rows.Count];

			for (int index = 0; index < schemaTable.Rows.Count; index++) {
				DataRow dataRow = schemaTable.Rows[index];

				// Every schema is tagged with the connection's catalog, whatever catalog was
				// passed; only the TABLE_SCHEMA column of each row is used.
				schemaInfoArray[index] = new SchemaInfo(provider.catalogName, dataRow["TABLE_SCHEMA"] as string, null);
				provider.LogMessage(Utilities.FormatWith("SchemaInfo Catalog:{0}, Schema:{1}", new string[]{schemaInfoArray[index].GetCatalogName(), schemaInfoArray[index].GetSchemaName()}), InfoLogLevel);
			}

			provider.LogMessage("Success getSchemas. SchemaCount:" + schemaInfoArray.Length, InfoLogLevel);
			return schemaInfoArray;
		}

		// ---------------------------------------------------------------
		// Returns all primary key columns for the given table.
		// ---------------------------------------------------------------
		public override ExpressionList<string> CreateNameSet(string catalog, string schema, string table) {
			// The table restriction passes through QuoteName, so mixed-case names are sent in
			// double quotes while upper-case names go as given.
			DataRowReader db2SchemaReader = new DataRowReader(this.dbConnection.GetSchema("PrimaryKeys", new string[3]{catalog, schema, this.QuoteName(table)}));
			return this.GetPrimaryKeyNames(db2SchemaReader, catalog, schema, table);
		}

		// ---------------------------------------------------------------
		// Returned matching table information for the given parameters.
		// ---------------------------------------------------------------
		protected internal override TableInfo[] GetTables(string catalog, string schema, bool tables) {
			// The fourth restriction selects base tables when tables is true and views otherwise,
			// so one call never returns both.
			DataRowReader db2SchemaReader = new DataRowReader(this.dbConnection.GetSchema("Tables", new string[4]{catalog, schema, null, tables ? "TABLE" : "VIEW"}));
			return this.GetTableInfos(db2SchemaReader, catalog, schema, tables);
		}

		// ---------------------------------------------------------------
		// Return column information for the given parameters.
		// ---------------------------------------------------------------
		public override ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			Db2SchemaProvider provider = this;
			EnsureOpen();
			provider.LogMessage(Utilities.FormatWith("Invoking getColumns({0}, {1}, {2})", new string[]{catalog, schema, table}), InfoLogLevel);
			// The identity lookup must happen before the column rows are turned into ColumnInfo
			// objects, because CreateColumnInfo reads identityColumn to flag that column.
			provider.identityColumn = provider.GetIdentityColumn(schema, table);
			ExpressionList<string> keyNames;
			DataRowReader db2SchemaReader = new DataRowReader(provider.dbConnection.GetSchema("Columns", new string[3]{catalog, schema, provider.QuoteName(table)}));
			// Primary key names are fetched with a separate GetSchema call and passed along so
			// each column's key flag can be set by name.
			keyNames = provider.CreateNameSet(catalog, schema, table);
			return provider.GetColumnInfos(db2SchemaReader, keyNames, catalog, schema, table);
		}

		// ---------------------------------------------------------------
		// Return sql alter table command.
		// ---------------------------------------------------------------
		public override string BuildStatementText(SqlStatement statement) {
			SqlAlterTableStatement sqlAlterTableStatement;
			// Only ALTER TABLE statements whose action is a table rename get DB2 syntax here;
			// every other statement, including null, is rendered by the base class.
			if (statement != null && statement is SqlAlterTableStatement) {
				sqlAlterTableStatement = (SqlAlterTableStatement) statement;
				if (sqlAlterTableStatement.GetAlterTableAction() is ReNameTableAction) {
					ReNameTableAction reNameTableAction = (ReNameTableAction) sqlAlterTableStatement.GetAlterTableAction();
					// Both names are built with BuildTableName, giving for example RENAME TABLE
					// S.OLD TO S.NEW.
					return Utilities.FormatWith("RENAME TABLE {0} TO {1}", new string[]{this.BuildTableName(sqlAlterTableStatement.GetTable()), this.BuildTableName(reNameTableAction.GetNameToTable())});
				}
			}
			return base.BuildStatementText(statement);
		}

		// ---------------------------------------------------------------
		// Merge together table on key information.
		// ---------------------------------------------------------------
		public override void MergeTables(SqlTable source, SqlTable target) {
			// When IsServerVersionNewer returns false, the merge is refused with an exception
			// naming the provider, and nothing is executed.
			if (!this.IsServerVersionNewer()) {
				throw new MetaQueryException(ResourceMessages.Format("The merge operation is not supported in {0} data base.", new object[1]{GetProviderName()}));
			}

			// Column order and key flags come from the target table. Calling GetColumns also
			// replaces identityColumn with the target's identity column.
			ColumnInfo[] columnInfo = GetColumns(target.GetCatalog(), target.GetSchema(), target.GetName());
			ExpressionList<string> columnNames = new ExpressionList<string>();
			ExpressionList<int> keyIndexList = new ExpressionList<int>();
			
			for (int columnIndex = 0; columnIndex < columnInfo.Length; columnIndex++) {
				ColumnInfo column = columnInfo[columnIndex];
				columnNames.Add(column.GetColumnName());

				if (column.GetIsKey()) {
					keyIndexList.Add(columnIndex);
				}
			}

			// Key positions are copied into an array of indexes into columnNames, which
			// BuildMergeSql uses to tell key columns from the rest.
			int[] keyIndexes = new int[keyIndexList.GetCount()];
			for (int index = 0; index < keyIndexes.Length; index++) {
				keyIndexes[index] = keyIndexList.GetAt(index);
			}

			string SQL = this.BuildMergeSql(this.BuildTableName(target), this.BuildTableName(source), columnNames, keyIndexes);
			// The merged SQL is sent as one statement with no parameters.
			ExecuteQuery(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(SQL, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
		}

		// ---------------------------------------------------------------
		// Creates a table with the structure of the supplied table.
		// ---------------------------------------------------------------
		public override SqlTable CreateTempTable(SqlTable source, SqlTable target, bool dropExisting) {
			// When dropExisting is true, an existing target is removed first; a missing target
			// does not cause an error.
			if (dropExisting) {
				this.DropTableIfExists(target);
			}

			string[] names = new string[]{this.BuildTableName(target), this.BuildTableName(source)};
			// CREATE TABLE ... LIKE copies the source's column definitions, and the identity
			// clause keeps identity attributes, but no rows are copied. The same target object is
			// returned.
			ExecuteQuery(new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(Utilities.FormatWith("CREATE TABLE {0} LIKE {1} INCLUDING IDENTITY COLUMN ATTRIBUTES", names), null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
			return target;
		}

		// ---------------------------------------------------------------
		// Returns DB2.
		// ---------------------------------------------------------------
		protected internal override string GetProviderName() {
			return "DB2";
		}

		// ---------------------------------------------------------------
		// Returns database driver IBM.Data.DB2.
		// ---------------------------------------------------------------
		protected internal override ProviderBase CreateSchemaFactory(string providerName, string connectionString, TypedHashtable<string, string> properties) {
			return ProviderBase.ForProviderName("IBM.Data.DB2");
		}
		#endregion

		// ---------------------------------------------------------------
		// Build the connection string from server, port and credentials.
		// ---------------------------------------------------------------
		protected internal override string BuildConnectionString(TypedHashtable<string, string> properties) {
			TextBuilder builder = new TextBuilder();
			string server = properties.Get("server");
			// Server and port are mandatory and throw when null or empty; database, user and
			// password are each added only when non-empty. For example, server "host", port
			// "50000" and database "SAMPLE" give "Server=host:50000;Database=SAMPLE;".
			if (server == null || server.Length <= 0) {
				throw new NamedException("DB2", "You must provide a server to connect.");
			}

			builder.TO("Server=").TO(server).TO(":");
			string port = properties.Get("port");
			if (port == null || port.Length <= 0) {
				throw new NamedException("DB2", "To connect please provide a value for port.");
			}

			builder.TO(port).TO(";");
			string database = properties.Get("database");
			if (database != null && database.Length > 0) {
				builder.TO("Database=").TO(database).TO(";");
			}

			string user = properties.Get("user");
			if (user != null && user.Length > 0) {
				builder.TO("UID=").TO(user).TO(";");
			}

			string password = properties.Get("password");
			if (password != null && password.Length > 0) {
				builder.TO("PWD=").TO(password).TO(";");
			}

			return builder.ToString();
		}

		// ---------------------------------------------------------------
		// Creates a single column info. The identity column is flagged.
		// ---------------------------------------------------------------
		protected internal override ColumnInfo CreateColumnInfo(DataRowReader reader, ExpressionList<string> keyNames, string catalog, string schema, string table) {
			// Catalog, schema and table come from the row when present and fall back to the
			// arguments otherwise. They form an id such as [CAT].[S].[T].[COL].
			string catalogValue = reader.GetStringOrDefault("table_catalog", catalog);
			string schemaValue = reader.GetStringOrDefault("table_schema", schema);
			string tableValue = reader.GetStringOrDefault("table_name", table);
			string columnName = reader.GetString("column_name");
			string dataTypeName = reader.GetString("data_type_name");
			string searchable = this.GetSearchableFlag(-99, dataTypeName);
			ExtraInfoMap extraInfo = new ExtraInfoMap();
			extraInfo.a("isSearchable", searchable);
			int dataType = MapSqlTypeNameToCode(dataTypeName);
			// The row's is_identity value counts only when it is greater than zero; a missing
			// value counts as 0. A missing column_size becomes 2000.
			bool isIdentity = reader.GetIntOrDefault("is_identity", 0) > 0;
			int columnSize = reader.GetIntOrDefault("column_size", 2000);
			// The key flag is true when keyNames contains the column name exactly as the row
			// spells it.
			ColumnInfo columnInfo1 = new EvdeFen.Sql.ColumnInfo(reader.GetInt("ordinal_position"), Utilities.FormatWith("[{0}].[{1}].[{2}].[{3}]", new string[]{catalogValue, schemaValue, tableValue, columnName}), catalogValue, schemaValue, tableValue, null, columnName, null, dataType, columnSize, SchemaHelper2.AdjustLength(dataType, columnSize), reader.GetInt("numeric_scale"), dataTypeName, false, true, false, Utilities.ParseBool(reader.GetString("is_nullable"), false), reader.GetBoolOrFalse("ISREADONLY"), keyNames.Contains(columnName), isIdentity, null, null, extraInfo);
			// Matched against the name from SYSCAT.COLUMNS ignoring case, so a column named there
			// is flagged as identity even if the schema row did not mark it.
			bool isIdentityColumn = Utilities.EqualsIgnoreCase(columnInfo1.GetColumnName(), this.identityColumn);
			ColumnInfo columnInfo2;
			if (isIdentityColumn) {
				// Copies every value of the first object and changes only the identity argument to
				// true; columns that do not match keep the first object unchanged.
				columnInfo2 = new EvdeFen.Sql.ColumnInfo(columnInfo1.GetOrdinal(), columnInfo1.GetId(), columnInfo1.GetCatalogName(), columnInfo1.GetSchemaName(), columnInfo1.GetTableName(), columnInfo1.GetTableAlias(), columnInfo1.GetColumnName(), columnInfo1.GetColumnAlias(), columnInfo1.GetDataType(), columnInfo1.GetColumnSize(), columnInfo1.GetPrecision(), columnInfo1.GetScale(), columnInfo1.GetDataTypeName(), columnInfo1.GetIsDbGenerated(), columnInfo1.GetIsOwnedByDB(), columnInfo1.GetIsHidden(), columnInfo1.GetIsNullable(), columnInfo1.GetIsReadonly(), columnInfo1.GetIsKey(), isIdentityColumn, columnInfo1.GetDescription(), columnInfo1.GetReference(), columnInfo1.GetExtraInfo());
			}
			else {
				columnInfo2 = columnInfo1;
			}
			return columnInfo2;
		}

		// ---------------------------------------------------------------
		// Retrieve identity column from source.
		// ---------------------------------------------------------------
		private string GetIdentityColumn(string schema, string tableName) {
			// Single quotes are doubled because the name is embedded in a SQL string literal. The
			// lookup filters on TABNAME, and on TABSCHEMA when a schema was given.
			string escapedName = tableName == null ? null : tableName.Replace("'", "''");
			// The table name is embedded as a literal with single quotes doubled, while the
			// schema, when given, is bound as a parameter. Ordering by COLNO makes the first
			// identity column the one returned.
			string query = Utilities.FormatWith("SELECT COLNAME, IDENTITY FROM SYSCAT.COLUMNS WHERE TABNAME = '{0}'{1} AND IDENTITY = 'Y' ORDER BY COLNO", new string[2]{escapedName, String.IsNullOrEmpty(schema) ? "" : " AND TABSCHEMA = ?"});
			QueryParameterCollection parms = new QueryParameterCollection();
			if (!String.IsNullOrEmpty(schema)) {
				parms.Add(new QueryParameter("schema", schema));
			}
			DataRowReader db2SchemaReader = null;
			try {
				db2SchemaReader = this.ExecuteQueryReader(query, parms);
				// Only the first row is used; when no row matches, the method returns null after
				// the reader is released.
				if (db2SchemaReader.MoveNext()) {
					return db2SchemaReader.GetString("COLNAME");
				}			
			}
			catch (Exception e) {
				// Any failure during the query or the read is rethrown as a NamedException. The
				// finally block still releases the reader.
				throw new NamedException("GetIdentityColumn", ErrorFormatter.k(e));
			}
			finally {
				if (db2SchemaReader != null) {
					db2SchemaReader.Release();
				}
			}
			return null;
		}

		// ---------------------------------------------------------------
		// Returns SpInfo object.
		// ---------------------------------------------------------------
		protected internal override EvdeFen.Sql.SpInfo CreateSpInfo(DataRowReader reader, string catalog, string schema) {
			// Catalog and schema fall back to the arguments when the row lacks them; name and type
			// name must be present in the row.
			return new EvdeFen.Sql.SpInfo(reader.GetStringOrDefault("procedure_catalog", catalog), reader.GetStringOrDefault("procedure_schema", schema), reader.GetString("procedure_name"), reader.GetString("procedure_type_name"), null, null);
		}

		// ---------------------------------------------------------------
		// Return single SpParameter object.
		// ---------------------------------------------------------------
		protected internal override EvdeFen.Sql.SpParameterInfo CreateSpParameterInfo(DataRowReader reader, string catalog, string schema, string procedure) {
			string catalogValue = reader.GetStringOrDefault("procedure_catalog", catalog);
			string schemaValue = reader.GetStringOrDefault("procedure_schema", schema);
			string procedureName = reader.GetStringOrDefault("procedure_name", procedure);
			string columnName = reader.GetString("column_name");
			string sqlTypeName = reader.GetString("sql_type_name");
			int dataType = MapSqlTypeNameToCode(sqlTypeName);
			int columnSize = reader.GetIntOrDefault("column_size", 2000);
			// The id puts @ before the parameter name, for example [CAT].[S].[P].[@ARG]. The type
			// name stored is the one MapCodeToTypeName gives for the mapped code, not the raw
			// sql_type_name, and column_type defaults to 0.
			EvdeFen.Sql.SpParameterInfo spParameterInfo1 = new EvdeFen.Sql.SpParameterInfo(reader.GetInt("ordinal_position"), Utilities.FormatWith("[{0}].[{1}].[{2}].[@{3}]", new string[]{catalogValue, schemaValue, procedureName, columnName}), catalogValue, schemaValue, procedureName, columnName, reader.GetIntOrDefault("column_type", 0), dataType, columnSize, SchemaHelper2.AdjustLength(dataType, columnSize), reader.GetInt("numeric_scale"), false, DataAccessBase3.MapCodeToTypeName(dataType), null, null);
			return spParameterInfo1;
		}

		// ---------------------------------------------------------------
		// Quote the name unless it is already quoted or upper case.
		// ---------------------------------------------------------------
		private string QuoteName(string name) {
			string result;
			// Null or empty names, names already starting with a double quote, and names equal to
			// their upper-case form pass through unchanged. So "ORDERS" stays as is, while
			// "Orders" becomes "\"Orders\"", which keeps its case for DB2 lookups.
			if (Utilities.IsNullOrEmpty(name) || name.StartsWith("\"") || name.ToUpper().Equals(name)) {
				result = name;
			}
			else {
				result = "\"" + name + "\"";
			}
			return result;
		}

		// ---------------------------------------------------------------
		// The sp used to execute an add with identity is different per
		// database, so individual drivers we override and append.
		// ---------------------------------------------------------------
		protected internal override string GetIdentitySql(string column, string catalog, string schema, string table) {
			// The new identity value is the one most recently generated in this session, read with
			// IDENTITY_VAL_LOCAL.
			return Utilities.FormatWith("SELECT IDENTITY_VAL_LOCAL() AS {0} FROM SYSIBM.SYSDUMMY1", new string[1]{column});
		}

		// ---------------------------------------------------------------
		// Drop the table if it exists.
		// ---------------------------------------------------------------
		private void DropTableIfExists(SqlTable table) {
			TextBuilder builder = new TextBuilder();
			builder.TO("BEGIN\n");
			// SQLSTATE 42704 is raised when the named object is not found. The empty continue
			// handler swallows it, so the block succeeds whether or not the table exists.
			builder.TO("  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704'\n");
			builder.TO("  BEGIN END;\n");
			builder.TO("  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n");
			builder.TO("END\n");
			// The {0} inside the EXECUTE IMMEDIATE literal is replaced with the built table name
			// before the block is sent.
			SQLQuery sQLQuery = new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser(Utilities.FormatWith(builder.ToString(), new string[1]{this.BuildTableName(table)}), null, EvdeFen.Sql.StatementType.UNKNOWN), 1);
			ExecuteQuery(sQLQuery, new EvdeFen.Sql.QueryParameterCollection(), 0);
		}

		// ---------------------------------------------------------------
		// Generate merge sql.
		// ---------------------------------------------------------------
		private string BuildMergeSql(string target, string source, ExpressionList<string> columns, int[] keyIndexes) {
			// Four lists are built in one pass over the columns: the key join condition, the
			// update assignments for non-key columns, and the insert column and value lists, which
			// include every column.
			TextBuilder keyCondition = new TextBuilder();
			TextBuilder updateSet = new TextBuilder();
			TextBuilder insertColumns = new TextBuilder();
			TextBuilder insertValues = new TextBuilder();
			for (int columnIndex = 0; columnIndex < columns.GetCount(); columnIndex++) {
				string column = columns.GetAt(columnIndex);
				if (insertColumns.W() > 0) {
					insertColumns.TO(",");
				}
				insertColumns.TO(this.QuoteIdentifier(column));
				bool isKey = false;
				// A column is a key when its position appears in keyIndexes. The search stops at
				// the first match, so a repeated index adds the column to the condition only once.
				for (int keyIndex = 0; keyIndex < keyIndexes.Length; keyIndex++) {					
					if (keyIndexes[keyIndex] == columnIndex) {
						isKey = true;
						if (keyCondition.W() > 0) {
							keyCondition.TO(" AND ");
						}
						keyCondition.TO("A.").TO(this.QuoteIdentifier(column)).TO("=B.").TO(this.QuoteIdentifier(column));
						break;
					}
				}
				if (!isKey) {
					if (updateSet.W() > 0) {
						updateSet.TO(",");
					}
					updateSet.TO("A.").TO(this.QuoteIdentifier(column)).TO("=B.").TO(this.QuoteIdentifier(column));
				}
				if (insertValues.W() > 0) {
					insertValues.TO(",");
				}
				insertValues.TO("B.").TO(this.QuoteIdentifier(column));
			}
			// With columns ID (key) and NAME, the result is MERGE INTO T A USING S B ON
			// (A.ID=B.ID) WHEN MATCHED THEN UPDATE SET A.NAME=B.NAME WHEN NOT MATCHED THEN INSERT
			// (ID,NAME) VALUES (B.ID,B.NAME), with identifiers passed through QuoteIdentifier.
			// When every column is a key, the WHEN MATCHED clause is left out.
			return "MERGE INTO " + target + " A USING " + source + " B ON (" + keyCondition.ToString() + ")" + (updateSet.W() > 0 ? " WHEN MATCHED THEN UPDATE SET " + updateSet.ToString() : "") + " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
		}

		// ---------------------------------------------------------------
		// Return if raw database connection matches requested server.
		// ---------------------------------------------------------------
		public static bool IsDb2Connection(string providerName) {
			// Null or empty provider names return false; otherwise the name must match "db2" or
			// "IBM.Data.DB2" through EqualsIgnoreCase2.
			return !Utilities.IsNullOrEmpty(providerName) && (Utilities.EqualsIgnoreCase2(providerName, "db2") || Utilities.EqualsIgnoreCase2(providerName, "IBM.Data.DB2"));
		}
	}
}
