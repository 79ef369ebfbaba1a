/*
 * Keeps one connected IDataAccess per distinct connection string and property set, shared by all
 * callers under a lock on the cache table. GetConnectedAccess derives a normalized key with
 * GetKey. On a miss it asks CreateAccess to pick an implementation from the connection string,
 * connects it and stores it. CloseAll disconnects every cached entry and empties the table.
 */
using System;

using EvdeFen.Sql;


namespace SqlFunctions
{

	internal class DataAccessPool
	{
		protected internal ILogger Logger;

		/// <summary>
		/// Keyed by GetKey's lowercase string and guarded by locking this table itself in
		/// GetConnectedAccess and CloseAll.
		/// </summary>
		private TypedHashtable<String, IDataAccess> dataAccesses = new TypedHashtable<String, IDataAccess>();

		public DataAccessPool(ILogger logger)
		{
			this.Logger = logger;
		}

        public IDataAccess GetConnectedAccess(String connectionStringProp, ExtraInfoMap connectionProps)
		{
			String key = GetKey(connectionStringProp, connectionProps);
			IDataAccess dataAccess;

            System.Object obj;
			// Creation and Connect run inside the lock, so concurrent callers for any key wait. If
			// Connect throws, nothing is stored and the next call tries again.
			lock (obj = dataAccesses)
			{
				if (!dataAccesses.ContainsKey(key))
				{
					dataAccess = CreateAccess(connectionStringProp, connectionProps);
					dataAccess.Connect();
					dataAccesses.Replace(key, dataAccess);
				}
				else
				{
					dataAccess = dataAccesses.Get(key);
				}
			}

			return dataAccess;
		}

        /// <summary>
        /// Tests the connection string against each provider check in turn, and the first match
        /// decides the class. Strings matching none fall to the prefix test at the end.
        /// </summary>
        public virtual IDataAccess CreateAccess(String connectionStringProp, ExtraInfoMap connectionProps)
		{
            IDataAccess dataAccess;
			if (SqlServerSchemaProvider.IsSqlServer(connectionStringProp))
			{
				dataAccess = new SqlServerSchemaProvider();
			}
            else if (OracleSchemaProvider.IsOracleProvider(connectionStringProp))
			{
				// Adds the property to the caller's map only when it is absent. The pool key was
				// computed before this point, so it does not include the added entry.
				if (!connectionProps.ContainsKey("StoresUpperCaseIdentifiers"))
				{
					connectionProps.Put("StoresUpperCaseIdentifiers", "true");
				}

				dataAccess = new OracleSchemaProvider(connectionStringProp);
			}
			else if (SqliteMetadataProvider.IsSqliteProvider(connectionStringProp))
			{
				dataAccess = new SqliteMetadataProvider();
			}
			else if (MySqlDataContext.IsMySqlProvider(connectionStringProp))
			{
				dataAccess = new MySqlDataContext();
			}
			else if (PostgreSqlMetaData.IsPostgreSqlConnection(connectionStringProp))
			{
				dataAccess = new PostgreSqlMetaData();
			}
			else if (Db2SchemaProvider.IsDb2Connection(connectionStringProp))
			{
				dataAccess = new Db2SchemaProvider();
			}
			else if (SqliteDriver.ParseParameterDirection(connectionStringProp))
			{
				dataAccess = new SqliteDriver();
			}
			else if (MySqlDataContext.IsMySqlProvider(connectionStringProp))
			{
				dataAccess = new MySqlLegacyDataContext();
			}
			else if (PostgreSqlMetaData2.IsRedshiftProvider(connectionStringProp))
			{
				dataAccess = new PostgreSqlMetaData2();
			}
			else
			{
				if (connectionStringProp.StartsWith("System.Data.CData."))
				{
					dataAccess = new ProviderMetadataDriver();
				}
				else
				{
					dataAccess = new GenericProviderDataAccess(connectionStringProp);
				}

			}

			// The chosen access reads its settings through a ProxyDataConnection over the same
			// property map, using the pool's logger.
			dataAccess.SetConnection(new ProxyDataConnection(connectionProps, Logger));

			return dataAccess;
		}

		public void CloseAll()
		{
            System.Object obj;
			lock (obj = dataAccesses)
			{
                ListEnumerator keys = dataAccesses.GetKeyList();

				while (keys.HasMore())
				{
					String key = (String)keys.NextItem();
					IDataAccess dataAccess = dataAccesses.Get(key);
					try
					{
						dataAccess.Disconnect();
					}
					catch (Exception)
					{
						//exception occurs if not connected, ignore it
					}
				}

				this.dataAccesses.Clear();
			}
		}

        /// <summary>
        /// Builds the cache key: the connection string, then ';', then each property as
        /// name='value'; in sorted name order, with the whole result (values included) lowercased.
        /// For example, string Prov with properties b=2 added before a=1 gives prov;a='1';b='2';,
        /// so insertion order does not change the key.
        /// </summary>
        private static String GetKey(String connectionString, ExtraInfoMap connectionProps)
		{
			TextBuilder connectionProfileName = new TextBuilder();

			if (!Utilities.IsNullOrEmpty(connectionString))
			{
				connectionProfileName.Append(connectionString);
			}

			TextBuilder sb = new TextBuilder();

			if (connectionProps != null)
			{
                ExpressionList<String> propNames = new ExpressionList<String>();
                ListEnumerator keys = connectionProps.GetKeys();
                while (keys.HasMore())
                {
                    propNames.Add((String)keys.NextItem());
                }

				// sorted because we always want them to be in that order:
                String[] sortedProps = Utilities.SortStrings(propNames.ToArray());

                foreach (String propName in sortedProps)
				{
					sb.Append(propName).Append("='").Append((String)connectionProps.Get(propName)).Append("';");
				}
			}

			// The separator is added only when both parts are present. With no properties the key
			// is just the lowercased connection string, and with neither part it is empty.
			if (sb.GetLength() > 0)
			{
				if (connectionProfileName.GetLength() > 0)
				{
					connectionProfileName.Append(";");
				}

				connectionProfileName.Append(sb.ToString());
			}

            String key2 = Utilities.ToLowerInvariant(connectionProfileName.ToString());
			return key2;
		}
	}
}
