/*
 * Stands in front of a provider-specific IDataAccess that it chooses from the connection's
 * provider name and forwards nearly every call to. SetConnection must run first. It reads the
 * connection's properties, picks the backing implementation and records whether that provider has
 * catalogs and schemas. It also derives a default schema for Oracle and DB2 and gives the backing
 * access a ProxyDataConnection holding a few copied settings. Metadata lookups then fill a null
 * schema name with that default and, through FilterCatalogSchema, null out catalog or schema names
 * the provider is marked as lacking.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{

	internal class ProxyDataAccess : IDataAccess, IDataNode
	{
		/// <summary>
		/// Set only for Oracle and DB2 in SetConnection, otherwise null. It replaces a null schema
		/// name in the metadata lookups but never a schema name the caller supplied.
		/// </summary>
		private String defaultSchema = null;
        /// <summary>
        /// Set together with supportsSchemas for each provider in SetConnection. When false,
        /// GetCatalogs returns an empty array and FilterCatalogSchema nulls catalog names in
        /// results.
        /// </summary>
        private bool supportsCatalogs = false;
        private bool supportsSchemas = false;

        /// <summary>
        /// Null until SetConnection runs; CheckConnection guards each forwarding method that needs
        /// it.
        /// </summary>
        private IDataAccess realDataAccess = null;


		public ProxyDataAccess()
			: base()
		{
		}

		/// <summary>
		/// Any previously chosen backing access is disconnected first, so switching connections
		/// does not leave it open; a failure here is ignored.
		/// </summary>
		public void SetConnection(IDataConnection conn)
		{
            if (realDataAccess != null)
            {
                try
                {
                    realDataAccess.Disconnect();
                }
                catch (Exception)
                {
                    //exception occurs if not connected, ignore it
                }
            }

            String providerNameProp = null;
            String schemaProp = null;
            String connectionStringProp = null;
            // Holds every property under a lowercase name, so the default-schema helpers can find
            // user, userid or user id however the connection spelled them.
            TypedHashtable<String, String> connectionPropCaches = new TypedHashtable<String, String>();

            ExpressionList<String> propertyNames = conn.ListConnectionPropertyNames();
            ItemEnumerator<String> enumerator = propertyNames.GetCursor();
            try
            {
                while (enumerator.MoveNext())
                {
                    String propertyName = enumerator.Current;
                    String propertyValue = conn.GetConnectionProperty(propertyName);
                    connectionPropCaches.Replace(Utilities.ToLowerInvariant2(propertyName), propertyValue);

                    // The three properties that drive the choice are matched without regard to
                    // case. If a name appears more than once, the last value read wins.
                    if (Utilities.EqualsIgnoreCase2(propertyName, "providername"))
                    {
                        providerNameProp = propertyValue;
                    }
                    else if (Utilities.EqualsIgnoreCase2(propertyName, "schema"))
                    {
                        schemaProp = propertyValue;
                    }
                    else if (Utilities.EqualsIgnoreCase2(propertyName, "connectionstring"))
                    {
                        connectionStringProp = propertyValue;
                    }
                }
            }
            finally
            {
                // Disposes the cursor even if reading a property throws.
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            ExtraInfoMap propMap = new ExtraInfoMap();

            // Reset so that a schema derived for an earlier Oracle or DB2 connection does not
            // carry over to another provider.
            this.defaultSchema = null;
            // Provider checks run in order, and the first match sets both the backing class and
            // the two support flags. For example, an Oracle provider name gives catalogs off,
            // schemas on and an uppercased default schema.
            if (SqlServerSchemaProvider.IsSqlServer(providerNameProp))
            {
                supportsCatalogs = true;
                supportsSchemas = true;
                this.realDataAccess = new SqlServerSchemaProvider();
            }
            else if (OracleSchemaProvider.IsOracleProvider(providerNameProp))
            {
                supportsCatalogs = false;
                supportsSchemas = true;
                this.defaultSchema = this.GetOracleDefaultSchema(connectionStringProp, connectionPropCaches, schemaProp);
                this.realDataAccess = new OracleSchemaProvider();
            }
            else if (SqliteMetadataProvider.IsSqliteProvider(providerNameProp))
            {
                supportsCatalogs = false;
                supportsSchemas = false;
                this.realDataAccess = new SqliteMetadataProvider();
            }
            else if (MySqlDataContext.IsMySqlProvider(providerNameProp))
            {
                supportsCatalogs = false;
                supportsSchemas = true;
                this.realDataAccess = new MySqlDataContext();
            }
            else if (PostgreSqlMetaData.IsPostgreSqlConnection(providerNameProp))
            {
                supportsCatalogs = true;
                supportsSchemas = true;
                this.realDataAccess = new PostgreSqlMetaData();
            }
            else if (Db2SchemaProvider.IsDb2Connection(providerNameProp))
            {
                supportsCatalogs = false;
                supportsSchemas = true;
                this.defaultSchema = this.GetDb2DefaultSchema(connectionStringProp, connectionPropCaches, schemaProp);
                this.realDataAccess = new Db2SchemaProvider();
            }
            else if (SqliteDriver.ParseParameterDirection(providerNameProp))
            {
                supportsCatalogs = false;
                supportsSchemas = false;
                this.realDataAccess = new SqliteDriver();
            }
            else if (MySqlDataContext.IsMySqlProvider(providerNameProp))
            {
                supportsCatalogs = true;
                supportsSchemas = false;
                this.realDataAccess = new MySqlLegacyDataContext();
            }
            else if (PostgreSqlMetaData2.IsRedshiftProvider(providerNameProp))
            {
                supportsCatalogs = true;
                supportsSchemas = true;
                this.realDataAccess = new PostgreSqlMetaData2();
            }
            else
            {
                // Unmatched names are split by prefix. Both fallbacks report catalogs and schemas
                // as supported, so FilterCatalogSchema leaves their results untouched.
                if (providerNameProp.StartsWith("System.Data.CData."))
                {
                    supportsCatalogs = true;
                    supportsSchemas = true;
                    this.realDataAccess = new ProviderMetadataDriver();
                }
                else
                {
                    supportsCatalogs = true;
                    supportsSchemas = true;
                    this.realDataAccess = new GenericProviderDataAccess(providerNameProp);
                }
            }

            // Only these settings are copied to the backing access, each under a lowercase key set
            // by SetHelperProp. A setting absent from the connection is left out of the map rather
            // than stored as null. The pass-through setting is read under
            // ProviderSettings.PassthroughQueryName but stored as querypassthrough.
            SetHelperProp(propMap, "convertdatetimetogmt", conn.GetConnectionProperty("convertdatetimetogmt"));
            SetHelperProp(propMap, "DateTimeStringFormat", conn.GetConnectionProperty("DateTimeStringFormat"));
            SetHelperProp(propMap, "BooleanAsBit", conn.GetConnectionProperty("BooleanAsBit"));
            SetHelperProp(propMap, "QueryPassthrough", conn.GetConnectionProperty(ProviderSettings.PassthroughQueryName));
            SetHelperProp(propMap, "ignoretypeerrors", conn.GetConnectionProperty("ignoretypeerrors"));
            SetHelperProp(propMap, "providername", providerNameProp);
            SetHelperProp(propMap, "connectionstring", connectionStringProp);
            SetHelperProp(propMap, "commandtimeout", conn.GetConnectionProperty("commandtimeout"));

            // The backing access sees only propMap, through ProxyDataConnection, whose lookups
            // lowercase the requested name to match these keys.
            realDataAccess.SetConnection(new ProxyDataConnection(propMap, conn.GetLogger()));
		}

        /// <summary>
        /// Before SetConnection there is no backing access, so the parent is dropped silently
        /// rather than raising an error.
        /// </summary>
        public void SetParent(IDataNode parent)
		{
			if (realDataAccess != null)
			{
				realDataAccess.SetParent(parent);
			}
		}

        /// <summary>
        /// Returns null rather than throwing when no backing access exists; GetDbOption and
        /// GetAutoCommit likewise give null and false.
        /// </summary>
        public IDataNode GetParent()
		{
			IDataNode node = (realDataAccess == null) ? null : realDataAccess.GetParent();
			return node;
		}

        public DbOption GetDbOption()
        {
            DbOption dbOption = (realDataAccess == null) ? null : realDataAccess.GetDbOption();
            return dbOption;
        }

        public bool GetAutoCommit()
        {
            return (realDataAccess != null && realDataAccess.GetAutoCommit());
        }

        public void SetAutoCommit(bool autoCommit)
        {
            CheckConnection();
            realDataAccess.SetAutoCommit(autoCommit);
        }

        /// <summary>
        /// A null schema name becomes the default schema when one was derived. The same
        /// substitution opens GetTables, GetViews, GetColumns, GetProcedures and
        /// GetProcedureParameters. Index results, unlike those, are returned without catalog or
        /// schema filtering.
        /// </summary>
        public IndexInfo[] GetIndexes(String catalogName, String schemaName, String tableName)
        {
            CheckConnection();
            if ((schemaName == null) && (this.defaultSchema != null))
            {
                schemaName = this.defaultSchema;
            }

            IndexInfo[] indexes = realDataAccess.GetIndexes(catalogName, schemaName, tableName);
            return indexes;
        }

        public void BeginTransaction()
		{
			CheckConnection();
			realDataAccess.BeginTransaction();
		}

        public void CommitTransaction()
		{
			CheckConnection();
			realDataAccess.CommitTransaction();
		}

        public void RollbackTransaction()
		{
			CheckConnection();
			realDataAccess.RollbackTransaction();
		}

        public int GetIsolationLevel()
		{
			CheckConnection();
			int isolationLevel = realDataAccess.GetIsolationLevel();
			return isolationLevel;
		}

        public void SetIsolationLevel(int isolationLevel)
		{
			CheckConnection();
			realDataAccess.SetIsolationLevel(isolationLevel);
		}

        public String[] GetCatalogs()
		{
			CheckConnection();
            String[] catalogNames;

            // Providers marked without catalogs get an empty array, and the backing access is not
            // asked.
            if (supportsCatalogs)
            {
                catalogNames = realDataAccess.GetCatalogs();
            }
            else
            {
                catalogNames = new String[0];
            }

			return catalogNames;
		}

        public SchemaInfo[] GetSchemas(String catalogName)
		{
			CheckConnection();
            SchemaInfo[] schemas;

            // Providers marked without schemas get an empty array, whatever catalog is passed.
            if (supportsSchemas)
            {
                schemas = realDataAccess.GetSchemas(catalogName);
            }
            else
            {
                schemas = new SchemaInfo[0];
            }

			return schemas;
		}

        public TableInfo[] GetTables(String catalogName, String schemaName, String tableName)
		{
			CheckConnection();
			if ((schemaName == null) && (this.defaultSchema != null))
			{
				schemaName = this.defaultSchema;
			}

			TableInfo[] tables = realDataAccess.GetTables(catalogName, schemaName, tableName);
            // Results pass through the filter for their element type, so catalog or schema names
            // the provider is marked as lacking come back null.
            TableInfo[] filteredTables = FilterCatalogSchema(tables, supportsCatalogs, supportsSchemas);
            return filteredTables;
		}

        public TableInfo[] GetViews(String catalogName, String schemaName, String tableName)
		{
			CheckConnection();
			if ((schemaName == null) && (this.defaultSchema != null))
			{
				schemaName = this.defaultSchema;
			}

			TableInfo[] views = realDataAccess.GetViews(catalogName, schemaName, tableName);
            TableInfo[] filteredViews = FilterCatalogSchema(views, supportsCatalogs, supportsSchemas);
            return filteredViews;
		}

        public ColumnInfo[] GetColumns(String catalogName, String schemaName, String tableName)
		{
			CheckConnection();
			if ((schemaName == null) && (this.defaultSchema != null))
			{
				schemaName = this.defaultSchema;
			}

			ColumnInfo[] columns = realDataAccess.GetColumns(catalogName, schemaName, tableName);
            ColumnInfo[] filteredColumns = FilterCatalogSchema(columns, supportsCatalogs, supportsSchemas);
            return filteredColumns;
		}

        public SpInfo[] GetProcedures(String catalogName, String schemaName, String spName)
		{
			CheckConnection();
			if ((schemaName == null) && (this.defaultSchema != null))
			{
				schemaName = this.defaultSchema;
			}

			SpInfo[] procedures = realDataAccess.GetProcedures(catalogName, schemaName, spName);
			SpInfo[] filteredProcedures = FilterCatalogSchema(procedures, supportsCatalogs, supportsSchemas);
            return filteredProcedures;
		}

        public SpParameterInfo[] GetProcedureParameters(String catalogName, String schemaName, String procName)
		{
			CheckConnection();
			if ((schemaName == null) && (this.defaultSchema != null))
			{
				schemaName = this.defaultSchema;
			}

			SpParameterInfo[] parameters = realDataAccess.GetProcedureParameters(catalogName, schemaName, procName);
            SpParameterInfo[] filteredParameters = FilterCatalogSchema(parameters, supportsCatalogs, supportsSchemas);
            return filteredParameters;
		}

        public IResultSet PrepareQuery(SQLQuery query)
		{
			CheckConnection();
            IResultSet resultSet = realDataAccess.PrepareQuery(query);
            return resultSet;
		}

        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int batchSize)
		{
			CheckConnection();
            IResultSet resultSet = realDataAccess.ExecuteQuery(query, parameters, batchSize);
            return resultSet;
		}

        public void TestConnection()
		{
			CheckConnection();
			realDataAccess.TestConnection();
		}

        /// <summary>
        /// Connect and Disconnect also need SetConnection to have run; calling Disconnect before it
        /// throws the same error as the other forwarders.
        /// </summary>
        public void Connect()
		{
			CheckConnection();
			realDataAccess.Connect();
		}

        public void Disconnect()
		{
			CheckConnection();
			realDataAccess.Disconnect();
		}

        public IDataAccess GetNext()
		{
			CheckConnection();
			IDataAccess dataAccess = realDataAccess.GetNext();
			return dataAccess;
		}

		/// <summary>
		/// Raised for any forwarded call made before SetConnection has chosen a backing access.
		/// </summary>
		private void CheckConnection()
		{
            if (realDataAccess == null)
			{
				throw new NamedException("RealDbDataAccessProxy", "Unknown DataAccess type.");
			}
		}

        /// <summary>
        /// Works in place. When either flag is false, each element is replaced by a copy whose
        /// unsupported catalog or schema name is null, and the same array is returned. A null array
        /// comes back null, and with both flags true nothing is touched. For example, with catalogs
        /// off and schemas on, a table in catalog C and schema S becomes one with catalog null and
        /// schema S.
        /// </summary>
        private TableInfo[] FilterCatalogSchema(TableInfo[] originalTables, bool catalogSupported, bool schemaSuppored)
        {
            if (originalTables != null)
            {
                if (catalogSupported && schemaSuppored)
                {
                    // no filtering
                }
                else
                {
                    for (int i = 0; i < originalTables.Length; i++)
                    {
                        TableInfo originalTable = originalTables[i];
                        // TableInfo is rebuilt rather than edited, with every other field copied
                        // unchanged.
                        originalTables[i] = new TableInfo(
                                catalogSupported ? originalTable.GetCatalogName() : null,
                                schemaSuppored ? originalTable.GetSchemaName() : null,
                                originalTable.GetTableName(),
                                originalTable.GetTableType(),
                                originalTable.GetProperties(),
                                originalTable.GetRemark(),
                                originalTable.GetIsHidden(),
                                originalTable.GetExtraInfo()
                            );
                    }
                }
            }

            TableInfo[] filteredTables = originalTables;
            return filteredTables;
        }

        /// <summary>
        /// Same in-place rule as the TableInfo overload, applied to procedures.
        /// </summary>
        private SpInfo[] FilterCatalogSchema(SpInfo[] originalProcedures, bool catalogSupported, bool schemaSuppored)
        {
            if (originalProcedures != null)
            {
                if (catalogSupported && schemaSuppored)
                {
                    // no filtering
                }
                else
                {
                    for (int i = 0; i < originalProcedures.Length; i++)
                    {
                        SpInfo originalSp = originalProcedures[i];
                        originalProcedures[i] = new SpInfo(
                                catalogSupported ? originalSp.GetCatalogName() : null,
                                schemaSuppored ? originalSp.GetSchemaName() : null,
                                originalSp.GetProcedureName(),
                                originalSp.GetProcedureType(),
                                originalSp.GetDescription(),
                                originalSp.GetExtraInfo()
                            );
                    }
                }
            }

            SpInfo[] filteredProcedures = originalProcedures;
            return filteredProcedures;
        }

        /// <summary>
        /// Same in-place rule, applied to columns; only the catalog and schema arguments differ
        /// from the original column.
        /// </summary>
        private ColumnInfo[] FilterCatalogSchema(ColumnInfo[] originalColumns, bool catalogSupported, bool schemaSuppored)
        {
            if (originalColumns != null)
            {
                if (catalogSupported && schemaSuppored)
                {
                    // no filtering
                }
                else
                {
                    for (int i = 0; i < originalColumns.Length; i++)
                    {
                        ColumnInfo originalColumn = originalColumns[i];
                        originalColumns[i] = new ColumnInfo(
                                originalColumn.GetOrdinal(),
                                originalColumn.GetId(),
                                catalogSupported ? originalColumn.GetCatalogName() : null,
                                schemaSuppored ? originalColumn.GetSchemaName() : null,
                                originalColumn.GetTableName(),
                                originalColumn.GetTableAlias(),
                                originalColumn.GetColumnName(),
                                originalColumn.GetColumnAlias(),
                                originalColumn.GetDataType(),
                                originalColumn.GetBinaryDataType(),
                                originalColumn.GetColumnSize(),
                                originalColumn.GetPrecision(),
                                originalColumn.GetScale(),
                                originalColumn.GetDataTypeName(),
                                originalColumn.GetIsDbGenerated(),
                                originalColumn.GetIsOwnedByDB(),
                                originalColumn.GetIsHidden(),
                                originalColumn.GetIsNullable(),
                                originalColumn.GetIsReadonly(),
                                originalColumn.GetIsKey(),
                                originalColumn.GetIsAutoIncrement(),
                                originalColumn.GetDescription(),
                                originalColumn.GetReference(),
                                originalColumn.GetExtraInfo()
                            );
                    }
                }
            }

            ColumnInfo[] filteredColumns = originalColumns;
            return filteredColumns;
        }

        /// <summary>
        /// Same in-place rule, applied to procedure parameters.
        /// </summary>
        private SpParameterInfo[] FilterCatalogSchema(SpParameterInfo[] originalParameters, bool catalogSupported, bool schemaSuppored)
        {
            if (originalParameters != null)
            {
                if (catalogSupported && schemaSuppored)
                {
                    // no filtering
                }
                else
                {
                    for (int i = 0; i < originalParameters.Length; i++)
                    {
                        SpParameterInfo originalParameter = originalParameters[i];
                        originalParameters[i] = new SpParameterInfo(
                                originalParameter.GetOrdinal(),
                                originalParameter.GetId(),
                                catalogSupported ? originalParameter.GetCatalogName() : null,
                                schemaSuppored ? originalParameter.GetSchemaName() : null,
                                originalParameter.GetProcedureName(),
                                originalParameter.GetParameterName(),
                                originalParameter.GetParamType(),
                                originalParameter.GetDataType(),
                                originalParameter.GetColumnSize(),
                                originalParameter.GetPrecision(),
                                originalParameter.GetScale(),
                                originalParameter.GetIsNullable(),
                                originalParameter.GetDataTypeName(),
                                originalParameter.GetDescription(),
                                originalParameter.GetExtraInfo()
                            );
                    }
                }
            }

            SpParameterInfo[] filteredParameters = originalParameters;
            return filteredParameters;
        }

        /// <summary>
        /// Finds DB2's default schema. An explicit schema property is the starting point; without
        /// one, the user property is used, then userid. Any user or userid entry inside the
        /// connection string then overrides either of these, with the last matching entry winning.
        /// The result is uppercased unless it is wrapped in double quotes, in which case the quotes
        /// are removed and the case is kept.
        /// </summary>
        private String GetDb2DefaultSchema(String connectionStringProp, TypedHashtable<String, String> connectionPropCaches, String schemaProp)
        {
            if (schemaProp == null)
            {
                if (connectionPropCaches.ContainsKey("user"))
                {
                    schemaProp = connectionPropCaches.Get("user");
                }
                else if (connectionPropCaches.ContainsKey("userid"))
                {
                    schemaProp = connectionPropCaches.Get("userid");
                }
            }

            // The cache keys are already lowercase, so this scan finds at most one
            // connectionstring entry.
            ListEnumerator propNames = Utilities.GetRecords<String, String>(connectionPropCaches);
            while (propNames.HasMore())
            {
                String propName = (String)propNames.NextItem();
                if (Utilities.EqualsIgnoreCase(propName, "connectionstring"))
                {
                    try
                    {
                        ExtraInfoMap pieces = SchemaHelper.ParseParameters(connectionPropCaches.Get(propName));
                        ListEnumerator pieceNames = pieces.GetKeys();
                        while (pieceNames.HasMore())
                        {
                            String pieceName = (String)pieceNames.NextItem();
                            if (Utilities.EqualsIgnoreCase2(pieceName, "user") || Utilities.EqualsIgnoreCase2(pieceName, "userid"))
                            {
                                schemaProp = (String)pieces.Get(pieceName);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure while parsing the connection string is rethrown as a
                        // NamedException named DB2DataAccess, carrying the original message.
                        throw new NamedException("DB2DataAccess", Utilities.GetMessage(e));
                    }
                }
            }

            // For example, db2user becomes DB2USER and "MySchema" in quotes becomes MySchema. A
            // lone quote, or two quotes alone, are left as they are, because the length must
            // exceed 2 for stripping.
            if (schemaProp != null)
            {
                // change the case if it's not quoted
                if (schemaProp.StartsWith("\"") && schemaProp.EndsWith("\""))
                {
                    // quoted => leave it alone (don't forget to remove the leading and trailing double-quotes.
                    if (schemaProp.Length > 2)
                    {
                        schemaProp = schemaProp.Substring(1, schemaProp.Length - 2);
                    }
                }
                else
                {
                    schemaProp = schemaProp.ToUpper();
                }
            }

            return schemaProp;
        }

        /// <summary>
        /// Same steps as GetDb2DefaultSchema, except that the alternate user key is user id, both
        /// among the properties and inside the connection string, and parse failures are named
        /// OracleDataAccess.
        /// </summary>
        private String GetOracleDefaultSchema(String connectionStringProp, TypedHashtable<String, String> connectionPropCaches, String schemaProp)
        {
			if (schemaProp == null)
			{
				if (connectionPropCaches.ContainsKey("user"))
				{
					schemaProp = connectionPropCaches.Get("user");
				}
				else if (connectionPropCaches.ContainsKey("user id"))
				{
					schemaProp = connectionPropCaches.Get("user id");
				}
			}

            ListEnumerator propNames = Utilities.GetRecords<String, String>(connectionPropCaches);
            while (propNames.HasMore())
            {
                String propName = (String)propNames.NextItem();
                if (Utilities.EqualsIgnoreCase(propName, "connectionstring"))
                {
                    try
                    {
                        ExtraInfoMap pieces = SchemaHelper.ParseParameters(connectionPropCaches.Get(propName));
                        ListEnumerator pieceNames = pieces.GetKeys();
                        while (pieceNames.HasMore())
                        {
                            String pieceName = (String)pieceNames.NextItem();
                            if (Utilities.EqualsIgnoreCase2(pieceName, "user") || Utilities.EqualsIgnoreCase2(pieceName, "user id"))
                            {
                                schemaProp = (String)pieces.Get(pieceName);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw new NamedException("OracleDataAccess", Utilities.GetMessage(e));
                    }
                }
            }

			if (schemaProp != null)
			{
				// change the case if it's not quoted
				if (schemaProp.StartsWith("\"") && schemaProp.EndsWith("\""))
				{
					// quoted => leave it alone (don't forget to remove the leading and trailing double-quotes.
					if (schemaProp.Length > 2)
					{
						schemaProp = schemaProp.Substring(1, schemaProp.Length - 2);
					}
				}
				else
				{
					schemaProp = schemaProp.ToUpper();
				}
			}

			return schemaProp;
        }

        /// <summary>
        /// Lowercases the key so that ProxyDataConnection's lowercased lookups find it. A null
        /// value removes any existing entry instead of storing null.
        /// </summary>
        private static void SetHelperProp(ExtraInfoMap map, String key, String val)
        {
            String key2 = key.ToLower();
            if (val != null)
            {
                map.Put(key2, val);
            }
            else
            {
                if (map.ContainsKey(key2))
                {
                    map.Remove(key2);
                }
            }
        }
	}

}
