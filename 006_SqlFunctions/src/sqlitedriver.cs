using System;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;

namespace SqlFunctions
{
internal class SqliteDriver : DataAccessBase3
{
	/// <summary>
	/// Built once and reused; AllowMultipleConnections is false on it.
	/// </summary>
	public override EvdeFen.Sql.DbOption GetDbOption()
	{
        if(dbOption == null)
        {
            dbOption = new EvdeFen.Sql.DbOption(new EvdeFen.Sql.DbOptionBuilder());
            dbOption.AllowMultipleConnections = false;
        }
        return dbOption;
    }
	public override void Connect() {
		base.Connect();
		// Suppress updating journal file for improved data insertion.
		EvdeFen.Sql.SQLQuery queryPragma1 = new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA journal_mode = OFF;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1);
		ExecuteQuery(queryPragma1, new EvdeFen.Sql.QueryParameterCollection(), 0);

		// Turn off Synchronous writes.
		EvdeFen.Sql.SQLQuery queryPragma2 = new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA synchronous = OFF;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1);
		ExecuteQuery(queryPragma2, new EvdeFen.Sql.QueryParameterCollection(), 0);

		// Automatically reclaim unused space.
		EvdeFen.Sql.SQLQuery queryPragma3 = new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA auto_vacuum = 1;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1);
		// Setting auto_vacuum this way takes effect only on a database that has no tables yet; an
		// existing database keeps its mode until a VACUUM.
		ExecuteQuery(queryPragma3, new EvdeFen.Sql.QueryParameterCollection(), 0);

		// Disable count to improve performance.
		EvdeFen.Sql.SQLQuery queryPragma4 = new EvdeFen.Sql.SQLQuery(new EvdeFen.Sql.SqlParser("PRAGMA count_changes = 0;", (EvdeFen.Sql.SqlStatement)null, EvdeFen.Sql.StatementType.UNKNOWN), 1);
		ExecuteQuery(queryPragma4, new EvdeFen.Sql.QueryParameterCollection(), 0);
	}


	public override String[] GetCatalogs()
	{
		EnsureOpen();
		LogMessage("Invoking getCatalogs()", DataAccessBase3.InfoLogLevel);
        LogMessage("Single Catalog:EvdeFen", DataAccessBase3.InfoLogLevel);
        // Every call reports the single catalog EvdeFen, whatever the connection holds.
        String[] arr = new String[]{"EvdeFen"};
        return arr;
    }
		// For insertion.
	public override System.Data.Common.DbCommand PrepareUpsertCommand(SqlTable tableName, ColumnInfo[] columnList, out System.Data.DataTable tempDataTable)
	{
		RebuildOptions dp = rebuildOptions;
		StringBuilder sb = new StringBuilder();
		StringBuilder valuePlaceholders = new StringBuilder();
		for (int colIndex = 0; colIndex < columnList.Length; colIndex++)
		{
			ColumnInfo col = columnList[colIndex];
			// Set up basic fields we'll be adding later.
			if (sb.Length > 0)
			{
				sb.Append(",");
				valuePlaceholders.Append(",");
			}
			sb.Append(dp.QuoteIdentifierWithDot(col.GetColumnAlias()));
			valuePlaceholders.Append(new SqlValueExpression("@p" + (colIndex + 1)).GetValueAsNamedParameter(dp));
		}

		String tableNameWithAlias = BuildTableName(tableName);
		String insertSQL = "REPLACE INTO " + tableNameWithAlias + " (" + sb.ToString() + ") VALUES (" + valuePlaceholders.ToString() + ")";

		// Create a call that goes down to the database level to setup our prepared statement.
		RebuildOptions op = CreateRebuildOptions();
		System.Data.Common.DbCommand out_Cmd = GetDbConnection().CreateCommand();
		out_Cmd.CommandText = insertSQL;
		// None keeps the command from writing any results back into the source row.
		out_Cmd.UpdatedRowSource = System.Data.UpdateRowSource.None;
		tempDataTable = new System.Data.DataTable();
		// Each parameter takes its name from the same @pN numbering and its value from the
		// tempDataTable column with the same alias, so the command and the table are meant to be
		// used together; the table's columns are typed as object.
		for (int colIndex = 0; colIndex < columnList.Length; colIndex++)
		{
			ColumnInfo col = columnList[colIndex];
			System.Data.Common.DbParameter colDBParam = out_Cmd.CreateParameter();
			colDBParam.SourceColumn = col.GetColumnAlias();
			SqlValueExpression colParam = new SqlValueExpression("@p" + (colIndex + 1));
			colDBParam.ParameterName = colParam.GetValueAsNamedParameter(op);
			out_Cmd.Parameters.Add(colDBParam);
			tempDataTable.Columns.Add(new System.Data.DataColumn(col.GetColumnAlias(), typeof(System.Object)));
		}

		return out_Cmd;
	}
	public override SchemaInfo[] GetSchemas(String catalog)
	{
		EnsureOpen();
		LogMessage(Utilities.FormatWith("Invoking getSchemas({0})", new String[]{catalog}), DataAccessBase3.InfoLogLevel);
		// A null catalog or EvdeFen in any case yields the one schema, named after the provider;
		// any other catalog gets an empty array.
		if((catalog != null) && !Utilities.EqualsIgnoreCase(catalog, "EvdeFen"))
		{
			return new EvdeFen.Sql.SchemaInfo[]{};
		}
		LogMessage(Utilities.FormatWith("Single Schema. Catalog:{0}, Schema:{1}", new String[]{"EvdeFen", GetProviderName()}), DataAccessBase3.InfoLogLevel);
		return new EvdeFen.Sql.SchemaInfo[]{ new EvdeFen.Sql.SchemaInfo("EvdeFen", GetProviderName(), null) };
	}
	protected internal override TableInfo[] GetTables(String catalog, String schemaName, bool bTables)
	{
		EnsureOpen();
		LogMessage(Utilities.FormatWith("Invoking getTables({0}, {1})", new String[]{catalog, schemaName}), DataAccessBase3.InfoLogLevel);
		String tableType = (bTables == true) ? "Tables" : "Views";
		// The restriction array holds a single null entry; catalog and schemaName do not restrict
		// the query.
		DataRowReader result_set = new DataRowReader(dbConnection.GetSchema(tableType, new String[1]));
		EvdeFen.Sql.TableInfo[] info = GetTableInfos(result_set, catalog, schemaName, bTables);
		return info;
	}

	public override EvdeFen.Sql.ColumnInfo[] GetColumns(System.String c, System.String s, System.String t)
	{
			EnsureOpen();
			LogMessage(Utilities.FormatWith("Invoking getColumns({0}, {1}, {2})", new String[]{c,s,t}), DataAccessBase3.InfoLogLevel);
			// Only the table name restricts the Columns collection.
			DataRowReader result_set = new DataRowReader(dbConnection.GetSchema("Columns", new String[]{t}));
			ExpressionList<String> primaryKeys = new ExpressionList<String>();
			EvdeFen.Sql.ColumnInfo[] cols = GetColumnInfos2(result_set, primaryKeys, c, s, t);
			return cols;
	}

	/// <summary>
	/// Procedures and their parameters are not listed; both methods return empty arrays.
	/// </summary>
	public override EvdeFen.Sql.SpInfo[] GetProcedures(String catalog, String schemaName, String spName)
	{
		EnsureOpen();
		LogMessage(Utilities.FormatWith("Invoking getProcedures({0}, {1})", new String[]{catalog, schemaName}), DataAccessBase3.InfoLogLevel);
		EvdeFen.Sql.SpInfo[] empty = new EvdeFen.Sql.SpInfo[]{};
		return empty;
	}


	public override EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(String catalog, String schemaName, String spName)
	{
		EnsureOpen();
		LogMessage(Utilities.FormatWith("Invoking getProcedureParameters({0}, {1}, {2})", new String[]{catalog, schemaName, spName}), DataAccessBase3.InfoLogLevel);
		EvdeFen.Sql.SpParameterInfo[] info = new EvdeFen.Sql.SpParameterInfo[]{};
		return info;
	}
	
	protected internal override String GetProviderName()
	{
		String retVal = "SQLite";
		return retVal;
	}

	protected internal override ProviderBase CreateSchemaFactory(String providerName, String connectionString, TypedHashtable<string, string> connInfo)
	{
		// The provider is fixed; the arguments do not affect it.
		ProviderBase dbType = ProviderBase.ForProviderName("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
		return dbType;
	}

	protected internal override DdlTypeMapper CreateQueryProcessor()
	{
		DdlTypeMapper dbt = new DdlTypeMapper(false, false);
		return dbt;
	}

	protected internal override String GetCatalogFromRow(DataRowReader rs)
	{
		String val = "EvdeFen";
		return val;
	}

	protected internal override String GetSchemaFromRow(DataRowReader rs)
	{
		String val = GetProviderName();
		return val;
	}

	protected internal override String BuildConnectionString(TypedHashtable<string, string> props)
	{
		// database is read first, then datasource. A missing or empty name, or a file that does
		// not exist, throws. For example, database=app.db gives Data Source=app.db.
		String databaseName = props.Get("database");
		if (databaseName == null)
			databaseName = props.Get("datasource");
		if (databaseName == null || databaseName.Length == 0)
		{
			throw new NamedException("SQLite", "You must provide a value for the database to connect to.");
		}
		FileHandle databaseFile = new FileHandle(databaseName);
		if (databaseFile.IsPresent() == false)
		{
			throw new NamedException("SQLite", "The specified database could not be found: " + databaseName + ".");
		}

		StringBuilder csb = new StringBuilder();
		csb.Append("Data Source=").Append(databaseName);
		String connectionString = csb.ToString();
		return connectionString;
	}

	/// <summary>
	/// Every column is reported with type code 16 and size 4000, whatever its declared type. The
	/// ordinal comes from cid, the key flag from pk, and the table name from the argument rather
	/// than from a row value. A null reader yields an empty array; otherwise the reader is released
	/// after the last row.
	/// </summary>
	protected internal ColumnInfo[] GetColumnInfos2(DataRowReader rs, ExpressionList<string> primaryKeys, String catalogName, String schemaName, String tableName)
	{
		ExpressionList<ColumnInfo> columns = new ExpressionList<ColumnInfo>();
		if (rs != null)
		{
			// Harvest column metadata.
			while (rs.MoveNext())
			{
				String tableCatalog = GetCatalogFromRow(rs);
				String tableSchema = GetSchemaFromRow(rs);
				String columnName = rs.GetString("name");
				int dataTypeID = 16;
				int columnSize = 4000;
				int iOrdinal = rs.GetInt("cid");
				// The inverse of the "notnull" value is passed in the slot where the other driver
				// passes is_nullable.
				EvdeFen.Sql.ColumnInfo info = new EvdeFen.Sql.ColumnInfo(iOrdinal, Utilities.FormatWith("[{0}].[{1}].[{2}].[{3}]", new String[]{tableCatalog, tableSchema, tableName, columnName}), tableCatalog, tableSchema, tableName, (String)null, columnName, (String)null, dataTypeID, columnSize, 0, 0, DataAccessBase3.MapCodeToTypeName(dataTypeID), false, true, false, !rs.GetBoolOrFalse("notnull"), false, rs.GetBoolOrFalse("pk"), false, (String)null, (String)null, (ExtraInfoMap)null);
				if (info != null)
				{
					System.String msg = Utilities.FormatWith("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", new String[]{info.GetColumnName(), info.GetDataTypeName(), info.GetDataType().ToString()});
					LogMessage(msg, DataAccessBase3.InfoLogLevel);
					columns.Add(info);
				}
			}
			rs.Release();
		}
		LogMessage("Success getColumns. columnCount:" + columns.GetCount(), DataAccessBase3.InfoLogLevel);
		return columns.ToTypedArray(typeof(ColumnInfo));
	}
	/// <summary>
	/// Null stays null, type 17 becomes its string form, and a Boolean under type 3 becomes 1 or 0,
	/// so true gives 1; other values pass through.
	/// </summary>
	protected internal override Object UnwrapValue(Object value, int type, int size)
	{
		Object out_value;
		if (value == null)
		{
			out_value = null;
		}
		else if (type == 17)
		{
			out_value = value.ToString();
		}
		else if (type == 3 && value is Boolean)
		{
			value = ((Boolean)value) ? 1 : 0;
			out_value = value;
		}
		else
			out_value = value;
		return out_value;
	}

	protected internal override String GetIdentitySql(String colName, String tableAlias, String tableName, String fromClause)
	{
  // For example, column Id with from clause Orders gives SELECT MAX(Id) AS Id FROM Orders, with
  // the result column named after the column.
  String errorCheckSql = "SELECT MAX({0}) AS {1} FROM {2}";
  String sql =  Utilities.FormatWith(errorCheckSql, new String[]{colName, colName, fromClause});
  return sql;
	}
	protected internal override BaseSyncer CreateResultNodeHandler()
	{
		// Each call returns a new ColumnComparer with its cache turned off.
		ColumnComparer TableMapperForInsert = new ColumnComparer(this, Logger);
		TableMapperForInsert.SetCacheEnabled(false);
		BaseSyncer tableMapper = TableMapperForInsert;
		return tableMapper;
	}

	/// <summary>
	/// Holds the first character of the provider's parameter format, or empty when that format is
	/// empty; set on first use.
	/// </summary>
	private String parameterPrefix = null;

	protected internal override String FormatParameterName(String originalColName)
	{
    	if(parameterPrefix == null)
    	{
    	    String st = schemaFactory.GetParameterFormat();
    	    if(Utilities.IsNullOrEmpty(st) == false)
    	    {
    	        parameterPrefix = st.Substring(0, 1);
    	    }
    	    else
    	    {
    	        parameterPrefix = "";
    	    }
    	}
    	String sqlName = parameterPrefix + originalColName;
    	return sqlName;
	}
	public static bool ParseParameterDirection(String url)
	{
		// Null or empty input gives false; otherwise the result is true only when url matches
		// sqlite or the client connection type name under EqualsIgnoreCase2.
		bool val = !Utilities.IsNullOrEmpty(url) && ((Utilities.EqualsIgnoreCase2(url, "sqlite") || Utilities.EqualsIgnoreCase2(url, "Community.CsharpSqlite.SQLiteClient.SqliteConnection")));
		return val;
	}
}
}
