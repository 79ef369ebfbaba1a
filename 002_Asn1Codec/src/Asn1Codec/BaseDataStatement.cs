using System;
using System.Collections.Generic;
using System.Collections;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
    #region public class BaseDataStatement

    /// <summary>
    /// Provides an implementation of a statement object template. It wraps the
    /// common database statement concepts into a common base class.
    /// </summary>
    /// <remarks>
    /// The provider developer should inherit from this type and implement
    /// the CreateResultSet method.
    /// </remarks>
    public abstract class BaseDataStatement : IDataStatement, IDataNode
    {
        /// <summary>
        /// Defines the parameter collection.
        /// </summary>
        protected internal QueryParameterCollection   Parameters   = null;

        /// <summary>
        /// Defines the connection.
        /// </summary>
        protected internal ApiServerConnectionBase    ConnectionContext  = null;

        /// <summary>
        /// Defines the logger.
        /// </summary>
        protected internal ILogger                Logger        = null;

        /// <summary>
        /// Defines the behavior.
        /// </summary>
        protected internal int                        Behavior;

        /// <summary>
        /// Defines the parser.
        /// </summary>
        protected internal SqlParser                  Parser     = null;

        /// <summary>
        /// Defines the command type.
        /// </summary>
        protected internal int                        CommandType;

        /// <summary>
        /// Defines whether or not the statement runs in batch mode.
        /// </summary>
        protected internal bool                       BatchMode   = false;

        /// <summary>
        /// Defines the result set.
        /// </summary>
        protected internal IResultSet                 ResultSet       = null;

        /// <summary>
        /// Defines the current table.
        /// </summary>
        protected internal SqlTable                   Table      = null;

        /// <summary>
        /// Defines the columns of the current table
        /// </summary>
        protected internal TypedHashtable<string, ColumnInfoCollection>  ColumnMap  = null;

        /// <summary>
        /// Defines the prepared query.
        /// </summary>
        protected internal SQLQuery                   PreparedQuery      = null;

        /// <summary>
        /// Defines whether or not we are currently preparing
        /// the statement.
        /// </summary>
        private bool                       mPreparing  = false;

        /// <summary>
        /// Defines the packager for all binary data operations.
        /// This should never be accessed directly; use GetBinaryHandler.
        /// </summary>
        private BinaryDataHandler                     mPackager   = null;

        /// <summary>
        /// Defines the execution timestamp.
        /// </summary>
        public long LastExecutionTicks  = 0L;

        private EvdeFen.Functions.CONTAINS.StringComparisonClosure cm = new EvdeFen.Functions.CONTAINS.StringComparisonClosure();

        /// <summary>
        /// Defines the primary data access.
        /// </summary>
        internal IDataAccess                          PrimaryAccess  = null;

        /// <summary>
        /// Defines the secondary data access.
        /// </summary>
        internal IDataAccess                          SecondaryAccess   = null;

        /// <summary>
        /// Defines the original parser.
        /// </summary>
        internal SqlParser                            OriginalParser     = null;

        /// <summary>
        /// Defines the key query an update runs in place of the statement (UpdateCommandBase).
        /// </summary>
        internal SqlParser                            Parser2            = null;

        /// <summary>
        /// Defines the pending count.
        /// </summary>
        internal int                                  PendingCount;

        /// <summary>
        /// Defines the replicated tables.
        /// </summary>
        internal ReplicateCommand2.ReplicateTable[]   ResultRows       = null;

        /// <summary>
        /// Defines the error code.
        /// </summary>
        internal int                                  ErrorCode   = 0;

        /// <summary>
        /// Defines the execution error.
        /// </summary>
        internal Exception                            LastError        = null;

        /// <summary>
        /// Implements downstream query execution.
        /// </summary>
        /// <returns></returns>
        protected internal abstract IResultSet CreateResultSet();

        protected internal BaseDataStatement()
        {
            Parameters   = new QueryParameterCollection();
            Behavior  = 0;
        }

        /// <summary>
        /// No longer being used.
        /// </summary>
        /// <param name="node"></param>
        public void SetParent(IDataNode node)
        {
        }

        /// <summary>
        /// No longer being used.
        /// </summary>
        /// <returns></returns>
        public IDataNode GetParent()
        {
            return null as IDataNode;
        }

        /// <summary>
        /// Implements the ExecuteQuery method.
        /// </summary>
        /// <param name="prms">The parameter collection.</param>
        /// <returns>The result set of the query.</returns>
        public virtual IResultSet ExecuteQuery2(QueryParameterCollection prms)
        {
            // The logger is refreshed on every execution so it follows the current connection.
            this.Logger = this.ConnectionContext.GetLogger();

            // keep the internal reference to our parameter collection
            // do NOT clone it so that if it is updated 
            // later by the caller that it matters
            Parameters = prms;

            // start the benchmarking timer
            long mSTime = 0L;

            // The start time is taken only at verbosity 2 or higher; at lower levels mSTime stays
            // 0 and the benchmark call below is skipped too.
            if(this.ConnectionContext.GetVerbosity() >= 2)
            {
                // get the current time
                mSTime = Clock.F();

                // write log 
                this.ConnectionContext.LogMessage(TraceMessages.FormatMessage("Executing query: [{0}].", new object[] { Parser.GetOriginal() }), 2);
                if(Parameters != null && Parameters.Size() > 0)
                {
                    TextBuilder sb = new TextBuilder();
                    for(int i= 0 ; i < Parameters.Size() ; i++)
                    {
                        QueryParameter qp = Parameters.Get(i);

                        if(i != 0)
                        {
                            sb.Append(", ");
                        }
                        // Unnamed parameters are logged by position, for example "0 = abc, 1 =
                        // null".
                        sb.Append((qp.GetName() == null ? i.ToString() : qp.GetName()));
                        sb.Append(" = ");
                        sb.Append((qp.GetOriginalValue() == null ? "null" : qp.GetOriginalValue()));
                    }
                    this.ConnectionContext.LogMessage(TraceMessages.FormatMessage("Parameter: {0}", new object[] { sb.ToString() }), 2);
                }
            }

            // get the data access
            IDataAccess dac = ConnectionContext.GetDataAccess();
            dac.SetParent(this);

            try
            {
                // prepare the parser unless a prepared query is available
                if (PreparedQuery == null)
                {
                    // The order matters: OnInitialize runs first, then OnBeforeExecute, and only
                    // then the parser is rewritten, so overrides see the query before any
                    // modification.
                    OnInitialize();
                    OnBeforeExecute();
                    PrepareParser();
                }
                // The timestamp is taken just before the downstream call, so LastExecutionTicks
                // marks the start of execution rather than logging or preparation.
                UpdateTimestamp();
                IResultSet result = CreateResultSet();

                // make sure we do not continue without a result set
                if(result == null)
                {
                    throw ErrorFactory2.Y("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[] { Parser.GetStatementType() });
                }

                // proxy this call
                ResultSet = WrapResultSet(result);

                // paged results are benchmarked elsewhere
                if (!(result is IPageResult && ((IPageResult)result).IsPagingSupport()))
                {
                    // write the benchmark
                    if (this.ConnectionContext.GetVerbosity() >= 2)
                    {
                        ParameterBinder.M(this.ConnectionContext, Parser, Behavior, -1L, mSTime);
                    }
                }

                return ResultSet;
            }
            catch (Exception exc)
            {
                // Parser can be null if the statement was never initialized, so a placeholder is
                // logged instead of the query text.
                string excQuery = (Parser == null ? "<NULL>" : Parser.GetOriginal());
                ConnectionContext.LogMessage("Query Failed: [" + excQuery + "]. Error: " 
                    + MimeCodecException.GetExceptionText(exc), 0); 

                // rethrow as a provider exception
                throw new MIRORELException("EvdeFenStatement", MimeCodecException.GetExceptionText(exc));
            }
        }

        /// <summary>
        /// Prepares the query and caches its schema.
        /// </summary>
        public void PrepareStatement()
        {
            // set the preparing flag - this prevents recursive calls
            mPreparing = true;

            try
            {
                // attempt to get the reader for the query
                IDataNode dac = ConnectionContext.GetDataAccess();
                SQLQuery query = new SQLQuery(Parser, CommandType);
                object prepared = null;
                // Preparing happens only when the AllowPreparedStatement connection property is
                // true; otherwise prepared stays null and PreparedQuery is cleared below.
                if (StringUtil.rg(ConnectionContext.GetConnectionProperty("AllowPreparedStatement"), false))
                {
                    prepared = ((IDataAccess)dac).PrepareQuery(query);
                }

                // make sure that it's a valid reader
                if (!(prepared is IResultSet))
                {
                    // if not set the prepared query to be null
                    PreparedQuery = null;
                }
                else
                {
                    // The parser is rewritten before the query is stored, so the cached schema and
                    // any later execution use the modified statement.
                    PrepareParser();

                    PreparedQuery = query;

                    // generate a dictionary of the prepared schema
                    TypedHashtable<string, TypedList<ColumnInfo>> inferred = new TypedHashtable<string, TypedList<ColumnInfo>>();
                    // Columns are collected once and kept in ColumnMap; later calls reuse the
                    // existing map.
                    if (ColumnMap == null)
                        ColumnMap = BuildColumnMap();

                    if (ColumnMap != null)
                    {
                        // Each table name maps to a plain list of its columns, which is what
                        // SetPrepared stores as the schema cache.
                        ArrayListEnumerator keys = (ArrayListEnumerator)ColumnMap.GetKeyList();
                        while (keys.HasNext())
                        {
                            string tbl = (string)keys.Next();
                            ColumnInfoCollection cols = ColumnMap.Get2(tbl);
                            inferred.Put(tbl, ((LookupCollection<ColumnInfo>)cols).GetItemList());
                        }
                    }

                    // build schema cache
                    PreparedQuery.SetPrepared((IResultSet)prepared, inferred);
                }
            }
            finally
            {
                // reset the preparing flag
                mPreparing = false;
            }
        }

        /// <summary>
        /// Get the connection of Statement
        /// </summary>
        /// <returns></returns>
        public ApiServerConnectionBase GetContext()
        {
            return ConnectionContext;
        }

        /// <summary>
        /// Get Query of Statement
        /// </summary>
        /// <returns></returns>
        public SqlParser GetQuery()
        {
            return Parser;
        }

        /// <summary>
        /// Get CommandType of Statement
        /// </summary>
        /// <returns></returns>
        public int GetCommandType()
        {
           return CommandType;
        }

        /// <summary>
        /// Get Behavior of Statement
        /// </summary>
        /// <returns></returns>
        public int GetBehavior()
        {
            return Behavior;
        }

        /// <summary>
        /// Set Behavior of Statement
        /// </summary>
        /// <param name="value"></param>
        public void SetBehavior(int value)
        {
            Behavior = value;
        }

        /// <summary>
        /// Set BatchMode of Statement
        /// </summary>
        /// <param name="value"></param>
        public void SetBatchMode(bool value)
        {
            BatchMode = value;
        }

        /// <summary>
        /// Gets the parameters associated with the current executable command
        /// instance.
        /// </summary>
        /// <returns></returns>
        public QueryParameterCollection GetCommandParameters()
        {
            return Parameters;
        }

        /// <summary>
        /// Converts date parameters to strings and stores the parameters.
        /// </summary>
        /// <param name="prms"></param>
        public void NormalizeDateParameters(QueryParameterCollection prms)
        {
            if (prms != null)
            {
                // iterate through all the Statement parameters
                foreach (QueryParameter qp in prms)
                {
                    // reset any datatype 5 or 6 values that were originally DateTimes
                    if ((qp.GetDataType() == 6 || qp.GetDataType() == 5) && qp.GetOriginalValue() is DateTime)
                    {
                        try
                        {
                            DateTime dt = (DateTime)qp.GetOriginalValue();
                            string res = "";
                            // UTC values stay in UTC; all others are formatted as they are, and
                            // both use the current culture's default date format.
                            if (dt.Kind == DateTimeKind.Utc)
                            {
                                res = dt.ToUniversalTime().ToString();
                            }
                            else
                            {
                                res = dt.ToString();
                            }
                            qp.SetValue(res);
                        }
                        catch (Exception)
                        {
                            // Any formatting failure is reported with the parameter name, and the
                            // remaining parameters are left unprocessed.
                            throw new MIRORELException("Error", ErrorFactory2.a("Error parsing date value in parameter [{0}]", new object[] { qp.GetName() }));
                        }
                    }
                }
            }

            // store the parameters
            Parameters = prms;
        }

        /// <summary>
        /// Closes the reader for this command
        /// </summary>
        /// <returns></returns>
        public virtual void CloseResources()
        {
            // The live result set is closed and released before the prepared one, so a later
            // execution cannot reuse a closed reader.
            if (ResultSet != null)
            {
                ResultSet.Close();
                ResultSet = null;
            }

            if (PreparedQuery != null)
            {
                Object preparedRset = PreparedQuery.GetPreparedResult();

                // attempt to cleanup the resultset explicitly
                if (preparedRset is IResultSet)
                {
                    // Errors while closing the prepared result are ignored so that the prepared
                    // query and variables are still reset.
                    try
                    {
                        ((IResultSet)preparedRset).Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // reset the query and variables
            PreparedQuery = null;
            cm.Comparer = null;
        }

        /// <summary>
        /// Initializes the statement with its connection, parser and command type.
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="prsr"></param>
        /// <param name="cmdType"></param>
        public virtual void Initialize(ApiServerConnectionBase conn, SqlParser prsr, int cmdType)
        {
            ConnectionContext = conn;
            Parser = prsr;
            CommandType = cmdType;
            Table = GetTable2();
        }

        /// <summary>
        /// Stores a variable for this statement; a null value removes it.
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="val"></param>
        public void SetVariable(string varName, object val)
        {
            // Names for which StringUtil.aR holds are ignored without error, so the call stores
            // nothing.
            if (StringUtil.aR(varName))
            {
                return;
            }

            // The variable table is created lazily on first set, so GetVariable returns null for
            // every name until a value is stored; CloseResources discards the table.
            if (cm.Comparer == null)
                cm.Comparer = new TypedHashtable<string, object>();

            object key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(varName, 1002, 989);

            // Storing null for an existing key removes it; storing null for a key not yet present
            // adds an entry holding null, which GetVariable cannot tell apart from an absent name.
            if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(cm.Comparer, (string)key, 857, 870))
            {
                // If new value is null, delete the key and return
                if (val == null)
                {
                    cm.Comparer.RemoveAndReturn(key as string);
                    return;
                }
                else
                {
                    cm.Comparer.Put((string)key, val);
                }
            }
            else
            {
                cm.Comparer.Put((string)key, val);
            }
        }

        /// <summary>
        /// Returns a variable stored for this statement.
        /// </summary>
        /// <param name="varName"></param>
        /// <returns></returns>
        public object GetVariable(string varName)
        {
            // The same name check and the same GetPathPart lookup as in SetVariable must apply
            // here, or a stored variable would not be found under the key it was saved with.
            if (!StringUtil.aR(varName) && cm.Comparer != null)
            {
                object key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(varName, 131, 180);
                return cm.Comparer.Get2(key as string);
            }

            return null;
        }

        /// <summary>
        /// Return the prepared query object for the statement.
        /// </summary>
        /// <returns></returns>
        public SQLQuery GetPreparedQuery()
        {
            return PreparedQuery;
        }

        /// <summary>
        /// Retrieves the packager appropriate for this machine.
        /// </summary>
        /// <returns></returns>
        internal BinaryDataHandler GetBinaryHandler()
        {
            // The handler is created on first use from the configured type; without a configured
            // type this returns null and tries again on the next call.
            if (mPackager == null)
            {
                object binaryDataFunction = AppConfig.ConfigReader.GetConfigAsObject(DbOptions.BinaryDataOperation);
                if (binaryDataFunction != null)
                {
                    mPackager = (BinaryDataHandler)Activator.CreateInstance((Type)binaryDataFunction);
                }
            }
            return mPackager;
        }

        /// <summary>
        /// Construct the table for this statement based on the table specified in the query
        /// </summary>
        /// <returns></returns>
        public static SqlTable ResolveTable(ApiServerConnectionBase m, SqlParser p, int type)
        {
            ISqlElement content;
            // A statement without a parsed body is treated as a procedure and gets a table with an
            // empty name.
            if (p.GetStatement() == null)
            {
                // this was a procedure
                content = new SqlTable("");
            }
            else if (m.IsPassthroughQuery())
            {
                if (p.GetStatement() != null)
                {
                    content = p.GetStatement().GetTable();
                }
                else
                {
                    content = new SqlTable("");
                }
            }
            else
            {
                // For command type 1 or an exec call, the table is resolved to its full form; a
                // statement without a table yields null here.
                if (type == 1 || p.GetExec() != null)
                {
                    SqlTable t = (SqlTable)p.GetStatement().GetTable();
                    if (t != null)
                    {
                        t = t.Resolve();
                    }
                    content = t;
                }
                else if (p.GetCallable() != null)
                {
                    content = p.GetStatement().GetTable();
                }
                else
                {
                    content = new SqlTable("");
                }
            }

            // return the result
            return (SqlTable)content;
        }

        /// <summary>
        /// Create a data access chain that has this statement as its parent.
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public IDataAccess CreateDataContextChain(DataAccessOptions options)
        {                
            IDataAccess dac = ConnectionContext.CreateDataAccess(options);
            dac.SetParent(this);

            return dac;
        }

        /// <summary>
        /// Returns a suitable SQL builder for converting queries to strings
        /// </summary>
        protected internal static SqlBuilder CreateBuilder()
        {
            try
            {
                // When no dialect is configured, the Sqlite builder is used.
                return SqlBuilder.CreateBuilder(AppConfig.ConfigReader.GetConfigAsString(DbOptions.Dialect, "Sqlite"));
            }
            catch (Exception e)
            {
                throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
            }
        }

        /// <summary>
        /// Returns a configured NormalizationOption object or null.
        /// </summary>
        /// <returns></returns>
        private static NormalizationOption GetNormalizationOptions()
        {
            // An empty option list is passed when nothing is configured; the options object may
            // then be null, in which case Normalize does nothing.
            string[] normalizationOptions = AppConfig.ConfigReader.GetConfigAsStringArray(DbOptions.NormalizationOptions, new String[0]) as string[];
            return NormalizationOption.BuildNormalizationOption(normalizationOptions);
        }

        /// <summary>
        /// Records the execution timestamp.
        /// </summary>
        protected internal virtual void UpdateTimestamp()
        {
            LastExecutionTicks = Clock.F();
        }

        /// <summary>
        /// An overridable method that can be augmented to 
        /// proxy all results. As such
        /// it accepts a result set and "returns" a result set. 
        /// </summary>
        protected internal virtual IResultSet WrapResultSet(IResultSet rset)
        {
            return rset;
        }

        /// <summary>
        /// An overridable method that prepares the parser
        /// before execution.
        /// </summary>
        protected internal virtual void PrepareParser()
        {
            ApplyDateFormat();

            // The table is resolved again only when the query changed, since a rewrite may replace
            // the statement and its table.
            if (ApplyProviderModifications())
            {
                Table = GetTable2();
            }
        }

        /// <summary>
        /// An overridable method called before the parser is prepared.
        /// </summary>
        protected internal virtual void OnBeforeExecute()
        {
        }

        /// <summary>
        /// An overridable method called first when no prepared query exists.
        /// </summary>
        protected internal virtual void OnInitialize()
        {
        }

        /// <summary>
        /// A virtual method that may be overridden into order to process the query in
        /// some way prior to execution.
        /// The method returns true if the query was modified or false if it was
        /// not.
        /// </summary>
        public virtual bool ApplyProviderModifications()
        {
            bool modified = false;

            // don't try to pre-evaluate a blank query
            if (!this.ConnectionContext.IsPassthroughQuery() && Parser.GetStatement() != null)
            {
                // first apply the Customized Provider Functions since they may
                // return SQL that needs further transformation
                DateLiteralModifier filter = DateLiteralModifier.ResolveModifier((DateLiteralModifier)AppConfig.ConfigReader.GetConfigAsObject(DbOptions.CustomizedProviderFunctionFilter));

                // When no modifier is configured or resolved, the default date literal modifier is
                // still applied.
                if (filter == null)
                {
                    filter = new DateLiteralModifier();
                }

                filter.SetDataContext(this.ConnectionContext);
                modified |= filter.Modify(Parser);

                // apply the normalizations last
                if (AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.AllowNormalizeSQL, false))
                {
                    // Normalization rebuilds the statement as SQL text in the configured dialect
                    // and parses it again; this always counts as a modification even if the text
                    // is unchanged.
                    Object obj = CreateBuilder().Build(Parser.GetStatement());
                    ReplaceParser(EvdeFen.Sql.SqlParser.Parse((string)obj));
                    modified = true;
                }
            }

            // then apply the rest of the pre-evaluation
            if (Parser.GetStatement() != null)
            {
                modified |= (RunPreEvaluation());
            }

            return modified;
        }

        /// <summary>
        /// Normalize the query if the have NormalizationOptions setting.
        /// </summary>
        /// <param name="query"></param>
        public virtual void Normalize(SqlParser query)
        {
            try 
            {
                NormalizationOption normalizeOption = GetNormalizationOptions();
                if (normalizeOption != null) query.Normalize(normalizeOption);
            } 
            catch (Exception exc) 
            {
                // Normalization failures are only logged at verbosity 2, so the query continues
                // without normalization.
                ConnectionContext.LogMessage(TraceMessages.FormatMessage("Warning: {0}", new object[] { StringUtil.cP(exc) }), 2);
            }
        }

        /// <summary>
        /// Applies the source date format to the parameters before execution.
        /// </summary>
        public void ApplyDateFormat()
        {
            // Parameter types are not bound while PrepareStatement runs, and also not when the
            // behavior flags carry option alpha; binding happens later, on execution.
            bool shouldCheckTypes = !this.mPreparing && !CacheOptionFlags.IsOptionAlpha(this.Behavior);

            if (shouldCheckTypes)
            {
                // The configured source format is used to turn date parameters into text; when it
                // is not set, the default pattern gives values such as
                // 2020-01-31T13:45:00.000+01:00.
                ParameterBinder.a(this.Parser, this.Parameters, AppConfig.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
            }
        }

        /// <summary>
        /// Return the table for this statement
        /// </summary>
        protected internal SqlTable GetTable2()
        {
            return BaseDataStatement.ResolveTable(ConnectionContext, Parser, CommandType);
        }

        /// <summary>
        /// Get a collection of columns for the table and all joined tables in the query if they exist
        /// </summary>
        /// <returns></returns>
        protected internal virtual TypedHashtable<string, ColumnInfoCollection> BuildColumnMap()
        {
            // Collecting needs a resolved table; with Table null the map stays null and no schema
            // is cached.
            if (ColumnMap == null && Table != null)
            {
                ColumnMap = ConnectionContext.CollectStatementColumns(Parser.GetStatement());
            }

            return ColumnMap;
        }

        /// <summary>
        /// Set the internal statement from a new query but dont reparse.
        /// </summary>
        protected internal void ReplaceParser(SqlParser newRoot)
        {
            // The new parser is bound to the parameters again because the old binding belonged to
            // the replaced statement.
            Parser = newRoot;

            ApplyDateFormat();
        }

        /// <summary>
        /// Check the column referenced in the update and make sure it is updatable
        /// </summary>
        /// <param name="config"></param>
        /// <param name="col"></param>
        /// <param name="meta"></param>
        protected internal static void ValidateColumnUpdate(ApiServerConnectionBase config, SqlColumn col, ColumnInfoCollection meta) 
        {
            // The allowreadonlycolumnsinupdate connection setting turns this check off completely.
            bool allowOverwrite = config.GetConnectionBool("allowreadonlycolumnsinupdate", false);

            // Columns not present in the metadata are accepted; only a known column flagged
            // read-only is rejected.
            if (!meta.ContainsKey(col.GetColumnName()) || !meta.IsReadonlyByName(col.GetColumnName()) || allowOverwrite)
                return;
            else
                throw ErrorFactory2.Y("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { col.GetColumnName() });
        }

        /// <summary>
        /// Force query re-writing transformations (apply metacontext)
        /// </summary>
        protected internal bool RunPreEvaluation()
        {
            PreEvalSqlModifier ctx = new PreEvalSqlModifier(this.GetContext());

            try 
            {
                // Rewrite errors are reported as MIRORELException with the preEvaluate code; the
                // return value says whether the query was changed.
                return ctx.Modify(Parser);
            }
            catch (Exception e)
            {
                throw new MIRORELException("preEvaluate", StringUtil.cP(e));
            }
        }
    }
    #endregion
}
