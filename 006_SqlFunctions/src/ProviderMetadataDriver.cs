/*
 * Connects to a data source through a provider and connection string taken from connection
 * properties, then answers metadata calls. Catalogs and schemas come from queries on sys_catalogs
 * and sys_schemas. Columns come from the ADO.NET Columns schema collection, with each row mapped
 * by CreateColumnInfo. Bulk copies are passed to a DriverCapabilityHandler created on first use,
 * with a copy of the options.
 */
namespace SqlFunctions
{
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

internal class ProviderMetadataDriver : DataAccessBase3, BaseSyncer
{
	/// <summary>
	/// Created on the first ExecuteBulkCopy call and reused afterwards.
	/// </summary>
	DriverCapabilityHandler capabilityHandler = null;

	/// <summary>
	/// Returns at once when a connection already exists. The provider name and the connection
	/// string each fall back to a cache-prefixed property when empty. A failed Open disposes the
	/// connection and resets it to null, so a later Connect can retry.
	/// </summary>
	public override void Connect()
	{
		if (dbConnection != null)
			return;
		if (connection == null)
			throw CreateDataAccessException("IDataConnection must be set.");
		string providerName = connection.GetConnectionProperty("providername");
		if (Utilities.IsNullOrEmpty(providerName))
		{
			providerName = connection.GetConnectionProperty("cacheprovider");
		}
		string connectionString = connection.GetConnectionProperty("connectionstring");
		if (Utilities.IsNullOrEmpty(connectionString))
		{
			connectionString = connection.GetConnectionProperty("cacheconnection");
		}

		schemaFactory = ProviderBase.ForProviderName(providerName);
		rebuildOptions = CreateRebuildOptions();
		dbConnection = schemaFactory.CreateConnection2(connectionString);
		if (dbConnection.State == System.Data.ConnectionState.Closed)
		{
			try
			{
				dbConnection.Open();
			}
			catch (System.Exception e)
			{
				dbConnection.Dispose();
				dbConnection = null;
				throw new NamedException("EnsureConnection", Utilities.FormatWith("Connection open failed: {0}", new string[] { e.Message }));
			}
		}
		try
		{
			// Product name and version are only logged; any failure here, such as an empty result,
			// is ignored so it cannot fail the connect.
			System.Data.DataTable dt = dbConnection.GetSchema("DataSourceInformation");
			LogMessage("Connection Information: DB Provider Name: " + dt.Rows[0]["DataSourceProductName"], DataAccessBase3.InfoLogLevel);
			LogMessage("                        DB Provider Version: " + dt.Rows[0]["DataSourceProductVersion"], DataAccessBase3.InfoLogLevel);
		}
		catch { }
	}

	public override string[] GetCatalogs()
	{
		EnsureOpen();
		string[] catalogs = GetCatalogNames(ExecuteQueryReader("SELECT TABLE_CATALOG FROM sys_catalogs", null));
		return catalogs;
	}

	public override SchemaInfo[] GetSchemas(String catalog)
	{
		EnsureOpen();
		SchemaInfo[] schemas = GetSchemaInfos(ExecuteQueryReader("SELECT TABLE_SCHEM as TABLE_SCHEMA, TABLE_CAT as TABLE_CATALOG FROM sys_schemas", null), catalog);
		return schemas;
	}

	public override EvdeFen.Sql.ColumnInfo[] GetColumns(System.String c, System.String s, System.String t)
	{
		EnsureOpen();
		LogMessage(Utilities.FormatWith("Invoking getColumns({0}, {1}, {2})", new String[] { c, s, t }), DataAccessBase3.InfoLogLevel);
		// Restricts the ADO.NET Columns schema collection by catalog, schema and table.
		DataRowReader resultSet = new DataRowReader(dbConnection.GetSchema("Columns", new String[] { c, s, t }));
		EvdeFen.Sql.ColumnInfo[] columns = GetColumnInfos(resultSet, new ExpressionList<string>(), c, s, t);
		return columns;
	}

	protected internal override string GetProviderName()
	{
		if (connection != null)
		{
			string providerName = connection.GetConnectionProperty("providername");
			if (!Utilities.IsNullOrEmpty(providerName))
			{
				return providerName;
			}
		}
		// Used when no connection is set or its providername property is empty.
		return "EvdeFenDriver";
	}

	protected internal override string BuildConnectionString(TypedHashtable<string, string> props)
	{
		return null;
	}

	protected internal override ProviderBase CreateSchemaFactory(string providerName, string connectionString, TypedHashtable<string, string> props)
	{
		return null;
	}

	protected internal override ColumnInfo CreateColumnInfo(DataRowReader row, ExpressionList<string> primaryKeys, String catalog, String schema, String table)
	{
		String tableCatalog = row.GetStringOrDefault("table_catalog", catalog);
		String tableSchema = row.GetStringOrDefault("table_schema", schema);
		String tableName = row.GetStringOrDefault("table_name", table);
		String columnName = row.GetString("column_name");
		int dataType = MapSqlTypeNameToCode(row.GetString("data_type"));
		bool bIdentity = row.GetIntOrDefault("is_identity", 0) > 0;
		// Size is the first value the row supplies among datetime_precision, numeric_precision and
		// character_maximum_length, else 2000. For example, a row with only
		// character_maximum_length 50 gives 50.
		int columnSize = row.GetIntOrDefault("datetime_precision", row.GetIntOrDefault("numeric_precision", row.GetIntOrDefault("character_maximum_length", 2000)));
		String searchable = GetSearchableFlag(-99, row.GetString("data_type"));
		ExtraInfoMap extraInfo = new ExtraInfoMap();
		extraInfo.Add("isSearchable", searchable);
		// Type code 3 always gets a size of 1, whatever the row held.
		if (dataType == 3)
		{
			columnSize = 1;
		}

		// The qualified name has the form [catalog].[schema].[table].[column], e.g.
		// [db].[dbo].[Orders].[Id]; nullability comes from is_nullable, with false as the default.
		ColumnInfo c = new ColumnInfo(row.GetInt("ordinal_position"), Utilities.FormatWith("[{0}].[{1}].[{2}].[{3}]", new String[] { tableCatalog, tableSchema, tableName, columnName }), tableCatalog, tableSchema, tableName, (String)null, columnName, (String)null, dataType, columnSize, SchemaHelper2.AdjustLength(dataType, columnSize), row.GetInt("numeric_scale"), DataAccessBase3.MapCodeToTypeName(dataType), false, true, false, Utilities.ParseBool(row.GetString("is_nullable"), false), row.GetBoolOrFalse("IS_READONLY"), row.GetBoolOrFalse("IS_KEY"), bIdentity, (String)null, (String)null, extraInfo);
		return c;
	}

	protected internal override DdlTypeMapper CreateQueryProcessor()
	{
		return null;
	}

	public BatchResult ExecuteBulkCopy(EvdeFen.Sql.IResultSet inputTable, EvdeFen.Sql.SqlTable tableName, ExecutionOptions iPrepareStmtOptions)
	{
		if (capabilityHandler == null)
		{
			capabilityHandler = new DriverCapabilityHandler(this, Logger);
		}
		// The handler gets a clone with Limit set to 0, leaving the caller's options as they were.
		ExecutionOptions iPrepareStmtOptionsTemp = iPrepareStmtOptions.Clone();
		iPrepareStmtOptionsTemp.Limit = 0;

		BatchResult outputTable = capabilityHandler.ExecuteBulkCopy(inputTable, tableName, iPrepareStmtOptionsTemp);
		return outputTable;
	}
}
}
