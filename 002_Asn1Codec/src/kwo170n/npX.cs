/*
 * Provides the base data access object for a connection: it keeps the connection, a reentrancy
 * flag and cached API settings in one shared state object, and leaves catalog, query and
 * tree-navigation work to subclasses. Connect and GetColumns may generate schema files, depending
 * on the "GenerateSchemaFiles" connection property ("OnStart" or "OnUse") and an
 * "_ignore_generateschemafiles" override. Generation runs a "CreateSchema" script through a script
 * engine that is built on first use and reset on later uses, with this object registered in the
 * engine context as "dataaccess". The transaction, isolation and auto-commit members do nothing or
 * return fixed values.
 */
using MelmeTro;
using System;

namespace kwo170n
{
    /// <summary>
    ///  Offers the base implementation of the data access interface to API Server
    /// </summary>
    internal abstract class npX : nvp, IObjectTreeNode
    {
        /// <summary>
        /// Shared state: r holds the connection set by SetConnection, d is the flag that blocks
        /// nested schema generation, and f caches the API settings built by GetAPISettings.
        /// </summary>
        private Sn.i state;

        protected npX()
        {
            // A fresh object starts with generation allowed. SetConnection must be called before
            // Connect, GetColumns or any generation path, because they all read state.r.
            state = new Sn.i();
            state.d = false;
        }

        /// <summary>
        ///  Stores the connection used by this data access object. Do not override.
        /// </summary>
        /// <param name="c"> Connection to use.</param>
        public virtual void SetConnection(IConnectionInfo c)
        {
            // The cast throws InvalidCastException if the connection is not an nvL.
            this.state.r = (nvL)c;
        }

        #region Abstract Methods, To be implemented by Data Provider Implementations
        /// <summary>
        /// GetSchemas and GetTables are also called by the schema generation path, so what
        /// subclasses return here decides which files are produced.
        /// </summary>
        public abstract string[] GetCatalogs();
        public abstract SchemaDescription[] GetSchemas(string catalog);
        public abstract TableDescription[] GetTables(string catalog, string schema, string table);
        public abstract TableDescription[] GetViews(string catalog, string schema, string view);
        public abstract ProcedureDescription[] GetProcedures(string catalog, string schema, string procedureNamePattern);
        public abstract ProcedureParameterDescription[] GetProcedureParameters(string catalog, string schema, string procedureName);
        public abstract IResultCursor PrepareQuery(ESa query);
        public abstract IResultCursor ExecuteQuery(ESa query, StatementParameterList parameters, int option);
        public abstract void TestConnection();
        public abstract void Disconnect();
        public abstract nvp GetNext();
        public abstract void SetParent(IObjectTreeNode parent);
        public abstract IObjectTreeNode GetParent();
        #endregion

        #region Default Methods, can be overriden
        /// <summary>
        /// Default implementation of GetColumns(catalog, schema, table).
        /// Do not override.
        /// </summary>
        /// <param name="catalog">catalog name. Can be null.</param>
        /// <param name="schema">schema name. Can be null.</param>
        /// <param name="table">object name.</param>
        /// <returns>An empty array of columns</returns>
        public virtual ColumnDescription[] GetColumns(string catalog, string schema, string table)
        {

            // The flag is set while generation runs, so a GetColumns call that arrives during that
            // time skips generation instead of starting it again.
            if (!state.d)
            {

                try 
                {
                    state.d = true; 

                    // Generate the schema file if configured.
                    string outputType = state.r.GetConnectionProperty("GenerateSchemaFiles") as string;
                    // Unlike Connect, this reads the ignore flag through the connection's m
                    // helper, with false as the default.
                    bool ign = state.r.m("_ignore_generateschemafiles", false);

                    if (StringTools.Fg("OnUse", outputType) && !ign)
                        GenerateSchemaFile(catalog, schema, table);
                }
                finally 
                {
                    // Clearing the flag in finally means a failed generation does not block later
                    // calls.
                    state.d = false; 
                }
            }
            // The result is empty whether or not a schema file was generated.
            return new ColumnDescription[0];
            
        }

        /// <summary>
        /// Default implementation of GetIndexes
        /// </summary>
        /// <param name="catalog">catalog name. Can be null.</param>
        /// <param name="schema">schema name. Can be null.</param>
        /// <param name="table">table name.</param>
        /// <returns>An empty array of indexes</returns>
        public virtual ESv[] GetIndexes(string catalog, string schema, string table)
        {
            return new ESv[0];
        }

        /// <summary>
        /// Default implementation of Connect(). 
        /// Do not override.
        /// </summary>
        public virtual void Connect()
        {
            // This uses the same guard as GetColumns, so generation started here is not started
            // again by nested calls.
            if (!state.d)
            {
                try
                {
                    state.d = true;

                    // Generate the schema file if configured.
                    object output = state.r.GetConnectionProperty("GenerateSchemaFiles");
                    object ign = state.r.GetConnectionProperty("_ignore_generateschemafiles");
                    // A missing or non-string ignore property reaches FV as null, with false as
                    // the default.
                    bool ignore = StringTools.FV(ign as string, false);

                    if (StringTools.Fg("OnStart", output as string) && !ignore)
                    {

                        // When the QR process option is set, a file is generated for each schema
                        // of the connection's catalog. Otherwise only the connection's own catalog
                        // and schema are used.
                        if (ProcessOptions.A.f(OptionKey.QR, false))
                        {
                            SchemaDescription[] schemas = GetSchemas(state.r.GetCatalogName());
                            foreach (SchemaDescription schema in schemas)
                            {
                                GenerateSchemaFile(schema.m(), schema.r());
                            }
                        }
                        else
                        {
                            GenerateSchemaFile(state.r.GetCatalogName(), state.r.GetSchemaName());
                        }

                    }
                }
                finally
                {
                    state.d = false;
                }
            }
        }

        /// <summary>
        ///  Default implementation of GetAutoCommit().
        ///  Do not override.
        /// </summary>
        /// <returns> False</returns>
        public bool GetAutoCommit() { return false; }

        /// <summary>
        ///  Default implementation of GetDbOption().
        ///  Do not override.
        /// </summary>
        /// <returns> null</returns>
        public DatabaseOptions GetDbOption() { return null; }

        /// <summary>
        ///  Default implementation of SetAutoCommit(boolean).
        ///  Do not override.
        /// </summary>
        /// <param name="b"> ignored</param>
        public void SetAutoCommit(bool b) {}
        /// <summary>
        ///  Default implementation of BeginTransaction().
        ///  Do not override.
        /// </summary>
        public void BeginTransaction() {}
        /// <summary>
        ///  Default implementation of CommitTransaction().
        ///  Do not override.
        /// </summary>
        public void CommitTransaction() {}
        /// <summary>
        ///  Default implementation of RollbackTransaction().
        ///  Do not override.
        /// </summary>
        public void RollbackTransaction() {}
        /// <summary>
        /// Provides the transaction isolation level
        /// </summary>
        /// <returns>Always 0</returns>
        public int GetIsolationLevel() { return 0; }
        /// <summary>
        ///  Default implementation of SetIsolationLevel(int).
        ///  Do not override.
        /// </summary>
        /// <param name="i">ignored</param>
        public void SetIsolationLevel(int i) {}
        /// <summary>
        ///  Default implementation of Reset().
        ///  Do not override.
        /// </summary>
        public void Reset() {} 
        #endregion

        /// <summary>
        /// Generates one schema file named after the table with ".rsd". A failed pre-check is
        /// logged at level 0 and generation still goes ahead.
        /// </summary>
        private void GenerateSchemaFile(string catalog, string schema, string table)
        {
            string schemaName = "CreateSchema";
            string fileName = TwoPartConcatProxy.B<string, string>(table, ".rsd", '\u0012', 2);

            try
            {
                nYE result = nwZ.P(state.r.mR(), GetAPISettings(), table);

                // A pre-check result of nYE.j skips generation for this table.
                if (result == nYE.j)
                    return;
            }
            catch (Exception ex)
            {
                state.r.et(StringTools.FK(ex), 0);
            }
            
            // FileName is joined with the connection's mR path. Catalog, schema and table names
            // are added only when they are non-null.
            nk context = new nk();
            context.R("FileName", StringTools.T(state.r.mR(), fileName));
            
            if (catalog != null)
                context.R("CatalogName", catalog);
            if (schema != null)
                context.R("SchemaName", schema);
            if (table != null)
                context.R("TableName", table);

            try
            {
                try
                {
                    // oj is paired with ob in the outer finally, so ob runs even when the request
                    // throws.
                    nTv.dfp.oj();
                    // Request errors are logged, not rethrown, so one bad table does not stop the
                    // other tables.
                    ExecuteXFunctionRequest(TwoPartConcatProxy.B<string, string>(schemaName, ".mirorel", 'ɛ', 587), context);
                }
                catch (Exception ex)
                {
                    state.r.et(StringTools.FK(ex), 0);
                }
            }
            finally
            {
                nTv.dfp.ob();
            }
        }

        /// <summary>
        /// Generates files for every entry in the schema whose N() value passes Fg with "TABLE". A
        /// GetTables failure is logged and leaves tables null, so nothing is generated.
        /// </summary>
        private void GenerateSchemaFile(string catalog, string schema)
        {
            TableDescription[] tables = null;
            
            try
            {
                tables = GetTables(catalog, schema, null);
            } 
            catch (Exception e)
            {
                state.r.et(StringTools.FK(e), 0);
            }

            if (tables == null)
                return;
            
            foreach (var t in tables)
            {
                if (!StringTools.Fg("TABLE", t.N()))
                    continue;
                
                // w, Q and C are passed as the catalog, schema and table of the entry.
                GenerateSchemaFile(t.w(), t.Q(), t.C());
            }
        }

        /// <summary>
        /// Builds the API settings on the first call and caches them in state.f. The schema name
        /// chosen at that moment is used for the life of this object.
        /// </summary>
        private FOg GetAPISettings()
        {
            if (state.f == null)
            {
                string schema;
                
                // "APIServer" is used when the QR option is set or the connection has no usable
                // schema name, as judged by jd.
                if (ProcessOptions.A.i(OptionKey.QR))
                {
                    schema = "APIServer";
                }
                else
                {
                    schema = state.r.GetSchemaName();

                    if (StringTools.jd(schema))
                        schema = "APIServer";
                }
                
                state.f = FOg.L(schema);
            }
            
            return state.f;
        }
        
        
        /// <summary>
        /// Created lazily by ResetRestServiceEngine and reused through Reset on later requests.
        /// </summary>
        MIRORELEngine engine = null;

        
        /// <summary>
        /// Picks the service path: the directory from mV() if it holds any *.dll, else its "bin"
        /// subfolder if that passes Kh and holds DLLs, else null. Exceptions are swallowed and
        /// leave svcPath null, so the engine is still created.
        /// </summary>
        private void ResetRestServiceEngine()
        {
            string svcPath = null;

            try
            {
                string svcDir = StringTools.Kv(state.r.mV());
                
                if (!StringTools.jd((string)svcDir))
                {
                    string svcDirBin = StringTools.T((string)svcDir, "bin");
                    
                    if (StringTools.FC((string)svcDir, "*.dll").Length > 0) 
                        svcPath = svcDir;
                    else if (StringTools.Kh((string)svcDirBin) && StringTools.FC((string)svcDirBin, "*.dll").Length > 0) 
                        svcPath = svcDirBin;
                }
            } 
            catch (Exception e) { }
            
            engine = new MIRORELEngine((string)null, svcPath, GetSessions());
        }
        
        /// <summary>
        /// Runs the script at path with input against a prepared engine, then returns what the
        /// response callback collected.
        /// </summary>
        private ng<IScriptItem> ExecuteXFunctionRequest(string path, nk input)
        {
            if (engine == null)
                ResetRestServiceEngine();
            else
                engine.Reset();
            
            var resEvent = new nTg();
            try
            {
                // The engine context gets this object and the callback before the input is set and
                // the request is run.
                engine.GetContext().xe("dataaccess", this);
                engine.SetResponseCallBack(resEvent);

                // Use the POST http request method by default.
                input.R("@x-http-method", "POST");
                engine.SetInput(input);

                object uri = state.r.u(state.r.mR(), false);
                object jsonPath = StringTools.C(engine.GetContext(), path);
                object alternate = StringTools.FQ(engine.GetContext(), path);
                
                // The JSON path is looked up in the cached API settings, and an empty result means
                // the object is not defined.
                object ret = GetAPISettings().T((string)jsonPath);

                if (StringTools.jd((string)ret))
                {
                    object altJsonPath = alternate;
                    string xfunctionApiPathPrefix = (string)state.r.mF();
                    
                    // For the error message only, a prefix for which aR.h returns a positive value
                    // is joined before the alternate path with a dot.
                    if (xfunctionApiPathPrefix != null && aR.h<string>(xfunctionApiPathPrefix, 'b', '\u0007') > 0)
                        altJsonPath = RvB.J<string, string, string>(xfunctionApiPathPrefix, ".", (string)altJsonPath, '\u0083', 181);
                    
                    // An unknown object is logged at level 2, and the caller receives an empty
                    // collection rather than an exception.
                    state.r.et(ProviderLogMessages.E("Invalid object name '{0}'.", new object[] { altJsonPath }), 2);
                    return new ng<IScriptItem>();
                }

                object runtimeContext = engine.GetContext();
                nnH document = ((Zv)runtimeContext).O() as nnH;
                nkB rs = new nkB((string)null);
                
                // The document flags and the mV() value are set before rs.j and Ro run against the
                // document.
                document.be().h = true;
                document.be().cnu = state.r.mV();

                rs.j((string)uri, (string)jsonPath, (string)ret, null, null);
                rs.Ro(document);
            } 
            catch (ua)
            {
            }

            // The as-cast yields null if the callback produced something other than
            // ng<IScriptItem>, including after a swallowed ua exception.
            return resEvent.g() as ng<IScriptItem>;
        }

        private static nRB GetSessions()
        {
            // The as-cast yields null if nji.K() returns something that is not an nRB.
            object s = nji.K();
            return s as nRB;
        }
    }
}
