using System;
using System.Data;
using System.Text;
using System.Data.Common;
using EvdeFen.Sql;
using MelmeTro;
using System.IO;
using Asn1Codec;
using dbops;

namespace dbops
{
	/// <summary>
	/// Data access for the EvdeFen driver. Connect sets up the connection and loads the driver's
	/// capability strings into the DbOption, and Write passes bulk transfers to a SqlTableWriter
	/// that it creates on first use.
	/// </summary>
	public class EVDEFENDriverDataAccess : RealDbDataAccess, IBulkTransfer
	{
		/// <summary>
		/// Name of the SYS_SQLINFO row whose VALUE lists the DDL operations the driver allows;
		/// SqlTableWriter.BackupAndGetColumns reads this through DbOption.DDLCapabilities.
		/// </summary>
		private const string DDL_CAPABILITIES = "DDL_CAPABILITIES";
		private const string DML_CAPABILITIES = "DML_CAPABILITIES";

		/// <summary>
		/// Empty until the first Write call, which creates the SqlTableWriter; later calls reuse
		/// that same writer.
		/// </summary>
		private JdbcDriverInfo.DriverHolder writerHolder = new JdbcDriverInfo.DriverHolder();

		#region Init
		/// <summary>
		/// Returns at once if a connection already exists, so calling it again does no harm. The
		/// factory must be created before the connection, and the capabilities are read before the
		/// closed-state check below.
		/// </summary>
		public override void Connect()
		{
			if (connection != null)
				return;
			if (dataConnection == null)
				throw new Exception("IDataConnection must be set.");

			// A null or empty providername falls back to cacheprovider, and a null or empty
			// connectionstring falls back to cacheconnection.
			string provider = dataConnection.GetConnectionProperty("providername");
			if (StringUtil.IsNullOrEmpty(provider))
				provider = dataConnection.GetConnectionProperty("cacheprovider");
			string connStr = dataConnection.GetConnectionProperty("connectionstring");
			if (StringUtil.IsNullOrEmpty(connStr))
				connStr = dataConnection.GetConnectionProperty("cacheconnection");
			dbFactory = ConnectionProvider.Create(provider);
			rebuildOptions = GetRebuildOptions();
			connection = dbFactory.CreateConnection2(connStr);
			dbOption = PopulateFeatures(GetDbOption());

			if (connection.State == ConnectionState.Closed)
			{
				try
				{
					connection.Open();
				}
				catch (Exception e)
				{
					// Disposing and clearing the field makes a later Connect call try again
					// instead of returning early at the null check above.
					connection.Dispose();
					connection = null;
					throw new MIRORELException("EnsureConnection", StringUtil.Format("Connection open failed: {0}", new string[] { e.Message }));
				}
			}

			//Log connection info for troubleshooting purposes
			try
			{
				// The provider name and version are logged on a best-effort basis; any error here,
				// such as a missing schema collection or an empty Rows table, is swallowed so that
				// Connect still succeeds.
				object resultSet = connection.GetSchema("DataSourceInformation");
				Log("Connection Information: DB Provider Name: " + Convert.ToString((((System.Data.DataTable)resultSet).Rows[0])["DataSourceProductName"]), VERBOSITY_INFO);
				Log("                        DB Provider Version: " + ((DataTable)resultSet).Rows[0]["DataSourceProductVersion"], VERBOSITY_INFO);
			}
			catch
			{
			}
		}
		#endregion

		#region Catalogs, Schema, Tables, Columns methods
		public override string[] GetCatalogs()
		{
			CheckConnection();
			string[] catalogs = GetCatalogsFromResultSet(ExecuteSimpleQuery("SELECT TABLE_CATALOG FROM sys_catalogs", null));
			return catalogs;
		}

		public override SchemaInfo[] GetSchemas(string catalog)
		{
			CheckConnection();
			// The aliases rename the driver's TABLE_SCHEM and TABLE_CAT columns to TABLE_SCHEMA
			// and TABLE_CATALOG before the base conversion helper reads them.
			SchemaInfo[] schemas = GetSchemaInfosFromResultSet(ExecuteSimpleQuery("SELECT TABLE_SCHEM as TABLE_SCHEMA, TABLE_CAT as TABLE_CATALOG FROM sys_schemas", null), catalog);
			return schemas;
		}

		public override ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			CheckConnection();
			Log(String.Format("Invoking getColumns({0}, {1}, {2})", new string[]{catalog, schema, table}), VERBOSITY_INFO);
			// The restriction values are given in catalog, schema, table order. The primary-key
			// list passed on is empty, so that list marks no column as a key.
			SafeResultSet resultSet = new SafeResultSet(connection.GetSchema("Columns", new string[]{catalog, schema, table}));
			ColumnInfo[] columnInfos = GetColumnInfosFromResultSet(resultSet, new TypedList<string>(), catalog, schema, table);
			return columnInfos;
		}
		#endregion



		#region Abstract method implementations
		/// <summary>
		/// Uses the providername connection property, and falls back to "EvdeFenDriver" when there
		/// is no connection or the property is empty.
		/// </summary>
		protected internal override string GetName()
		{
			if (dataConnection != null) {
				string providerName = dataConnection.GetConnectionProperty("providername");
				if (!StringUtil.IsNullOrEmpty(providerName)) {
					return providerName;
				}
			}
			return "EvdeFenDriver";
		}

		/// <summary>
		/// Connect reads the connection string straight from the connection properties and does not
		/// call this method.
		/// </summary>
		protected internal override string BuildConnectionString(TypedHashtable<string,string> connProps)
		{
			return null;
		}

		protected internal override ConnectionProvider GetDbFactory(string provider, string connectionString, TypedHashtable<string, string> connProps)
		{
			return null;
		}

		/// <summary>
		/// Builds one ColumnInfo from a row of the "Columns" schema result. When the row has no
		/// catalog, schema or table value, the arguments are used instead.
		/// </summary>
		protected internal override ColumnInfo GetColumnInfo(SafeResultSet rs, TypedList<string> pKeys, string catalog, string schema, string table)
		{
			string catName = rs.GetString("table_catalog", catalog);
			string schemaName = rs.GetString("table_schema", schema);
			string tableName = rs.GetString("table_name", table);
			string columnName = rs.GetString("column_name");
			int dataType = GetTypeCode(rs.GetString("data_type"));
			bool isIdentity = rs.GetInt("is_identity", 0) > 0;
			// The length comes from the first of these that is present: datetime_precision, then
			// numeric_precision, then character_maximum_length, then 2000. For example, a
			// varchar(50) row with no precision values gives 50, and a row with none of the three
			// gives 2000.
			int length = rs.GetInt("datetime_precision", rs.GetInt("numeric_precision", rs.GetInt("character_maximum_length", 2000)));
			// The searchability is decided from the data_type name alone, with -99 passed as the
			// type code. The result goes into the additional type info under "isSearchable".
			String isSearchable = IsSearchableType(-99, rs.GetString("data_type"));

			ObjectHashtable additionalTypeInfo = new ObjectHashtable();
			additionalTypeInfo.Put("isSearchable", isSearchable);

			// For type code 3 the length is forced to 1, whatever the chain above produced.
			if (dataType == 3) length = 1;

			// The qualified name is built in bracket form; for example, catalog db, schema dbo,
			// table T and column Id give [db].[dbo].[T].[Id]. If is_nullable cannot be parsed, the
			// column is treated as not nullable.
			return new ColumnInfo
				(
					rs.GetInt("ordinal_position"),
					String.Format("[{0}].[{1}].[{2}].[{3}]", catName, schemaName, tableName, columnName),
					catName,
					schemaName,
					tableName,
					null,
					columnName,
					null,
					dataType,
					length,
					SchemaInfo2.AdjustForLength(dataType, length),
					rs.GetInt("numeric_scale"),
					GetDataTypeName(dataType),
					false,
					true,
					false,
					StringUtil.ParseBool(rs.GetString("is_nullable"), false),
					rs.GetBool("IS_READONLY"),
					rs.GetBool("IS_KEY"),
					isIdentity,
					null,
					null,
					additionalTypeInfo
				);
		}

		protected internal override RealDbModifier GetRealDbModifier()
		{
			return null;
		}

		protected internal override object NormalizeValue(object value, int dbType, int options)
		{
			// FlexDate values are turned into a DateTime through Clone(); every other value is
			// returned unchanged.
			if (value is FlexDate) {
				value = ((FlexDate)value).Clone().ToDateTime();
			}
			return value;
		}
		#endregion

		#region GetValueWithType
		protected internal override object GetValueWithType(IDataReader reader, int columnIndex, int dataType)
		{
			switch (dataType)
			{
				// For type code 6, a DateTime keeps its ticks but gets Kind Utc, so no offset is
				// applied: 10:00 Unspecified becomes 10:00 Utc. Values that are not DateTime, such
				// as DBNull, are returned as read.
				case 6:
					object val = reader.GetValue(columnIndex);
					if (val is DateTime) {
						DateTime temp_date_value = (DateTime) val;
						return new DateTime(temp_date_value.Ticks, DateTimeKind.Utc);
					}
					return val;
				default:
					return base.GetValueWithType(reader, columnIndex, dataType);
			}
		}
		#endregion

		public RunStatus Write(IResultSet srcResultSet, SqlTable destTable, SyncOptions options)
		{
			if (writerHolder.driver == null)
				writerHolder.driver = new SqlTableWriter(this, logger);
			// The options are cloned before Offset is set to 0, so the writer is always handed an
			// offset of 0.
			options = options.Clone();
			options.Offset = 0;
			return writerHolder.driver.Write(srcResultSet, destTable, options);
		}

		/// <summary>
		/// When the DDL row is missing, DDLCapabilities becomes an empty string, which contains
		/// none of CREATE, DROP or ALTER, so the writer allows none of them. When the row is
		/// present with a null VALUE, the value is null, and the writer's null checks treat null as
		/// allowing all three.
		/// </summary>
		private DbOption PopulateFeatures(DbOption option)
		{
			TypedHashtable<string, CapabilityPair> cached = GetSQLInfoValues();
			if (cached.ContainsKey(DDL_CAPABILITIES))
				option.DDLCapabilities = GetStringForKey(cached, DDL_CAPABILITIES, string.Empty);
			else
				option.DDLCapabilities = string.Empty; //For older drivers that don't support this info
			if (cached.ContainsKey(DML_CAPABILITIES))
				option.DMLCapabilities = GetStringForKey(cached, DML_CAPABILITIES, null);
			else
				option.DMLCapabilities = null; //For older drivers that don't support this info

			return option;
		}

		/// <summary>
		/// Collects the NAME/VALUE pairs from SYS_SQLINFO into a table keyed by name. If either
		/// column is missing, the table stays empty, and rows whose name is null or empty are
		/// skipped.
		/// </summary>
		private TypedHashtable<string, CapabilityPair> GetSQLInfoValues()
		{
			TypedHashtable<string, CapabilityPair> props = new TypedHashtable<string, CapabilityPair>();
			SQLQuery query = new SQLQuery(SqlParser.Parse("SELECT * FROM SYS_SQLINFO"), 1);
			object rs = null;
			try
			{
				rs = ExecuteQuery(query, new QueryParameterCollection(), 0);
				ColumnInfoCollection info = new ColumnInfoCollection(((IResultSet)rs).GetMetadata());
				int nameOrdinal = info.FindIndex("NAME", null);
				int valueOrdinal = info.FindIndex("VALUE", null);

				if (nameOrdinal > -1 && valueOrdinal > -1 )
				{
				while (((IResultSet)rs).Next())
				{
					string name = (string)((IResultSet)rs).GetValue(nameOrdinal, ColumnInfo.DATA_TYPE_VARCHAR);
					object value = (string)((IResultSet)rs).GetValue(valueOrdinal, ColumnInfo.DATA_TYPE_VARCHAR);
					if (!StringUtil.IsNullOrEmpty(name))
					{
						props.Put(Convert.ToString(name), new CapabilityPair(name, value as string));
					}
				}
				}
			}
			catch (Exception e)
			{
				// On a failure, the error is logged as a warning and the pairs gathered so far are
				// returned, so a missing SYS_SQLINFO does not stop Connect.
				Log(RealDbDataAccess.VERBOSITY_WARNING, "Unable to get the capabilities from the evdefen driver. Error: {0}", new string[] { e.Message });
			}
			finally
			{
				try
				{
					// The result set is closed whether or not reading succeeded, and any error
					// while closing is ignored.
					if (rs is IResultSet)
						((IResultSet)rs).Close();
				}
				catch (Exception) { }
			}

			return props;
		}

		/// <summary>
		/// Returns the stored Value when the key is present, and defaultValue otherwise. A present
		/// key with a null Value returns null, not the default.
		/// </summary>
		private string GetStringForKey(TypedHashtable<string, CapabilityPair> info, string key, string defaultValue)
		{
			string key_ = Convert.ToString(key);
			string value;
			if (info.ContainsKey(key_))
			{
				CapabilityPair sqlInfoCacher = info.Get2(key_);
				value = sqlInfoCacher.Value;
			}
			else
				value = defaultValue;
			return value;
		}
	}
}

namespace Asn1Codec
{
	/// <summary>
	/// Holds one name and value pair read from SYS_SQLINFO, and cannot be changed after it is
	/// built.
	/// </summary>
	internal sealed class CapabilityPair
	{
		public readonly string Key;
		public readonly string Value;
		public CapabilityPair(string key, string value)
		{
			Key = key;
			Value = value;
		}
	}

	internal sealed class SqlTableWriter : CommandTimeoutSetter
	{
		public SqlTableWriter(EVDEFENDriverDataAccess dataAccess, ILogger logger) : base((RealDbDataAccess)dataAccess, logger, 2)
		{
		}

		/// <summary>
		/// Uses the DDL capabilities to decide whether to drop, alter or create the destination
		/// table. A failure while reading the existing columns counts as the table being absent.
		/// For example, with "CREATE,DROP", an existing table and state 1 set, the table is
		/// dropped, then created again, IsCreated is set, and its columns are read back.
		/// </summary>
		protected internal override ColumnInfo[] BackupAndGetColumns(CommandTimeoutSetter.WriteFlags optimizedCreationData, SqlTable destTable, ColumnInfo[] columns, SyncOptions options)
		{
			DbOption dbOption = dataAccess.GetDbOption();
			String DDLCap = StringUtil.ToUpper(dbOption.DDLCapabilities);
			bool create = DDLCap == null || DDLCap.Contains("CREATE");
			bool drop = DDLCap == null || DDLCap.Contains("DROP");
			bool alter = DDLCap == null || DDLCap.Contains("ALTER");
			ColumnInfo[] infos=null;
			try
			{
			 infos = dataAccess.GetColumns(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
			}
			catch (Exception)
			{
				infos = null;
			}
			bool table_exists = infos != null && infos.Length > 0;
				
			// The table is dropped only when the options have state 1. Once it is dropped,
			// table_exists becomes false, so the create branch below runs.
			if (table_exists && options.HasState(1))
			{
				if (drop) {
					dropTable(destTable);
					table_exists = false;
				} else {
					if (logger != null)
						logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "", "Skipped table dropping operation.");
				}
			}
			bool table_created_or_altered = false;
			if (table_exists)
			{
				if (alter)
				{
					if (SyncSchema(destTable, columns, infos, options))
						table_created_or_altered = true;
				} else {
					if (logger != null)
						logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "", "Skipped table schema alteration operation.");
				}
			} else {
				if (create)
				{
					destTable = CreateTable(destTable, columns);
					table_created_or_altered = true;
					optimizedCreationData.IsCreated = true;
				} else {
					if (logger != null)
						logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "", "Skipped table creation operation.");
				}
			}
			// After a create or alter, the columns are read again so the result matches what the
			// database now reports, not the requested layout.
			if (table_created_or_altered)
			{
				infos = dataAccess.GetColumns(destTable.GetCatalog(), destTable.GetSchema(), destTable.GetName());
			}
			// When create is allowed but the re-read finds nothing, the null or empty result is
			// returned unchanged.
			if ((null == infos || infos.Length == 0) && !create)
			{
				infos = columns; //When we cannot detect the table that's created/altered and create operation is not allowed then we need to use passed columns.
			}
			return infos;
		}

		protected internal override RunStatus ExecuteCache(IResultSet srcResultSet, SqlTable destTable, SyncOptions options)
		{
			TableSchemaWriter statementBatcher = new TableSchemaWriter(dataAccess, logger);
			// Truncation runs only when open flag 1 is set and the state does not mark the table
			// as created in this run, so a table just made is not emptied. The rows are then
			// written with state.Columns.
			if (options.HasOpenFlag(1) && !state.IsCreated)
				truncateTable(state, destTable);
			return statementBatcher.BuildResult(srcResultSet, destTable, state.Columns, options);
		}

		/// <summary>
		/// IsTruncated is set only after the delete succeeds. A failure is logged as an error and
		/// rethrown, which ends the write.
		/// </summary>
		private void truncateTable(CommandTimeoutSetter.WriteFlags flags, SqlTable destTable)
		{
			try
			{
				TableSql.DeleteAllRows(dataAccess, destTable);
				flags.IsTruncated = true;
				if (logger != null)
				{
					logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", "Truncated the table '{0}'.", new string[] {
						destTable.GetFullName('[', ']')
					});
				}
			}
			catch (Exception e)
			{
				if (logger != null)
				{
					logger.Log(RealDbDataAccess.VERBOSITY_ERROR, "", "Unable to truncate the table '{0}'. Error: {1}", new string[] {
						destTable.GetFullName('[', ']'),
						StringUtil.ExceptionToString(e)
					});
				}
				throw e;
			}
		}

		/// <summary>
		/// A failed drop is logged as a warning and rethrown, so BackupAndGetColumns stops before
		/// the create branch.
		/// </summary>
		private void dropTable(SqlTable table)
		{
			try
			{
				TableSql.DropTable(dataAccess, table);
				if (logger != null)
				{
					logger.Log(RealDbDataAccess.VERBOSITY_INFO, "", "Dropped the table {0}.", new string[] {
						table.GetFullName('[', ']')
					});
				}
			}
			catch (Exception e)
			{
				if (logger != null)
				{
					logger.Log(RealDbDataAccess.VERBOSITY_WARNING, "", "Unable to drop the table: {0}. Error: {1}", new string[] {
						table.GetFullName('[', ']'),
						StringUtil.ExceptionToString(e)
					});
				}
				throw e;
			}
		}

		internal sealed class WriterState
		{
			internal ByteBuilder Tracker;
			internal bool IsEnabled;
			internal WriterState()
			{
			}
		}
	}
}
