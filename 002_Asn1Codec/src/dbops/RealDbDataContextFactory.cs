/*
 * Hands out connected IDataAccess objects keyed by provider name and connection properties,
 * keeping one object per key. Acquire hashes both through GetHashKey, then under a lock on the
 * pool either returns the stored object or builds one with Create, connects it and stores it.
 * Release disconnects all pooled objects and empties the pool, so later Acquire calls connect
 * again.
 */
namespace dbops
{
	using System;
	using EvdeFen.Sql;
	using MelmeTro;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using Asn1Codec;

    public class RealDbDataContextFactory
	{
        protected internal ILogger _logger;
        /// <summary>
        /// Connected objects keyed by the hashed provider-and-properties string; the table is also
        /// the lock object for Acquire and Release.
        /// </summary>
        private TypedHashtable<string, IDataAccess> _dataConnectionPool;

		public IDataAccess Acquire(string providerName, ObjectHashtable properties) {
			// The key is taken before Create may add a default entry to properties, so it reflects
			// the properties as passed in.
			string hashKey = GetHashKey(providerName, properties);
			lock (this._dataConnectionPool) {
                if (this._dataConnectionPool.Contains(hashKey))
                {
                    return this._dataConnectionPool[hashKey] as IDataAccess;
                }

                // If Create or Connect throws, nothing is stored and the exception leaves the
                // lock.
                IDataAccess da = this.Create(providerName, properties);
                da.Connect();
                
                this._dataConnectionPool[hashKey] = da;
                return da;
			}
		}

        public RealDbDataContextFactory(ILogger logger)
        {
            this._dataConnectionPool = new TypedHashtable<string, IDataAccess>();
            this._logger = logger;
        }


		/// <summary>
		/// Providers are tested in this order and the first match wins; names starting with
		/// System.Data.CData. get the driver class, and any other name falls through to
		/// GenericDataAccess.
		/// </summary>
		public virtual IDataAccess Create(string providerName, ObjectHashtable properties) {
			IDataAccess ida = null;
			if (SQLServerDataAccess.ProviderEquals(providerName)) {
				ida = new SQLServerDataAccess();
			} else if (OracleDataAccess.ProviderEquals(providerName)) {
                // For Oracle, StoresUpperCaseIdentifiers defaults to true unless already set; this
                // writes into the caller's properties table.
                if (!properties.ContainsKey("StoresUpperCaseIdentifiers")) {
                    properties["StoresUpperCaseIdentifiers"] = "true";
                }
                ida = new OracleDataAccess(providerName);
			} else if (SQLiteDataAccess.ProviderEquals(providerName)) {
				ida = new SQLiteDataAccess();
			} else if (MySQLDataAccess.ProviderEquals(providerName)) {
				ida = new MySQLDataAccess();
			} else if (PostGreSQLDataAccess.ProviderEquals(providerName)) {
				ida = new PostGreSQLDataAccess();
            } else if (DB2DataAccess.ProviderEquals(providerName)) {
                ida = new DB2DataAccess();
            } else if (CommunitySqliteDataAccess.ProviderEquals(providerName)) {
                ida = new CommunitySqliteDataAccess();
            } else if (RedShiftDataAccess.ProviderEquals(providerName)) {
                ida = new RedShiftDataAccess();
            } else if (providerName.StartsWith("System.Data.CData.")) {
                ida = new EVDEFENDriverDataAccess();
            } else {
                ida = new GenericDataAccess(providerName);
			}

            ida.SetConnection(new RealDbDataConnection(properties, _logger));
            return ida is IDataAccess ? ida : null;
		}

        public void Release() {
            lock (this._dataConnectionPool) {
                IEnumerator enumerator = this._dataConnectionPool.Keys.GetEnumerator();
                while (enumerator.MoveNext()) {
                    string key = enumerator.Current as string;
                    IDataAccess dataAccess = this._dataConnectionPool[key] as IDataAccess;
                    // A failing Disconnect is ignored, so the remaining entries are still
                    // disconnected and the pool is still cleared.
                    try {
                        dataAccess.Disconnect();
                    } catch (Exception e) { }
                }

                this._dataConnectionPool.Clear();
            }
        }

        /// <summary>
        /// Builds the provider name, a semicolon, then key='value'; for each key returned by
        /// StringUtil.GetStrings, and hashes the text; provider P with one property A of value 1
        /// hashes P;A='1';. Values are cast to string, so a non-string value throws
        /// InvalidCastException.
        /// </summary>
        private static string GetHashKey(string providerName, ObjectHashtable properties) {
            StringBuilder builder = new StringBuilder();
            if (!StringUtil.IsNullOrEmpty(providerName)) {
                builder.Append(providerName);
            }
            StringBuilder builderKeys = new StringBuilder();
            if (properties != null) {
                List<string> keys = new List<string>();

                IEnumerator enumerator = properties.Keys.GetEnumerator();
                while (enumerator.MoveNext()) {
                    keys.Add((string)enumerator.Current);
                }

                string[] keyStrs = StringUtil.GetStrings(keys.ToArray());
                for (int i = 0; i < keyStrs.Length; i++) {
                    string key = keyStrs[i];
                    builderKeys.Append(key).Append("='").Append((string)properties[key]).Append("';");
                }
            }
            if (builderKeys.Length > 0) {
                if (builder.Length > 0) {
                    builder.Append(";");
                }
                builder.Append(builderKeys.ToString());
            }
            return StringUtil.Hash(builder.ToString());
        }
    }
}
