/*
 * Adapts the shared relational data-access base to DB2, covering connection strings, metadata
 * lookups, DDL type mapping and a few DB2-specific statements. Connect stores the connection's
 * database name in serverName, and the catalog and schema lookups report it as the only catalog.
 * GetColumns first looks up the table's identity column and keeps its name in the dataSourceName
 * field, which GetColumnInfo then reads to flag that column. MergeTableRows reads the
 * destination's columns and key flags, builds a MERGE statement from them and runs it. The nested
 * modifier maps type codes to DB2 column types when DDL is generated.
 */
#region  Imported Types

using EvdeFen.Sql;
using MelmeTro;
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Text;
using Asn1Codec;

#endregion

namespace dbops
{
	public partial class DB2DataAccess : RealDbDataAccess
	{
		#region  Fields

		private const string ProviderName = "IBM.Data.DB2";

		#endregion

		#region  Methods

		public override void Connect()
		{
			base.Connect();
			// serverName is set only here, so GetCatalogs and GetSchemas report the right catalog
			// only after a connection has been made.
			serverName = connection.Database;
		}

		public override string[] GetCatalogs()
		{
			CheckConnection();
			Log("Invoking getCatalogs()", VERBOSITY_INFO);
			Log("Single Catalog:" + serverName, VERBOSITY_INFO);
			return new string[] { serverName };
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			CheckConnection();
			Log(StringUtil.Format("Invoking getSchemas({0})", new string[] { catalog }), VERBOSITY_INFO);
			// A null catalog counts as the single catalog; any other name that is not equal to
			// serverName yields an empty array rather than an error.
			if (!(catalog == null || StringUtil.IsEqual(catalog, serverName)))
			{
				return new SchemaInfo[0];
			}
			else
			{
				DataTable schemas = connection.GetSchema("Schemas");
				SchemaInfo[] list = new SchemaInfo[schemas.Rows.Count];
				for (int i = 0; i < schemas.Rows.Count; i++)
				{
					DataRow row = schemas.Rows[i];
					// Each schema row is tied to serverName, and the third argument is left null.
					list[i] = new SchemaInfo(serverName, row["TABLE_SCHEMA"] as string, null);
					Log(StringUtil.Format("SchemaInfo Catalog:{0}, Schema:{1}", new string[] { list[i].GetCatalogName(), list[i].GetSchemaName() }), VERBOSITY_INFO);
				}
				Log("Success getSchemas. SchemaCount:" + list.Length, VERBOSITY_INFO);
				return list;
			}
		}

		public override TypedList<string> GetPrimaryKeys(string catalog, string schema, string table)
		{
			// The restriction array is catalog, schema and table, with the table name passed
			// through QuoteIdentifier first.
			SafeResultSet results = new SafeResultSet
			(
				connection.GetSchema("PrimaryKeys", new string[] { catalog, schema, QuoteIdentifier(table) })
			);
			return GetPrimaryKeysFromResultSet(results, catalog, schema, table);
		}

		protected internal override TableInfo[] GetTables(string catalog, string schema, bool isTableOnly)
		{
			SafeResultSet results = new SafeResultSet
			(connection.GetSchema("Tables", new string[] { catalog, schema, null, isTableOnly ? "TABLE" : "VIEW" }));

			return GetTableInfosFromResultSet(results, catalog, schema, isTableOnly);
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			CheckConnection();
			Log(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[3] { catalog, schema, table }), VERBOSITY_INFO);
			// GetColumnInfo compares each column name with this field, so it has to be set before
			// the column rows are read; it holds the first identity column of the table, or null
			// when there is none.
			dataSourceName = GetIdentityColumn(schema, table);
			SafeResultSet results = new SafeResultSet(connection.GetSchema("Columns", new string[3] { catalog, schema, QuoteIdentifier(table) }));
			TypedList<string> pKeys = GetPrimaryKeys(catalog, schema, table);
			return GetColumnInfosFromResultSet(results, pKeys, catalog, schema, table);
		}

		#endregion

		#region  Methods

		public override string BuildNativeSQL(SqlStatement statement)
		{
			// Only an ALTER TABLE whose action is a rename gets DB2 text; every other statement,
			// including other ALTER TABLE actions, goes to the base builder.
			if (statement is SqlAlterTableStatement)
			{
				SqlAlterTableStatement alterTable = (SqlAlterTableStatement)statement;
				if (alterTable.GetAlterTableAction() is ReNameTableAction)
				{
					ReNameTableAction reNameTABLE = (ReNameTableAction)alterTable.GetAlterTableAction();
					// For example, renaming T1 to T2 yields "RENAME TABLE t1 TO t2", with each
					// side built by BuildTableName.
					return StringUtil.Format("RENAME TABLE {0} TO {1}", new string[] { BuildTableName(alterTable.GetTable()), BuildTableName(reNameTABLE.GetNameToTable()) });
				}
			}
			return base.BuildNativeSQL(statement);
		}

		#endregion

		#region  Methods

		public override void MergeTableRows(SqlTable source, SqlTable destination)
		{
			if (!IsSupportMerge())
			{
				throw new BridgeException(RealDbExceptions.LocalizedMessage("The merge operation is not supported in {0} data base.", new object[] { GetName() }));
			}
			TypedList<string> columnNames = new TypedList<string>();
			TypedList<int> keys = new TypedList<int>();
			// Column order and key flags come from the destination table, and the source table is
			// assumed to hold the same columns under the same names.
			ColumnInfo[] columns = GetColumns(destination.GetCatalog(), destination.GetSchema(), destination.GetName());
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo column = columns[i];
				columnNames.Add(column.GetColumnName());
				if (column.GetIsKey())
				{
					keys.Add(i);
				}
			}
			// keyIndex holds positions in columnNames, not names; with columns ID (key), NAME, QTY
			// (key) it becomes {0, 2}.
			int[] keyIndex = new int[keys.GetCount()];
			for (int i = 0; i < keyIndex.Length; i++)
			{
				keyIndex[i] = keys.Get(i);
			}
			string mergeSql = BuildMergeStatement(BuildTableName(destination), BuildTableName(source), columnNames, keyIndex);
			// The merge text is run as a raw statement of unknown type with no parameters.
			ExecuteQuery(new SQLQuery(new SqlParser(mergeSql, null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
		}

		public override SqlTable CreateTemporaryTable(SqlTable orgTable, SqlTable tempTable, bool forceNew)
		{
			// With forceNew the existing temporary table is dropped first; otherwise CREATE runs
			// against whatever already exists under that name.
			if (forceNew)
			{
				DropTableIfExists(tempTable);
			}
			// LIKE copies the original table's column definitions and INCLUDING IDENTITY COLUMN
			// ATTRIBUTES carries over identity settings; the same tempTable object is returned.
			ExecuteQuery(new SQLQuery(new SqlParser(StringUtil.Format("CREATE TABLE {0} LIKE {1} INCLUDING IDENTITY COLUMN ATTRIBUTES", new string[] { BuildTableName(tempTable), BuildTableName(orgTable) }), null, EvdeFen.Sql.StatementType.UNKNOWN), 1), null, 0);
			return tempTable;
		}

		#endregion

		#region  Methods

		protected internal override string GetName()
		{
			return "DB2";
		}

		protected internal override ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps)
		{
			// The provider and connectionString arguments play no part; the factory always comes
			// from the IBM.Data.DB2 provider name.
			return ConnectionProvider.Create(ProviderName);
		}

		protected internal override RealDbModifier GetRealDbModifier()
		{
			return new Db2DdlModifier(true, true);
		}

		protected internal override string BuildConnectionString(TypedHashtable<string, string> connProps)
		{
			StringBuilder connectionString = new StringBuilder();
			string server = connProps.Get2("server");
			// Server and port are required and throw when missing or empty; database, user and
			// password are appended only when they are non-empty.
			if (server == null || server.Length <= 0)
			{
				throw new MIRORELException("DB2", "You must provide a server to connect.");
			}
			// Server and port join with a colon into one Server entry; server "h", port "50000",
			// database "D" and user "u" give "Server=h:50000;Database=D;UID=u;".
			connectionString.Append("Server=").Append(server).Append(":");
			string port = connProps.Get2("port");
			if (port == null || port.Length <= 0)
			{
				throw new MIRORELException("DB2", "To connect please provide a value for port.");
			}
			connectionString.Append(port).Append(";");
			string database = connProps.Get2("database");
			if (database != null && database.Length > 0)
			{
				connectionString.Append("Database=").Append(database).Append(";");
			}
			string user = connProps.Get2("user");
			if (user != null && user.Length > 0)
			{
				connectionString.Append("UID=").Append(user).Append(";");
			}
			string password = connProps.Get2("password");
			if (password != null && password.Length > 0)
			{
				connectionString.Append("PWD=").Append(password).Append(";");
			}
			return connectionString.ToString();
		}

		protected internal override ColumnInfo GetColumnInfo(SafeResultSet rs, TypedList<string> pKeys, string catalog, string schema, string table)
		{
			// Catalog, schema and table fall back to the caller's values when the row lacks them;
			// column_size defaults to 2000 and is_identity to 0.
			string columnCatalog = rs.GetString("table_catalog", catalog);
			string columnSchema = rs.GetString("table_schema", schema);
			string columnTable = rs.GetString("table_name", table);
			string columnName = rs.GetString("column_name");
			string dbTypeName = rs.GetString("data_type_name");
			string isSearchable = IsSearchableType(-99, dbTypeName);
			ObjectHashtable extInfo = new ObjectHashtable();
			extInfo.Put("isSearchable", isSearchable);
			int type = GetTypeCode(dbTypeName);
			bool isIdentity = rs.GetInt("is_identity", 0) > 0;
			int columnSize = rs.GetInt("column_size", 2000);
			int ordinal = rs.GetInt("ordinal_position");
			// The column id has the form [catalog].[schema].[table].[column], and the key flag is
			// set when the primary-key list contains the column name.
			ColumnInfo column = new ColumnInfo(ordinal, StringUtil.Format("[{0}].[{1}].[{2}].[{3}]", new string[] { columnCatalog, columnSchema, columnTable, columnName }), columnCatalog, columnSchema, columnTable, null, columnName, null, type, columnSize, SchemaInfo2.AdjustForLength(type, columnSize), rs.GetInt("numeric_scale"), dbTypeName, false, true, false, StringUtil.ToBoolean(rs.GetString("is_nullable"), false), rs.GetBool("ISREADONLY"), pKeys.Contains(columnName), isIdentity, null, null, extInfo);
			// A column can be marked identity either by the row's is_identity value or by matching
			// the name found by GetIdentityColumn.
			bool isIdentityCol = StringUtil.IsEqual(column.GetColumnName(), dataSourceName);
			if (isIdentityCol)
			{
				// The rebuilt ColumnInfo copies every value of the first one and changes only the
				// identity flag, which is set to true.
				column = new ColumnInfo(column.GetOrdinal(), column.GetId(), column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetTableAlias(), column.GetColumnName(), column.GetColumnAlias(), column.GetDataType(), column.GetColumnSize(), column.GetPrecision(), column.GetScale(), column.GetDataTypeName(), column.GetIsDbGenerated(), column.GetIsOwnedByDB(), column.GetIsHidden(), column.GetIsNullable(), column.GetIsReadonly(), column.GetIsKey(), isIdentityCol, column.GetDescription(), column.GetReference(), column.GetExtraInfo());
			}
			return column;
		}

		protected internal override object NormalizeValue(object value, int dbType, int options)
		{
			if (value is FlexDate)
			{
				// FlexDate values are cloned and then converted to DateTime; every other value
				// passes through unchanged.
				value = ((FlexDate)value).Clone().ToDateTime();
			}
			return value;
		}

		protected internal override object GetValueWithType(IDataReader reader, int columnIndex, int dataType)
		{
			// For type code 6, a DateTime keeps its ticks but is re-tagged as UTC, so no offset is
			// applied; for example 10:00 stays 10:00 with Kind Utc.
			if (dataType == 6)
			{
				object value = reader.GetValue(columnIndex);
				if (value is DateTime)
				{
					DateTime dateTime = (DateTime)value;
					return new DateTime(dateTime.Ticks, DateTimeKind.Utc);
				}
				else
				{
					return value;
				}
			}
			else
			{
				return base.GetValueWithType(reader, columnIndex, dataType);
			}
		}

		#endregion

		#region  Methods

		private string GetIdentityColumn(string schema, string table)
		{
			// Doubling single quotes keeps the table name inside the SQL string literal. The
			// lookup filters on TABNAME, and on TABSCHEMA when a schema was given.
			string safeTable = table == null ? null : table.Replace("'", "''");
			// The schema filter is a positional parameter, so the parameter list is filled only
			// when the SQL carries the placeholder; ordering by COLNO makes the first identity
			// column win.
			string sql = StringUtil.Format("SELECT COLNAME, IDENTITY FROM SYSCAT.COLUMNS WHERE TABNAME = '{0}'{1} AND IDENTITY = 'Y' ORDER BY COLNO", new string[] { safeTable, String.IsNullOrEmpty(schema) ? "" : " AND TABSCHEMA = ?" });
			QueryParameterCollection parameters = new QueryParameterCollection();
			if (!String.IsNullOrEmpty(schema))
			{
				parameters.Add(new QueryParameter("schema", schema));
			}
			SafeResultSet results = null;
			try
			{
				results = ExecuteSimpleQuery(sql, parameters);
				// Only the first row is read, and when no row comes back the method falls through
				// to return null.
				if (results.Next())
				{
					return results.GetString("COLNAME");
				}
			}
			catch (Exception ex)
			{
				// Any failure, including connection errors, is rethrown as MIRORELException carrying
				// the text of the inner exception.
				throw new MIRORELException("GetIdentityColumn", MimeCodecException.GetExceptionText(ex));
			}
			finally
			{
				if (results != null)
				{
					// The result set is closed whether the lookup returned a name, found nothing
					// or threw.
					results.Close();
				}
			}
			return null;
		}

		protected internal override SpInfo GetSpInfo(SafeResultSet rs, string catalog, string schema)
		{
			SpInfo spInfo = new SpInfo(rs.GetString("procedure_catalog", catalog), rs.GetString("procedure_schema", schema), rs.GetString("procedure_name"), rs.GetString("procedure_type_name"), null, null);
			return spInfo;
		}

		protected internal override SpParameterInfo GetSpParameterInfo(SafeResultSet rs, string catalog, string schema, string procedure)
		{
			string cat = rs.GetString("procedure_catalog", catalog);
			string schem = rs.GetString("procedure_schema", schema);
			string procName = rs.GetString("procedure_name", procedure);
			string columnName = rs.GetString("column_name");
			string dataType = rs.GetString("sql_type_name");
			int type = GetTypeCode(dataType);
			int columnSize = rs.GetInt("column_size", 2000);
			int location = rs.GetInt("column_type", 0);
			int position = rs.GetInt("ordinal_position");
			// Parameter ids take the form [catalog].[schema].[procedure].[@name], and the type
			// name comes from GetDataTypeName on the mapped code rather than from sql_type_name;
			// column_type defaults to 0.
			SpParameterInfo param = new SpParameterInfo(position, StringUtil.Format("[{0}].[{1}].[{2}].[@{3}]", new string[] { cat, schem, procName, columnName }), cat, schem, procName, columnName, location, type, columnSize, SchemaInfo2.AdjustForLength(type, columnSize), rs.GetInt("numeric_scale"), false, GetDataTypeName(type), null, null);
			return param;
		}

		private string QuoteIdentifier(string name)
		{
			// The name is returned as is when it is null or empty, already starts with a double
			// quote, or compares equal to what NormalizeName returns for it; any other name is
			// wrapped in double quotes.
			if (!(String.IsNullOrEmpty(name) || name.StartsWith("\"") || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(name, 248, 174), name, 873, 788)))
			{
				name = "\"" + name + "\"";
			}
			return name;
		}

		#endregion

		#region  Methods

		protected internal override string GetIdentityValueSql(string identityColumn, string catalog, string schema, string table)
		{
			// The identity value is the one most recently generated in this session, read with
			// IDENTITY_VAL_LOCAL.
			return StringUtil.Format("SELECT IDENTITY_VAL_LOCAL() AS {0} FROM SYSIBM.SYSDUMMY1", new string[] { identityColumn });
		}

		#endregion

		#region  Methods

		private void DropTableIfExists(SqlTable table)
		{
			// The drop runs inside a compound block whose continue handler has an empty body, so
			// the SQLSTATE named there does not end the block.
			TextBuilder script = new TextBuilder();
			script.Append("BEGIN\n");
			script.Append("  DECLARE CONTINUE HANDLER FOR SQLSTATE '42704'\n");
			script.Append("  BEGIN END;\n");
			// The {0} placeholder sits inside a quoted EXECUTE IMMEDIATE string and is filled by
			// StringUtil.Format with the built table name.
			script.Append("  EXECUTE IMMEDIATE 'DROP TABLE {0}';\n");
			script.Append("END\n");
			// An empty parameter collection is passed because the script has no placeholders left
			// after formatting.
			ExecuteQuery(new SQLQuery(new SqlParser(StringUtil.Format(script.ToString(), new string[] { BuildTableName(table) }), null, EvdeFen.Sql.StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
		}

		#endregion

		#region  Methods

		/// <summary>
		/// Key columns go into the ON clause, non-key columns into UPDATE SET, and every column
		/// into the INSERT list and values, each name passed through QuoteColumnName; with ID as
		/// key and NAME not a key this gives ON (A.ID=B.ID) WHEN MATCHED THEN UPDATE SET
		/// A.NAME=B.NAME WHEN NOT MATCHED THEN INSERT (ID,NAME) VALUES (B.ID,B.NAME).
		/// </summary>
		private string BuildMergeStatement(string target, string source, TypedList<string> columnNames, int[] keyIndexes)
		{
			TextBuilder onClause = new TextBuilder();
			TextBuilder setClause = new TextBuilder();
			TextBuilder insertColumns = new TextBuilder();
			TextBuilder insertValues = new TextBuilder();
			for (int i = 0; i < columnNames.GetCount(); i++)
			{
				string column = columnNames.Get(i);
				if (insertColumns.Length > 0)
				{
					insertColumns.Append(",");
				}
				insertColumns.Append(QuoteColumnName(column));
				bool isKey = false;
				for (int k = 0; k < keyIndexes.Length; k++)
				{
					// Each column is checked against every key index, and the break stops once a
					// match is found, so a column joins the ON clause at most once.
					if (keyIndexes[k] == i)
					{
						isKey = true;
						if (onClause.Length > 0)
						{
							onClause.Append(" AND ");
						}
						onClause.Append("A.").Append(QuoteColumnName(column)).Append("=B.").Append(QuoteColumnName(column));
						break;
					}
				}
				if (!isKey)
				{
					if (setClause.Length > 0)
					{
						setClause.Append(",");
					}
					setClause.Append("A.").Append(QuoteColumnName(column)).Append("=B.").Append(QuoteColumnName(column));
				}
				if (insertValues.Length > 0)
				{
					insertValues.Append(",");
				}
				insertValues.Append("B.").Append(QuoteColumnName(column));
			}
			return "MERGE INTO " + target + " A USING " + source + " B ON (" + onClause.ToString() + ")"
				+ (setClause.Length > 0 ? " WHEN MATCHED THEN UPDATE SET " + setClause.ToString() : "")
				+ " WHEN NOT MATCHED THEN INSERT (" + insertColumns.ToString() + ") VALUES (" + insertValues.ToString() + ")";
		}

		#endregion

		#region  Methods

		public static bool ProviderEquals(string provider)
		{
			// Either the short name or the full provider name matches, ignoring case; null or
			// empty input gives false.
			return !String.IsNullOrEmpty(provider) && (StringUtil.EqualsIgnoreCase(provider, "db2") || StringUtil.EqualsIgnoreCase(provider, ProviderName));
		}

		#endregion

		#region  Other Types

		internal sealed partial class Db2DdlModifier : RealDbModifier
		{
			#region  Fields

			/// <summary>
			/// These limits cap the precision and scale that the DECIMAL mapping below will emit.
			/// </summary>
			private const int MaxDecimalPrecision = 31;
			private const int MaxDecimalScale = 31;

			#endregion

			#region  Methods

			/// <summary>
			/// Both flags are passed straight to the base modifier; the outer class always builds
			/// it with true, true.
			/// </summary>
			public Db2DdlModifier(bool firstOption, bool secondOption) : base(firstOption, secondOption)
			{
			}

			protected override string[] ConvertColumnDefinitionTypeInfos(string typeName, string length, string scale, bool allowLongVarchar)
			{
				// The result holds the type name, the length and the scale, and entries a type
				// does not use stay as empty strings.
				string[] convert = new string[] { "", "", "" };
				int tipo = RealDbDataAccess.ConvertSQLTypeToTypeCode(typeName);
				// A length or scale that is missing or cannot be parsed becomes -1, which the
				// cases below treat as not given.
				int numero1 = StringUtil.ToInt(length, -1), numero2 = StringUtil.ToInt(scale, -1);
				switch (tipo)
				{
					case 16:
						// A length of -1, or a length over 255 when allowLongVarchar is false,
						// yields CLOB; for example, 300 with allowLongVarchar false gives CLOB,
						// while 100 gives VARCHAR with length 100.
						if (numero1 == -1 || (!allowLongVarchar && numero1 > 255))
						{
							convert[0] = "CLOB";
						}
						else
						{
							convert[0] = "VARCHAR";
							convert[1] = numero1.ToString();
						}
						break;
					case 11:
						convert[0] = "INT";
						break;
					case 8:
						convert[0] = "DOUBLE";
						break;
					case 6:
						convert[0] = "TIMESTAMP";
						break;
					case 17:
						convert[0] = "TIME";
						break;
					case 12:
						convert[0] = "BIGINT";
						break;
					case 5:
						convert[0] = "DATE";
						break;
					case 7:
						convert[0] = "DECIMAL";
						// Precision is clamped to 1 through 31 and scale to 0 through 31, then
						// kept no larger than precision; length 40 with scale 50 gives 31 and 31,
						// length 10 with scale 12 gives 10 and 10, and a missing length gives 1
						// and 0.
						if (numero1 < 1) numero1 = 1;
						if (numero1 > MaxDecimalPrecision) numero1 = MaxDecimalPrecision;
						if (numero2 < 0) numero2 = 0;
						if (numero2 > MaxDecimalScale) numero2 = MaxDecimalScale;
						if (numero2 > numero1) numero2 = numero1;
						convert[1] = numero1.ToString();
						convert[2] = numero2.ToString();
						break;
					case 1:
						convert[0] = "BLOB";
						break;
					case 3:
						convert[0] = "SMALLINT";
						break;
					case 15:
						convert[0] = "FLOAT";
						break;
					case 10:
						convert[0] = "SMALLINT";
						break;
					case 2:
						convert[0] = "SMALLINT";
						break;
					default:
						// Any type code not listed above throws rather than emitting a guessed
						// column type.
						throw RealDbExceptions.Exception("DB2DataAccess", "The data type {0} is not supported in DDL statement."
								, new object[] { typeName });
				}
				return convert;
			}

			#endregion
		}

		/// <summary>
		/// Auto layout lets the runtime order the fields, so this struct has no fixed memory
		/// layout.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct ColumnContext
		{
			#region Fields
			internal EntryList Column;
			internal int Ordinal;
			internal int Size;
			internal bool IsKey;
			internal ByteBuffer3 Metadata;
			#endregion
		}

		#endregion
	}
}
