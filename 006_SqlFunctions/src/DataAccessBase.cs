/*
 * Forms the shared base for chained data-access layers: each instance wraps an optional inner
 * IDataAccess, becomes that layer's parent, and passes connections and prepares down the chain. A
 * query runs through ExecuteInternal, which classifies the statement and builds a row queue,
 * either through CreateIterator or as a QueryChain when a configured rewriter splits the query.
 * CreateResultSet then picks a metadata visitor and wraps the rows in a result set. ExecuteFile
 * and ExecuteSql instead send text through ExecuteRows, which builds a request with CreateContext
 * and runs it under a retrying operation. Several connection properties are read lazily and cached
 * in fields.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal abstract class DataAccessBase : IDataAccess, IDataNode, IQueryEvaluation {

    internal static HybridRwLock GenerateSchemaFilesOption = new HybridRwLock(1, "GenerateSchemaFiles");
    /// <summary>
    /// Cached precision override. -1 means the maxprecision property has not been read yet; 0 after
    /// reading means no override.
    /// </summary>
    int maxPrecision = -1;
    /// <summary>
    /// Built by GetProvider on first use and reused afterwards.
    /// </summary>
    DbProvider provider;
    /// <summary>
    /// Lower-cased type names from the ignoretypes property. Null until ResolveColumnType first
    /// runs, then kept even when empty, so the property is read only once.
    /// </summary>
    ExpressionList<string> ignoredTypes = null;

    protected internal IDataAccess inner;
    protected internal IDataNode parent;
    protected internal CacheDataConnection connection;
    /// <summary>
    /// Created on the first GetServiceManager call and reset on each later call.
    /// </summary>
    ServiceManager serviceManager;


    /// <summary>
    /// Links the chain both ways: the inner layer's parent becomes this instance, which lets an
    /// upward walk such as FindParentStatement pass through it.
    /// </summary>
    protected internal DataAccessBase(IDataAccess c) {
      inner = c;
      if (inner != null) {
        inner.SetParent(this);
      }
    }


    public void SetParent(IDataNode parent) {
      this.parent = parent;
    }

    public IDataNode GetParent() {
      return parent;
    }

    /// <summary>
    /// The cast means a connection of any other type throws InvalidCastException. The original
    /// object is then passed on, so every layer in the chain shares the same connection.
    /// </summary>
    public virtual void SetConnection(IDataConnection connection) {
      this.connection = (CacheDataConnection)connection;
      if (inner != null) {
        inner.SetConnection(connection);
      }
    }

    public DbOption GetDbOption() {
      return connection.GetDbOption();
    }

    public abstract bool GetAutoCommit();

    public abstract void SetAutoCommit(bool autoCommit);

    public abstract void BeginTransaction();

    public abstract void CommitTransaction();

    public abstract void RollbackTransaction();
    
    public abstract int GetIsolationLevel();

    public abstract void SetIsolationLevel(int isolationLevel);

    public abstract String[] GetCatalogs();
    
    public abstract SchemaInfo[] GetSchemas(String catalog);
    
    public abstract TableInfo[] GetTables(String catalog, String schema, String like);
    
    public abstract TableInfo[] GetViews(String catalog, String schema, String like);
    
    public abstract ColumnInfo[] GetColumns(String catalog, String schema, String table);
    
    public abstract IndexInfo[] GetIndexes(String catalog, String schema, String table);
    
    public abstract SpInfo[] GetProcedures(String catalog, String schema, String like);
    
    public abstract SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procName);
    
    public IDataAccess GetNext() {
      return inner;
    }

    /// <summary>
    /// The base behaviour only delegates. With no inner layer nothing is prepared and null is
    /// returned.
    /// </summary>
    public virtual IResultSet PrepareQuery(SQLQuery sqlquery) {
      IResultSet rs;
      if (inner != null) {
        rs = inner.PrepareQuery(sqlquery);
      }
      else {
        rs = null;
      }

      return rs;
    }

    public abstract IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection queryParameterCollection, int maxRows);

    public abstract void TestConnection();

    public abstract void Connect();

    public abstract void Disconnect();
    

    public ExpressionList<Binding> ExecuteFile(string fname, bool isHeader) {
      ExtraInfoMap dbp = new ExtraInfoMap();
      dbp.a("@info", "1");
      string fpath = ResolveFilePath(fname, isHeader);
      ExpressionList<Binding> ors = ExecuteRows(null, null, 0, fpath, dbp, 1, ExecuteMode.Info);
      return ors;
    }

    public ExpressionList<Binding> ExecuteSql(string query) {
      ExtraInfoMap dbp = new ExtraInfoMap();
      dbp.a("@info", "1");
      ExpressionList<Binding> ors = ExecuteRows(null, null, 0, query, dbp, 1, ExecuteMode.Info);
      return ors;
    }


    public IQueryEvaluationResult CanExecute(SQLQuery query) {
      return connection.GetQueryEvaluator().CanExecute(query);
    }


    public IDataConnection GetConnection()
    {
      return connection;
    }

    /// <summary>
    /// tableName must not be null. For example, with schema location "schemas", the header name
    /// "orders" gives "schemas/orders.rsd", while "orders.csv" stays "schemas/orders.csv".
    /// </summary>
    protected internal string ResolveFilePath(string tableName, bool isHeader) {
      string res;
      // A name containing a dot is treated as a full file name; otherwise a header file adds
      // ".rsd" and a body file adds ".mirorel".
      if (tableName.IndexOf('.') >= 0) {
        res = CombinePath(connection.GetSchemaLocation(), tableName);
      }
      else {
        res = CombinePath(connection.GetSchemaLocation(), tableName) + (isHeader ? ".rsd" : ".mirorel");
      }

      return res;
    }

    /// <summary>
    /// For execType 4 the name comes from the callable's procedure name, else the exec's table
    /// name, else the third token of the split original text; fewer than three tokens give "".
    /// Every other execType uses the parsed statement's table name, or "" when there is no
    /// statement.
    /// </summary>
    protected internal static string GetTableName2(SqlParser parser, int execType) {
      String res;

      if (execType == 4) {
        if (parser.GetCallable() != null) {
          res = parser.GetCallable().GetSPName();
        }
        else if (parser.GetExec() != null) {
          res = parser.GetExec().GetTableName();
        }
        else {
          SqlTokenizer tokenizer = new SqlTokenizer(parser.GetOriginal());
          String[] tokens = Asn1Codec.IntParser.SplitName(tokenizer);
          if (tokens.Length >= 3) {
            res = tokens[2];
          }
          else {
            res = "";
          }
        }
      }
      else if (parser.GetStatement() != null) {
        res = parser.GetStatement().GetTableName();
      }
      else {
        res = "";
      }

      return res;
    }

    /// <summary>
    /// When the size parses as zero or less, or s is empty or null, and dataType passes the
    /// StringUtil.n check against "string", the size becomes the connection's default column size.
    /// A non-numeric s makes Int32.Parse throw; the catch then leaves the value unchanged.
    /// </summary>
    protected internal string FormatValue(string s, string dataType) {
      string res = s;
      try {
        int size = 0;
        if (s != null && s.Length > 0) {
          size = Int32.Parse(res);
        }

        if (size <= 0 && StringUtil.n(dataType, "string")) {
          res = "" + connection.GetDefaultColumnSize();
        }
      }
      catch (Exception) {  }

      // The property is read once per instance. maxPrecision is set to 0 before parsing, so an
      // empty property is cached as no override. An unparsable value throws on this first call,
      // and later calls see 0.
      if (maxPrecision == -1) {
        string maxprec = connection.GetConnectionProperty("maxprecision");
        maxPrecision = 0;

        if (maxprec != null && !maxprec.Equals("")) {
          try {
            maxPrecision = ValueParser.W(maxprec);
          }
          catch (Exception) {
            throw ErrorFactory.W("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. " + "The following value was provided: {0}.", maxprec);
          }
        }
      }

      // Example: when maxPrecision is 18, a "Decimal" column gets "18", because the type is
      // lower-cased before comparing. Other types keep the size chosen above.
      if (maxPrecision > 0) {
        dataType = dataType.ToLower();
        if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float")) {
          res = "" + maxPrecision;
        }
      }

      return res;
    }

    /// <summary>
    /// Returns "string" when the ignoretypes list holds "*" or the lower-cased type, or when
    /// dataType is null and no rule matched. Otherwise the type comes back as given. For example,
    /// ignoretypes "date,time" turns "DATE" into "string" and leaves "int" unchanged.
    /// </summary>
    protected internal string ResolveColumnType(string dataType) {
      string res = dataType;

      if (ignoredTypes == null) {
        ignoredTypes = new ExpressionList<string>();
        string ignoreTypes = connection.GetConnectionProperty("ignoretypes");
        if (ignoreTypes != null && !ignoreTypes.Equals("")) {
          ignoreTypes = ignoreTypes.ToLower();
          try {
            string[] ignoreTypesList = Utilities.SplitChar(ignoreTypes, ',');
            for (int i = 0; i < ignoreTypesList.Length; i++) {
              ignoredTypes.Add(ignoreTypesList[i]);
            }
          }
          catch (Exception) {
            throw ErrorFactory.W("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. " + "It must be a comma-separated string of types. The following value was provided: [{0}].", ignoreTypes);
          }
        }
      }

      if (ignoredTypes.GetCount() > 0) {
        if (ignoredTypes.Contains("*") || ignoredTypes.Contains(dataType.ToLower())) {
          res = "string";
        }
      }

      if (res == null) {
        res = "string";
      }

      return res;
    }

    /// <summary>
    /// The provider name is "MySQL" unless the SupportsMultipleSchemas option is on and the
    /// connection has a non-empty schema name; in that case the schema name is used. The object
    /// DbProvider.f returns for that name is cached for later calls.
    /// </summary>
    protected internal DbProvider GetProvider()
    {
      if (provider == null)
      {
        string name;
        if (!MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas)) {
          name = "MySQL";
        } else {
          name = connection.GetSchemaName();
          if (Utilities.IsNullOrEmpty(name))
          {
            name = "MySQL";
          }
        }

        provider = DbProvider.f(name);
      }

      return provider;

    }

    /// <summary>
    /// execType is 0 for command type 4 or stored procedures, 2 for UPDATE, 1 for INSERT or UPSERT,
    /// 3 for DELETE, 4 for GETDELETED and 0 for anything else. It is handed to the row iterator or
    /// query chain.
    /// </summary>
    protected virtual IResultSet ExecuteInternal(SQLQuery query, QueryParameterCollection qpc, int maxRows, string etn, ExtraInfoMap dbp) {
      int execType = 0;
      int commandType = query.GetCommandType();
      SqlParser tree = query.GetQuery();

      if (commandType == 4 || tree.IsStoredProcedure()) {
        /* nothing to do */
      }
      else if (tree.GetStatementType() == StatementType.UPDATE) {
        execType = 2;
      }
      else if (tree.GetStatementType() == StatementType.INSERT || tree.GetStatementType() == StatementType.UPSERT) {
        execType = 1;
      }
      else if (tree.GetStatementType() == StatementType.DELETE) {
        execType = 3;
      }
      else if (tree.GetStatementType() == StatementType.GETDELETED) {
        execType = 4;
      }

      // When an enclosing statement exists and its original text differs, ignoring case, from this
      // query's text, the text of this query is recorded on the connection as an attribute with
      // the value 2.
      StatementBase parent = FindParentStatement();
      if (parent != null && tree != null && !Utilities.EqualsIgnoreCase(parent.GetQuery().GetOriginal(), tree.GetOriginal())) {
        connection.SetAttribute(MessageCatalog.Format("Executing query: [{0}].", tree.GetOriginal()), 2);
      }

      SQLQuery[] queries;
      // With a configured rewriter the query may be split into several queries run through a
      // QueryChain. A null or empty rewrite falls back to the same single iterator used when there
      // is no rewriter.
      IQueryRewriter slicer = (IQueryRewriter)MySqlDbOptions.Config.GetConfigAsObject(DbOptions.QuerySlicer);
      IRowQueue mdhr;
      if (slicer == null)
      {
        mdhr = CreateIterator(query, qpc, maxRows, execType, etn, dbp);
      }
      else {
        queries = slicer.Rewrite(connection, query);
        if (queries == null || queries.Length == 0) {
          mdhr = CreateIterator(query, qpc, maxRows, execType, etn, dbp);
        }
        else {
          mdhr = new QueryChain(this, queries, qpc, maxRows, execType, etn, dbp);
        }
      }

      return CreateResultSet(parent, query.GetQuery(), commandType, maxRows, mdhr);
    }
    
    /// <summary>
    /// The table comes from the parsed statement, or for command type 4 from the third token of the
    /// original text, else a placeholder named DUMMY. Row-returning queries (select, get-deleted,
    /// XML, commands or pass-through query info) get a PagedResultSet over the queue with visitor
    /// metadata. Other statements get a PagedResultSet of the pending rows, or an EmptyDataReader
    /// with the affected count when there are none.
    /// </summary>
    protected internal ResultSetBase CreateResultSet(StatementBase parent, SqlParser tree, int commandType, int maxRows, IRowQueue st) {
      SqlTable table = null;

      if (tree.GetStatement() != null) {
        table = tree.GetStatement().GetTable();
      }

      else if (commandType == 4) {
        SqlTokenizer tokenizer = new SqlTokenizer(tree.GetOriginal());
        String[] tokens = Asn1Codec.IntParser.SplitName(tokenizer);

        if (tokens.Length >= 3) {
          table = new SqlTable(tokens[2]);
        }
      }

      if (table == null) {
        table = new SqlTable("DUMMY");
      }

      ExpressionList<Binding> rows = st.GetPending();
      // queryInfo is on only for command type 1 when the pass-through property parses as true,
      // with false as the default. It forces the full-schema path and stops the query from
      // counting as a command.
      bool queryInfo = commandType == 1 && Utilities.ParseBool(connection.GetConnectionProperty(ProviderSettings.PassthroughQueryName), false);
      bool isCommand = !queryInfo && (tree.GetExec() != null || tree.GetCallable() != null || tree.GetStatement() == null);
      
      if (tree.GetSelect() != null || tree.GetGetDeleted() != null || tree.GetXml() != null || isCommand || queryInfo) {
        ISqlQueryVisitor visitor = null;
        ExpressionList<Binding> clientCols = st.GetCompleted();

        // Schema info applies only when the queue has completed columns. Without them resInfo is
        // cleared and metadata comes from the parsed statements instead; with them, queryInfo
        // forces FullSchema.
        String resInfo = GetDbOption().GetResultsIncludeSchema();
        if (!Utilities.IsNullOrEmpty(resInfo) || queryInfo) {
          if (clientCols != null) {
            if (queryInfo) {
              resInfo = "FullSchema";
            }
          }
          else {
            resInfo = null;
          }
        }

        SqlParser p;
        TypedHashtable<string, ColumnInfoCollection> tables;
        // Without schema info the parser used for metadata is one of: the queue's column info for
        // commands (none gives an empty reader with 0 rows), the wildcard expansion of SELECT *, a
        // select built for get-deleted queries, or the original tree.
        if (Utilities.IsNullOrEmpty(resInfo)) {
          if (isCommand) {
            ColumnInfoCollection idfo = st.GetInfo();
            if (idfo.Count() == 0) {
              return new EmptyDataReader(0);
            }
            else {
              tables = new TypedHashtable<string, ColumnInfoCollection>();
              tables.Replace(table.GetName().ToLower(), idfo);
              p = ColumnMetadataVisitor.ParseTableColumns(idfo, table.GetName(), false);
            }
          }
          else {
            tables = connection.GetStatementColumns(tree.GetStatement());

            if (tree.GetSelect() != null && tree.GetSelect().IsAsteriskQuery()) {
              p = WildcardExpander.ExpandParserQuery(tree, tables, null);
            }
            else {
              if (tree.GetGetDeleted() != null) {
                /* GetDeleted */
                TextBuilder cols = new TextBuilder();
                // Example: a first pending row with DELETEBY "Id,Name" yields SELECT [Id], [Name]
                // FROM [table]. With no rows or an empty value, the table's known columns are used
                // instead.
                if (rows.GetCount() > 0) {
                  String deleteBy = rows.GetAt(0).GetString("DELETEBY");
                  if (!Utilities.IsNullOrEmpty(deleteBy)) {
                    string[] fs = Utilities.SplitChar(deleteBy, true, ',');
                    for (int i = 0; i < fs.Length; i++) {
                      string f = fs[i];
                      if (cols.W() > 0) {
                        cols.TO(", ");
                      }

                      cols.TO("[").TO(f).TO("]");
                    }
                  }
                }

                string tn = table.GetName();
                if (cols.W() > 0) {
                  p = SqlParser.Parse("SELECT " + cols.ToString() + " FROM [" + tn + "]");
                }
                else {
                  p = ColumnMetadataVisitor.BuildTableParser(tables.Get(tn.ToLower()), tn, true, tree.GetStatement());
                }
              }
              else {
                p = tree;
              }
            }
          }


          // Columns of the original tree are resolved first. The visitor then combines that
          // resolution with the table's catalog, schema and name and the column map chosen above.
          ColumnResolver qSucker = new ColumnResolver(connection);
          qSucker.Resolve(tree, null);
          visitor = new ColumnMetadataVisitor(connection, qSucker, table.GetCatalog(), table.GetSchema(), table.GetName(), tables);
        }
        else if (StringUtil.n(resInfo, "FullSchema")) {
          visitor = new SchemaMetadataVisitor(connection, table.GetName(), rows, clientCols);
          p = ColumnMetadataVisitor.BuildTableParser(((SchemaMetadataVisitor) visitor).GetColumnInfos(), table.GetName(), false, tree.GetStatement());
        }
        else {
          throw new NamedException("", ErrorFactory.f("Keyword not supported: '{0}'", resInfo));
        }
        
        // The visitor is applied only when p has a SELECT. The result set pages through the queue
        // with -1 as the affected count; the join-naming options default to false and true.
        if (p.GetSelect() != null) {
          p.GetSelect().Accept(visitor);
        }

        bool opt31 = MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.ADOOpsFullColumnNameForJoins, false);
        bool opt32 = MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.ADOOpsTableAliasAsPrefix, true);
        return new PagedResultSet(st, p.GetStatement(), connection, parent, -1, CacheFlags.HasBitSixteen(maxRows), opt31, opt32);
      }


      // The affected count defaults to 1. It is taken from the first row's affectedrows value only
      // when that row carries @isnonquery, with 1 passed to ParseInt as the fallback.
      int affectedRows = 1;

      if (rows != null && rows.GetCount() > 0) {
        if (rows.GetAt(0).GetString("@isnonquery") != null) {
          affectedRows = Utilities.ParseInt(rows.GetAt(0).GetString("affectedrows"), 1);
        }

        // Column metadata for the pending rows is built from the fields of the first row against
        // the resolved table.
        SqlParser parser = ColumnMetadataVisitor.CreateColumnSelectParser(rows.GetAt(0), table);
        TypedHashtable<string, ColumnInfoCollection> tables = connection.GetStatementColumns(parser.GetStatement());

        ColumnMetadataVisitor visitor2 = new ColumnMetadataVisitor(connection, null, table.GetCatalog(), table.GetSchema(), table.GetName(), tables);

        parser.GetStatement().Accept(visitor2);

        return new PagedResultSet(rows, parser.GetStatement(), connection, parent, affectedRows, CacheFlags.HasBitSixteen(maxRows), false, true);
      }

      return new EmptyDataReader(affectedRows);
    }

    /// <summary>
    /// Builds the request through the overridable CreateContext, runs it inside a
    /// RetryingOperation, and throws only the first collected error. Otherwise it returns the
    /// request's rows.
    /// </summary>
    protected internal ExpressionList<Binding> ExecuteRows(SQLQuery query, QueryParameterCollection qpc, int replicate, object etn, ExtraInfoMap s, int i_maxRows, ExecuteMode printOpts) {
      QueryRequestBase st = CreateContext(query, qpc, i_maxRows, replicate, etn, s, printOpts);
      Asn1Codec.RetryingOperation mei = new Asn1Codec.RetryingOperation(st.GetConnection(), st);
      mei.Execute();
      Asn1Codec.TypedList<Asn1Codec.FilterCondition3> es = mei.GetErrors();
      if (es.GetCount() > 0) {
        throw es.Get(0);
      }

      ExpressionList<Binding> rows = st.GetRows();

      return rows;

    }


    /// <summary>
    /// Probes the connection's location and then its bin subfolder, and uses the first one holding
    /// any DLL as the load path. Finding no DLLs, or any exception while probing, leaves the path
    /// null.
    /// </summary>
    public static ServiceManager CreateLoader(CacheDataConnection connection) {
      string cp = null;
      try {
        string inst = Utilities.GetFullPathSafe(connection.GetLocation());
        if (!Utilities.IsNullOrEmpty(inst)) {
          string bin = Utilities.CombinePath(inst, "bin");
          if (Utilities.ListFiles(inst, "*.dll").Length > 0) {
            cp = inst;
          }
          else if (Utilities.IsDirectory(bin))
          {
            if (Utilities.ListFiles(bin, "*.dll").Length > 0)
            {
              cp = bin;
            }
          }
        }
      }
      catch (Exception) {
      }

      ServiceManager ctx = new ServiceManager(null, cp, GetEngineConfiguration());
      return ctx;
    }

    /// <summary>
    /// Only null falls back to the connection's catalog name; an empty string is kept as given.
    /// </summary>
    protected internal string GetCatalogOrDefault(string catalog) {
      if (catalog == null) {
        catalog = connection.GetCatalogName();
      }

      return catalog;
    }

    /// <summary>
    /// Only null falls back to the connection's schema name; an empty string is kept as given.
    /// </summary>
    protected internal string GetSchemaOrDefault(string schema) {
      if (schema == null) {
        schema = connection.GetSchemaName();
      }

      return schema;
    }

    /// <summary>
    /// Neither argument may be null. After dir is adjusted for a trailing "/" or "db.rsc", an fn
    /// starting with "/" is appended directly, a non-empty dir is joined with "/", and an empty dir
    /// yields fn alone. For example, "data" and "t.rsd" give "data/t.rsd".
    /// </summary>
    protected internal static string CombinePath(string dir, string fn) {
      string res;
      if (dir.EndsWith("/")) {
        dir = StringUtil.h(dir, 0, dir.Length - 1);
      }

      if (dir.EndsWith("db.rsc")) {
        dir = StringUtil.h(dir, 0, dir.Length - "db.rsc".Length);
      }

      if (fn.StartsWith("/")) {
        res = dir + fn;
      }
      else if (!Utilities.IsNullOrEmpty(dir)) {
        res = dir + "/" + fn;
      }
      else {
        res = fn;
      }

      return res;
    }

    /// <summary>
    /// Returns null when either value is missing or the type is not decimal, double or float. If
    /// the integer from ValueParser.W for the scale exceeds the one for the precision, the result
    /// is precision minus one; for example, 5 and 8 give "4". Otherwise the scale comes back as
    /// given. Any conversion exception is rethrown as a schema configuration error.
    /// </summary>
    protected internal static string ResolveScale(string precision, string scale, string dataType) {
      if (scale == null || scale.Equals("") || precision == null || precision.Equals("")) {
        return null;
      }

      dataType = dataType.ToLower();
      if (dataType.Equals("decimal") || dataType.Equals("double") || dataType.Equals("float")) {
        try {
          int s = ValueParser.W(scale);
          int p = ValueParser.W(precision);
          
          if (s > p) {
            return "" + (p - 1);
          }

          return scale ?? "";
        }
        catch (Exception) {
          throw ErrorFactory.W("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.");
        }
      }

      return null;
    }

    static EngineConfiguration GetEngineConfiguration() {
      EngineConfiguration vf = TypeResolver.GetInstance();
      return vf;
    }

    /// <summary>
    /// Builds the default request from the shared service manager, the enclosing statement, the
    /// provider and this layer. ExecuteRows runs whatever this returns, so an override changes how
    /// every file and SQL execution is carried out.
    /// </summary>
    public virtual QueryRequestBase CreateContext(SQLQuery query, QueryParameterCollection qpc, int maxRows, int replicate, object etn, ExtraInfoMap s, ExecuteMode printOpts) {
      QueryRequestBase dh = new DirectQueryRequest(GetServiceManager(), connection, FindParentStatement(), GetProvider(), query, qpc, replicate, etn, maxRows, printOpts, s, this);
      return dh;
    }

    /// <summary>
    /// Takes the same inputs as CreateContext but builds a paged request tied to the given response
    /// writer.
    /// </summary>
    internal virtual QueryRequestBase CreateExtendedContext(SQLQuery query, QueryParameterCollection qpc, int maxRows, int replicate, object etn, ExtraInfoMap s, ExecuteMode printOpts, Asn1Codec.IResponseWriter parent) {
      QueryRequestBase dh = new PagedQueryRequest(GetServiceManager(), connection, FindParentStatement(), GetProvider(), query, qpc, replicate, etn, maxRows, printOpts, s, parent, this);
      return dh;
    }

    /// <summary>
    /// A ThreadedPagedQuery is used only when IteratorMode is on, MaxThreads is above 1 and no
    /// HTTPTestFile property is set. MaxThreads defaults to 5, and values below 1 count as 1. Every
    /// other case gets a SequentialPagedQuery, and both run in Query mode.
    /// </summary>
    internal PagedQueryBase CreateIterator(SQLQuery query, QueryParameterCollection qpc, int maxRows, int execType, string etn, ExtraInfoMap s) {
      if (MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.IteratorMode, false)) {
        int maxThreads = connection.GetIntProperty("MaxThreads", 5);
        if (maxThreads <= 0) {
          maxThreads = 1;
        }

        if (maxThreads == 1 || !Utilities.IsNullOrEmpty(connection.GetConnectionProperty("HTTPTestFile"))) {
          return new SequentialPagedQuery(this, connection, FindParentStatement(), query, qpc, maxRows, etn, execType, ExecuteMode.Query, s);
        }
        else {
          return new ThreadedPagedQuery(this, connection, FindParentStatement(), query, qpc, maxRows, etn, execType, ExecuteMode.Query, s);
        }
      }
      else {
        return new SequentialPagedQuery(this, connection, FindParentStatement(), query, qpc, maxRows, etn, execType, ExecuteMode.Query, s);
      }
    }
    
    /// <summary>
    /// Starts from this layer's parent, so this instance itself is never returned. Returns the
    /// first StatementBase found going upward, or null once the top of the chain is reached.
    /// </summary>
    StatementBase FindParentStatement() {
      IDataNode obj = this;
      while (obj.GetParent() != null) {
        obj = obj.GetParent();
        if (obj is StatementBase) {
          return (StatementBase) obj;
        }
      }

      return null;
    }

    /// <summary>
    /// Later calls reset and reuse the same instance, so every request built by CreateContext or
    /// CreateExtendedContext shares one service manager.
    /// </summary>
    ServiceManager GetServiceManager() {
      if (serviceManager == null) {
        serviceManager = CreateLoader(connection);
      }
      else {
        serviceManager.Reset();
      }

      return serviceManager;
    }


  }

}
