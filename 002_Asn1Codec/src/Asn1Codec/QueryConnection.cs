using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// The cache database connection: one ADO.NET connection made through the provider chosen by
    /// name (or by kind), one prepared command at a time, its queued parameters, the open reader
    /// and an optional transaction.
    /// </summary>
    public partial class QueryConnection
    {
        private DbConnection connection;
        private DbDataReader reader;
        private int rowsAffected;
        private DbCommand command;
        private CacheConfig options;
        private ConnectionProvider provider;
        private string connectionString;
        private string schema;
        private string providerName;
        private CommandBehavior behavior;
        private TypedList<QueryParameter2> parameters = new TypedList<QueryParameter2>();
        private bool externalCommand = false;
        private DbTransaction transaction = null;

        public QueryConnection(string providerName, string connectionString, CacheDbType providerType, CacheConfig options, string schema)
        {
            if (connectionString == null)
            {
                throw new InvalidOperationException("Connection string cannot be null.");
            }
            this.connectionString = connectionString;
            this.providerName = providerName;
            // The default name is only used for the provider lookup; the field keeps what was given.
            if (providerName == null || providerName.Length == 0)
            {
                providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
            }
            provider = ConnectionProvider.Create(providerName);
            // An unknown name gets the provider of the given kind, under the requested name.
            if (provider == null)
            {
                provider = ConnectionProvider.CreateForKind(providerType);
                provider.SetProviderName(providerName);
            }
            this.options = options;
            this.schema = schema;
        }

        public string GetDataSource()
        {
            return providerName;
        }

        public string GetConnectionString()
        {
            return connectionString;
        }

        public CacheConfig GetOptions()
        {
            return options;
        }

        public string GetSchemaName()
        {
            return schema;
        }

        public ConnectionProvider GetDialect()
        {
            return provider;
        }

        public bool IsClosed()
        {
            if (connection == null)
            {
                return true;
            }
            return connection.State == ConnectionState.Closed;
        }

        public void Open()
        {
            if (IsClosed())
            {
                // The created connection may already be open.
                connection = provider.CreateConnection2(connectionString);
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                ConfigureSqlite();
            }
        }

        private void ConfigureSqlite()
        {
            if (provider is SqliteDialect)
            {
                try
                {
                    ExecutePragma("PRAGMA journal_mode = OFF;");
                    ExecutePragma("PRAGMA synchronous = OFF;");
                    ExecutePragma("PRAGMA auto_vacuum = 1;");
                    ExecutePragma("PRAGMA count_changes = 0;");
                }
                catch (Exception)
                {
                }
            }
        }

        private void ExecutePragma(string sql)
        {
            PrepareCommand(sql, false);
            ExecuteReader();
        }

        /// <summary>
        /// OLE DB maps DbType.DateTime to a type some drivers reject, so the date type is forced.
        /// </summary>
        public static void ApplyDateParameter(ConnectionProvider provider, DbParameter parameter)
        {
            if (parameter.DbType == DbType.DateTime && provider is AccessOleDbDialect)
            {
                (parameter as OleDbParameter).OleDbType = OleDbType.Date;
            }
        }

        /// <summary>
        /// Only turning autocommit off has an effect, by starting a transaction.
        /// </summary>
        public void EnsureTransaction(bool autoCommit)
        {
            if (!autoCommit)
            {
                EnsureOpen();
                transaction = connection.BeginTransaction();
            }
        }

        /// <summary>
        /// Commits; the reader is closed first because many providers refuse to commit under an
        /// open reader.
        /// </summary>
        public void CloseTransaction()
        {
            CloseReader();
            if (transaction != null)
            {
                transaction.Commit();
                transaction = null;
            }
        }

        /// <summary>
        /// Rolls back the open transaction, if any.
        /// </summary>
        public void CloseTransactionSafe()
        {
            CloseReader();
            if (transaction != null)
            {
                transaction.Rollback();
                transaction = null;
            }
        }

        public void SetCommandBehavior(CommandBehavior behavior)
        {
            this.behavior = behavior;
        }

        /// <summary>
        /// Releases the reader, command, connection and transaction, each on its own, so one
        /// failure does not keep the others open.
        /// </summary>
        public void Dispose()
        {
            CloseReader();
            try
            {
                if (command != null)
                {
                    command.Dispose();
                    command = null;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                    transaction = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every new command starts clean. A command given through SetCommand belongs to the caller
        /// and is never disposed here.
        /// </summary>
        private void ResetCommand()
        {
            EnsureOpen();
            CloseReader();
            parameters.Clear();
            rowsAffected = -1;
            behavior = CommandBehavior.Default;
            if (command != null && !externalCommand)
            {
                try
                {
                    command.Dispose();
                }
                catch (Exception)
                {
                }
            }
        }

        public void PrepareCommand(string sql, bool flag)
        {
            ResetCommand();
            command = CreateCommand(sql, flag);
            externalCommand = false;
        }

        public void PrepareStoredProcedure(string procedureName)
        {
            ResetCommand();
            command = CreateCommand(procedureName, false);
            command.CommandType = CommandType.StoredProcedure;
            externalCommand = false;
        }

        public void SetCommand(DbCommand command)
        {
            ResetCommand();
            this.command = command;
            externalCommand = true;
        }

        public DbCommand CreateCommand(string sql, bool flag)
        {
            DbCommand result = connection.CreateCommand();
            result.CommandTimeout = options.CommandTimeoutSeconds;
            result.CommandText = sql;
            return result;
        }

        private void CloseReader()
        {
            try
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                reader = null;
            }
        }

        public void ExecuteReader()
        {
            Execute(true);
        }

        public void Execute()
        {
            Execute(false);
        }

        public void AddParameterItem(QueryParameter2 parameter)
        {
            parameters.Add(parameter);
        }

        public IDataReader GetReader()
        {
            EnsureReader();
            return reader;
        }

        /// <summary>
        /// Turns the queued parameters into provider parameters on the command and runs it. The
        /// queue is cleared only after a successful run.
        /// </summary>
        private void Execute(bool returnsRows)
        {
            if (command == null)
            {
                throw new InvalidOperationException("No prepared statement to execute.");
            }
            string prefix = GetParameterPrefix();
            command.Parameters.Clear();
            // The command may have been made before the transaction began.
            if (transaction != null)
            {
                command.Transaction = transaction;
            }
            CloseReader();
            rowsAffected = -1;
            int unnamedIndex = 0;
            for (int i = 0; i < parameters.GetCount(); i++)
            {
                QueryParameter2 parameter = parameters.Get(i);
                DbType type = provider.MapDbType(parameter.GetDbType());
                object value = parameter.GetParameterValue();
                if (value is DateValue)
                {
                    value = ((DateValue)value).GetDate();
                }
                object converted = provider.ConvertParameterValue(value, type);
                DbParameter dbParameter = command.CreateParameter();
                // Unnamed parameters are numbered in queue order from zero: prefix + "p0", "p1"...
                dbParameter.ParameterName = parameter.HasName() ? prefix + parameter.GetName() : prefix + "p" + unnamedIndex++;
                dbParameter.DbType = type;
                ApplyDateParameter(provider, dbParameter);
                dbParameter.Value = converted == null ? DBNull.Value : converted;
                command.Parameters.Add(dbParameter);
            }
            try
            {
                if (returnsRows)
                {
                    reader = command.ExecuteReader(behavior);
                }
                else
                {
                    rowsAffected = command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            parameters.Clear();
        }

        public int GetRowsAffected()
        {
            return rowsAffected;
        }

        public string QuoteIdentifier2(string name)
        {
            return QuoteIdentifier3(name, true);
        }

        /// <summary>
        /// With useRebuildOptions the rebuild options quote the name as given; otherwise its case
        /// is folded the way the provider stores identifiers and the quote pattern filled in.
        /// </summary>
        private string QuoteIdentifier3(string name, bool useRebuildOptions)
        {
            RebuildOptions rebuild = provider.GetRebuildOptions();
            if (useRebuildOptions)
            {
                return rebuild.QuoteIdentifier(name);
            }
            if (rebuild.GetStoresUpperCaseIdentifiers())
            {
                name = name.ToUpper();
            }
            if (rebuild.GetStoresLowercaseIdentifiers())
            {
                name = name.ToLower();
            }
            return string.Format(rebuild.GetQuoteFormat(), name);
        }

        public string FormatStatement(SqlParser parser)
        {
            return provider.BuildStatement(parser);
        }

        /// <summary>
        /// The column type for a type name; a null or empty name is a string, and for decimal the
        /// length is the precision.
        /// </summary>
        public string FormatValueOf(bool keepLength, string typeName, int length)
        {
            if (typeName == null || typeName.Length == 0)
            {
                typeName = "string";
            }
            switch (SqlMetadataHelper.ResolveTypeCode(typeName))
            {
                case 3:
                    return provider.GetProviderClassName();
                case 11:
                    return provider.GetCatalogPrefix();
                case 12:
                    return provider.GetCatalogName();
                case 8:
                    return provider.GetSchemaName();
                case 5:
                case 6:
                    return provider.GetDefaultCollation();
                case 7:
                    return provider.GetDecimalTypeName(length, 6);
                case 17:
                    return provider.GetIdentifierQuote();
            }
            return provider.FormatParameter(keepLength, length * GetBytesPerCharacter());
        }

        /// <summary>
        /// The column type for a value-type code; any unlisted code is a string column, its length
        /// scaled by the bytes per character.
        /// </summary>
        public string GetTypeSpecifier(bool keepLength, int valueType, int length, int precision, int scale)
        {
            switch (valueType)
            {
                case 2:
                    return provider.GetConnectionTypeName();
                case 3:
                    return provider.GetProviderClassName();
                case 11:
                    return provider.GetCatalogPrefix();
                case 12:
                    return provider.GetCatalogName();
                case 8:
                case 15:
                    return provider.GetSchemaName();
                case 7:
                    return provider.GetDecimalTypeName(precision, scale);
                case 5:
                    // With ConvertDates on a date gets the date-time type, else the provider's date type.
                    return options.ConvertDatesEnabled ? provider.GetDefaultCollation() : provider.GetConnectionPrefix();
                case 6:
                    return provider.GetDefaultCollation();
                case 17:
                    return provider.GetIdentifierQuote();
            }
            return provider.FormatParameter(keepLength, length * GetBytesPerCharacter());
        }

        /// <summary>
        /// Oracle counts one byte per character; the others take it from the options.
        /// </summary>
        private int GetBytesPerCharacter()
        {
            return provider is OracleSqlDialect ? 1 : options.CharacterWidth;
        }

        /// <summary>
        /// The first character of the provider's parameter format; an empty format stays empty.
        /// </summary>
        public string GetParameterPrefix()
        {
            string format = provider.GetParameterFormat();
            if (!string.IsNullOrEmpty(format))
            {
                return format.Substring(0, 1);
            }
            return format;
        }

        /// <summary>
        /// The statement that renames source to target's name.
        /// </summary>
        public string GetJoinCondition(SqlTable source, SqlTable target)
        {
            if (provider is SqlServerDialect2)
            {
                string tableSchema = schema;
                if (tableSchema == null)
                {
                    tableSchema = source.GetSchema();
                }
                string name = source.GetAlias();
                if (tableSchema != null)
                {
                    name = tableSchema + "." + name;
                }
                return provider.BuildQualifiedName(QuoteLiteral(name), QuoteLiteral(target.GetAlias()));
            }
            return provider.BuildQualifiedName(GetTableName(source), provider.GetQuotedName(target.GetAlias()));
        }

        public bool CanTruncate()
        {
            return provider.SupportsNullableColumns();
        }

        public bool CanReadMetadata()
        {
            return provider.SupportsSchemas();
        }

        private void EnsureOpen()
        {
            if (connection == null)
            {
                throw new InvalidOperationException("Commands could not be executed because the cache database is not open.");
            }
        }

        private void EnsureReader()
        {
            if (reader == null)
            {
                throw new InvalidOperationException("No result set is currently available.");
            }
        }

        public string GetTableName(SqlTable table)
        {
            return BuildTableName(table, false);
        }

        /// <summary>
        /// Catalog and schema parts are dropped for the ADO.NET SQLite provider.
        /// </summary>
        public string BuildTableName(SqlTable table, bool useBrackets)
        {
            string result = "";
            bool isAdoNetSqlite = provider is SqliteAdoDialect;
            if (table.GetCatalog() != null && !isAdoNetSqlite)
            {
                result = (useBrackets ? Bracket(table.GetCatalog()) : QuoteIdentifier3(table.GetCatalog(), false)) + ".";
            }
            if (table.GetSchema() != null && !isAdoNetSqlite)
            {
                result = result + (useBrackets ? Bracket(table.GetSchema()) : QuoteIdentifier3(table.GetSchema(), false)) + "." + (useBrackets ? Bracket(table.GetAlias()) : QuoteIdentifier3(table.GetAlias(), false));
            }
            else
            {
                result = BuildQualifiedName(table.GetAlias(), useBrackets);
            }
            return result;
        }

        private string BuildQualifiedName(string name, bool useBrackets)
        {
            // A leading copy of the session schema is cut off so it is not written twice.
            if (schema != null && name.ToLower().Contains(schema.ToLower() + "."))
            {
                name = name.Substring(name.ToLower().IndexOf(schema.ToLower()) + schema.Length + 1);
            }
            if (schema != null && !schema.Equals(""))
            {
                name = (useBrackets ? Bracket(schema) : QuoteIdentifier3(schema, false)) + "." + (useBrackets ? Bracket(name) : QuoteIdentifier3(name, false));
            }
            else
            {
                name = useBrackets ? Bracket(name) : QuoteIdentifier3(name, false);
            }
            return name;
        }

        private static string Bracket(string name)
        {
            return "[" + (name == null ? null : name.Replace("]", "]]")) + "]";
        }

        private static string QuoteLiteral(string value)
        {
            return "'" + (value == null ? null : value.Replace("'", "''")) + "'";
        }
    }
}
