/*
 * Wraps an ADO.NET provider connection behind the IDataAccess contract. It opens the connection
 * from connection properties, reads provider schema collections into catalog, schema, table,
 * column and procedure descriptions, and runs queries and stored procedures with converted
 * parameter values. Connect must run before the other members: it sets dbConnection,
 * schemaFactory, queryProcessor and rebuildOptions, which the query, metadata and
 * statement-building paths then read, and EnsureOpen throws until dbConnection is set. Integer
 * type codes tie the pieces together: MapSqlTypeNameToCode and MapClrTypeToCode produce them,
 * ConvertParameterValue switches on them, and MapCodeToTypeName turns them back into names.
 * Subclasses supply the provider name, connection string, schema factory and query processor, and
 * may override the row-parsing and mapping hooks.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;

using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;

namespace SqlFunctions
{
	/// <summary>
	/// The DataAccessBase3 class has common implementations of IDataAccess
	/// and a lot of abstract members.
	/// </summary>
	internal abstract class DataAccessBase3 : IDataAccess, IDataNode, BaseSyncer
    {
        // The connection interface
        public DbConnection dbConnection = null;
        /// <summary>
        /// Built by Connect through CreateRebuildOptions. BuildStatementText clones it, but
        /// BuildTableName and QuoteIdentifier use it directly, so all of them need Connect to have
        /// run first.
        /// </summary>
        protected internal RebuildOptions rebuildOptions = null;

		/// <summary>
		/// Taken from the IDataConnection in SetConnection. LogMessage writes nothing while it is
		/// null.
		/// </summary>
		protected internal ILogger Logger;

		/// <summary>
		/// Created lazily by GetDbOption on first request, then reused.
		/// </summary>
		protected internal DbOption dbOption = null;
		/// <summary>
		/// Source of every connection property read here. Connect replaces a CacheDataConnection
		/// with the proxy built by CreateProxyConnection.
		/// </summary>
		protected internal IDataConnection connection = null;
		protected internal static readonly String EvdeFenMarker = @"(EVDEFEN)";
		/// <summary>
		/// Set by Connect and used afterwards to map DbTypes, create the DbConnection, build
		/// statement text and supply rebuild options.
		/// </summary>
		protected internal ProviderBase schemaFactory = null;
		/// <summary>
		/// Holds the command from the latest ExecuteQuery call. Each call overwrites it, and stored
		/// procedure calls hand it to StoredProcedureResultSet.
		/// </summary>
		DbCommand command = null;
		/// <summary>
		/// False until Connect sets it to true. It decides whether Disconnect commits or rolls back
		/// an open transaction, and whether ExecuteQuery runs the follow-up query in
		/// UpdateLastResultSet.
		/// </summary>
		bool autoCommit = false;
		/// <summary>
		/// Starts at 30. Connect overwrites it from the "commandtimeout" property, and
		/// SetCommandTimeout applies it to every command this class creates.
		/// </summary>
		private int commandTimeout = 30;
		/// <summary>
		/// When set, BuildStatementText passes each parsed statement to its Modify method before
		/// the SQL is rebuilt.
		/// </summary>
		private DdlTypeMapper queryProcessor = null;
		/// <summary>
		/// Starts at -1. BeginTransaction casts it to IsolationLevel, and GetIsolationLevel returns
		/// it while no transaction is open.
		/// </summary>
		int isolationLevel = -1;
		/// <summary>
		/// The single open transaction, or null. ExecuteQuery and ExecuteQueryReader attach it to
		/// their commands. Commit and rollback reset it to null.
		/// </summary>
		DbTransaction transaction = null;

		/// <summary>
		/// Created on the first ExecuteBulkCopy call and reused for later ones.
		/// </summary>
		BaseSyncer resultNodeHandler = null;

		protected internal static readonly string ToUpperMethodName = "ToUpper";
		protected internal static readonly string ToLowerMethodName = "ToLower";

		/// <summary>
		/// Passed as the third argument to UnwrapValue when the ReplaceInvalidDatesWithNull
		/// connection property parses as true.
		/// </summary>
		public static readonly int ReplaceInvalidDateValue = 1;
		public static readonly int WarnLogLevel = 2;

		// Logging category
		public static readonly int ErrorLogLevel = 1;
		public static readonly int TraceLogLevel = 2;
		public static readonly int InfoLogLevel = 5;

		#region Abstract/Virtual Functions For RealDB

		// Get underlying DB type name
		protected internal abstract String GetProviderName();

		// Get ConnectionString with IDataConnectionProperties
		protected internal abstract String BuildConnectionString(TypedHashtable<string, string> p);

		// Get ProviderBase with IDataConnectionProperties
		protected internal abstract ProviderBase CreateSchemaFactory(string p, string p_2, TypedHashtable<string, string> p_3);

		// Get DdlTypeMapper
		protected internal abstract DdlTypeMapper CreateQueryProcessor();

		// Parse catalog for GetCatalogs
		protected internal virtual string GetCatalogFromRow(DataRowReader i)
		{
			// Default column name for the catalog. CreateSchemaInfo, CreateTableInfo,
			// GetCatalogNames, GetTableInfos and GetColumnInfos all read the catalog through this
			// hook, so one override changes all of them.
			string catalogName = i.GetString("TABLE_CATALOG");
			return catalogName;
		}

		// Parse shcema for GetSchemas
		protected internal virtual string GetSchemaFromRow(DataRowReader i)
		{
			// Default schema column. It is read through the same hook callers as the catalog, so
			// overriding it changes every schema value produced here.
			string schemaName = i.GetString("TABLE_SCHEMA");
			return schemaName;
		}

		// Parse catalog for GetProcedures
		protected internal virtual string GetSpCatalogFromRow(DataRowReader i)
		{
			// GetSpInfos and GetSpParameterInfos call this for every row and overwrite their own
			// catalog argument with the result.
			string procedureCatalogName = i.GetString("specific_catalog");
			return procedureCatalogName;
		}

		// Get JDBC type for GetColumns
		protected internal virtual int MapSqlTypeNameToCode(string i)
		{
			// Five names are matched without regard to case, and anything else goes to
			// SqlMetadataHelper.GetTypeCode. For example "NUMERIC" gives 7, which
			// MapCodeToTypeName renders as "decimal", and "bigint" gives 12, rendered as "bigint".
			int result;
			if (Utilities.EqualsIgnoreCase2( i, "bigint" ))
			{
				result = 12;
			}
			else if (Utilities.EqualsIgnoreCase2( i, "smallint" ))
			{
				result = 10;
			}
			else if (Utilities.EqualsIgnoreCase2( i, "tinyint" ))
			{
				result = 2;
			}
			else if (Utilities.EqualsIgnoreCase2( i, "number" ) || Utilities.EqualsIgnoreCase2( i, "numeric" ))
			{
				result = 7;
			}
			else
			{
				result = SqlMetadataHelper.GetTypeCode( i );
			}
			return result;
		}

		// Convert CLI Type to JDBC Type
		protected internal virtual int MapClrTypeToCode(Type i)
		{
			// Signed and unsigned types of the same width share a code: short and ushort give 10
			// ("smallint"), and byte and sbyte give 2. DateTime and DateTimeOffset both give 6.
			// Any unmatched type, such as byte[] or Guid, falls through to 13 ("object").
			int result;
			if (i == typeof( string ))
			{
				result = 16;
			}
			else if (i == typeof( TimeSpan ))
			{
				result = 17;
			}
			else if (i == typeof( sbyte ))
			{
				result = 2;
			}
			else if (i == typeof( ushort ))
			{
				result = 10;
			}
			else if (i == typeof( uint ))
			{
				result = 11;
			}
			else if (i == typeof( ulong ))
			{
				result = 12;
			}
			else if (i == typeof( bool ))
			{
				result = 3;
			}
			else if (i == typeof( byte ))
			{
				result = 2;
			}
			else if (i == typeof( short ))
			{
				result = 10;
			}
			else if (i == typeof( int ))
			{
				result = 11;
			}
			else if (i == typeof( long ))
			{
				result = 12;
			}
			else if (i == typeof( float ))
			{
				result = 15;
			}
			else if (i == typeof( double ))
			{
				result = 8;
			}
			else if (i == typeof( decimal ))
			{
				result = 7;
			}
			else if (i == typeof( DateTime ) || i == typeof( DateTimeOffset ))
			{
				result = 6;
			}
			else
			{
				result = 13;
			}
			return result;
		}

		/// <summary>
		/// Gives subclasses the open transaction, or null, so commands they build themselves can
		/// join it.
		/// </summary>
		protected internal DbTransaction GetCurrentTransaction()
		{
			DbTransaction currentTransaction = this.transaction;
			return currentTransaction;
		}

		// Get whether result set column is searchable. (for GetColumns)
		protected internal virtual string GetSearchableFlag(int i, string p)
		{
			// The base version answers "true" whatever its arguments are. CreateColumnInfo calls
			// it with -99 and the row's data_type, and stores the answer in the column's extra
			// info under "isSearchable".
			string result = "true";
			return result;
		}

		// Get default SRING patterns
		protected internal virtual string GetTimestampFormat()
		{
			// These four methods each return a fixed pattern string. Overriding one changes the
			// pattern for the provider.
			string result = @"yyyy-MM-dd HH:mm:ss.SSS";
			return result;
		}
		protected internal virtual string GetDateTimeFormat()
		{
			string result = @"MM/dd/yyyy HH:mm:ss";
			return result;
		}
		protected internal virtual string GetDateFormat()
		{
			string result = @"yyyy-MM-dd";
			return result;
		}
		protected internal virtual string GetTimeFormat()
		{
			string result = @"HH:mm:ss";
			return result;
		}

		protected internal virtual void SetCommandTimeout(DbCommand i, int p)
		{
			// ExecuteQuery and ExecuteQueryReader both route their timeout through this hook.
			// DbCommand.CommandTimeout is measured in seconds.
			i.CommandTimeout = p;

            return;
		}

		// Convert String Parameter Type To JDBC Type
		protected internal virtual int ParseParameterMode(string i)
		{
			// Maps "IN" to 1, "OUT" to 4, and "INOUT" or "IN/OUT" to 2, ignoring case. Any other
			// text gives 0. ToParameterDirection later turns these codes into QueryParameter
			// directions.
			int result;
			if (Utilities.EqualsIgnoreCase2( "IN", i ))
			{
				result = 1;
			}
			else if (Utilities.EqualsIgnoreCase2( "OUT", i ))
			{
				result = 4;
			}
			else if (Utilities.EqualsIgnoreCase2( "INOUT", i ) || Utilities.EqualsIgnoreCase2( "IN/OUT", i ))
			{
				result = 2;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		#endregion

		// Parse SchemaInfo DataRowReader and return SchemaInfo
		protected internal virtual SchemaInfo CreateSchemaInfo(DataRowReader i, String p)
		{
			// When a catalog filter p is given, rows from other catalogs give null, and
			// GetSchemaInfos skips them. When p is null, every row is accepted.
			String catalogName = GetCatalogFromRow(i);
			String schemaName = GetSchemaFromRow(i);

			if (p == null || Utilities.EqualsIgnoreCase( p, catalogName ))
			{
				SchemaInfo resultSchemaInfo = new SchemaInfo(catalogName, schemaName, null);
				return resultSchemaInfo;
			}
			return null;
		}

		// Parse TableInfo DataRowReader and return TableInfo
		protected internal virtual TableInfo CreateTableInfo(DataRowReader i, String p, String s, bool v)
		{
			// The catalog and schema are read again from the row. The type comes from v alone:
			// true gives "TABLE" and false gives "VIEW".
			String catalogName = GetCatalogFromRow(i);
			String schemaName = GetSchemaFromRow(i);
			TableInfo resultTableInfo = new TableInfo(catalogName, schemaName, i.GetString("table_name"), (v ? "TABLE" : "VIEW"), null, null, false, null);

			return resultTableInfo;
		}

		protected internal virtual String GetColumnNameFromRow(DataRowReader i, String p, String s, String v)
		{
			// GetPrimaryKeyNames reads each key column through this hook. The base version reads
			// column_name and ignores the name arguments.
			String columnName = i.GetString("column_name");

			return columnName;
		}

		// Parse ColumnInfo DataRowReader and return ColumnInfo
		protected internal virtual ColumnInfo CreateColumnInfo(DataRowReader i, ExpressionList<String> p, String s, String v, String z)
		{
			// When the row lacks a name column, the name the caller passed in is used instead.
			String catalogName = i.GetStringOrDefault("table_catalog", s);
			String schemaName = i.GetStringOrDefault("table_schema", v);
			String tableName = i.GetStringOrDefault("table_name", z);
			String columnName = i.GetString("column_name");

			int dataType = MapSqlTypeNameToCode(i.GetString("data_type"));
			// A missing is_identity column counts as 0, so the column is not marked as identity.
			bool isIdentity = i.GetIntOrDefault("is_identity", 0) > 0;

			// The size takes the first value present among datetime_precision, numeric_precision
			// and character_maximum_length, and falls back to 2000. For example, a row with only
			// character_maximum_length = 50 gets 50, and a row with none of the three gets 2000.
			int columnSize = i.GetIntOrDefault("datetime_precision", i.GetIntOrDefault("numeric_precision", i.GetIntOrDefault("character_maximum_length", 2000)));
			string isSearchable = GetSearchableFlag(-99, i.GetString("data_type"));
			ExtraInfoMap extraInfo = new ExtraInfoMap();
			extraInfo.a("isSearchable", isSearchable);
			ColumnInfo resultColumnInfo;
			// Code 3 ("boolean") always gets a column size of 1, whatever the row reported.
			bool flag = dataType == 3;
			if (flag)
			{
				columnSize = 1;
			}
			int columnSequenceNumber = i.GetInt("ordinal_position");
			// Builds an identifier such as [db].[dbo].[Orders].[Id].
			String columnIdentifier = Utilities.FormatWith(@"[{0}].[{1}].[{2}].[{3}]", catalogName, schemaName, tableName, columnName);
			// The primary-key flag comes from p.Contains(columnName). GetColumns fills p from
			// CreateNameSet, which returns an empty list in the base class, so no column is
			// flagged there unless that hook is overridden.
			resultColumnInfo = new ColumnInfo(
				columnSequenceNumber,
				columnIdentifier,
				catalogName,
				schemaName,
				tableName,
				null,
				columnName,
				null,
				dataType,
				columnSize,
				SchemaHelper2.AdjustLength( dataType, columnSize ),
				i.GetInt( @"numeric_scale" ),
				MapCodeToTypeName( dataType ),
				false,
				true,
				false,
				Utilities.ParseBool( i.GetString( "is_nullable" ), false ),
				i.GetBoolOrFalse( "ISREADONLY" ),
				p.Contains( columnName ),
				isIdentity,
				null,
				null,
				extraInfo
			);
			return resultColumnInfo;
		}

		// Parse SpInfo DataRowReader and return SpInfo
		protected internal virtual SpInfo CreateSpInfo(DataRowReader i, String p, String s)
		{
			// The catalog p is the one GetSpInfos read from the row. The schema falls back to s
			// when the row has no specific_schema.
			String procedureName = i.GetString("specific_name");
			SpInfo resultSpInfo = new SpInfo( p, i.GetStringOrDefault("specific_schema", s), procedureName, i.GetString("routine_type"), null, null);
			return resultSpInfo;
		}

		// Parse SpParameterInfo DataRowReader and return SpParameterInfo
		protected internal virtual SpParameterInfo CreateSpParameterInfo(DataRowReader i, String p, String s, String v)
		{
			String procedureName = i.GetString("specific_name");
			String schemaName = i.GetStringOrDefault("specific_schema", s);
			String name = i.GetString("parameter_name");
			// The type code and the size are worked out the same way as in CreateColumnInfo,
			// including the fixed size of 1 for code 3.
			int jdbcType = MapSqlTypeNameToCode(i.GetString("data_type"));
			int columnSize = i.GetIntOrDefault("datetime_precision", i.GetIntOrDefault("numeric_precision", i.GetIntOrDefault("character_maximum_length", 2000)));
			int nullable;
			bool flag = jdbcType == 3;
			if (flag)
			{
				columnSize = 1;
			}
			// The code from ParseParameterMode (1, 2, 4 or 0) goes into the constructor slot held
			// by the local named nullable.
			nullable = ParseParameterMode(i.GetString("parameter_mode"));
			int num = i.GetInt("ordinal_position");
			// Builds an identifier such as [db].[dbo].[GetOrders].[@Id].
			String paramIdentifier = Utilities.FormatWith(@"[{0}].[{1}].[{2}].[@{3}]", p, schemaName, procedureName, name);
			SpParameterInfo resultSpParameterInfo = new SpParameterInfo(num, paramIdentifier, p, schemaName, procedureName, name, nullable, jdbcType, columnSize, SchemaHelper2.AdjustLength(jdbcType, columnSize), i.GetInt(@"numeric_scale"), false, MapCodeToTypeName(jdbcType), null, null);
			return resultSpParameterInfo;
		}

		#region Implements IDataAccess

		// Set IDataConnection for this IDataAccess
		public void SetConnection(IDataConnection i)
		{
			// A null connection clears the field but keeps the previous Logger.
			this.connection = i;
			bool p = this.connection != null;
			if (p)
			{
				this.Logger = this.connection.GetLogger();
			}
			return;
		}

		// Get SQL that returns the identity value
		protected internal virtual string GetIdentitySql(String i, String p, String s, String v)
		{
			// The base version returns null, so UpdateLastResultSet returns null after an insert
			// unless a subclass supplies the identity SQL.
			String query = null;

			return query;
		}

		protected internal virtual DbParameter CreateDbParameter(DbCommand i, QueryParameter p, SpParameterInfo s, int v)
		{
			// Builds one provider parameter from a QueryParameter and its optional procedure
			// metadata s, adds it to the command and returns it, so FillProcedureParameters can
			// change its direction afterwards.
			String TraceLogMessage = "Invoking createStatement. Name:{0}, Value:{1}";
			LogMessage( Utilities.FormatWith( TraceLogMessage, p.GetName(), p.GetValueAsString() ), InfoLogLevel );

			DbParameter dbParameter = i.CreateParameter();

			String pName = p.GetName();
			// The name is chosen in order: the query parameter's own name, then the metadata name,
			// then "p" followed by v. For example, with no names and v = 3 the result is "p3". An
			// unnamed query parameter gets the chosen name written back to it.
			if (Utilities.IsNullOrEmpty( pName ) && s != null)
			{
				pName = s.GetParameterName();
			}
			if (Utilities.IsNullOrEmpty( pName ))
			{
				pName = @"p" + v;
			}
			if (Utilities.IsNullOrEmpty( p.GetName() ))
			{
				p.SetName( pName );
			}

			// The query parameter's data type is mapped through the schema factory, and the mapped
			// type, cast to int, selects the conversion in ConvertParameterValue.
			DbType dbType = schemaFactory.MapDbType( (DbType)p.GetDataType() );
			object inputValue = ConvertParameterValue( p, (int)dbType );

			// Directions 0 and 2 carry an input value. A null value becomes DBNull.Value, because
			// ADO.NET parameters use DBNull to send SQL NULL.
			if (p.GetDirection() == 0 || p.GetDirection() == 2)
			{
				dbParameter.Value = inputValue == null ? DBNull.Value : inputValue;
			}

			// Direction 1 becomes Output and direction 2 becomes InputOutput. Direction 0 keeps
			// the provider's default Input.
			if (p.GetDirection() == 1 || p.GetDirection() == 2)
			{
				dbParameter.Direction = p.GetDirection() == 2 ? ParameterDirection.InputOutput : ParameterDirection.Output;
			}

			dbParameter.ParameterName = FormatParameterName( pName );

			if (s != null)
			{
				// The size is set only when procedure metadata is available.
				dbParameter.Size = s.GetColumnSize();
			}

			dbParameter.DbType = dbType;

			// Under the OLE DB dialect, DateTime parameters are switched to OleDbType.Date. The
			// cast relies on that dialect's commands creating OleDbParameter instances.
			if (dbParameter.DbType == DbType.DateTime && schemaFactory is OleDbDialect)
			{
                ((OleDbParameter)dbParameter).OleDbType = OleDbType.Date;
			}

            i.Parameters.Add( dbParameter );

			return dbParameter;
		}

		public void SetParent(IDataNode i)
		{
			// This access object takes no parent: SetParent does nothing, and GetParent and
			// GetNext below always return null.
			return;
		}

		public IDataNode GetParent()
		{
			IDataNode result = null;
			return result;
		}

		public IDataAccess GetNext()
		{
			IDataAccess result = null;
			return result;
		}

		public virtual void Connect()
		{

			// Connect does nothing if a connection object already exists, so a second call does
			// not reconnect. Disconnect clears the field, after which Connect builds a new
			// connection.
			bool flag = this.dbConnection != null;
			if (!flag)
			{
				flag = (this.connection == null);
				if (flag)
				{
					throw this.CreateDataAccessException("IDataConnection must be set.");
				}

				// A cache connection is replaced by a proxy built from its own properties, so the
				// property reads below see the converted settings.
				flag = this.connection is CacheDataConnection;
				if (flag)
				{
					this.connection = this.CreateProxyConnection((CacheDataConnection)this.connection);
				}

				// A missing or unparsable "commandtimeout" leaves the timeout at 30.
				this.commandTimeout = Utilities.ParseInt( this.connection.GetConnectionProperty( "commandtimeout" ), (int)30 );

				// The provider name falls back to "cacheprovider", and the connection string falls
				// back to "cacheconnection", when the main property is empty.
				string text = this.connection.GetConnectionProperty( "providername" );
				flag = Utilities.IsNullOrEmpty( text );
				if (flag)
				{
					text = this.connection.GetConnectionProperty( "cacheprovider" );
				}
				String connectionString = this.connection.GetConnectionProperty( "connectionstring" );
				flag = Utilities.IsNullOrEmpty( connectionString );
				if (flag)
				{
					connectionString = this.connection.GetConnectionProperty( "cacheconnection" );
				}
				this.schemaFactory = this.CreateSchemaFactory( text, connectionString, (TypedHashtable<string, string>)null );
				// A non-empty global AltQueryProcessor option is split on ';' and handed to the
				// schema factory as fallback providers. For example, "a;b" gives two entries.
				string altQueryProcessor = MySqlDbOptions.optionBuilder.GetConfigAsString( DbOptions.AltQueryProcessor );
				bool flag2 = altQueryProcessor.Length > 0;
				if (flag2)
				{
					string[] array = Utilities.SplitChar( altQueryProcessor, true, ';' );
					this.schemaFactory.SetFallbackProviders( array );
				}
				this.dbConnection = this.schemaFactory.CreateConnection2( connectionString );

				// The connection is opened only if it is Closed. If Open throws, the connection is
				// disposed and the field reset to null, so a later Connect starts over, and the
				// failure is raised as a NamedException carrying the provider's message.
				flag = this.dbConnection.State == System.Data.ConnectionState.Closed;
				if (flag)
				{
					try
					{
						this.dbConnection.Open();
					}
					catch (Exception ex)
					{
						this.dbConnection.Dispose();
						this.dbConnection = null;
						throw new NamedException(@"EnsureConnection", Utilities.FormatWith(@"Connection open failed: {0}", ex.Message));
					}
				}
				// The DataSourceInformation schema is read only for the log line. Any error here
				// is swallowed, so Connect still succeeds.
				try
				{
					DataTable schema = this.dbConnection.GetSchema("DataSourceInformation");
					flag = this.Logger != null;
					if (flag)
					{
						this.Logger.Log(InfoLogLevel, "", "RealDB Connected. Driver Name: '{0}', Driver Version: '{1}'", new string[]
						{
							string.Concat( schema.Rows[0]["DataSourceProductName"] ),
							string.Concat( schema.Rows[0]["DataSourceProductVersion"] )
						} );
					}
				}
				catch
				{
				}
				// This order matters: CreateRebuildOptions reads schemaFactory, which was set
				// above, and BuildStatementText later needs both queryProcessor and
				// rebuildOptions.
				this.autoCommit = true;
				this.queryProcessor = CreateQueryProcessor();
				this.rebuildOptions = CreateRebuildOptions();
			}
		}

		/*
		 * Commit transaction if autocommit is on, otherwise roll it back.
		 * If there is no transaction, do nothing.
		 * Close connection.
		 */
		public void Disconnect()
		{
			bool flag = this.transaction != null;
			if (flag)
			{
				flag = this.autoCommit;
				if (flag)
				{
					this.transaction.Commit();
				}
				else
				{
					this.transaction.Rollback();
				}
				this.transaction = null;
			}

			try
			{
				// The field is reset in finally, so EnsureOpen rejects later calls even if Close
				// throws.
				flag = (this.dbConnection != null && this.dbConnection.State != System.Data.ConnectionState.Closed);
				if (flag)
				{
					this.dbConnection.Close();
				}
			}
			finally
			{
				this.dbConnection = null;
			}
			return;
		}

		public void TestConnection()
		{
			Exception ex = null;
			try
			{
				// EnsureOpen runs inside the try, so an unopened connection is also reported
				// through the LocalizedFailure raised in finally.
				EnsureOpen();

				string text = "Invoking testConnection";
				LogMessage( text, InfoLogLevel );

				// The provider connection's public TestConnection method is found and called
				// through reflection when it exists. Without one, an open connection counts as a
				// successful test.
				MethodInfo method = this.dbConnection.GetType().GetMethod( "TestConnection" );
				bool flag = method != null;
				if (flag)
				{
					method.Invoke( this.dbConnection, new object[0] );
				}

				LogMessage( "Success testConnection. ", InfoLogLevel );
			}
			catch (Exception ex2)
			{
				// Reflection wraps the provider's exception in TargetInvocationException, so the
				// inner exception is unwrapped to report the real cause.
				bool flag = ex2 is TargetInvocationException;
				if (flag)
				{
					ex = ex2.InnerException;
				}
				else
				{
					ex = ex2;
				}
			}
			finally
			{
				// The failure is logged and rethrown from finally. Reaching this point with ex
				// still null means the test passed.
				bool flag = ex != null;
				if (flag)
				{
					LogMessage( "Error testConnection. ERROR:" + Utilities.GetMessage( ex ), InfoLogLevel );
					throw new LocalizedFailure("Test Connection: " + Utilities.GetMessage( ex ));
				}
			}
			return;
		}

		public virtual String[] GetCatalogs()
		{
			// The base versions of GetCatalogs and GetSchemas return null. Subclasses can fill
			// arrays through GetCatalogNames and GetSchemaInfos.
			String[] result = null;
			return result;
		}

		public virtual SchemaInfo[] GetSchemas(String i)
		{
			SchemaInfo[] result = null;
			return result;
		}

		public TableInfo[] GetTables(String i, String p, String s)
		{
			EnsureOpen();
			String text = @"Invoking getTables({0}, {1})";
			LogMessage( Utilities.FormatWith( text, i, p ), InfoLogLevel );
			// Only catalog i and schema p reach the schema query. The name argument s is not
			// passed on.
			TableInfo[] result = this.GetTables( i, p, true );
			return result;
		}

		public TableInfo[] GetViews(String i, String p, String s)
		{
			EnsureOpen();
			String text = @"Invoking getViews({0}, {1})";
			LogMessage( Utilities.FormatWith( text, i, p ), InfoLogLevel );
			TableInfo[] result = this.GetTables( i, p, false );
			return result;
		}

		public virtual ColumnInfo[] GetColumns(String i, String p, String s)
		{
			EnsureOpen();
			String text = @"Invoking getColumns({0}, {1}, {2})";
			LogMessage( Utilities.FormatWith( text, i, p, s ), InfoLogLevel );
			// CreateNameSet supplies the names used for the primary-key flag. The "Columns"
			// collection is restricted by catalog, schema and table in that order.
			ExpressionList<string> p2 = this.CreateNameSet( i, p, s );
			DataRowReader reader = new DataRowReader(this.dbConnection.GetSchema( "Columns", new String[]
			{
				i,
				p,
				s
			} ));
			ColumnInfo[] result = this.GetColumnInfos( reader, p2, i, p, s );
			return result;
		}

		public virtual IndexInfo[] GetIndexes(String i, String p, String s)
		{
			// Index metadata is not available in this base class: GetIndexes always throws.
			throw new MetaQueryException( @"Get_indexes is not supported." );
		}

		public virtual SpInfo[] GetProcedures(String i, String p, String s)
		{
			EnsureOpen();
			String text = @"Invoking getProcedures({0}, {1})";
			LogMessage( Utilities.FormatWith( text, i, p ), InfoLogLevel );
			// The "Procedures" collection is restricted by catalog and schema only. The procedure
			// name s is not used.
			DataRowReader reader = new DataRowReader(this.dbConnection.GetSchema( "Procedures", new String[]
			{
				i,
				p
			} ));
			SpInfo[] result = this.GetSpInfos( reader, i, p );
			return result;
		}

		public virtual SpParameterInfo[] GetProcedureParameters(String i, String p, String s)
		{
			EnsureOpen();

			String TraceLogMessage = @"Invoking getProcedureParameters({0}, {1}, {2})";
			LogMessage( Utilities.FormatWith( TraceLogMessage, i, p, s ), InfoLogLevel );

			// Restrictions are catalog, schema and procedure name. ResolveProcedureParameters and
			// GetProcedureParameterInfos call this to get procedure metadata.
			DataRowReader reader = new DataRowReader(this.dbConnection.GetSchema( "ProcedureParameters", new String[]
			{
				i,
				p,
				s
			} ));
			SpParameterInfo[] result = this.GetSpParameterInfos( reader, i, p, s );
			return result;
		}

		#region ExecuteQuery

		/// <summary>
		/// Resolves the SQL text, builds a command bound to the open transaction and timeout, and
		/// fills its parameters. Stored procedures are returned unexecuted; other statements run as
		/// a reader or as a non-query. The argument s is cast to CommandBehavior.
		/// </summary>
		public IResultSet ExecuteQuery(SQLQuery i, QueryParameterCollection p, int s)
		{
			EnsureOpen();
			String query = null;

			// An empty original query text is rejected before any command is created.
			if (Utilities.IsNullOrEmpty( i.GetQuery().GetOriginal() ))
			{
				throw ResourceMessages.CreateException( GetProviderName(), "The query string is empty.", new object[0] );
			}

			// When the passthrough property is true, the original text is sent unchanged, with no
			// rebuild and no procedure parameter resolution.
			bool passthrough = Utilities.ParseBool( connection.GetConnectionProperty( ProviderSettings.PassthroughQueryName ), false );
			if (passthrough)
			{
				query = i.GetQuery().GetOriginal();
			}
			else
			{
				// Command type 4 is treated as a stored procedure call. Its caller-supplied
				// parameters are replaced by a collection built from the procedure's metadata.
				query = ResolveSqlText( i );

				if (i.GetCommandType() == 4)
				{
					p = ResolveProcedureParameters( query, p );
				}
			}

			command = dbConnection.CreateCommand();
			command.CommandText = query;

			if (i.GetCommandType() == 4)
			{
				command.CommandType = CommandType.StoredProcedure;
			}

			if (this.transaction != null)
			{
				command.Transaction = this.transaction;
			}

			SetCommandTimeout( this.command, this.commandTimeout );

			// Procedure calls, whether by command type or because the parsed query says so, go
			// through FillProcedureParameters. Everything else uses FillQueryParameters.
			if (p != null && p.Size() > 0)
			{
				if (i.GetCommandType() == 4 || i.GetQuery().IsStoredProcedure())
				{
					FillProcedureParameters( command, i, p );
				}
				else
				{
					FillQueryParameters( this.command, p );
				}
			}

			// Stored procedures are not executed here. The prepared command and parameters go to
			// StoredProcedureResultSet.
			if (i.GetCommandType() == 4 || i.GetQuery().IsStoredProcedure())
			{
				return new StoredProcedureResultSet( command, p, this );
			}

			// An unparsed statement, or a data-changing or DDL statement type, runs through
			// ExecuteNonQuery. Only the remaining statements, such as a SELECT, open a reader.
			bool canNotGetResultSet =
				(
					i.GetQuery().GetStatement() == null ||
					i.GetQuery().GetStatementType() == StatementType.INSERT ||
					i.GetQuery().GetStatementType() == StatementType.UPDATE ||
					i.GetQuery().GetStatementType() == StatementType.UPSERT ||
					i.GetQuery().GetStatementType() == StatementType.DELETE ||
					i.GetQuery().GetStatementType() == StatementType.CREATE ||
					i.GetQuery().GetStatementType() == StatementType.ALTERTABLE ||
					i.GetQuery().GetStatementType() == StatementType.DROP ||
					i.GetQuery().GetStatementType() == StatementType.REPLICATE ||
					i.GetQuery().GetStatementType() == StatementType.CACHE ||
					i.GetQuery().GetStatementType() == StatementType.CHECKCACHE
				);

			if (canNotGetResultSet)
			{
				int num = 0;
				try
				{
					num = this.command.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					LogMessage( Utilities.FormatWith( @"Failed to execute {0}, {1}.", query, Utilities.GetMessage( ex ) ), ErrorLogLevel );
					throw ex;	//Relay exception
				}

				IResultSet iResultSet = null;
				// The follow-up result is fetched only for a parsed statement with auto-commit on
				// and no open transaction. UpdateLastResultSet then re-enters ExecuteQuery with a
				// new command.
				if (i.GetQuery().GetStatement() != null && autoCommit && this.transaction == null)
				{
					iResultSet = UpdateLastResultSet( i, p );
				}

				LogMessage( Utilities.FormatWith( @"Succeed to execute {0}, RowsAffected: {1}.", query, @"" + num ), InfoLogLevel );
				// Without a follow-up result, the caller gets an EmptyResultSet carrying the
				// rows-affected count.
				return (iResultSet == null) ? new EmptyResultSet( num ) : iResultSet;
			}
			else
			{
				// A value of 0 for s gives CommandBehavior.Default, which UpdateLastResultSet
				// uses.
				DbDataReader dbDataReader = command.ExecuteReader((CommandBehavior)s);
				if (dbDataReader == null)
				{
					return new EmptyResultSet( -1 );
				}

				LogMessage( Utilities.FormatWith( @"Succeed to execute {0}.", query ), InfoLogLevel );
				// The result set takes the open reader, and -1 marks an unknown rows-affected
				// count.
				return new DataReaderResultSet( dbDataReader, i.GetQuery().GetStatement(), -1, this );
			}
		}
		#endregion

		/// <summary>
		/// Preparing statements is not supported: PrepareQuery returns null.
		/// </summary>
		public IResultSet PrepareQuery(SQLQuery i)
		{
			// Not supported
			IResultSet result = null;
			return result;
		}

		public virtual BatchResult ExecuteBulkCopy(IResultSet i, SqlTable p, ExecutionOptions s)
		{
			// The handler comes from CreateResultNodeHandler on the first call and is kept for
			// later ones.
			if (this.resultNodeHandler == null)
			{
				this.resultNodeHandler = this.CreateResultNodeHandler();
			}

			BatchResult result = this.resultNodeHandler.ExecuteBulkCopy( i, p, s );
			return result;

		}

		public bool GetAutoCommit()
		{
			// Reports false while a transaction is open, even if auto-commit was set to true.
			return this.autoCommit && this.transaction == null;
		}

		public void SetAutoCommit(bool i)
		{
			// The flag affects only Disconnect's commit or rollback choice and ExecuteQuery's
			// follow-up query.
			EnsureOpen();
			this.autoCommit = i;
		}

		public void BeginTransaction()
		{
			this.EnsureOpen();
			this.LogMessage( @"Invoking beginTransaction. SQL: ", InfoLogLevel );
			// The isolation level is the last value given to SetIsolationLevel, or -1 cast to
			// IsolationLevel if none was set. The new transaction is attached to commands created
			// afterwards.
			this.transaction = this.dbConnection.BeginTransaction( (IsolationLevel)this.isolationLevel );
		}

		public void CommitTransaction()
		{
			this.EnsureOpen();
			this.LogMessage( @"Invoking commitTransaction. ", InfoLogLevel );
			// Commit does nothing when no transaction is open. After a commit, later commands run
			// without a transaction.
			bool flag = this.transaction != null;
			if (flag)
			{
				this.transaction.Commit();
				this.transaction = null;
			}
		}

		public void RollbackTransaction()
		{
			EnsureOpen();
			LogMessage( @"Invoking rollbackTransaction. ", InfoLogLevel );
			// Rollback does nothing when no transaction is open. After a rollback the field is
			// cleared, as with commit.
			bool flag = this.transaction != null;
			if (flag)
			{
				this.transaction.Rollback();
				this.transaction = null;
			}
		}

		public int GetIsolationLevel()
		{
			this.EnsureOpen();
			int result;
			// An open transaction reports its own level. Otherwise the stored value, -1 by
			// default, is returned.
			if (this.transaction != null)
			{
				result = (int)this.transaction.IsolationLevel;
			}
			else
			{
				result = this.isolationLevel;
			}
			return result;
		}

		public void SetIsolationLevel(int i)
		{
			EnsureOpen();
			// The new level applies only to transactions begun afterwards.
			isolationLevel = i;
		}

		public virtual DbOption GetDbOption()
		{
			// Built with a default DbOptionBuilder on first use. Later calls return the same
			// instance.
			bool flag = this.dbOption == null;
			if (flag)
			{
				DbOptionBuilder dbOptionBuilder = new DbOptionBuilder();
				this.dbOption = new DbOption( dbOptionBuilder );
			}
			DbOption result = this.dbOption;
			return result;
		}

		#endregion

		#region Implements Common
		// Throws when the underlying connection is not opened
		public void EnsureOpen()
		{
			// Only the reference is checked, not the connection's State.
			bool flag = this.dbConnection == null;
			if (flag)
			{
				object[] array = new object[1];
				array[0] = GetProviderName();
				throw ResourceMessages.CreateException( GetProviderName(), "The '{0}' connection is not opened", array );
			}
		}

		public virtual ExpressionList<string> CreateNameSet(string i, string p, string s)
		{
			// The base set is empty, so GetColumns flags no column as a primary key.
			ExpressionList<string> result = new ExpressionList<string>();
			return result;
		}

		// Let connection point to DbConnection compatible object
		public DbConnection GetDbConnection()
		{
			DbConnection result = dbConnection;
			return result;
		}

		public ProviderBase GetSchemaFactory()
		{
			ProviderBase result = schemaFactory;
			return result;
		}

		//Merge
		public virtual void MergeTables(SqlTable i, SqlTable p)
		{
			String text = "The merge operation is not supported in {0} data base.";
			object[] array = new object[1];
			array[0] = GetProviderName();
			string message = ResourceMessages.Format( text, array );
			throw new MetaQueryException( message );
		}
		//Temp
		public virtual SqlTable CreateTempTable(SqlTable i, SqlTable p, bool s)
		{
			String text = "The create temp table operation is not supported in {0} data base.";
			object[] array = new object[1];
			array[0] = GetProviderName();
			string message = ResourceMessages.Format( text, array );
			throw new MetaQueryException( message );
		}

		public virtual DbCommand PrepareUpsertCommand(SqlTable i, ColumnInfo[] p, out DataTable s)
		{
			String text = "'{0}' operation is not supported in '{1}' database.";
			object[] array = new object[2];
			array[0] = "Prepare Upsert Statement";
			array[1] = GetProviderName();
			string message = ResourceMessages.Format( text, array );
			throw new MetaQueryException( message );
		}

		public virtual void SetUpsertParameters(DataTable i, ColumnInfo[] p, object[] s)
		{
			String text = "'{0}' operation is not supported in '{1}' database.";
			object[] array = new object[2];
			array[0] = "Set Upsert Statement Parameters";
			array[1] = GetProviderName();
			string message = ResourceMessages.Format( text, array );
			throw new MetaQueryException( message );
		}
		#endregion

		// Build SQL string from SqlStatement without alias.
		public virtual string BuildStatementText(SqlStatement i)
		{
			// Parses the statement, lets the query processor modify it, and rebuilds the text with
			// limit and offset enabled. The result is parsed again and passed to the schema
			// factory for the final text.
			SqlParser sqlParser = new SqlParser(i);
			if (this.queryProcessor != null)
			{
				this.queryProcessor.Modify( sqlParser );
			}

			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();

			// Working on a clone keeps the limit and offset flags out of the shared
			// rebuildOptions, which BuildTableName and QuoteIdentifier use as they are.
			RebuildOptions buildOptions = this.rebuildOptions.Clone();
			buildOptions.SetUseLimit(true);
			buildOptions.SetUseOffset(true);
			sqlBuilder.SetBuildOptions( buildOptions );

			sqlBuilder.SetStatement( sqlParser.GetStatement() );
			string expression = sqlBuilder.Build();
			string result = schemaFactory.BuildStatement( SqlParser.Parse( expression ) );
			return result;
		}

		// Execute select COUNT(*) from t;
		protected internal DataRowReader ExecuteQueryReader(string i, QueryParameterCollection p)
		{
			// Uses the same transaction and timeout rules as ExecuteQuery. FillQueryParameters
			// does nothing for a null or empty collection.
			DbCommand dbCommand = dbConnection.CreateCommand();
			dbCommand.CommandText = i;
			if (transaction != null)
			{
				dbCommand.Transaction = transaction;
			}

			SetCommandTimeout( dbCommand, commandTimeout );
			FillQueryParameters( dbCommand, p );

			// The open reader is wrapped in a DataRowReader and returned. Release on that wrapper
			// ends its use.
			DbDataReader reader = dbCommand.ExecuteReader();
			DataRowReader res = new DataRowReader(reader);
			return res;
		}

		// Generic GetTables
		protected internal virtual TableInfo[] GetTables(String i, String p, bool s)
		{
			// The "Tables" restrictions are catalog, schema, no name filter, and a table type of
			// "BASE TABLE" or "VIEW" chosen by s.
			DataRowReader reader = new DataRowReader(this.dbConnection.GetSchema( "Tables", new String[]
			{
				i,
				p,
				null,
				s ? "BASE TABLE" : "VIEW"
			} ));
			TableInfo[] result = GetTableInfos( reader, i, p, s );
			return result;
		}

		// Get a value from a resultSet by columnIndex
		protected internal virtual object ReadReaderValue(IDataReader i, int p, int s)
		{
			// The base version returns the reader's value at index p as it is, including DBNull.
			object @object = i.GetValue( p );
			object result = @object;
			return result;
		}

		// Handle exception for invalid dates with connection property,
		// ReplaceInvalidDatesWithNull.
		protected internal virtual object UnwrapValue(object i, int p, int s)
		{
			// A DateValue becomes a UTC DateTime. Every other value passes through unchanged, and
			// the base version takes no account of p or s.
			object result = i;
			bool flag = result is DateValue;
			if (flag)
			{
				result = ((DateValue)result).ToUtcValue().ToDateTime();
			}
			return result;
		}

		// Get RebuildOptions for SqlBuilder from DatabaseMetaData
		protected internal virtual RebuildOptions CreateRebuildOptions()
		{
			// Both identifier-case flags come from connection properties that default to false
			// when missing or unparsable.
			RebuildOptions rebuildOptions = schemaFactory.GetRebuildOptions();
			rebuildOptions.SetStoresLowercaseIdentifiers( Utilities.ParseBool(GetConnectionProperty( @"StoresLowerCaseIdentifiers"), false) );
			rebuildOptions.SetStoresUpperCaseIdentifiers( Utilities.ParseBool(GetConnectionProperty( @"StoresUpperCaseIdentifiers"), false) );
			RebuildOptions result = rebuildOptions;
			return result;
		}

		// DBMS like Mysql can't reconize table other than lowercase. (http://dev.mysql.com/doc/refman/5.0/en/identifiers.html)
		protected internal virtual String FormatParameterName(String i)
		{
			// Every parameter name passes through this hook before it is set on a DbParameter. The
			// base version returns the name unchanged.
			String result = i;
			return result;
		}

		// Build SQL string from SQLQuery 
		// Rebuild SQLQuery with DB Metadata (ex: Case Sensitive)
		protected internal String ResolveSqlText(SQLQuery i)
		{
			// Produces the text ExecuteQuery sends. For command type 4 it is a rebuilt procedure
			// name. Otherwise it is the rebuilt statement, or the original text when parsing
			// failed or produced no statement.
			String resultSql = null;

			SqlParser query = i.GetQuery();
			LogMessage( @"Invoking resolveSQLText. SQL: " + query.GetOriginal(), InfoLogLevel );

			// Rebuild SQLQueury.

			if (i.GetCommandType() == 4)
			{
				// resultSql is still null at this point, so the original text is always used as
				// the procedure name.
				if (Utilities.IsNullOrEmpty( resultSql ))
				{
					resultSql = query.GetOriginal();
				}

				// Resolve Stored Procudure Paramters
				String[] array = Asn1Codec.IntParser.SplitName( new SqlTokenizer(resultSql) );
				SqlTable table;
				if (array.Length == 3)
				{
					table = new SqlTable(array[0], array[1], array[2]);
				}
				else
				{
					if (array.Length == 2)
					{
						table = new SqlTable( null, array[0], array[1], array[1] );
					}
					else
					{
						table = new SqlTable( null, (String)null, array[0], array[0] );
					}
				}
				// The name is rendered with the shared rebuildOptions, so it follows the
				// provider's quoting and identifier case.
				resultSql = this.BuildTableName(table);
			}
			else
			{
				if (query.GetFailedParseException() == null)
				{
					if (query.GetStatement() != null)
					{
						resultSql = BuildStatementText(query.GetStatement());
					}
					else
					{
						resultSql = query.GetOriginal();
					}
				}
				else
				{
					resultSql = query.GetOriginal();
				}
			}

			LogMessage( "Success build query string. SQL:" + resultSql, InfoLogLevel );
			String result = resultSql;
			return result;
		}

		protected internal String GetConnectionProperty(String i)
		{
			String result;
			// Returns null while no IDataConnection is set.
			bool flag = this.connection != null;
			if (flag)
			{
				result = this.connection.GetConnectionProperty( i );
			}
			else
			{
				result = null;
			}

			return result;
		}

		protected internal String[] GetCatalogNames(DataRowReader i)
		{
			ExpressionList<String> p = new ExpressionList<String>();
			bool flag = i != null;
			if (flag)
			{
				// Empty catalog names and names already listed are skipped. The reader is released
				// after the loop.
				while (i.MoveNext())
				{
					String text = GetCatalogFromRow(i);
					flag = (Utilities.IsNullOrEmpty( text ) || p.Contains( text ));
					if (!flag)
					{
						LogMessage( Utilities.FormatWith( @"CatalogInfo Catalog:{0}", text ), InfoLogLevel );
						p.Add( text );
					}
				}
				i.Release();
			}

			LogMessage( @"Success getCatalogs. CatalogCount:" + p.GetCount(), InfoLogLevel );
			String[] array = p.ToTypedArray( typeof( String ) );
			return array;
		}

		protected internal SchemaInfo[] GetSchemaInfos(DataRowReader i, String p)
		{
			// Rows rejected by CreateSchemaInfo are skipped, and duplicates are detected by
			// comparing catalog and schema without regard to case. The log line inside the loop is
			// written only when a duplicate is found.
			ExpressionList<SchemaInfo> list = new ExpressionList<SchemaInfo>();
			bool flag = i != null;
			if (flag)
			{
				while (i.MoveNext())
				{
					SchemaInfo schemaInfo = this.CreateSchemaInfo( i, p );
					flag = schemaInfo != null;
					if (flag)
					{
						bool flag2 = false;
						for (int j = 0; j < list.GetCount(); j++)
						{
							SchemaInfo schemaInfo2 = list.GetAt( j );
							flag = (Utilities.EqualsIgnoreCase( schemaInfo.GetCatalogName(), schemaInfo2.GetCatalogName() ) && Utilities.EqualsIgnoreCase( schemaInfo.GetSchemaName(), schemaInfo2.GetSchemaName() ));
							if (flag)
							{
								LogMessage( Utilities.FormatWith( @"SchemaInfo Catalog:{0}, Schema:{1}", schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName() ), InfoLogLevel );
								flag2 = true;
								break;
							}
						}
						flag = !flag2;
						if (flag)
						{
							list.Add( schemaInfo );
						}
					}
				}
				i.Release();
			}

			LogMessage( @"Success getSchemas. SchemaCount:" + list.GetCount(), InfoLogLevel );
			SchemaInfo[] array = list.ToTypedArray( typeof( SchemaInfo ) );
			return array;
		}

		protected internal TableInfo[] GetTableInfos(DataRowReader i, String p, String s, bool v)
		{
			// Every row that yields a TableInfo is kept, with no deduplication. The reader is
			// released once the rows are read.
			String TraceLogMessage = @"Invoking getTables({0}, {1}, {2})";
			LogMessage( Utilities.FormatWith( TraceLogMessage, p, s, v + @"" ), InfoLogLevel );

			ExpressionList<TableInfo> list = new ExpressionList<TableInfo>();

			bool flag = i != null;
			if (flag)
			{
				while (i.MoveNext())
				{
					String text = GetCatalogFromRow(i);
					String text2 = GetSchemaFromRow(i);
					TableInfo tableInfo = CreateTableInfo( i, text, text2, v );
					flag = tableInfo != null;
					if (flag)
					{
						LogMessage( Utilities.FormatWith( @"TableInfo Catalog:{0}, Schema:{1}, Name:{2}", tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName() ), InfoLogLevel );
						list.Add( tableInfo );
					}
				}
				i.Release();
			}

			LogMessage( @"Success getTables. tableCount:" + list.GetCount(), InfoLogLevel );
			TableInfo[] array = list.ToTypedArray( typeof( TableInfo ) );
			return array;
		}

		protected internal ColumnInfo[] GetColumnInfos(DataRowReader i, ExpressionList<String> p, String s, String v, String z)
		{
			ExpressionList<ColumnInfo> list = new ExpressionList<ColumnInfo>();
			bool flag = i != null;
			if (flag)
			{
				while (i.MoveNext())
				{
					// Catalog and schema come from each row, and the table name z comes from the
					// caller as the fallback.
					String catalogName = GetCatalogFromRow(i);
					String schemaName = GetSchemaFromRow(i);
					ColumnInfo columnInfo = this.CreateColumnInfo( i, p, catalogName, schemaName, z );
					flag = columnInfo != null;
					if (flag)
					{
						LogMessage( Utilities.FormatWith( @"ColumnInfo Name:{0}, Type:{1}, TypeCode:{2}", columnInfo.GetColumnName(), columnInfo.GetDataTypeName(), @"" + columnInfo.GetDataType() ), InfoLogLevel );
						list.Add( columnInfo );
					}
				}
				i.Release();
			}
			LogMessage( @"Success getColumns. columnCount:" + list.GetCount(), InfoLogLevel );
			ColumnInfo[] aray = list.ToTypedArray( typeof( ColumnInfo ) );
			return aray;
		}

		protected internal SpInfo[] GetSpInfos(DataRowReader i, String p, String s)
		{
			ExpressionList<SpInfo> list = new ExpressionList<SpInfo>();
			bool flag = i != null;
			if (flag)
			{
				while (i.MoveNext())
				{
					// The catalog argument p is replaced on every row by the row's own catalog.
					p = GetSpCatalogFromRow(i);
					SpInfo spInfo = CreateSpInfo( i, p, s );
					flag = spInfo != null;
					if (flag)
					{
						LogMessage( Utilities.FormatWith( @"SpInfo Catalog:{0}, Schema:{1}, Name:{2}", spInfo.GetCatalogName(), spInfo.GetSchemaName(), spInfo.GetProcedureName() ), InfoLogLevel );
						list.Add( spInfo );
					}
				}
				i.Release();
			}
			LogMessage( @"Success getProcedures. Count:" + list.GetCount(), InfoLogLevel );
			SpInfo[] array = list.ToTypedArray( typeof( SpInfo ) );
			return array;
		}

		protected internal SpParameterInfo[] GetSpParameterInfos(DataRowReader i, String p, String s, String v)
		{
			ExpressionList<SpParameterInfo> list = new ExpressionList<SpParameterInfo>();
			bool flag = i != null;
			if (flag)
			{
				while (i.MoveNext())
				{
					// As in GetSpInfos, the catalog argument is overwritten per row before the
					// description is built.
					p = GetSpCatalogFromRow(i);
					SpParameterInfo spParameterInfo = CreateSpParameterInfo( i, p, s, v );
					flag = spParameterInfo != null;
					if (flag)
					{
						LogMessage( Utilities.FormatWith( @"SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", spParameterInfo.GetProcedureName(), spParameterInfo.GetParameterName(), spParameterInfo.GetDataTypeName(), @"" + spParameterInfo.GetDataType() ), InfoLogLevel );
						list.Add( spParameterInfo );
					}
				}
				i.Release();
			}
			LogMessage( @"Success getProcedureParameters. Count:" + list.GetCount(), InfoLogLevel );
			SpParameterInfo[] aray = list.ToTypedArray( typeof( SpParameterInfo ) );
			return aray;
		}

		protected internal ExpressionList<string> GetPrimaryKeyNames(DataRowReader i, string p, string s, string v)
		{
			// Collects the non-empty column names in row order. Duplicate names are kept.
			ExpressionList<String> list = new ExpressionList<String>();
			bool flag = i != null;
			if (flag)
			{
				while (i.MoveNext())
				{
					String text = this.GetColumnNameFromRow( i, p, s, v );
					flag = Utilities.IsNullOrEmpty( text );
					if (!flag)
					{
						LogMessage( @"PrimaryKey: " + text, InfoLogLevel );
						list.Add( text );
					}
				}
				i.Release();
			}

			LogMessage( @"Success getPrimaryKeys. Count:" + list.GetCount(), InfoLogLevel );
			ExpressionList<String> result = list;
			return result;
		}

		protected internal int ParseParameterDirection(string i)
		{
			// Uses the same mapping as ParseParameterMode: IN to 1, OUT to 4, INOUT or IN/OUT to
			// 2, and anything else to 0.
			int result;
			if (Utilities.EqualsIgnoreCase2( "IN", i ))
			{
				result = 1;
			}
			else if (Utilities.EqualsIgnoreCase2( "OUT", i ))
			{
				result = 4;
			}
			else if (Utilities.EqualsIgnoreCase2( "INOUT", i ) || Utilities.EqualsIgnoreCase2( "IN/OUT", i ))
			{
				result = 2;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		// Check if connected server supports schema or not
		protected internal bool IsServerVersionNewer()
		{
			// If the schema factory returns non-empty index SQL, the answer is false at once.
			// Otherwise the server's major version is compared with the one from GetSchemaName,
			// and the minor version decides a tie. For example, server "11.0.2100" against "10.50"
			// gives true, and "10.40" against "10.50" gives false.
			String text = this.schemaFactory.BuildIndexSql( "dummy", "dummy", new ExpressionList<string>(), new int[0] );

			bool flag = !Utilities.IsNullOrEmpty( text );
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				try
				{
					String minimumVersion = schemaFactory.GetSchemaName();
					flag = (minimumVersion == null);
					bool result2;
					if (flag)
					{
						result2 = false;
					}
					else
					{
						String text3 = null;
						text3 = this.dbConnection.ServerVersion;
						String[] array = Utilities.SplitString( text3, true, "." );
						String[] array2 = Utilities.SplitString( minimumVersion, true, "." );
						// Any parse failure, or a version without a minor part when the majors
						// tie, throws and is caught below, giving false.
						int num = Utilities.ParseIntStrict( array[0] );
						int num2 = Utilities.ParseIntStrict( array2[0] );
						flag = (num > num2);
						if (flag)
						{
							result2 = true;
						}
						else
						{
							flag = (num == num2);
							if (flag)
							{
								flag = (Utilities.ParseIntStrict( array[1] ) >= Utilities.ParseIntStrict( array2[1] ));
								if (flag)
								{
									result2 = true;
								}
								else
								{
									result2 = false;
								}
							}
							else
							{
								result2 = false;
							}
						}
					}
					result = result2;
				}
				catch (Exception)
				{
					result = false;
				}
			}
			return result;
		}

		//For CACHE Table
		protected internal string BuildTableName(SqlTable i)
		{
			// Uses the shared rebuildOptions without cloning, so Connect must have run.
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetBuildOptions( rebuildOptions );
			string result = sqlBuilder.BuildTable( i );
			return result;
		}

		// Quote identifier
		protected internal string QuoteIdentifier(string i)
		{
			// Quoting follows the shared rebuildOptions set up by Connect.
			String result = rebuildOptions.QuoteIdentifierWithDot( i );
			return result;
		}

		// Creates the implementation of BaseSyncer for insert with Upsert Method.
		protected internal virtual BaseSyncer CreateResultNodeHandler()
		{
			// ExecuteBulkCopy uses the returned handler, and subclasses can override this hook to
			// supply a different one.
			BaseSyncer result = new SchemaSyncer(this, Logger);
			return result;
		}

		// Get parameterized query and QueryParameterCollection
		void FillQueryParameters(DbCommand i, QueryParameterCollection p)
		{
			// Null or empty collections add nothing. Commands exposing a public BindByName
			// property have it set to true through reflection, so parameters bind by name rather
			// than by position.
			bool flag = (p == null || p.Size() <= 0);
			if (!flag)
			{
				PropertyInfo propertyInfo = i.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
				if (propertyInfo != null)
				{
					propertyInfo.SetValue( i, true, new object[0] );
				}

				int num = 0;
				for (int j = 0; j < p.Size(); j++)
				{
					// Sets up the query parameter
					QueryParameter queryParameter = p.Get( j );

					// Generated names count from 1, so the first unnamed parameter becomes "p1".
					++num;

					LogMessage( Utilities.FormatWith( @"Invoking fillQueryParams. Name:{0}, Value:{1}", queryParameter.GetName(), queryParameter.GetValueAsString() ), InfoLogLevel );

					DbParameter dbParameter = i.CreateParameter();

					DbType dbType = schemaFactory.MapDbType( (DbType)queryParameter.GetDataType() );
					// Here the conversion is chosen by the parameter's own data type code, not by
					// the mapped DbType as in CreateDbParameter.
					object value = ConvertParameterValue( queryParameter, queryParameter.GetDataType() );

					// Only direction 0 gets a value, with null sent as DBNull. No Direction is set
					// here, so every parameter keeps the provider's default.
					if (queryParameter.GetDirection() == 0)
					{
						dbParameter.Value = ((value == null) ? DBNull.Value : value);
					}

					String paramName = queryParameter.GetName();
					if (Utilities.IsNullOrEmpty( paramName ))
					{
						paramName = @"p" + num;
					}
					dbParameter.ParameterName = FormatParameterName( paramName );
					dbParameter.DbType = dbType;

					// Same OLE DB date adjustment as in CreateDbParameter.
					if (dbParameter.DbType == DbType.DateTime && schemaFactory is OleDbDialect)
					{
                        ((OleDbParameter)dbParameter).OleDbType = OleDbType.Date;
					}

                    i.Parameters.Add( dbParameter );
				}
			}
		}

		// Get parameterized stored procedure and QueryParameterCollection
		void FillProcedureParameters(DbCommand i, SQLQuery p, QueryParameterCollection s)
		{
			bool flag = (s == null || s.Size() <= 0);
			if (!flag)
			{
				PropertyInfo propertyInfo = i.GetType().GetProperty("BindByName", BindingFlags.Instance | BindingFlags.Public);
				if (propertyInfo != null)
				{
					propertyInfo.SetValue( i, true, new object[0] );
				}

				int num = 0;
				String text = schemaFactory.GetParameterFormat();
				flag = Utilities.IsNullOrEmpty( text );
				if (!flag)
				{
					text = StringUtil.h( text, 0, 1 );
				}
				// Procedure metadata for pairing with the parameters. It may hold nulls when the
				// procedure name is unknown.
				SpParameterInfo[] array = GetProcedureParameterInfos( p, s );

				// The first pass adds RETURN_VALUE output parameters before all others and marks
				// them ReturnValue. The second pass adds the rest in collection order, continuing
				// the same name counter.
				for (int j = 0; j < s.Size(); j++)
				{
					QueryParameter queryParameter = s.Get( j );
					string name = queryParameter.GetName();
					flag = (@"RETURN_VALUE".Equals( name ) && queryParameter.GetDirection() == 1);
					if (flag)
					{
						num++;
						DbParameter dbParameter = CreateDbParameter( i, queryParameter, null, num );
						dbParameter.Direction = ParameterDirection.ReturnValue;
					}
				}

				for (int j = 0; j < s.Size(); j++)
				{
					QueryParameter queryParameter = s.Get( j );
					string name = queryParameter.GetName();
					flag = (!@"RETURN_VALUE".Equals( name ) || queryParameter.GetDirection() != 1);
					if (flag)
					{
						num++;
						CreateDbParameter( i, queryParameter, array[j], num );
					}
				}
			}
		}


		protected internal object ConvertParameterValue(QueryParameter i, int p)
		{
			// A missing parameter or a null original value converts to null without checking the
			// type code.
			bool flag = i == null || i.GetOriginalValue() == null;
			object result;
			if (flag)
			{
				result = null;
			}
			else
			{
				object originalValue = i.GetOriginalValue();
				int num = 0;
				// When ReplaceInvalidDatesWithNull parses as true, ReplaceInvalidDateValue is
				// passed to UnwrapValue.
				flag = !Utilities.ParseBool(GetConnectionProperty( @"ReplaceInvalidDatesWithNull"), false);
				if (!flag)
				{
					num = ReplaceInvalidDateValue;
				}
				originalValue = UnwrapValue( originalValue, p, num );
				String valueAsString;
				switch (p)
				{
					// Codes 1 and 13 accept only byte arrays and throw for anything else.
					case 1:
						if (!( originalValue is byte[] ))
						{
							throw this.CreateDataAccessException( "The value of parameter '" + i.GetName() + "' is not a valid binaray data." );
						}
						break;
					case 13:
						if (!( originalValue is byte[] ))
						{
							throw this.CreateDataAccessException( "The value of parameter '" + i.GetName() + "' is not a valid blob data." );
						}
						break;
					// A non-bool value is parsed from its string form, with false as the fallback.
					case 3:
						if (!( originalValue is bool ))
						{
							originalValue = Utilities.ParseBool(i.GetValueAsString(), false);
						}
						break;
					// Codes 5, 6, 17 and 9 keep the unwrapped value unchanged.
					case 5:
					case 6:
						break;
					// Code 7 is converted to decimal and code 8 to double; unparsable text becomes
					// zero and empty text becomes null.
					case 7:
						if (!( originalValue is decimal ))
						{
							valueAsString = i.GetValueAsString();
							if (Utilities.IsNullOrEmpty( valueAsString ))
							{
								originalValue = null;
							}
							else
							{
								decimal decimalValue;
								originalValue = decimal.TryParse( valueAsString, NumberStyles.Float, CultureInfo.InvariantCulture, out decimalValue ) ? decimalValue : 0m;
							}
						}
						break;
					case 8:
						if (!( originalValue is double ))
						{
							valueAsString = i.GetValueAsString();
							if (Utilities.IsNullOrEmpty( valueAsString ))
							{
								originalValue = null;
							}
							else
							{
								originalValue = Utilities.ParseDouble( valueAsString, 0.0 );
							}
						}
						break;
					// Code 15 follows the same pattern with float: empty text becomes null and
					// unparsable text becomes 0.
					case 15:
						if (!( originalValue is float ))
						{
							valueAsString = i.GetValueAsString();
							if (Utilities.IsNullOrEmpty( valueAsString ))
							{
								originalValue = null;
							}
							else
							{
								originalValue = Utilities.ParseFloat( valueAsString, 0f );
							}
						}
						break;
					// For codes 2, 10 and 11, a bool becomes 1 or 0 and an int passes through.
					// Other values are parsed from text: "42" gives 42, "abc" gives 0, and empty
					// text gives null.
					case 2:
					case 10:
					case 11:
						if (originalValue is bool)
						{
							originalValue = (bool)originalValue ? 1 : 0;
						}
						else if (!( originalValue is int ))
						{
							valueAsString = i.GetValueAsString();
							if (Utilities.IsNullOrEmpty( valueAsString ))
							{
								originalValue = null;
							}
							else
							{
								originalValue = Utilities.ParseInt( valueAsString, 0 );
							}
						}
						break;
					// Code 12 accepts int or long as they are. Text goes through long.Parse, so
					// unlike the other numeric cases, non-numeric text throws rather than becoming
					// zero.
					case 12:
						if (!( originalValue is int || originalValue is long ))
						{
							valueAsString = i.GetValueAsString();
							if (Utilities.IsNullOrEmpty( valueAsString ))
							{
								originalValue = null;
							}
							else
							{
								originalValue = long.Parse( valueAsString );
							}
						}
						break;
					case 17:
						break;
					// Code 16 always sends the parameter's string form.
					case 16:
						originalValue = i.GetValueAsString();
						break;
					case 9:
						break;
					// Any other code is rejected, and the message names the parameter's declared
					// data type.
					default:
						throw this.CreateDataAccessException( @"Does not support data type: " + i.GetDataType() + @"." );
				}
				result = originalValue;
			}
			return result;
		}

		// Updates the lastResultSet when insert via Upsert Method.
		// If there is a column has auto-increment attribute, users can get next value by ResultSet.GetIdentityValueSql().
		protected internal IResultSet UpdateLastResultSet(SQLQuery i, QueryParameterCollection p)
		{
			// After a non-query statement, fetches rows for the caller: the new identity value
			// after an INSERT, or the affected rows after an UPDATE. Other statements give null.
			LogMessage( @"Invoking updateLastResultSet. ", InfoLogLevel );
			SqlTable table = i.GetQuery().GetStatement().GetTable();

			if (i.GetQuery().GetInsert() != null)
			{
				// Looks up the target table's columns and stops at the first one marked
				// auto-increment.
				ColumnInfo[] columns = GetColumns( table.GetCatalog(), table.GetSchema(), table.GetName() );
				string text = null;
				int num = 0;
				while (columns != null && num < columns.Length)
				{
					bool flag2 = columns[num].GetIsAutoIncrement();
					if (flag2)
					{
						text = columns[num].GetColumnName();
						break;
					}
					num++;
				}
				bool flag = Utilities.IsNullOrEmpty( text );
				if (!flag)
				{
					String text2 = this.GetIdentitySql( text, table.GetCatalog(), table.GetSchema(), table.GetName() );
					LogMessage( "getIdentityValueSql: " + text2, InfoLogLevel );
					flag = Utilities.IsNullOrEmpty( text2 );
					if (!flag)
					{
						// The identity SQL runs through ExecuteQuery as command type 1, with no
						// parameters and default behavior.
						return ExecuteQuery( new SQLQuery( SqlParser.Parse( text2 ), 1 ), null, 0 );
					}
				}
			}
			else
			{
				bool flag2 = i.GetQuery().GetUpdate() != null;
				if (flag2)
				{
					// For an UPDATE, a SELECT * is built over the same table and criteria.
					// Parameter values are bound into the parsed query, using the preferred date
					// formats, and the rebuild options resolve them inline, so the select runs
					// without parameters.
					SqlUpdateStatement update = i.GetQuery().GetUpdate();
					SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder(schemaFactory.GetDialect());

					RebuildOptions rebuildOptions = this.rebuildOptions.Clone();
					rebuildOptions.SetResolveParameterValues( true );
					sqlBuilder.SetBuildOptions( rebuildOptions );
					sqlBuilder.SetStatement( new SqlSelectStatement(sqlBuilder.GetDialectProcessor()) );
					SchemaHelper.BindParameters( i.GetQuery(), p, MySqlDbOptions.optionBuilder.GetConfigAsStringArray( DbOptions.PreferredDateFormats, new string[0] ) );
					SqlCollection<SqlColumn> sqlColumns = new SqlCollection<SqlColumn>();
					sqlColumns.Add( new SqlWildcardColumn() );
					sqlBuilder.SetColumns( sqlColumns );
					sqlBuilder.SetCriteria( update.GetCriteria() );
					sqlBuilder.SetTable( update.GetTable() );
					LogMessage( "Select SQL: " + sqlBuilder.Build(), InfoLogLevel );
					return ExecuteQuery( new SQLQuery( SqlParser.Parse( sqlBuilder.Build() ), 1 ), null, 0 );
				}
			}

			return null;
		}

		private QueryParameterCollection ResolveProcedureParameters(string i, QueryParameterCollection p)
		{
			string str = null;
			string str2 = null;
			string str3 = null;
			// The procedure name from the command text is split into catalog, schema and name
			// parts for the metadata lookup.
			string[] array = Asn1Codec.IntParser.SplitName( new SqlTokenizer(i) );
			if (array[0] != null)
			{
				str = array[0];
			}
			if (array[1] != null)
			{
				str2 = array[1];
			}
			if (array[2] != null)
			{
				str3 = array[2];
			}
			SpParameterInfo[] procedureParameters = GetProcedureParameters( str, str2, str3 );
			// Positional matching is used only when no supplied parameter has a name. A single
			// named parameter switches everything to name lookup.
			bool flag = true;
			if (p != null)
			{
				foreach (QueryParameter param in p)
				{
					if (!Utilities.IsNullOrEmpty( param.GetName() ))
					{
						flag = false;
						break;
					}
				}
			}
			// When the first metadata entry is RETURN_VALUE with type 5, positions shift by one.
			// For example, with metadata [RETURN_VALUE, @a, @b] and values [x, y], @a gets x at
			// index 0 and @b gets y at index 1.
			bool flag2 = false;
			if (procedureParameters.Length > 0 && Utilities.EqualsIgnoreCase( procedureParameters[0].GetParameterName(), "RETURN_VALUE" ))
			{
				flag2 = (procedureParameters[0].GetParamType() == 5);
			}
			QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
			for (int i2 = 0; i2 < procedureParameters.Length; i2++)
			{
				SpParameterInfo spParameterInfo = procedureParameters[i2];
				object val = null;
				// Only IN (1) and INOUT (2) parameters take a caller value. Others, including OUT,
				// get null.
				if (spParameterInfo.GetParamType() == 2 || spParameterInfo.GetParamType() == 1)
				{
					QueryParameter param;
					if (flag)
					{
						int index = i2;
						if (flag2)
						{
							index = i2 - 1;
						}
						param = ((p != null && index >= 0 && index < p.Size()) ? p.Get( index ) : null);
					}
					else
					{
						param = FindParameter( p, spParameterInfo.GetParameterName() );
					}
					val = ((param == null) ? null : param.GetOriginalValue());
				}
				// Every metadata entry produces a parameter, named as in the metadata, with
				// direction from ToParameterDirection and data type from the metadata.
				QueryParameter param2 = new QueryParameter(spParameterInfo.GetParameterName(), val);
				param2.SetDirection( ToParameterDirection( spParameterInfo.GetParamType() ) );
				param2.SetDataType( spParameterInfo.GetDataType() );
				queryParameterCollection.Add( param2 );
			}
			// A caller's output RETURN_VALUE is appended after the metadata-built parameters.
			QueryParameter param3 = FindParameter( p, "RETURN_VALUE" );
			if (param3 != null && param3.GetDirection() == 1)
			{
				queryParameterCollection.Add( param3 );
			}
			return queryParameterCollection;
		}

		private QueryParameter FindParameter(QueryParameterCollection i, string p)
		{
			// Returns the first name match, compared without regard to case, or null if the
			// collection is null or has no match.
			for (int s = 0; i != null && s < i.Size(); s++)
			{
				bool flag = Utilities.EqualsIgnoreCase( i.Get( s ).GetName(), p );
				if (flag)
				{
					return i.Get( s );
				}
			}
			return null;
		}

		protected internal NamedException CreateDataAccessException(string i)
		{
			// The error source is the provider name plus "DataAccess". For example, a provider
			// name "Sample" gives "SampleDataAccess".
			NamedException result = new NamedException(GetProviderName() + @"DataAccess", i);
			return result;
		}

		protected internal void LogMessage(String i, int p)
		{
			bool flag = this.Logger != null;
			if (flag)
			{
				// Every message is prefixed with "[RealDB:<provider name>] ".
				this.Logger.Log( p, "", "[RealDB:" + this.GetProviderName() + "] " + i );
			}
		}

		protected internal static int MapStandardSqlType(string i)
		{
			// Matching ignores case. Any name not listed, including VARCHAR, maps to 16
			// ("string").
			int result;
			if (Utilities.EqualsIgnoreCase( i, @"BINARY" ))
			{
				result = 1;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"BIT" ))
			{
				result = 3;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"DATE" ))
			{
				result = 5;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"TIMESTAMP" ))
			{
				result = 6;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"TIME" ))
			{
				result = 17;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"DECIMAL" ))
			{
				result = 7;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"DOUBLE" ))
			{
				result = 8;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"TINYINT" ))
			{
				result = 2;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"SMALLINT" ))
			{
				result = 10;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"INTEGER" ))
			{
				result = 11;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"BIGINT" ))
			{
				result = 12;
			}
			else if (Utilities.EqualsIgnoreCase( i, @"FLOAT" ))
			{
				result = 15;
			}
			else
			{
				result = 16;
			}
			return result;
		}

		public static int ToInt32OrDefault(object i, int p)
		{
			// Null and DBNull give the default p. Other values go through Convert.ToInt32, which
			// throws on text that is not a number. The two helpers below follow the same rule.
			int result = ((i != null && i != DBNull.Value) ? Convert.ToInt32(i) : p);
			return result;
		}

		public static bool ToBoolOrDefault(object i, bool p)
		{
			bool result = ((i != null && i != DBNull.Value) ? Convert.ToBoolean( i ) : p);
			return result;
		}

		public static string ToStringOrDefault(object i, string p)
		{
			string result = ((i != null && i != DBNull.Value) ? Convert.ToString( i ) : p);
			return result;
		}

		public static string MapCodeToTypeName(int i)
		{
			// Codes without a case, such as 4 or 14, give an empty string.
			int num = i;
			string result;
			switch (num)
			{
				case 1:
					result = @"binary";
					return result;
				case 2:
					result = @"tinyint";
					return result;
				case 3:
					result = @"boolean";
					return result;
				case 5:
					result = @"date";
					return result;
				case 6:
					result = @"datetime";
					return result;
				case 7:
					result = @"decimal";
					return result;
				case 8:
					result = @"double";
					return result;
				case 9:
					result = @"UUID";
					return result;
				case 10:
					result = @"smallint";
					return result;
				case 11:
					result = @"integer";
					return result;
				case 12:
					result = @"bigint";
					return result;
				case 13:
					result = @"object";
					return result;
				case 15:
					result = @"float";
					return result;
				case 16:
					result = @"string";
					return result;
				case 17:
					result = @"time";
					return result;
			}
			result = @"";
			return result;
		}

		private static int ToParameterDirection(int i)
		{
			// Turns metadata codes into QueryParameter directions: 1 gives 0 (input), 2 gives 2
			// (input/output), 4 or 5 gives 1 (output), and anything else gives 0.
			// CreateDbParameter then reads these directions.
			bool flag = i == 1;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				flag = (i == 2);
				if (flag)
				{
					result = 2;
				}
				else
				{
					flag = (i == 4 || i == 5);
					if (flag)
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
			}
			return result;
		}

		private SpParameterInfo[] GetProcedureParameterInfos(SQLQuery i, QueryParameterCollection p)
		{
			SpParameterInfo[] result;
			// Returns null when there are no parameters. The procedure name comes from the command
			// text for command type 4, otherwise from the parsed EXEC or callable statement.
			if (p != null && p.Size() > 0)
			{
				string text = null;
				string text2 = null;
				string text3 = null;
				SqlParser query = i.GetQuery();
				if (i.GetCommandType() == 4)
				{
					String[] array = Asn1Codec.IntParser.SplitName( new SqlTokenizer(query.GetOriginal()) );
					if (array[0] != null)
					{
						text = array[0];
					}
					if (array[1] != null)
					{
						text2 = array[1];
					}
					if (array[2] != null)
					{
						text3 = array[2];
					}
				}
				else
				{
					if (i.GetQuery().GetExec() != null)
					{
						SqlTable table = query.GetExec().GetTable();
						text = table.GetCatalog();
						text2 = table.GetSchema();
						text3 = table.GetName();
					}
					else
					{
						if (query.GetCallable() != null)
						{
							SqlTable table = query.GetCallable().GetTable();
							text = table.GetCatalog();
							text2 = table.GetSchema();
							text3 = table.GetName();
						}
					}
				}
				if (text3 != null)
				{
					result = GetProcedureParameters( text, text2, text3 );
				}
				else
				{
					// When no procedure name is found, an array of nulls sized to the parameter
					// count is returned, so each parameter is built without metadata.
					result = new SpParameterInfo[p.Size()];
				}
			}
			else
			{
				result = null;
			}
			return result;
		}

        private IDataConnection CreateProxyConnection(CacheDataConnection i)
        {
            // Property names are lowercased with the invariant culture before
            // BuildConnectionString sees them. Replace lets a later name that lowercases the same
            // way overwrite an earlier one.
            TypedHashtable<string, string> properties = new TypedHashtable<string, string>();

            ExpressionList<String> names = i.ListConnectionPropertyNames();
            using (ItemEnumerator<string> enumerator = names.GetCursor())
            {
                while (enumerator.MoveNext())
                {
                    String key = enumerator.Current;
                    string value = i.GetConnectionProperty(key);
                    properties.Replace(Utilities.ToLowerInvariant2(key), value);
                }
            }

            // Convert to DB properties
            String connectionString = BuildConnectionString(properties);

            ExtraInfoMap options = new ExtraInfoMap();

            // Only the listed settings reach the proxy. Its "commandtimeout" comes from the cache
            // connection's "cachecommandtimeout", which Connect then reads back.
            SetOption(options, "convertdatetimetogmt", i.GetConnectionProperty("convertdatetimetogmt"));
            SetOption(options, "DateTimeStringFormat", i.GetConnectionProperty("DateTimeStringFormat"));
            SetOption(options, "BooleanAsBit", i.GetConnectionProperty("BooleanAsBit"));
            SetOption(options, "QueryPassthrough", i.GetConnectionProperty(ProviderSettings.PassthroughQueryName));
            SetOption(options, "ignoretypeerrors", i.GetConnectionProperty("ignoretypeerrors"));
            SetOption(options, "connectionstring", connectionString);
            SetOption(options, "commandtimeout", i.GetConnectionProperty("cachecommandtimeout"));
            IDataConnection iDataConnection = new ProxyDataConnection(options, connection.GetLogger());
            return iDataConnection;
        }

        private static void SetOption(ExtraInfoMap i, String p, String s)
		{
			// The key is lowercased. A null value removes an existing entry with that key instead
			// of storing anything.
			string name = p.ToLower();
			bool flag = (s == null);
			if (flag)
			{
				flag = i.ContainsKey(name);
				if (flag)
				{
					i.TakeValue(name);
				}
			}
			else
			{
				i.a(name, s);
			}
		}

		// Constructor
		protected DataAccessBase3()
		{

		}
	}
}
