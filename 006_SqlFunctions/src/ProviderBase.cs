using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;

namespace SqlFunctions
{
    /// <summary>
    /// The base of the SQL dialects of the cache (SQLite, DB2, OleDb, PostgreSQL, ...): the column type
    /// names and SQL rewriting a dialect gives, and the ADO.NET connection made through the provider's
    /// invariant name (GetDefaultConnectionString) or through the fallback providers.
    /// </summary>
    internal abstract class ProviderBase
    {
        private static Dictionary<string, ProviderBase> providers;
        internal static readonly ProviderBase SqliteCsharpProvider = ForProviderName("Community.CsharpSqlite.SQLiteClient.SqliteConnection");

        private RebuildOptions rebuildOptions;
        private bool cacheEnabled;
        private string providerName;
        private string[] fallbackProviders = new string[0];

        public abstract string GetDefaultConnectionString();
        public abstract string GetBigIntTypeName();
        public abstract string GetBitTypeName();
        public abstract string GetDateTypeName();
        public abstract string GetDoubleTypeName();
        public abstract string GetIntegerTypeName();
        public abstract string GetSmallIntTypeName();
        public abstract string GetStringTypeName(bool isLong, int length);
        public abstract string GetTimeTypeName();
        public abstract string GetVarcharTypeName();
        public abstract string GetQuoteFormat();
        public abstract string BuildStatement(SqlParser parser);
        public abstract string BuildRenameTableSql(string oldName, string newName);
        public abstract bool SupportsLimit();
        public abstract bool SupportsTop();
        public abstract bool SupportsOffset();
        protected internal abstract int GetMaxLength();
        protected internal abstract ProviderBase CloneProvider();

        /// <summary>
        /// A copy of the dialect whose GetDefaultConnectionString is the given invariant name (any case),
        /// or null when no dialect serves that name.
        /// </summary>
        public static ProviderBase ForProviderName(string name)
        {
            ProviderBase provider;
            if (name == null || !GetProviders().TryGetValue(name.ToUpper(), out provider))
            {
                return null;
            }
            return provider.CloneProvider();
        }

        /// <summary>
        /// A new dialect for the kind of cache database, where its provider name is unknown; a kind
        /// not listed gets MySqlDialect.
        /// </summary>
        public static ProviderBase ForProviderType(Asn1Codec.CacheDbType kind)
        {
            switch (kind)
            {
                case Asn1Codec.CacheDbType.MySql:
                    return new MySqlDialect2();
                case Asn1Codec.CacheDbType.Oracle:
                    return new OracleDialect();
                case Asn1Codec.CacheDbType.PostgreSql:
                case Asn1Codec.CacheDbType.Redshift:
                    return new PostgresDialect();
                case Asn1Codec.CacheDbType.SqlServer:
                    return new SqlServerDialect2();
                default:
                    return new MySqlDialect();
            }
        }

        private static Dictionary<string, ProviderBase> GetProviders()
        {
            lock (typeof(ProviderBase))
            {
                if (providers == null)
                {
                    Dictionary<string, ProviderBase> found = new Dictionary<string, ProviderBase>();
                    List<Type> types = new List<Type>();
                    foreach (Type type in typeof(ProviderBase).Assembly.GetTypes())
                    {
                        if (!type.IsAbstract && type.IsSubclassOf(typeof(ProviderBase)) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        {
                            types.Add(type);
                        }
                    }
                    types.Sort(delegate (Type a, Type b) { return string.CompareOrdinal(a.FullName, b.FullName); });
                    foreach (Type type in types)
                    {
                        ProviderBase provider = (ProviderBase)Activator.CreateInstance(type, true);
                        string key = provider.GetDefaultConnectionString();
                        if (key != null && !found.ContainsKey(key.ToUpper()))
                        {
                            found[key.ToUpper()] = provider;
                        }
                    }
                    providers = found;
                }
                return providers;
            }
        }

        public virtual Dialect GetDialect()
        {
            return null;
        }

        public virtual DbType MapDbType(DbType type)
        {
            return type;
        }

        public virtual object ConvertParameterValue(object value, DbType type)
        {
            return value;
        }

        public virtual string GetDefaultDateType()
        {
            return GetDateTypeName();
        }

        /// <summary>
        /// Clamps precision to 1..GetMaxLength() and scale to 0..precision.
        /// </summary>
        public virtual string GetDecimalTypeName(int precision, int scale)
        {
            if (precision < 1)
            {
                precision = 1;
            }
            if (precision > GetMaxLength())
            {
                precision = GetMaxLength();
            }
            if (scale < 0)
            {
                scale = 0;
            }
            if (scale > precision)
            {
                scale = precision;
            }
            return "decimal(" + precision + ", " + scale + ")";
        }

        public virtual string FormatValue(string name)
        {
            return string.Format(GetQuoteFormat(), name);
        }

        /// <summary>
        /// The least server version the dialect's statements need; null when there is none.
        /// </summary>
        public virtual string GetSchemaName()
        {
            return null;
        }

        public virtual string GetParameterFormat()
        {
            return "@{0}";
        }

        public virtual string GetAutoIncrementClause()
        {
            return " INTEGER Primary Key AUTOINCREMENT ";
        }

        public virtual bool SupportsIdentity()
        {
            return true;
        }

        public virtual bool SupportsDefaults()
        {
            return true;
        }

        public virtual bool SupportsCatalogs()
        {
            return false;
        }

        /// <summary>
        /// The statement that merges the source table's rows into the target table on the key columns
        /// (keyIndexes into columns). Null where the dialect has no such statement.
        /// </summary>
        public virtual string BuildIndexSql(string target, string source, ExpressionList<string> columns, int[] keyIndexes)
        {
            return null;
        }

        /// <summary>
        /// Built on first use from the quote and parameter formats and the identity support, then kept.
        /// </summary>
        public virtual RebuildOptions GetRebuildOptions()
        {
            if (this.rebuildOptions == null)
            {
                this.rebuildOptions = new RebuildOptions(this.GetQuoteFormat(), this.GetParameterFormat(), false, this.SupportsIdentity(), false, false, false, false);
            }
            return this.rebuildOptions;
        }

        public bool StoresUpperCaseIdentifiers()
        {
            return GetRebuildOptions().GetStoresUpperCaseIdentifiers();
        }

        public bool StoresLowercaseIdentifiers()
        {
            return GetRebuildOptions().GetStoresLowercaseIdentifiers();
        }

        public void SetCacheEnabled(bool enabled)
        {
            this.cacheEnabled = enabled;
        }

        public bool IsCacheEnabled()
        {
            return this.cacheEnabled;
        }

        /// <summary>
        /// The provider name the connections are made with: the one set, else the dialect's default.
        /// </summary>
        public string GetConnectionName()
        {
            if (string.IsNullOrEmpty(this.providerName))
            {
                this.providerName = GetDefaultConnectionString();
            }
            return this.providerName;
        }

        public void SetProviderName(string name)
        {
            this.providerName = name;
        }

        /// <summary>
        /// A null list keeps the previous one.
        /// </summary>
        public void SetFallbackProviders(string[] names)
        {
            if (names != null)
            {
                this.fallbackProviders = names;
            }
        }

        /// <summary>
        /// Creates the connection, not opened, with the given connection string: through the provider
        /// name first, then through each fallback provider in order.
        /// </summary>
        public virtual DbConnection CreateConnection2(string connectionString)
        {
            string error;
            DbConnection connection = CreateProviderConnection(GetConnectionName(), out error);
            for (int i = 0; connection == null && i < this.fallbackProviders.Length; i++)
            {
                string ignored;
                connection = CreateProviderConnection(this.fallbackProviders[i], out ignored);
            }
            if (connection == null)
            {
                throw new InvalidOperationException(string.Format("Unable to establish a connection using provider [{0}]. Details: {1}", GetConnectionName(), error));
            }
            connection.ConnectionString = connectionString;
            return connection;
        }

        /// <summary>
        /// "TypeName, AssemblyName" loads the connection or factory type by reflection; any other name is
        /// looked up through DbProviderFactories. Null (with the reason) when neither gives a connection.
        /// </summary>
        private DbConnection CreateProviderConnection(string name, out string error)
        {
            error = "";
            if (string.IsNullOrEmpty(name))
            {
                error = "The provider name cannot be empty.";
                return null;
            }
            try
            {
                if (name.IndexOf(",") > -1)
                {
                    Type type = Type.GetType(name, false);
                    if (type == null)
                    {
                        error = "The type " + name + " could not be loaded.";
                        return null;
                    }
                    object instance = Activator.CreateInstance(type);
                    if (instance is DbProviderFactory)
                    {
                        return ((DbProviderFactory)instance).CreateConnection();
                    }
                    return instance as DbConnection;
                }
                DbProviderFactory factory = DbProviderFactories.GetFactory(name);
                return factory == null ? null : factory.CreateConnection();
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return null;
            }
        }
    }
}
