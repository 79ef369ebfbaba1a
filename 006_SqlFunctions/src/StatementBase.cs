/*
 * Forms the shared base for statement classes, holding the connection, parsed query, command type,
 * parameters and the current result. Initialize must run first, because it stores the connection
 * and query and resolves the target table from them. Execute then logs the query and parameters
 * when verbosity is at least 2, runs the OnPrepare, BeforeExecute and PrepareQuery hooks while no
 * prepared query is held, times the run, and hands the result of the subclass's CreateResultSet
 * through WrapResult into CurrentResult. PrepareQuery binds parameters with the configured date
 * formats and applies rewrites, normalization and formula evaluation, and it re-resolves the table
 * when any of them changed the query. ClearState closes the held results and drops the prepared
 * query and variables.
 */
using EvdeFen.Sql;
using System;
using System.Data.CData;
using System.Data.CData.MySQL;

namespace SqlFunctions
{
    /// <summary>
    /// Subclasses supply CreateResultSet and may override the preparation hooks, WrapResult and
    /// MarkStart.
    /// </summary>
    abstract class StatementBase : IDataStatement, IDataNode
    {
        /// <summary>
        /// Set by Initialize; almost every method reads options, logging or data access through it,
        /// so it must not be null when they run.
        /// </summary>
        protected internal CacheDataConnection Context;

        protected internal ILogger Logger;
        /// <summary>
        /// Flag set read by ApplyDateFormats, which skips binding when CacheFlags.HasBitTwo reports
        /// the flag set; starts at 0.
        /// </summary>
        protected internal int Behavior;

        protected internal SqlParser ParsedQuery;
        protected internal int CommandType;
        protected internal bool IsReady;

        /// <summary>
        /// Owned by this statement: ClearState closes it and sets it to null.
        /// </summary>
        protected internal IResultSet CurrentResult;
        protected internal EvdeFen.Sql.SqlTable Table;
        /// <summary>
        /// Column metadata fetched once by GetTableCache and reused on later calls.
        /// </summary>
        protected internal TypedHashtable<string, ColumnInfoCollection> TableCache;
        /// <summary>
        /// While null, Execute runs all preparation hooks before each run; ClearState resets it to
        /// null.
        /// </summary>
        protected internal SQLQuery PreparedQuery;
        private bool parametersBound;
        private BinaryHandler binaryHandler;
        /// <summary>
        /// Created on first SetVariable; keys are lower-cased names.
        /// </summary>
        private TypedHashtable<string, object> variables;
        /// <summary>
        /// Starts as an empty collection, but Execute and SetParameters replace it with whatever
        /// they are given, null included.
        /// </summary>
        protected internal QueryParameterCollection Parameters = new EvdeFen.Sql.QueryParameterCollection();
        public long StartTime;

        protected internal abstract IResultSet CreateResultSet();


        protected internal StatementBase()
        {
            Behavior = 0;
        }

        /// <summary>
        /// Ignores its argument, and GetParent always returns null.
        /// </summary>
        public void SetParent(IDataNode parent)
        {

        }

        public IDataNode GetParent()
        {
            IDataNode parent = null;
            return parent;
        }

        /// <summary>
        /// Runs the statement and returns the wrapped result; every failure, including an
        /// unsupported statement type, is logged at level 0 and rethrown as a NamedException tagged
        /// CDataStatement.
        /// </summary>
        public virtual IResultSet Execute(QueryParameterCollection parameters)
        {
            Logger = Context.GetLogger();
            // Assigns the argument directly, so any collection set earlier through SetParameters,
            // and its date conversion, is replaced.
            this.Parameters = parameters;
            // Stays 0 unless verbose logging is on; it is only read by the timing log below, which
            // runs under the same verbosity check.
            long startTime = 0L;
            if (Context.GetVerbosity() >= 2)
            {
                startTime = SystemHelper.NowUnixMillis();
                Context.SetAttribute(MessageCatalog.Format("Executing query: [{0}].", new object[] { ParsedQuery.GetOriginal() }), 2);
                if (Parameters != null && Parameters.Size() > 0)
                {
                    TextBuilder text = new TextBuilder();

                    for (int index = 0; index < Parameters.Size(); ++index)
                    {
                        QueryParameter parameter = Parameters.Get(index);
                        if (index != 0)
                        {
                            text.Append(", ");
                        }

                        // Unnamed parameters are listed by position: a parameter named a with
                        // value 1 followed by an unnamed one with value 2 logs as "a = 1, 1 = 2".
                        text.Append(null == parameter.GetName() ? index.ToString() : parameter.GetName());
                        text.Append(" = ");
                        text.Append(null == parameter.GetOriginalValue() ? "null" : parameter.GetOriginalValue());
                    }

                    //打印当前query的parameters
                    Context.SetAttribute(MessageCatalog.Format("Parameter: {0}", new object[] { text.ToString() }), 2);
                }
            }

            IDataAccess access = this.Context.GetDataAccess();

            // Links the connection's data access back to this statement before any hook or result
            // creation runs.
            access.SetParent(this);

            try
            {
                // Preparation runs only while no prepared query is held; the order of OnPrepare,
                // then BeforeExecute, then PrepareQuery is fixed here.
                if (this.PreparedQuery == null)
                {
                    OnPrepare();
                    BeforeExecute();
                    PrepareQuery();
                }

                this.MarkStart();
                IResultSet result = this.CreateResultSet();
                if (result == null)
                {
                    throw ErrorFactory.Create("ExecuteException", "The query cannot be executed: {0} is not supported.", new object[] { this.ParsedQuery.GetStatementType() });
                }

                this.CurrentResult = this.WrapResult(result);
                // Results that report paging support skip the execution log here.
                if (!(result is IPageResult && ((IPageResult)result).IsPagingSupport()))
                {
                    if (this.Context.GetVerbosity() >= 2)
                    {
                        SchemaHelper.LogQueryExecution(this.Context, this.ParsedQuery, this.Behavior, -1L, startTime);
                    }
                }

                return this.CurrentResult;
            }
            catch (Exception ex)
            {
                string query = this.ParsedQuery == null ? "<NULL>" : this.ParsedQuery.GetOriginal();
                Context.SetAttribute("Query Failed: [" + query + "]. Error: " + ErrorFormatter.GetMessage(ex), 0);
                throw new NamedException("CDataStatement", ErrorFormatter.GetMessage(ex));
            }
        }

        public CacheDataConnection GetContext()
        {
            CacheDataConnection connection = this.Context;
            return connection;
        }

        public SqlParser GetQuery()
        {
            SqlParser query = this.ParsedQuery;
            return query;
        }

        public int GetCommandType()
        {
            int commandType = this.CommandType;
            return commandType;
        }

        public int GetBehavior()
        {
            int behavior = this.Behavior;
            return behavior;
        }

        public void SetBehavior(int behavior)
        {
            this.Behavior = behavior;
        }

        public QueryParameterCollection GetCommandParameters()
        {
            QueryParameterCollection parameters = this.Parameters;
            return parameters;
        }

        /// <summary>
        /// Before storing the collection, replaces each DateTime value of a parameter with data
        /// type 5 or 6 by its string form, converting UTC values to local time first;
        /// DateTime.ToString uses the current culture.
        /// </summary>
        public void SetParameters(QueryParameterCollection parameters)
        {
            if (parameters != null)
            {
                using (SqlCollectionEnum<QueryParameter> enumerator = parameters.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        QueryParameter parameter = enumerator.Current;
                        if ((6 == parameter.GetDataType() || 5 == parameter.GetDataType()) && parameter.GetOriginalValue() is DateTime)
                        {
                            try
                            {
                                DateTime date = (DateTime)parameter.GetOriginalValue();
                                string text = "";
                                if (date.Kind == System.DateTimeKind.Utc)
                                {
                                    text = date.ToLocalTime().ToString();
                                }
                                else
                                {
                                    text = date.ToString();
                                }

                                parameter.SetValue(text);
                            }
                            catch (Exception)
                            {
                                // A failed conversion is reported with the parameter's name and
                                // stops the loop, so the collection is not stored.
                                throw new NamedException("Error", "Failed parsing date value for parameter " + parameter.GetName());
                            }
                        }
                    }
                }
            }

            this.Parameters = parameters;
        }


        /// <summary>
        /// Closes the current result, then the prepared query's result with its errors ignored, so
        /// the next Execute prepares again from scratch.
        /// </summary>
        public virtual void ClearState()
        {
            if (this.CurrentResult != null)
            {
                this.CurrentResult.Close();
                this.CurrentResult = null;
            }

            if (this.PreparedQuery != null)
            {
                IResultSet prepared = this.PreparedQuery.GetPreparedResult();
                if (prepared != null)
                {
                    try
                    {
                        prepared.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            this.PreparedQuery = null;
            if (variables != null)
            {
                variables = null;
            }
        }


        /// <summary>
        /// Must run before Execute; the table is resolved here from the query and command type just
        /// stored.
        /// </summary>
        public virtual void Initialize(CacheDataConnection connection, SqlParser query, int commandType)
        {
            this.Context = connection;
            this.ParsedQuery = query;
            this.CommandType = commandType;
            this.Table = this.GetTable2();
        }

        /// <summary>
        /// Names are case-insensitive because they are lower-cased, so "Foo" and "FOO" share an
        /// entry; a null or empty name is ignored, and setting null on an existing name removes it.
        /// </summary>
        public void SetVariable(string name, object value)
        {
            if (!Utilities.IsNullOrEmpty(name))
            {
                if (variables == null)
                {
                    variables = new TypedHashtable<string, object>();
                }

                name = name.ToLower();
                if (variables.ContainsKey(name))
                {
                    if (value == null)
                    {
                        variables.Take(name);
                    }
                    else
                    {
                        variables.Replace(name, value);
                    }
                }
                else
                {
                    // A new name is stored through Replace even when the value is null.
                    variables.Replace(name, value);
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty name, or before any variable has been set; otherwise
        /// looks the name up lower-cased.
        /// </summary>
        public object GetVariable(string name)
        {
            object value;
            if (!Utilities.IsNullOrEmpty(name) && variables != null)
            {
                name = name.ToLower();
                value = variables.Get(name);
            }
            else
            {
                value = null;
            }

            return value;
        }

        /// <summary>
        /// Created lazily from the Type held in the BinaryDataOperation option; if the option is
        /// unset the handler stays null and the lookup is retried on the next call.
        /// </summary>
        internal BinaryHandler GetBinaryHandler()
        {
            if (binaryHandler == null)
            {
                object handlerType = MySqlDbOptions.optionBuilder.GetConfigAsObject(DbOptions.BinaryDataOperation);
                if (handlerType != null)
                {
                    binaryHandler = (BinaryHandler)Activator.CreateInstance((Type)handlerType);
                }
            }

            return binaryHandler;
        }

        /// <summary>
        /// Checks in order: no statement gives an empty-named table; SQL parsing on the connection
        /// gives the statement's table; command type 1 or an exec clause gives the statement's
        /// table passed through Resolve, which can be null; a callable gives the statement's table;
        /// anything else gives an empty-named table.
        /// </summary>
        public static SqlTable ResolveTable(CacheDataConnection connection, SqlParser query, int commandType)
        {
            SqlTable table;
            if (query.GetStatement() == null)
            {
                table = new SqlTable("");
                return table;
            }
            else if (connection.ShouldParseSql())
            {
                if (query.GetStatement() != null)
                {
                    table = query.GetStatement().GetTable();
                }
                else
                {
                    table = new SqlTable("");
                }
            }
            else if (commandType == 1 || query.GetExec() != null)
            {
                SqlTable resolved = query.GetStatement().GetTable();
                if (resolved != null)
                {
                    resolved = resolved.Resolve();
                }

                table = resolved;
            }
            else if (query.GetCallable() != null)
            {
                table = query.GetStatement().GetTable();
            }
            else
            {
                table = new SqlTable("");
            }

            return table;
        }

        /// <summary>
        /// Creates a separate data access with the given options and makes this statement its
        /// parent, as Execute does for the default access.
        /// </summary>
        public IDataAccess CreateDataContextChain(DataAccessOptions dao)
        {
            IDataAccess access = this.Context.CreateDataAccessWith(dao);
            access.SetParent(this);
            IDataAccess result = access;
            return result;
        }

        /// <summary>
        /// The dialect comes from the Dialect option and falls back to "Sqlite"; errors from
        /// building it are rewrapped as NamedException.
        /// </summary>
        protected internal static SqlBuilder CreateBuilder()
        {
            try
            {
                string dialect = MySqlDbOptions.optionBuilder.GetConfigAsString(DbOptions.Dialect, "Sqlite");
                SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
                return builder;
            }
            catch (Exception ex)
            {
                throw new NamedException("", ErrorFormatter.GetMessage(ex));
            }
        }

        /// <summary>
        /// Reads option names from configuration, defaulting to an empty list, and lets
        /// NormalizationOption build the option from them.
        /// </summary>
        private static NormalizationOption GetNormalizationOption()
        {
            string[] names = MySqlDbOptions.optionBuilder.GetConfigAsStringArray(DbOptions.NormalizationOptions, new string[0]);
            NormalizationOption option = EvdeFen.Sql.NormalizationOption.BuildNormalizationOption(names);
            NormalizationOption result = option;
            return result;
        }

        /// <summary>
        /// Records the start time through SystemHelper.NowUnixMillis just before CreateResultSet in
        /// Execute.
        /// </summary>
        protected internal virtual void MarkStart()
        {
            this.StartTime = SystemHelper.NowUnixMillis();
        }
    

        /// <summary>
        /// Returns the result unchanged; subclasses can override it to wrap results before they are
        /// stored in CurrentResult.
        /// </summary>
        protected internal virtual IResultSet WrapResult(IResultSet result)
        {
            IResultSet wrapped = result;
            return wrapped;
        }

        /// <summary>
        /// Binding runs before rewrites; the table is resolved again only if a rewrite changed the
        /// query, since ReplaceQuery may swap in a new parse tree.
        /// </summary>
        protected internal virtual void PrepareQuery()
        {
            ApplyDateFormats();
            if (ApplyRewrites())
            {
                Table = GetTable2();
            }
        }

        protected internal virtual void BeforeExecute()
        {
        }

        protected internal virtual void OnPrepare()
        {
        }

        /// <summary>
        /// Pre evaluate sql, process function and normalization
        /// </summary>
        /// <returns></returns>
        public virtual bool ApplyRewrites()
        {
            // Rewrites run only when the connection is not set to parse SQL itself and a statement
            // exists; formula evaluation runs whenever a statement exists.
            bool modified = false;
            if (!Context.ShouldParseSql() && ParsedQuery.GetStatement() != null)
            {
                // Copies the configured date literal rewriter, if any, so the connection set on it
                // does not touch the shared option object; a fresh rewriter is used otherwise.
                DateLiteralRewriter rewriter = DateLiteralRewriter.Clone((DateLiteralRewriter)MySqlDbOptions.optionBuilder.GetConfigAsObject(DbOptions.CustomizedProviderFunctionFilter));
                if (rewriter == null)
                {
                    rewriter = new DateLiteralRewriter();
                }

                rewriter.SetConnection(this.Context);
                modified |= rewriter.Modify(this.ParsedQuery);
                if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.AllowNormalizeSQL, false))
                {
                    // Regenerates SQL text from the statement in the configured dialect and parses
                    // it again; ReplaceQuery then binds parameters to the new tree, and the query
                    // counts as modified.
                    string normalized = CreateBuilder().Build(this.ParsedQuery.GetStatement());
                    this.ReplaceQuery(SqlParser.Parse(normalized));
                    modified = true;
                }
            }

            if (ParsedQuery.GetStatement() != null)
            {
                // Checks the statement again, because the normalization above may have replaced
                // the query.
                modified |= this.Evaluate2();
            }

            return modified;
        }

        /// <summary>
        /// Normalization failures do not stop the statement; they are logged as a warning at level
        /// 2.
        /// </summary>
        public virtual void Normalize(EvdeFen.Sql.SqlParser parser)
        {
            try
            {
                EvdeFen.Sql.NormalizationOption option = GetNormalizationOption();
                if (option != null)
                {
                    parser.Normalize(option);
                }

            }
            catch (Exception ex)
            {
                Context.SetAttribute(MessageCatalog.Format("Warning: {0}", new object[] { Utilities.GetMessage(ex) }), 2);
            }
        }

        /// <summary>
        /// Binds parameters with the preferred date formats unless they are marked bound or the
        /// behavior flags report bit two.
        /// </summary>
        public void ApplyDateFormats()
        {
            bool shouldBind = !this.parametersBound && !CacheFlags.HasBitTwo(this.Behavior);
            if (shouldBind)
            {
                EvdeFen.Sql.SqlParser query = this.ParsedQuery;
                QueryParameterCollection parameters = Parameters;
                string[] formats = MySqlDbOptions.optionBuilder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]);
                SchemaHelper.BindParameters(query, parameters, formats);
            }
        }

        protected internal EvdeFen.Sql.SqlTable GetTable2()
        {
            EvdeFen.Sql.SqlTable table = ResolveTable(this.Context, this.ParsedQuery, this.CommandType);
            return table;
        }

        /// <summary>
        /// Returns the cached columns when already loaded; with no resolved table it returns the
        /// cache as it is, which can be null; otherwise fetches the statement's columns from the
        /// connection and keeps them.
        /// </summary>
        protected internal virtual TypedHashtable<string, ColumnInfoCollection> GetTableCache()
        {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins;
            SqlCollection<EvdeFen.Sql.SqlTable> tables;
            TypedHashtable<string, ColumnInfoCollection> result;

            if (this.TableCache != null || this.Table == null)
            {
                result = TableCache;
                return result;
            }
            else
            {
                joins = null;
                tables = null;
                if (this.ParsedQuery.GetSelect() != null)
                {
                    joins = this.ParsedQuery.GetSelect().GetJoins();
                    tables = this.ParsedQuery.GetSelect() is EvdeFen.Sql.SqlSelectStatement ? ((EvdeFen.Sql.SqlSelectStatement)this.ParsedQuery.GetSelect()).GetTables() : null;
                }


                this.TableCache = Context.GetStatementColumns(this.ParsedQuery.GetStatement());
                result = this.TableCache;
                return result;
            }
        }

        /// <summary>
        /// Swaps the parse tree and binds the parameters again, because bindings made on the old
        /// tree do not carry over.
        /// </summary>
        protected internal void ReplaceQuery(EvdeFen.Sql.SqlParser query)
        {
            this.ParsedQuery = query;
            this.ApplyDateFormats();
        }

        /// <summary>
        /// Throws only when the column is listed and read-only and the connection property
        /// allowreadonlycolumnsinupdate is false, which is its default; columns not in the
        /// collection pass.
        /// </summary>
        protected internal static void CheckWritable(CacheDataConnection connection, EvdeFen.Sql.SqlColumn column, ColumnInfoCollection columns)
        {
            bool allowReadonly = connection.GetBooleanProperty("allowreadonlycolumnsinupdate", false);
            bool isReadonly = columns.Contains(column.GetColumnName()) && columns.IsReadonlyOf(column.GetColumnName());
            if (isReadonly && !allowReadonly)
            {
                throw ErrorFactory.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", new object[] { column.GetColumnName() });
            }

        }

        /// <summary>
        /// Applies a formula evaluator to the parsed query and returns whether it changed anything;
        /// failures are rewrapped as NamedException tagged preEvaluate.
        /// </summary>
        protected internal bool Evaluate2()
        {
            FormulaEvaluatingModifier modifier = new FormulaEvaluatingModifier(this.GetContext());

            try
            {
                return modifier.Modify(this.ParsedQuery);
            }
            catch (Exception ex)
            {
                throw new NamedException("preEvaluate", Utilities.GetMessage(ex));
            }
        }
    }
}
