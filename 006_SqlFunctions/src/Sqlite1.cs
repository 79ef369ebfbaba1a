/*
 * Wraps one ADO.NET connection for running parameterised SQL and for building provider-specific
 * names and column types. DbSession picks a ProviderBase dialect at construction and opens the
 * connection lazily. It keeps one current command, reader, pending parameter list and optional
 * transaction, and each Prepare or Set call resets that shared state. Execute turns the queued
 * QueryParameter2 values into DbParameters just before running the command. DbHelper layers table
 * lookup, drop, select-text and script helpers on top of a session, opening it on demand.
 */
using CacheDbType = Asn1Codec.CacheDbType;
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace SqlFunctions
{
    /// <summary>
    /// Holds the state for a single command at a time: ResetCommand clears the reader, parameters,
    /// row count and behavior before each new command, so callers must read results before
    /// preparing the next statement.
    /// </summary>
    internal class DbSession
    {
        private DbConnection connection;
        private DbDataReader reader;
        private int rowsAffected;
        private DbCommand command;
        private ProviderOptions options;
        private ProviderBase provider;
        private string connectionString;
        private string schema;
        private string providerName;
        private CommandBehavior behavior;
        private ExpressionList<QueryParameter2> parameters = new ExpressionList<QueryParameter2>();
        /// <summary>
        /// True when the current command came from SetCommand; such a command is not disposed by
        /// ResetCommand.
        /// </summary>
        private bool externalCommand = false;
        /// <summary>
        /// Set only by BeginTransaction and cleared by commit, rollback or CloseAll; Execute
        /// attaches it to each command while it is non-null.
        /// </summary>
        private DbTransaction transaction = null;

        public static DbType StringType = DbType.String;
        public static DbType Int32Type = DbType.Int32;
        public static DbType DoubleType = DbType.Double;
        public static DbType Int64Type = DbType.Int64;
        public static DbType DateTimeType = DbType.DateTime;
        public static DbType DecimalType = DbType.Decimal;
        public static DbType TimeType = DbType.Time;

        public DbSession(string providerName, string connectionString, ProviderOptions options)
            : this(providerName, connectionString, CacheDbType.SQLite, options)
        {
        }

        public DbSession(string providerName, string connectionString, CacheDbType providerType, ProviderOptions options)
            : this(providerName, connectionString, providerType, options, (string)null)
        {
        }

        /// <summary>
        /// Validates the connection string, then resolves the dialect by name first and by
        /// providerType only if the name is unknown.
        /// </summary>
        public DbSession(string providerName, string connectionString, CacheDbType providerType, ProviderOptions options, string schema)
        {
            if (connectionString == null)
            {
                throw new InvalidOperationException(ErrorFactory.f("Connection string cannot be null.", new object[0]));
            }
            this.connectionString = connectionString;
            this.providerName = providerName;
            // The defaulting below changes only the local parameter used for lookup; the
            // providerName field keeps the value passed in.
            if (providerName == null || providerName.Length == 0)
            {
                providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
            }
            provider = ProviderBase.ForProviderName(providerName);
            if (provider == null)
            {
                // Fallback path: the dialect chosen by type is told the requested name so it can
                // create connections for that provider.
                provider = ProviderBase.ForProviderType(providerType);
                provider.SetProviderName(providerName);
            }
            this.options = options;
            this.schema = schema;
        }

        public string GetConnectionString()
        {
            return connectionString;
        }

        public bool IsClosed()
        {
            if (connection == null)
            {
                return true;
            }
            return connection.State == ConnectionState.Closed;
        }

        /// <summary>
        /// Creates and opens a connection only when none is open, so repeated calls leave an
        /// existing open connection alone.
        /// </summary>
        public void Open()
        {
            if (IsClosed())
            {
                connection = provider.CreateConnection2(connectionString);
                // The provider may hand back an already open connection, so Open is called only
                // for a closed one.
                if (connection.State == ConnectionState.Closed)
                {
                    connection.Open();
                }
                ConfigureSqlite();
            }
        }

        private void ConfigureSqlite()
        {
            // Applies only to the SqliteDialect; any failure is swallowed so Open still succeeds
            // without these settings.
            if (provider != null && provider is SqliteDialect)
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

        public static void FixParameterType(ProviderBase provider, DbParameter parameter)
        {
            // Called after DbType is assigned, so it sees DateTime; for the OLE DB dialect the
            // parameter is then typed as OleDbType.Date.
            if (parameter.DbType == DbType.DateTime && provider is OleDbDialect)
            {
                (parameter as OleDbParameter).OleDbType = OleDbType.Date;
            }
        }

        private void ExecutePragma(string sql)
        {
            PrepareCommand(sql, false);
            ExecuteReader();
        }

        /// <summary>
        /// Only false starts a transaction; passing true leaves any open transaction untouched.
        /// </summary>
        public void SetAutoCommit(bool autoCommit)
        {
            if (!autoCommit)
            {
                BeginTransaction();
            }
        }

        public void CommitTransaction()
        {
            // The reader is closed before commit so no open result set is left on the connection.
            CloseReader();
            if (transaction != null)
            {
                transaction.Commit();
                transaction = null;
            }
        }

        public void RollbackTransaction()
        {
            CloseReader();
            if (transaction != null)
            {
                transaction.Rollback();
                transaction = null;
            }
        }

        private void BeginTransaction()
        {
            EnsureOpen();
            transaction = connection.BeginTransaction();
        }

        public void SetCommandBehavior(CommandBehavior behavior)
        {
            this.behavior = behavior;
        }

        /// <summary>
        /// Tears down reader, command, connection and transaction in that order, each in its own
        /// try block so one failing Dispose does not stop the rest.
        /// </summary>
        public void CloseAll()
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
        /// Requires an open connection and throws otherwise. Because behavior is reset here,
        /// SetCommandBehavior must be called after PrepareCommand, not before.
        /// </summary>
        private void ResetCommand()
        {
            EnsureOpen();
            CloseReader();
            parameters.Clear();
            rowsAffected = -1;
            behavior = CommandBehavior.Default;
            // Only commands this class created are disposed; a command supplied through SetCommand
            // stays owned by the caller.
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

        /// <summary>
        /// Takes a caller-built command; ResetCommand runs first so the previous command, reader
        /// and parameters are cleared.
        /// </summary>
        public void SetCommand(DbCommand command)
        {
            ResetCommand();
            this.command = command;
            externalCommand = true;
        }

        /// <summary>
        /// Uses the timeout from the ProviderOptions; the transaction is not attached here but in
        /// Execute.
        /// </summary>
        public DbCommand CreateCommand(string sql, bool flag)
        {
            DbCommand result = connection.CreateCommand();
            result.CommandTimeout = options.CommandTimeout;
            result.CommandText = sql;
            return result;
        }

        /// <summary>
        /// The reader field is cleared in finally, so it ends up null even when Close throws.
        /// </summary>
        public void CloseReader()
        {
            try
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
            }
            finally
            {
                reader = null;
            }
        }

        public void ExecuteReader()
        {
            Execute(false);
        }

        public void ExecuteNonQuery()
        {
            Execute(true);
        }

        /// <summary>
        /// Queues an unnamed parameter; Execute later names it from a running counter.
        /// </summary>
        public void AddParameter(DbType type, object value)
        {
            parameters.Add(new QueryParameter2(type, value));
        }

        public void AddQueryParameter(QueryParameter2 parameter)
        {
            parameters.Add(parameter);
        }

        public IDataReader GetReader()
        {
            EnsureReader();
            return reader;
        }

        /// <summary>
        /// Rebuilds the command's parameter collection from the queued list on every call, then
        /// runs it. When returnsRows is true a reader is opened with the stored behavior; otherwise
        /// the affected-row count is stored.
        /// </summary>
        private void Execute(bool returnsRows)
        {
            if (command == null)
            {
                throw new InvalidOperationException(ErrorFactory.f("No prepared statement to execute.", new object[0]));
            }
            // The prefix is computed once and applied to every parameter name in the loop below.
            string prefix = GetParameterPrefix();
            command.Parameters.Clear();
            if (transaction != null)
            {
                command.Transaction = transaction;
            }
            // Any earlier reader is closed and the row count reset before running, so stale
            // results are not visible after a new execution.
            CloseReader();
            rowsAffected = -1;
            // Counts only unnamed parameters. With prefix "@" and parameters (unnamed, "id",
            // unnamed), the names become "@p0", "@id" and "@p1".
            int unnamedIndex = 0;
            for (int i = 0; i < parameters.GetCount(); i++)
            {
                QueryParameter2 parameter = parameters.GetAt(i);
                DbType type = provider.MapDbType(parameter.GetDbType());
                object value = parameter.GetValue();
                // DateValue is turned into a DateTime before the provider converts it, so the
                // provider only sees the framework type.
                if (value is DateValue)
                {
                    value = ((DateValue)value).ToDateTime();
                }
                object converted = provider.ConvertParameterValue(value, type);
                DbParameter dbParameter = command.CreateParameter();
                if (parameter.HasName())
                {
                    dbParameter.ParameterName = prefix + parameter.GetName();
                }
                else
                {
                    dbParameter.ParameterName = prefix + "p" + unnamedIndex++;
                }
                dbParameter.DbType = type;
                FixParameterType(provider, dbParameter);
                // A null after conversion is sent as DBNull.Value, which ADO.NET providers expect
                // for SQL NULL.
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
                // Rethrows as a plain Exception carrying the text from GetErrorMessage.
                throw new Exception(GetErrorMessage(ex));
            }
            // Reached only after a successful run; if execution throws, the queued parameters
            // remain in the list.
            parameters.Clear();
        }

        /// <summary>
        /// The fixed texts are used only when the exception's own message is null or empty and its
        /// type matches; every other case goes to Utilities.GetMessage.
        /// </summary>
        private string GetErrorMessage(Exception ex)
        {
            if (string.IsNullOrEmpty(ex.Message))
            {
                if (ex is DatabaseLockedException)
                {
                    return "The database file is locked.";
                }
                if (ex is InternalExecutionException)
                {
                    return "Internal execution error occurred. Please check your log file.";
                }
            }
            return Utilities.GetMessage(ex);
        }

        internal ProviderBase GetProvider()
        {
            return provider;
        }

        /// <summary>
        /// Throws if no reader is open, for example after a command that stored a row count
        /// instead.
        /// </summary>
        public bool ReadRow()
        {
            EnsureReader();
            return reader.Read();
        }

        /// <summary>
        /// Returns -1 until a non-reader execution completes, because ResetCommand and Execute both
        /// reset it.
        /// </summary>
        public int GetRowsAffected()
        {
            return rowsAffected;
        }

        public object GetColumnValue(int index)
        {
            EnsureReader();
            return reader.GetValue(index);
        }

        public string QuoteName(string name)
        {
            return QuoteIdentifier3(name, true);
        }

        /// <summary>
        /// With useRebuildOptions the quoting is handed entirely to the rebuild options. Otherwise
        /// the name is case-folded as the provider stores identifiers and then inserted into the
        /// quote format through string.Format.
        /// </summary>
        public string QuoteIdentifier3(string name, bool useRebuildOptions)
        {
            if (useRebuildOptions)
            {
                return provider.GetRebuildOptions().QuoteIdentifier(name);
            }
            if (provider.StoresUpperCaseIdentifiers())
            {
                name = name.ToUpper();
            }
            // Runs after the upper-case check, so if both flags were set the name would end up
            // lower case.
            if (provider.StoresLowercaseIdentifiers())
            {
                name = name.ToLower();
            }
            return string.Format(provider.GetRebuildOptions().GetQuoteFormat(), name);
        }

        public string TranslateSql(SqlParser parser)
        {
            return provider.BuildStatement(parser);
        }

        /// <summary>
        /// Passes a fixed scale of 6, which only matters when the type resolves to decimal.
        /// </summary>
        public string GetColumnTypeName(string typeName, int length)
        {
            return GetSqlType(false, typeName, length, 6);
        }

        public string GetColumnTypeWithSize(bool unicode, string typeName, int length)
        {
            return GetSqlType(unicode, typeName, length, 6);
        }

        /// <summary>
        /// Maps a numeric value-type code to the provider's type name; any code not listed falls to
        /// a string type sized length × bytes per character, for example length 10 at 2 bytes gives
        /// 20.
        /// </summary>
        public string GetNativeType(bool unicode, int valueType, int length, int precision, int scale)
        {
            int bytesPerCharacter = GetBytesPerCharacter();
            string result;
            switch (valueType)
            {
                case 2:
                    result = provider.GetSmallIntTypeName();
                    break;
                case 3:
                    result = provider.GetBitTypeName();
                    break;
                case 11:
                    result = provider.GetIntegerTypeName();
                    break;
                case 12:
                    result = provider.GetBigIntTypeName();
                    break;
                case 8:
                case 15:
                    result = provider.GetDoubleTypeName();
                    break;
                case 7:
                    result = provider.GetDecimalTypeName(precision, scale);
                    break;
                case 5:
                    // For this code the option decides between the provider's date-time name and
                    // its default date type.
                    if (options.ConvertDateToDateTime)
                    {
                        result = provider.GetDateTypeName();
                    }
                    else
                    {
                        result = provider.GetDefaultDateType();
                    }
                    break;
                case 6:
                    result = provider.GetDateTypeName();
                    break;
                case 17:
                    result = provider.GetTimeTypeName();
                    break;
                default:
                    result = provider.GetStringTypeName(unicode, length * bytesPerCharacter);
                    break;
            }
            return result;
        }

        /// <summary>
        /// The OracleDialect always counts one byte per character; other dialects take the count
        /// from the options.
        /// </summary>
        private int GetBytesPerCharacter()
        {
            int bytesPerCharacter = 1;
            if (!(provider is OracleDialect))
            {
                bytesPerCharacter = options.BytesPerCharacter;
            }
            return bytesPerCharacter;
        }

        /// <summary>
        /// Resolves typeName to a CLR type and returns the first matching provider type name. Null
        /// or empty becomes "string", and anything unmatched becomes a string type.
        /// </summary>
        public string GetSqlType(bool unicode, string typeName, int length, int scale)
        {
            if (typeName == null || typeName.Length == 0)
            {
                typeName = "string";
            }
            int bytesPerCharacter = GetBytesPerCharacter();
            Type type = SchemaHelper.ResolveType(typeName);
            if (type == typeof(byte))
            {
                return provider.GetSmallIntTypeName();
            }
            if (type == typeof(bool))
            {
                return provider.GetBitTypeName();
            }
            if (type == typeof(int))
            {
                return provider.GetIntegerTypeName();
            }
            if (type == typeof(long))
            {
                return provider.GetBigIntTypeName();
            }
            if (type == typeof(double))
            {
                return provider.GetDoubleTypeName();
            }
            if (type == typeof(DateTime))
            {
                return provider.GetDateTypeName();
            }
            if (type == typeof(decimal))
            {
                // Here length is used as the precision, so length 18 with scale 6 asks for a
                // decimal of (18, 6).
                return provider.GetDecimalTypeName(length, scale);
            }
            if (type == typeof(TimeSpan))
            {
                return provider.GetTimeTypeName();
            }
            return provider.GetStringTypeName(unicode, length * bytesPerCharacter);
        }

        public string[] GetTableNames(string schema)
        {
            return DbHelper.ReadTableNames(connection, schema);
        }

        /// <summary>
        /// Returns the format unchanged when it is null or empty; otherwise the result of
        /// StringUtil.h on it is prepended to every parameter name in Execute.
        /// </summary>
        public string GetParameterPrefix()
        {
            string format = provider.GetParameterFormat();
            if (!Utilities.IsNullOrEmpty(format))
            {
                return StringUtil.h(format, 0, 1);
            }
            return format;
        }

        /// <summary>
        /// Builds SQL through BuildRenameTableSql from the source and target tables. The SQL Server
        /// dialect gets quoted string literals, for example schema "dbo" and alias "Orders" give
        /// 'dbo.Orders'. The session schema takes precedence over the table's own schema.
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
                name = QuoteLiteral(name);
                return provider.BuildRenameTableSql(name, QuoteLiteral(target.GetAlias()));
            }
            // Other dialects get an identifier-quoted source reference and a target alias
            // formatted by the provider.
            return provider.BuildRenameTableSql(GetTableReference(source), provider.FormatValue(target.GetAlias()));
        }

        public bool SupportsCatalogs()
        {
            return provider.SupportsCatalogs();
        }

        public bool SupportsSchemas()
        {
            return provider.SupportsDefaults();
        }

        public bool IsJavaDbProvider()
        {
            return GetProvider() is OracleDialect;
        }

        /// <summary>
        /// Guards every command path; it is used by ResetCommand and BeginTransaction.
        /// </summary>
        private void EnsureOpen()
        {
            if (connection == null)
            {
                throw new InvalidOperationException(ErrorFactory.f("Commands could not be executed because the Java DB is not open.", new object[0]));
            }
        }

        private void EnsureReader()
        {
            if (reader == null)
            {
                throw new InvalidOperationException(ErrorFactory.f("No result set is currently available.", new object[0]));
            }
        }

        public string GetTableReference(SqlTable table)
        {
            return BuildTableName(table, false);
        }

        /// <summary>
        /// Adds a catalog and schema prefix only when the dialect is not SqliteAdoNetDialect.
        /// useBrackets selects [..] quoting instead of the provider's quote format.
        /// </summary>
        public string BuildTableName(SqlTable table, bool useBrackets)
        {
            string result = "";
            bool isAdoNetSqlite = provider is SqliteAdoNetDialect;
            if (table.GetCatalog() != null && !isAdoNetSqlite)
            {
                result = (useBrackets ? Bracket(table.GetCatalog()) : QuoteIdentifier3(table.GetCatalog(), false)) + ".";
            }
            if (table.GetSchema() != null && !isAdoNetSqlite)
            {
                // With a schema, the result is catalog.schema.alias, each part quoted separately.
                result = result + (useBrackets ? Bracket(table.GetSchema()) : QuoteIdentifier3(table.GetSchema(), false)) + "." + (useBrackets ? Bracket(table.GetAlias()) : QuoteIdentifier3(table.GetAlias(), false));
            }
            else
            {
                // Without a table schema, the session-level schema handling in BuildQualifiedName
                // applies.
                result = BuildQualifiedName(table.GetAlias(), useBrackets);
            }
            return result;
        }

        /// <summary>
        /// Qualifies the name with the session schema, removing one copy of it first if the name
        /// already contains it, so the schema is not doubled.
        /// </summary>
        public string BuildQualifiedName(string name, bool useBrackets)
        {
            if (schema != null && name.ToLower().Contains(schema.ToLower() + "."))
            {
                // Case-insensitive: for schema "dbo" and name "DBO.Orders" the index is 0 + 3 + 1
                // = 4, just past the dot, and it is passed to StringUtil.u.
                name = StringUtil.u(name, name.ToLower().IndexOf(schema.ToLower()) + schema.Length + 1);
            }
            // An empty schema string counts as no schema, so only the name is quoted.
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

        /// <summary>
        /// Doubles each closing bracket, so "a]b" becomes "[a]]b]"; a null name yields "[]".
        /// </summary>
        private static string Bracket(string name)
        {
            return "[" + (name == null ? null : name.Replace("]", "]]")) + "]";
        }

        /// <summary>
        /// Doubles single quotes, so O'Neil becomes 'O''Neil'; a null value yields ''.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return "'" + (value == null ? null : value.Replace("'", "''")) + "'";
        }
    }

    /// <summary>
    /// Represents a SQL parameter.
    /// </summary>
    internal class QueryParameter2
    {
        /// <summary>
        /// The type the value was converted for; Execute still passes it through the provider's
        /// MapDbType.
        /// </summary>
        private DbType dbType;
        private object value;
        private string name;

        /// <summary>
        /// The value is coerced to the CLR type matching the DbType at construction, not at
        /// execution.
        /// </summary>
        public QueryParameter2(DbType type, object value)
        {
            dbType = type;
            this.value = ConvertValue(type, value);
        }

        public QueryParameter2(string name, DbType type, object value)
        {
            dbType = type;
            this.value = ConvertValue(type, value);
            this.name = name;
        }

        /// <summary>
        /// Parses the value's string form into the CLR type for the given DbType. If parsing
        /// throws, the original value is kept unchanged. DbTypes without a case, such as String,
        /// pass through untouched.
        /// </summary>
        private object ConvertValue(DbType type, object value)
        {
            if (value == null)
            {
                return null;
            }
            try
            {
                switch (type)
                {
                    case DbType.UInt16:
                    case DbType.UInt32:
                        // UInt16 and UInt32 both parse to uint, so "7" becomes a uint even for
                        // UInt16.
                        if (!(value is ushort || value is uint))
                        {
                            value = uint.Parse(value.ToString());
                        }
                        break;
                    case DbType.UInt64:
                        if (!(value is ulong))
                        {
                            value = ulong.Parse(value.ToString());
                        }
                        break;
                    case DbType.Boolean:
                        // Ints 0 and 1 and bool values are kept as they are. Other values are
                        // parsed as a bool and stored as 1 or 0: "true" becomes 1, while int 5
                        // fails bool.Parse and stays 5.
                        if (!(value is int) || ((int)value != 0 && (int)value != 1))
                        {
                            if (!(value is bool))
                            {
                                value = bool.Parse(value.ToString()) ? 1 : 0;
                            }
                        }
                        break;
                    case DbType.Byte:
                    case DbType.Int16:
                    case DbType.Int32:
                    case DbType.SByte:
                        // All four small integer kinds are accepted as is; a bool becomes 1 or 0
                        // and anything else is parsed as an int, so "42" becomes 42.
                        if (!(value is sbyte) && !(value is byte) && !(value is short) && !(value is int))
                        {
                            if (value is bool)
                            {
                                value = (bool)value ? 1 : 0;
                            }
                            else
                            {
                                value = int.Parse(value.ToString());
                            }
                        }
                        break;
                    case DbType.Int64:
                        if (!(value is long))
                        {
                            value = long.Parse(value.ToString());
                        }
                        break;
                    case DbType.Single:
                        if (!(value is float))
                        {
                            value = float.Parse(value.ToString());
                        }
                        break;
                    case DbType.Double:
                        if (!(value is double))
                        {
                            value = double.Parse(value.ToString());
                        }
                        break;
                    case DbType.Decimal:
                        if (!(value is decimal))
                        {
                            value = decimal.Parse(value.ToString());
                        }
                        break;
                    case DbType.DateTime:
                        if (!(value is DateTime))
                        {
                            value = DateTime.Parse(value.ToString());
                        }
                        break;
                    case DbType.Time:
                        if (!(value is TimeSpan))
                        {
                            value = TimeSpan.Parse(value.ToString());
                        }
                        break;
                }
            }
            catch (Exception)
            {
            }
            return value;
        }

        public DbType GetDbType()
        {
            return dbType;
        }

        public object GetValue()
        {
            return value;
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// An empty string counts as unnamed, so Execute gives such a parameter a generated "p"
        /// name.
        /// </summary>
        public bool HasName()
        {
            return name != null && name.Length > 0;
        }
    }

    /// <summary>
    /// Utility methods for dealing with various database types.
    /// </summary>
    internal class DbHelper
    {
        /// <summary>
        /// Private constructor; the class is used only through its static members.
        /// </summary>
        private DbHelper()
        {
        }

        public static DbSession CreateSession(string providerName, string connectionString, ProviderOptions options)
        {
            DbSession session = new DbSession(providerName, connectionString, options);
            return session;
        }

        /// <summary>
        /// Reads the provider's "Tables" schema collection, using TABLE_NAME and falling back to
        /// NAME. If neither column exists, it returns an empty array.
        /// </summary>
        public static string[] ReadTableNames(DbConnection connection, string schema)
        {
            List<string> names = new List<string>();
            DataTable tables = connection.GetSchema("Tables");
            string column = "TABLE_NAME";
            if (!tables.Columns.Contains(column))
            {
                column = "NAME";
            }
            if (tables.Columns.Contains(column))
            {
                foreach (DataRow row in tables.Rows)
                {
                    names.Add(row[column].ToString());
                }
            }
            return names.ToArray();
        }

        public static bool TableExists(DbSession session, SqlTable table)
        {
            return TableExistsInSchema(session, table, null);
        }

        /// <summary>
        /// Opens the session if needed and closes any reader before reading the schema. The table's
        /// own schema wins over the argument, and entries are matched against GetName rather than
        /// the alias.
        /// </summary>
        public static bool TableExistsInSchema(DbSession session, SqlTable table, string schema)
        {
            if (session.IsClosed())
            {
                session.Open();
            }
            session.CloseReader();
            string tableSchema = table.GetSchema() == null ? schema : table.GetSchema();
            string[] names = session.GetTableNames(tableSchema);
            foreach (string name in names)
            {
                if (StringUtil.n(name, table.GetName()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The WHERE text is appended as given; null or empty leaves an unfiltered SELECT.
        /// </summary>
        public static string BuildSelectQuery(DbSession session, SqlTable table, string where)
        {
            string sql = "SELECT * FROM " + session.GetTableReference(table);
            if (where != null && !where.Equals(""))
            {
                sql = sql + " WHERE " + where;
            }
            return sql;
        }

        /// <summary>
        /// The existence check runs first, so dropping a missing table does not issue any SQL.
        /// </summary>
        public static void DropTable(DbSession session, SqlTable table)
        {
            if (session.IsClosed())
            {
                session.Open();
            }
            if (TableExists(session, table))
            {
                string sql = "DROP TABLE " + session.GetTableReference(table);
                session.PrepareCommand(sql, false);
                session.ExecuteReader();
            }
        }

        public static void ExecuteScript(DbSession session, string sql)
        {
            if (session.IsClosed())
            {
                session.Open();
            }
            session.PrepareCommand(sql, false);
            session.ExecuteReader();
        }

        /// <summary>
        /// Parameters are added after PrepareCommand because PrepareCommand clears the queued list.
        /// Every value is sent as an unnamed string parameter, named prefix+p0, prefix+p1 and so on
        /// in Execute.
        /// </summary>
        public static void ExecuteBatch(DbSession session, string sql, ObjectList values)
        {
            if (session.IsClosed())
            {
                session.Open();
            }
            session.PrepareCommand(sql, false);
            for (int i = 0; i < values.GetCount(); i++)
            {
                session.AddParameter(DbSession.StringType, values.PeekAt(i));
            }
            session.ExecuteReader();
        }
    }
}
