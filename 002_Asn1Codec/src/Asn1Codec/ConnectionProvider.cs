/*
 * Reads and writes column-level ALTER TABLE actions and column definitions for a DB2-style SQL
 * dialect, and maps provider names to ConnectionProvider instances that open ADO.NET connections
 * and supply SQL formatting rules. Db2Dialect pairs each Parse method with a Build method, so a
 * parsed action or column can be written back out as text. ConnectionProvider keeps a static
 * registry of shared dialect instances keyed by upper-cased provider names. Connection creation
 * tries the cached provider name first, then a comma-separated "type, assembly" form or a
 * DbProviderFactories lookup, and then any fallback provider names. Build options are created
 * lazily from the virtual hooks and then reused for statement building.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Text;
using Community.CsharpSqlite.SQLiteClient;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Dialect whose overrides handle ADD, ALTER ... SET DATA TYPE, DROP and RENAME COLUMN, and
    /// column definitions with optional PRIMARY KEY and NOT NULL; every other construct goes to the
    /// base Dialect.
    /// </summary>
    public class Db2Dialect : Dialect
    {
        /// <summary>
        /// Shared by every instance and used for all identifier quoting in this class, both for
        /// plain names and for names that contain dots.
        /// </summary>
        private static RebuildOptions db2Options = RebuildOptions.DB2;
        /// <summary>
        /// Passed to DataTypeHelper.ParseDataType as the type names this dialect accepts, including
        /// multi-word names such as "CHARACTER VARYING".
        /// </summary>
        private static readonly string[] dataTypeNames = new string[] { "SMALLINT", "INTEGER", "INT", "BIGINT", "DECIMAL", "DEC", "NUMERIC", "NUM", "FLOAT", "REAL", "DOUBLE", "DECFLOAT", "CHARACTER", "CHAR", "VARCHAR", "CHARACTER VARYING", "CHAR VARYING", "CLOB", "CHAR", "GRAPHIC", "VARGRAPHIC", "DBCLOB", "NCHAR", "NATIONAL CHAR", "NATIONAL CHARACTER", "NVARCHAR", "NCHAR VARYING", "CHARACTER", "NCLOB", "BLOB", "DATE", "TIME", "TIMESTAMP", "XML", "DB2SECURITYLABEL" };

        public Db2Dialect()
        {

        }


        /// <summary>
        /// Returns an empty string when the table has no alias, and otherwise a leading space
        /// followed by the quoted alias, so the result can be appended straight after the table
        /// name.
        /// </summary>
        public override string BuildTableAlias(EvdeFen.Sql.SqlTable sqlTable)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (sqlTable.HasAlias())
            {
                _ = stringBuilder.Append(" ");
                _ = stringBuilder.Append(db2Options.QuoteIdentifierWithDot(sqlTable.GetAlias()));
            }
            return stringBuilder.ToString();

        }

        /// <summary>
        /// A quoted token keeps its exact text, while an unquoted one goes through
        /// StringUtil.NormalizeIdentifier, so only unquoted names are normalised.
        /// </summary>
        public override string ParseIdentifierName(SqlToken token)
        {
            return token.WasQuoted ? token.Value : StringUtil.NormalizeIdentifier(token.Value);
        }

        /// <summary>
        /// Each column action must carry exactly one column definition, otherwise an MIRORELException
        /// is thrown. Rename actions carry the source and target columns instead. Non-table actions
        /// and other options go to the base builder.
        /// </summary>
        public override string BuildAlterAction(AlterAction alter)
        {
            // Every fragment returned below starts with a space so the caller can append it
            // directly after the table name; column names are normalised with db2Options before
            // they are quoted.
            if (alter is AlterTableAction)
            {
                SqlCollection<SqlColumnDefinition> sqlColumn_1 = (alter as AlterTableAction).GetColumnDefinitions();
                SqlAlterOptions sqlAlterOption_1 = (alter as AlterTableAction).GetAlterOption();
                if (sqlAlterOption_1 == SqlAlterOptions.ADD_COLUMN)
                {
                    if (sqlColumn_1.Size() != 1)
                    {
                        throw new MIRORELException("DB2Dialect", "Add column action must have one column definition.");
                    }
                    StringBuilder stringBuilder_1 = new StringBuilder();
                    stringBuilder_1.Append(" ADD");
                    stringBuilder_1.Append(BuildColumnDefinition(sqlColumn_1.Get(0)));
                    return stringBuilder_1.ToString();
                }
                if (sqlAlterOption_1 == SqlAlterOptions.ALTER_COLUMN)
                {
                    if (sqlColumn_1.Size() != 1)
                    {
                        throw new MIRORELException("DB2Dialect", "Alter column action must have one column definition.");
                    }
                    StringBuilder stringBuilder_2 = new StringBuilder();
                    stringBuilder_2.Append(" ALTER");
                    SqlColumnDefinition sqlColumnDefinition_1 = sqlColumn_1.Get(0);
                    // Only the new data type is written, so the key and nullability flags on the
                    // definition have no effect on an ALTER fragment.
                    _ = stringBuilder_2.Append(" ").Append(db2Options.QuoteIdentifierWithDot(IdentifierQuoter.Normalize(sqlColumnDefinition_1.ColumnName, db2Options)));
                    // Size and scale are passed with the type, so a DECIMAL definition with size
                    // 10 and scale 2 produces a sized type name rather than a bare one.
                    _ = stringBuilder_2.Append(" SET DATA TYPE ").Append(DataTypeHelper.GetTypeName(sqlColumnDefinition_1.DataType, sqlColumnDefinition_1.ColumnSize, sqlColumnDefinition_1.Scale));
                    return stringBuilder_2.ToString();
                }
                if (sqlAlterOption_1 == SqlAlterOptions.DROP_COLUMN)
                {
                    StringBuilder stringBuilder_3 = new StringBuilder();
                    stringBuilder_3.Append(" DROP");
                    if (sqlColumn_1.Size() != 1)
                    {
                        throw new MIRORELException("DB2Dialect", "Drop column action must have one column definition.");
                    }
                    SqlColumnDefinition sqlColumnDefinition_2 = sqlColumn_1.Get(0);
                    _ = stringBuilder_3.Append(" ").Append(db2Options.QuoteIdentifierWithDot(IdentifierQuoter.Normalize(sqlColumnDefinition_2.ColumnName, db2Options)));
                    return stringBuilder_3.ToString();
                }
                if (sqlAlterOption_1 == SqlAlterOptions.RENAME_COLUMN)
                {
                    // A RENAME_COLUMN option is handled through a direct cast, so the action
                    // object must actually be a ReNameColumnAction or the cast throws
                    // InvalidCastException.
                    ReNameColumnAction reNameColumnAction_1 = (ReNameColumnAction)(alter as AlterTableAction);
                    StringBuilder stringBuilder_4 = new StringBuilder();
                    stringBuilder_4.Append(" RENAME COLUMN");
                    // Only the column name is written for the source column; the table that the
                    // parser recorded with it is not part of the output.
                    _ = stringBuilder_4.Append(" ").Append(db2Options.QuoteIdentifierWithDot(IdentifierQuoter.Normalize(reNameColumnAction_1.GetSrcColumn().GetColumnName(), db2Options)));
                    _ = stringBuilder_4.Append(" TO ").Append(db2Options.QuoteIdentifierWithDot(IdentifierQuoter.Normalize(reNameColumnAction_1.GetNameToColumn().GetColumnName(), db2Options)));
                    return stringBuilder_4.ToString();
                }
            }
            // Reached for actions that are not AlterTableAction and for options other than the
            // four handled above.
            return base.BuildAlterAction(alter);
        }

        /// <summary>
        /// Peeks at the keyword without consuming it, so the base parser still sees the whole
        /// action when no branch here takes it.
        /// </summary>
        public override AlterAction ParseAlterAction(SqlTokenizer tokenizer)
        {
            SqlToken sqlToken = tokenizer.LookaheadToken2();
            // The match goes through object.Equals, so the token type's own Equals decides whether
            // a token matches a keyword string.
            if (object.Equals(sqlToken, "ADD"))
            {
                SqlCollection<SqlColumnDefinition> sqlColumnDefinitionArray_1 = new SqlCollection<SqlColumnDefinition>();
                // Consumes ADD only; no optional COLUMN keyword is skipped, so
                // ParseColumnDefinition reads the token right after ADD as the column name.
                tokenizer.NextToken();
                sqlColumnDefinitionArray_1.Add(ParseColumnDefinition(tokenizer));
                return new AddColumnAction(sqlColumnDefinitionArray_1, false, false);
            }
            if (object.Equals(sqlToken, "ALTER"))
            {
                SqlCollection<SqlColumnDefinition> sqlColumnDefinitionArray_2 = new SqlCollection<SqlColumnDefinition>();
                // The position is saved before ALTER is consumed so that the reset below can
                // rewind the tokens, including the column name, when SET DATA TYPE does not
                // follow.
                int mark = tokenizer.Mark();
                tokenizer.NextToken();
                // The token after ALTER is taken as the column name.
                sqlToken = tokenizer.NextToken();
                SqlColumnDefinition columnDefinition = new SqlColumnDefinition
                {
                    ColumnName = DataTypeHelper.GetIdentifierName(sqlToken, this)
                };
                sqlToken = tokenizer.LookaheadToken2();
                // An ALTER that is not followed by SET DATA TYPE goes back to the ALTER keyword
                // and falls through to the base parser.
                if (object.Equals(sqlToken, "SET"))
                {
                    _ = tokenizer.NextToken();
                    sqlToken = tokenizer.LookaheadToken2();
                    if (object.Equals(sqlToken, "DATA"))
                    {
                        _ = tokenizer.NextToken();
                        // The TYPE keyword must come right after SET DATA; after it, the type and
                        // its optional sizes are read using this dialect's type names.
                        tokenizer.EnsureNextToken("TYPE");
                        ParsedDataType datatypeDefinition = DataTypeHelper.ParseDataType(tokenizer, dataTypeNames);
                        columnDefinition.DataType = datatypeDefinition.GetDataType();
                        // The first size is the length or precision, and the second is the scale.
                        if (datatypeDefinition.GetSizes().Length >= 1)
                        {
                            columnDefinition.ColumnSize = datatypeDefinition.GetSizes()[0];
                        }
                        if (datatypeDefinition.GetSizes().Length >= 2)
                        {
                            columnDefinition.Scale = datatypeDefinition.GetSizes()[1];
                        }

                        sqlColumnDefinitionArray_2.Add(columnDefinition);
                        return new AlterColumnAction(sqlColumnDefinitionArray_2);
                    }
                }
                // Once the tokens are rewound, control leaves this branch and reaches
                // base.ParseAlterAction at the end with ALTER as the next token again.
                tokenizer.Reset(mark);
            }
            else if (object.Equals(sqlToken, "DROP"))
            {
                SqlCollection<SqlColumnDefinition> sqlColumnDefinition = new SqlCollection<SqlColumnDefinition>();
                tokenizer.NextToken();
                // The token right after DROP is read as the column name, and the action is built
                // with a single column.
                sqlToken = tokenizer.NextToken();
                SqlColumnDefinition sqlColumnDefinition2 = new SqlColumnDefinition
                {
                    ColumnName = DataTypeHelper.GetIdentifierName(sqlToken, this)
                };
                sqlColumnDefinition.Add(sqlColumnDefinition2);
                return new DropColumnAction(sqlColumnDefinition, false);
            }
            else if (object.Equals(sqlToken, "RENAME"))
            {
                // Consumes RENAME; a following COLUMN keyword is optional and is skipped when
                // present.
                _ = tokenizer.NextToken();
                sqlToken = tokenizer.LookaheadToken2();
                if (object.Equals(sqlToken, "COLUMN"))
                {
                    _ = tokenizer.NextToken();
                }

                // Catalog stays null because the qualified name is read as at most schema, table
                // and column.
                string catalog = null;
                string schema = null;
                string table = null;
                string columnName = null;
                string newColumnName = null;

                // Splits a possibly dotted name into its parts. For example, S.T.C gives schema S,
                // table T and column C; T.C gives only table and column; a bare C leaves schema
                // and table null.
                string[] tblPart = (string[])IntParser.ParseQualifiedName(tokenizer, this);
                if (tblPart.Length == 3)
                {
                    schema = tblPart[0];
                    table = tblPart[1];
                    columnName = tblPart[2];
                }
                else if (tblPart.Length == 2)
                {
                    table = tblPart[0];
                    columnName = tblPart[1];
                }
                else if (tblPart.Length == 1)
                {
                    columnName = tblPart[0];
                }
                else
                {
                    // Any other part count, such as four parts or zero, fails with the parts
                    // joined by commas in the message.
                    throw new MIRORELException("DB2Dialect", "Invalid column name : " + StringUtil.Join(",", tblPart));
                }
                // The TO keyword is required, and the new name is read as a single identifier with
                // no qualifier.
                tokenizer.EnsureNextToken("TO");
                sqlToken = tokenizer.NextToken();
                newColumnName = DataTypeHelper.GetIdentifierName(sqlToken, this);

                // The source column carries the table it was qualified with, while the target
                // column carries only the new name.
                return new ReNameColumnAction(
                                    new SqlGeneralColumn(
                                                    new SqlTable(catalog, schema, table),
                                                    columnName),
                                    new SqlGeneralColumn(newColumnName)
                                    );
            }

            // Reached for keywords other than the four handled here, and after the ALTER rewind.
            return base.ParseAlterAction(tokenizer);
        }

        /// <summary>
        /// Produces " name type" with a leading space, then the optional clauses. A key column
        /// always gets " PRIMARY KEY NOT NULL" even when IsNullable is true, because being a key
        /// forces NOT NULL.
        /// </summary>
        public override string BuildColumnDefinition(SqlColumnDefinition column)
        {
            StringBuilder stringBuilder = new StringBuilder();

            _ = stringBuilder.Append(" ").Append(db2Options.QuoteIdentifierWithDot(IdentifierQuoter.Normalize(column.ColumnName, db2Options)));
            _ = stringBuilder.Append(" ").Append(DataTypeHelper.GetTypeName(column.DataType, column.ColumnSize, column.Scale));
            if (column.IsKey)
            {
                _ = stringBuilder.Append(" PRIMARY KEY");
            }

            // NOT NULL is written for a column that is not nullable or is a key, so key columns
            // never come out nullable.
            if (!column.IsNullable || column.IsKey)
            {
                _ = stringBuilder.Append(" NOT NULL");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reads a name, a type with optional sizes, then PRIMARY KEY and NOT NULL, in that order
        /// only; any other trailing tokens are left for the caller. This mirrors the output of
        /// BuildColumnDefinition.
        /// </summary>
        public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer tokenizer)
        {
            SqlToken sqlToken = tokenizer.NextToken();

            SqlColumnDefinition column = new SqlColumnDefinition
            {
                ColumnName = ParseIdentifierName(sqlToken)
            };

            // The first size becomes ColumnSize and the second becomes Scale, just as in the ALTER
            // branch of ParseAlterAction.
            ParsedDataType datatypeDefinition = DataTypeHelper.ParseDataType(tokenizer, dataTypeNames);
            column.DataType = datatypeDefinition.GetDataType();
            if (datatypeDefinition.GetSizes().Length >= 1)
            {
                column.ColumnSize = datatypeDefinition.GetSizes()[0];
            }

            if (datatypeDefinition.GetSizes().Length >= 2)
            {
                column.Scale = datatypeDefinition.GetSizes()[1];
            }

            sqlToken = tokenizer.LookaheadToken2();
            if (object.Equals(sqlToken, "PRIMARY"))
            {
                _ = tokenizer.NextToken();
                tokenizer.EnsureNextToken("KEY");
                column.IsKey = true;
            }

            sqlToken = tokenizer.LookaheadToken2();
            // IsNullable is set only when NOT NULL appears; otherwise it keeps whatever value
            // SqlColumnDefinition starts with.
            if (object.Equals(sqlToken, "NOT"))
            {
                _ = tokenizer.NextToken();
                tokenizer.EnsureNextToken("NULL");
                column.IsNullable = false;
            }

            return column;
        }
    }


    /// <summary>
    /// Display names for the supported provider kinds, kept as compile-time constants.
    /// </summary>
    internal sealed class ProviderNames
    {
        public const string SQLite = "SQLite";
        public const string MySql = "MySQL";
        public const string SqlServer = "Microsoft SQL Server";
        public const string Oracle = "Oracle";
        public const string Access = "Microsoft Access";
        public const string CloudSql = "Google Cloud SQL";
        public const string AzureSql = "Windows Azure SQL";
        public const string PostgreSql = "PostgreSQL";
        public const string Redshift = "Amazon Redshift";
    }


    public abstract partial class ConnectionProvider
    {
        public const string ColumnNameKey = "COLUMN_NAME";
        /// <summary>
        /// Registry filled by the static constructor and read by Create. Keys are upper-cased so
        /// that lookups are case-insensitive.
        /// </summary>
        private static TypedHashtable<string, ConnectionProvider> Providers = new TypedHashtable<string, ConnectionProvider>();
        /// <summary>
        /// Shared dialect instances: each registry key points to one of these objects, and Create
        /// passes them through Resolve rather than building new ones.
        /// </summary>
        internal static SqlServerDialect2 SqlServer = new SqlServerDialect2();
        internal static SqliteDialect CsharpSqlite = new SqliteDialect();
        internal static SqliteAdoDialect SQLite = new SqliteAdoDialect();
        internal static MySqlDialect MySql = new MySqlDialect();
        internal static MySqlDriverDialect CDataMySql = new MySqlDriverDialect();
        internal static OracleSqlDialect OracleDataAccess = new OracleSqlDialect();
        internal static OracleSqlDialect OracleClient = new OracleSqlDialect("System.Data.OracleClient");
        internal static OracleLegacyDialect OracleClientAlt = new OracleLegacyDialect();
        internal static AccessOleDbDialect AceOleDb = new AccessOleDbDialect();
        internal static PostgresDialect Npgsql = new PostgresDialect();
        internal static Db2Dialect2 Db2 = new Db2Dialect2();
        internal static MariaDbDialect MariaDb = new MariaDbDialect();
        private static JetDialect Jet = new JetDialect();
        /// <summary>
        /// Lazily built by GetRebuildOptions and replaced by SetRebuildOptions.
        /// </summary>
        private EvdeFen.Sql.RebuildOptions m_BuildOptions;
        private bool _autoRebuildStrings;
        /// <summary>
        /// Provider name currently in use. It is filled from GetProviderName when empty and
        /// overwritten by whichever creation path succeeds.
        /// </summary>
        private string m_CacheProvider;
        /// <summary>
        /// Holds the fallback provider names tried in order when the cached provider cannot create
        /// a connection; the constructor starts it as an empty array.
        /// </summary>
        private MelmeTro.includes.settingsNotificationForm_rst.NotificationFormData m_ProviderSettings;

        internal EvdeFen.Sql.RebuildOptions Options;

        public abstract string GetProviderName();
        public abstract string GetConnectionTypeName();
        public abstract string GetProviderClassName();
        public abstract string GetCatalogPrefix();
        public abstract string GetCatalogName();
        public abstract string GetSchemaName();
        /// <summary>
        /// Upper bound for the precision clamp in GetDecimalTypeName, and by default also for the
        /// scale.
        /// </summary>
        protected internal abstract int GetMaxDecimalPrecision();
        public abstract string GetIdentifierQuote();
        public abstract string GetDefaultCollation();
        public abstract string GetSchemaQuery();
        public abstract string FormatParameter(bool isNamed, int index);
        public abstract bool SupportsBatching();
        public abstract bool SupportsIdentity();
        public abstract bool SupportsDescribe();
        public abstract string BuildQualifiedName(string schema, string name);
        /// <summary>
        /// Called by Create on the registered shared instance, so a subclass decides which object
        /// is actually returned.
        /// </summary>
        protected internal abstract ConnectionProvider Resolve();

        /// <summary>
        /// Each key is upper-cased with ToUpper to match the upper-cased lookup in Create.
        /// </summary>
        static ConnectionProvider()
        {
            Providers.Put("redshift".ToUpper(), new RedshiftDialect());
            Providers.Put("System.Data.SqlClient".ToUpper(), SqlServer);
            Providers.Put("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToUpper(), CsharpSqlite);
            Providers.Put("System.Data.SQLite".ToUpper(), SQLite);
            Providers.Put("MySql.Data.MySqlClient".ToUpper(), MySql);
            Providers.Put("System.Data.CData.MySQL".ToUpper(), CDataMySql);
            Providers.Put("Oracle.DataAccess.Client".ToUpper(), OracleDataAccess);
            Providers.Put("System.Data.OracleClient".ToUpper(), OracleClient);
            Providers.Put("System.Data.OracleClient".ToUpper(), OracleClientAlt);
            Providers.Put("Microsoft.ACE.OLEDB.12.0".ToUpper(), AceOleDb);
            Providers.Put("Microsoft.Jet.OLEDB.4.0".ToUpper(), Jet);
            Providers.Put("Npgsql".ToUpper(), Npgsql);
            Providers.Put("IBM.Data.DB2".ToUpper(), Db2);
            Providers.Put("org.mariadb.jdbc.Driver".ToUpper(), MariaDb);

        }

        /// <summary>
        /// Creates an unopened connection and assigns the connection string. When no provider
        /// yields a connection, it throws with the provider name and the error from the primary
        /// attempt; errors from fallback attempts are not reported.
        /// </summary>
        public virtual System.Data.Common.DbConnection CreateConnection2(string connDesc)
        {

            System.Data.Common.DbConnection conn = CreateConnection(out string errMsg);
            if (conn == null)
            {
                throw ErrorFactory2.Create("ConnectionException", "Unable to establish a connection using provider [{0}]. Details: {1}", new object[] { GetProviderNameCached(), errMsg });
            }
            conn.ConnectionString = connDesc;
            return conn;
        }

        /// <summary>
        /// Fills the cache from GetProviderName when empty. When fallback names exist, it also
        /// creates and disposes a probe connection, and because creation stores the provider that
        /// succeeded, the name returned may be a fallback name.
        /// </summary>
        public string GetProviderNameCached()
        {
            if (m_CacheProvider == null || m_CacheProvider.Length <= 0)
            {
                m_CacheProvider = GetProviderName();
            }
            if (m_ProviderSettings.Values.Length > 0)
            {
                System.Data.Common.DbConnection probeConnection = helper();
                try
                {
                }
                finally
                {
                    if (probeConnection != null)
                    {
                        probeConnection.Dispose();
                    }
                }
            }
            return m_CacheProvider;
        }

        public void SetProviderName(string value)
        {
            m_CacheProvider = value;
        }

        /// <summary>
        /// A null argument is ignored and the previous fallback list is kept.
        /// </summary>
        public void SetProviderSettings(string[] value)
        {
            if (value != null)
            {
                m_ProviderSettings.Values = value;
            }
        }
        /// <summary>
        /// Creates a connection and discards its error message; used only by the provider-name
        /// probe.
        /// </summary>
        private System.Data.Common.DbConnection helper()
        {
            return CreateConnection(out string err);
        }

        /// <summary>
        /// Tries the cached provider first, then each fallback name in list order, and returns the
        /// first connection that is created, or null if none is.
        /// </summary>
        private System.Data.Common.DbConnection CreateConnection(out string errMsg)
        {
            errMsg = "";
            if (string.IsNullOrEmpty(m_CacheProvider))
            {
                m_CacheProvider = GetProviderName();
            }
            IDisposable conn = CreateProviderConnection(m_CacheProvider, out errMsg);
            if (conn == null && m_ProviderSettings.Values.Length > 0)
            {
                string[] providers = m_ProviderSettings.Values;
                foreach (string e in providers)
                {
                    // Fallback attempts use the overload that discards the error message, so
                    // errMsg still holds the error from the primary attempt.
                    conn = CreateProviderConnection(e);
                    if (conn != null)
                    {
                        break;
                    }
                }
            }
            return conn as System.Data.Common.DbConnection;
        }

        private System.Data.Common.DbConnection CreateProviderConnection(string e)
        {
            return CreateProviderConnection(e, out string errorMessage);
        }

        /// <summary>
        /// An empty name fails with a message. A name containing a comma is read as "type,
        /// assembly". The embedded SQLite client type name, compared case-insensitively, is created
        /// directly. Anything else is looked up as a DbProviderFactories invariant name.
        /// </summary>
        private System.Data.Common.DbConnection CreateProviderConnection(string provider, out string errMsg)
        {
            if (string.IsNullOrEmpty(provider))
            {
                errMsg = "The cache provider cannot be empty.";
                return null;
            }

            errMsg = "";
            if (provider.IndexOf(",") > -1)
            {
                return CreateFromAssembly(provider);
            }

            IDisposable conn = null;

            if (String.Compare(provider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection", true) == 0)
            {
                conn = (DbConnection)Activator.CreateInstance(typeof(SqliteConnection));
                // The provider name is cached only when a connection was actually created.
                m_CacheProvider = provider;
            }

            // Only runs when the direct creation above did not happen; the factory lookup also
            // fills errMsg when it fails.
            if (!(conn is DbConnection) && (conn = CreateSystem(provider, out errMsg)) != null)
            {
                m_CacheProvider = provider;
            }

            return conn as System.Data.Common.DbConnection;
        }

        /// <summary>
        /// Takes the first comma part as the type name and the second as the assembly name,
        /// ignoring the rest. For example, "Ns.Conn, MyAsm, Version=..." gives type Ns.Conn and
        /// assembly MyAsm. Any failure returns null.
        /// </summary>
        private System.Data.Common.DbConnection CreateFromAssembly(string provider)
        {
            string typeName = "";
            string assembly = "";

            if (provider.IndexOf(",") > -1)
            {
                string[] parts = provider.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length > 1)
                {
                    typeName = parts[0].Trim();
                    assembly = parts[1].Trim();
                }
            }

            System.Data.Common.DbConnection conn = null;

            if (!string.IsNullOrEmpty(assembly))
            {
                try
                {
                    Assembly asm = null;
                    try
                    {
                        // First tries a DLL with that name next to the executing assembly, then
                        // falls back to loading by assembly name.
                        string assemblyPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), assembly + ".dll");
                        asm = Assembly.Load(AssemblyName.GetAssemblyName(assemblyPath));
                    }
                    catch (Exception) { }
                    if (asm == null)
                    {
                        try
                        {
                            asm = Assembly.Load(assembly);
                        }
                        catch (Exception) { }
                    }

                    if (asm != null)
                    {
                        Type factoryType = asm.GetType(typeName);
                        if (factoryType != null)
                        {
                            object instance = null;
                            try
                            {
                                // If direct construction fails, the type is passed to
                                // DbProviderFactories.GetFactory(DataRow), which reads the row's
                                // AssemblyQualifiedName column to find the factory.
                                instance = Activator.CreateInstance(factoryType);
                            }
                            catch (Exception)
                            {
                                DataTable table = new DataTable();
                                table.Columns.Add("AssemblyQualifiedName");
                                DataRow rowTmp = table.NewRow();
                                rowTmp["AssemblyQualifiedName"] = factoryType.AssemblyQualifiedName;
                                instance = DbProviderFactories.GetFactory(rowTmp);
                            }

                            // Both a provider factory and a connection object are accepted; any
                            // other instance leaves conn null and the provider name uncached.
                            if (instance is DbProviderFactory)
                            {
                                conn = ((DbProviderFactory)instance).CreateConnection();
                                m_CacheProvider = provider;
                            }
                            else if (instance is DbConnection)
                            {
                                conn = (DbConnection)instance;
                                m_CacheProvider = provider;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return conn;
        }

        /// <summary>
        /// DbProviderFactories.GetFactory throws for an unregistered invariant name; the exception
        /// message becomes msg and null is returned.
        /// </summary>
        private System.Data.Common.DbConnection CreateSystem(string provider, out string msg)
        {
            msg = "";
            try
            {
                DbProviderFactory factory = DbProviderFactories.GetFactory(provider);
                if (factory != null)
                {
                    return factory.CreateConnection();
                }
            }
            catch (Exception ex) { msg = ex.Message; }
            return null;
        }

        /// <summary>
        /// Composite format applied by QuoteValue; the default wraps a name in double quotes, so
        /// name becomes "name".
        /// </summary>
        public virtual string GetQuoteFormat()
        {
            return "\"{0}\"";
        }

        public virtual object ConvertParameterValue(object value, DbType dbType)
        {
            return value;
        }

        public virtual DbType MapDbType(DbType dbType)
        {
            return dbType;
        }

        public virtual Dialect GetDialect()
        {
            return null;
        }
        /// <summary>
        /// Clamps size to at least 1 and at most the maximum precision, then scale to between 0 and
        /// the maximum scale, and finally to no more than the clamped size. For example, with a
        /// maximum of 38, size 0 and scale 5 give size 1 and scale 1, which is "decimal(1, 1)".
        /// </summary>
        public virtual string GetDecimalTypeName(int size, int scale)
        {
            if (size < 1)
            {
                size = 1;
            }

            if (size > GetMaxDecimalPrecision())
            {
                size = GetMaxDecimalPrecision();
            }

            if (scale < 0)
            {
                scale = 0;
            }

            if (scale > GetMaxDecimalScale())
            {
                scale = GetMaxDecimalScale();
            }

            // This check runs last so that it compares against the already clamped size.
            if (scale > size)
            {
                scale = size;
            }

            return "decimal(" + size + ", " + scale + ")";
        }

        public virtual string GetAutoIncrementClause()
        {
            return " INTEGER Primary Key AUTOINCREMENT ";
        }
        /// <summary>
        /// By default the scale limit equals the precision limit; subclasses can override it
        /// separately.
        /// </summary>
        protected internal virtual int GetMaxDecimalScale()
        {
            return GetMaxDecimalPrecision();
        }

        public virtual string GetConnectionPrefix()
        {
            return this.GetDefaultCollation();
        }

        public virtual bool SupportsNullableColumns()
        {
            return true;
        }

        public virtual bool SupportsSchemas()
        {
            return true;
        }
        public virtual bool SupportsLimitClause()
        {
            return true;
        }

        public virtual bool SupportsMultiStatements()
        {
            return false;
        }

        public virtual bool SupportsStoredProcedures()
        {
            return false;
        }
        /// <summary>
        /// Built once from the virtual hooks on first call and then reused, so overrides that
        /// change their answers later do not affect the cached options. Setting null through
        /// SetRebuildOptions causes a rebuild on the next call.
        /// </summary>
        public virtual EvdeFen.Sql.RebuildOptions GetRebuildOptions()
        {
            if (this.m_BuildOptions == null)
            {
                this.m_BuildOptions = new EvdeFen.Sql.RebuildOptions(this.GetQuoteFormat(), this.GetParameterFormat(), this.SupportsBatching(), SupportsIdentity(),
                SupportsDescribe(), SupportsMultiStatements(), SupportsStoredProcedures(), false);
            }
            return this.m_BuildOptions;
        }

        public virtual bool SupportsLocks()
        {
            return true;
        }

        public void SetRebuildOptions(EvdeFen.Sql.RebuildOptions options)
        {
            m_BuildOptions = options;
        }
        public virtual string GetParameterFormat()
        {
            return "@{0}";
        }

        /// <summary>
        /// Only stores the flag; IsEnabled reads it back.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            _autoRebuildStrings = enabled;
        }
        public bool IsEnabled()
        {
            return _autoRebuildStrings;
        }

        /// <summary>
        /// Upper-cases the name before lookup. A registered provider is passed through Resolve. An
        /// unregistered name with the case-sensitive "System.Data.CData." prefix gets a new
        /// NamedSqlProvider. A null name throws NullReferenceException at ToUpper.
        /// </summary>
        public static ConnectionProvider Create(string providerName)
        {
            object provider = Providers.Get2(providerName.ToUpper());
            if (provider as ConnectionProvider != null)
            {
                provider = (provider as ConnectionProvider).Resolve();
            }
            else if (providerName.StartsWith("System.Data.CData."))
            {
                provider = new NamedSqlProvider(providerName);
            }
            return ((ConnectionProvider)provider);
        }

        /// <summary>
        /// Unlike Create, this returns a new instance on each call. Kinds not listed in the switch
        /// get a MySqlDialect2.
        /// </summary>
        public static ConnectionProvider CreateForKind(CacheDbType kind)
        {
            object provider;
            switch (kind)
            {
                case CacheDbType.MySql:
                    provider = new MySqlDialect();
                    break;
                case CacheDbType.Oracle:
                    provider = new OracleSqlDialect();
                    break;
                case CacheDbType.PostgreSql:
                    provider = new PostgresDialect();
                    break;
                case CacheDbType.SqlServer:
                    provider = new SqlServerDialect2();
                    break;
                case CacheDbType.Redshift:
                    provider = new RedshiftDialect();
                    break;
                default:
                    provider = new MySqlDialect2();
                    break;
            }
            return (ConnectionProvider)provider;
        }

        /// <summary>
        /// Without a dialect, a builder is created by name; in both cases this provider's rebuild
        /// options are applied before the parsed statement is built.
        /// </summary>
        public virtual string BuildStatement(EvdeFen.Sql.SqlParser parser)
        {
            SqlBuilder builder;
            if (this.GetDialect() == null)
            {
                builder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
            }
            else
            {
                builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(this.GetDialect());
            }
            builder.SetBuildOptions(GetRebuildOptions());
            return builder.Build(parser.GetStatement());
        }

        public virtual string GetStatementTerminator()
        {
            return "";
        }

        /// <summary>
        /// For OracleSqlDialect and its subclasses the whole quoted result is upper-cased, so name
        /// becomes "NAME".
        /// </summary>
        public string GetQuotedName(string name)
        {
            return (this is OracleSqlDialect ? QuoteValue(name).ToUpper() : QuoteValue(name));
        }

        public virtual string BuildIndexStatement(string tableName, string indexName, TypedList<string> columns, int[] flags)
        {
            return null;
        }

        public virtual string GetIdentityQuery()
        {
            return null;
        }

        /// <summary>
        /// The value is inserted as a format argument, so braces inside it are not read as format
        /// items; only the format string from GetQuoteFormat must be valid.
        /// </summary>
        public virtual string QuoteValue(string value)
        {
            return string.Format(this.GetQuoteFormat(), value);
        }

        /// <summary>
        /// The fallback list starts as an empty array so that the Length checks in CreateConnection
        /// and GetProviderNameCached do not need a null check.
        /// </summary>
        protected ConnectionProvider()
        {
            m_ProviderSettings = new MelmeTro.includes.settingsNotificationForm_rst.NotificationFormData();
            _autoRebuildStrings = false;
            m_ProviderSettings.Values = new string[0];
        }

    }

}
