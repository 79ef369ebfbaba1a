using System;
using System.Collections;
using System.Collections.Generic;

using MelmeTro;

using EvdeFen.Sql;

namespace Asn1Codec {
  public abstract class DataAccessBase : IDataAccess, IDataNode, IQueryEvaluation {
    public const string RowsNextKey = "rows@next";

    #region Query Types
    public const int ValueZero = 0;

    public const int ValueOne = 1;

    public const int ValueTwo = 2;

    public const int ValueThree = 3;

    public const int StoredProcedureKind = 4;

    public const int ValueMinusOne = -1;

    public const int ValueSixteen = 16;

    public const int Value256 = 256;

    public const int Value4096 = 4096;
    #endregion

    #region Error Constants
    public const int Value65536 = 65536;

    public const int Value1048576 = 1048576;

    public const int Value16777216 = 16777216;
    #endregion

    #region Parent/Next
    protected internal IDataAccess next;
    protected internal IDataNode parent;
    protected internal ApiServerConnectionBase connection;

    /// <summary>
    /// Sets the parent.
    /// </summary>
    /// <param name="parentNode">The parent node.</param>
    public void SetParent(IDataNode parentNode) {
      this.parent = parentNode;
    }

    /// <summary>
    /// Gets the parent.
    /// </summary>
    /// <returns>IDataNode.</returns>
    public IDataNode GetParent() {
      return this.parent as IDataNode;
    }

    /// <summary>
    /// Sets the connection.
    /// </summary>
    /// <param name="dataConnection">The connection.</param>
    public virtual void SetConnection(IDataConnection dataConnection) {
      // The connection is passed down the whole chain so every access layer shares it.
      this.connection = (ApiServerConnectionBase)dataConnection;
      if (this.next != null) {
        this.next.SetConnection(dataConnection);
      }
    }

    /// <summary>
    /// Gets the database option.
    /// </summary>
    /// <returns>DbOption.</returns>
    public DbOption GetDbOption() {
      return this.connection.GetDbOption() as DbOption;
    }

    /// <summary>
    /// Gets the next.
    /// </summary>
    /// <returns>IDataAccess.</returns>
    public IDataAccess GetNext() {
      return this.next as IDataAccess;
    }
    #endregion

    /// <summary>
    /// Prepares the query.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <returns>IResultSet.</returns>
    public virtual IResultSet PrepareQuery(SQLQuery query) {
      return this.next == null ? null : this.next.PrepareQuery(query);
    }

    /// <summary>
    /// Sets the auto commit mode.
    /// </summary>
    /// <param name="autoCommit">The auto commit mode.</param>
    public abstract void SetAutoCommit(bool autoCommit);

    /// <summary>
    /// Begin Transaction.
    /// </summary>
    public abstract void BeginTransaction();

    /// <summary>
    /// Commit Transaction.
    /// </summary>
    public abstract void CommitTransaction();

    /// <summary>
    /// Rollback Transaction.
    /// </summary>
    public abstract void RollbackTransaction();

    /// <summary>
    /// Gets the isolation level.
    /// </summary>
    /// <returns>Isolation level.</returns>
    public abstract int GetIsolationLevel();

    /// <summary>
    /// Sets the isolation level.
    /// </summary>
    /// <param name="level">The level.</param>
    public abstract void SetIsolationLevel(int level);

    #region Metadata
    /// <summary>
    /// Gets the catalogs.
    /// </summary>
    /// <returns>String[].</returns>
    public abstract string[] GetCatalogs();

    /// <summary>
    /// Gets the schemas.
    /// </summary>
    /// <param name="catalog">The catalog.</param>
    /// <returns>SchemaInfo[].</returns>
    public abstract SchemaInfo[] GetSchemas(string catalog);

    /// <summary>
    /// Gets the tables.
    /// </summary>
    /// <param name="catalog">The catalog.</param>
    /// <param name="schema">The schema.</param>
    /// <param name="table">The table.</param>
    /// <returns>TableInfo[].</returns>
    public abstract TableInfo[] GetTables(string catalog, string schema, string table);

    /// <summary>
    /// Gets the views.
    /// </summary>
    /// <param name="catalog">The catalog.</param>
    /// <param name="schema">The schema.</param>
    /// <param name="view">The view.</param>
    /// <returns>TableInfo[].</returns>
    public abstract TableInfo[] GetViews(string catalog, string schema, string view);

    /// <summary>
    /// Gets the columns.
    /// </summary>
    /// <param name="catalog">The catalog.</param>
    /// <param name="schema">The schema.</param>
    /// <param name="table">The table.</param>
    /// <returns>ColumnInfo[].</returns>
    public abstract ColumnInfo[] GetColumns(string catalog, string schema, string table);

    /// <summary>
    /// Gets the indexes.
    /// </summary>
    /// <param name="catalog">The catalog.</param>
    /// <param name="schema">The schema.</param>
    /// <param name="table">The table.</param>
    /// <returns>IndexInfo[].</returns>
    public abstract IndexInfo[] GetIndexes(string catalog, string schema, string table);

    /// <summary>
    /// Gets the procedures.
    /// </summary>
    /// <param name="catalog">The catalog.</param>
    /// <param name="schema">The schema.</param>
    /// <param name="procedure">The procedure.</param>
    /// <returns>SpInfo[].</returns>
    public abstract SpInfo[] GetProcedures(string catalog, string schema, string procedure);

    /// <summary>
    /// Gets the procedure parameters.
    /// </summary>
    /// <param name="catalog">The catalog.</param>
    /// <param name="schema">The schema.</param>
    /// <param name="procedure">The procedure.</param>
    /// <returns>SpParameterInfo[].</returns>
    public abstract SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure);
    #endregion

    public abstract void Reset();

    public abstract bool GetAutoCommit();

    /// <summary>
    /// Executes the query.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <param name="parameters">The parameters.</param>
    /// <param name="maxRows">The maximum number of rows.</param>
    /// <returns>IResultSet.</returns>
    public abstract IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows);

    /// <summary>
    /// Runs the script of the given file in info mode.
    /// </summary>
    /// <param name="file">The file name.</param>
    /// <param name="isScript">true for a .rsd file, false for a .mirorel file.</param>
    /// <returns>The returned items.</returns>
    public TypedList<MelmeTro.MIRORELItem> GetResultsWithInfo(string file, bool isScript) {
      ObjectHashtable properties = new ObjectHashtable();
      // "@info" set to "1" makes the script run in info mode, so it returns its description items
      // rather than data rows.
      properties.Put("@info", "1");

      return this.ExecuteCore(null, null, 0, this.ResolveFilePath(file, isScript), properties, 1, LookupMode.x);
    }

    /// <summary>
    /// Runs the given script in info mode.
    /// </summary>
    /// <param name="file">The script.</param>
    /// <returns>The returned items.</returns>
    public TypedList<MelmeTro.MIRORELItem> GetResultsByQuery(string file) {
      ObjectHashtable properties = new ObjectHashtable();
      properties.Put("@info", "1");

      return this.ExecuteCore(null, null, 0, file, properties, 1, LookupMode.x);
    }

    /// <summary>
    /// Tests the connection.
    /// </summary>
    public abstract void TestConnection();

    /// <summary>
    /// Connects this instance.
    /// </summary>
    public abstract void Connect();

    /// <summary>
    /// Disconnects this instance.
    /// </summary>
    public abstract void Disconnect();


    public IQueryEvaluationResult CanExecute(SQLQuery query) {
      IQueryEvaluation evaluation = this.connection.GetQueryEvaluation();
      return evaluation.CanExecute(query);
    }

    public IDataConnection GetConnection() {
      return this.connection as IDataConnection;
    }

    /// <summary>
    /// The next layer is linked back to this one as its parent, which is how FindStatement walks up
    /// to the statement.
    /// </summary>
    protected internal DataAccessBase(IDataAccess nextAccess) {
      this.next = nextAccess;
      if (this.next != null) {
        this.next.SetParent(this);
      }
    }

    private int maxPrecision = -1;
    private TypedList<string> ignoredTypes = null;

    /// <summary>
    /// Gets the path of a script file below the schema location.
    /// A name without an extension gets ".rsd" or ".mirorel" appended.
    /// </summary>
    /// <param name="file">The file name.</param>
    /// <param name="isScript">flag to choose the .rsd extension over .mirorel.</param>
    /// <returns>the path to the schema file</returns>
    protected internal string ResolveFilePath(string file, bool isScript) {
      // A name containing any dot is taken to carry its own extension. Example: "Orders" becomes
      // "<schema>/Orders.rsd" when isScript is true, while "Orders.v2" gets no extension.
      if (file.IndexOf('.') >= 0) {
        file = CombinePath(this.connection.GetSchemaPath(), file);
      } else {
        if (isScript) {
          file = CombinePath(this.connection.GetSchemaPath(), file) + ".rsd";
        } else {
          file = CombinePath(this.connection.GetSchemaPath(), file) + ".mirorel";
        }
      }
      return file;
    }

    /// <summary>
    /// Gets the name of the table or procedure a parsed query refers to.
    /// </summary>
    /// <param name="parser">The parsed query.</param>
    /// <param name="commandType">The command type.</param>
    /// <returns>the table or procedure name.</returns>
    protected internal static string GetTableNameFromQuery(SqlParser parser, int commandType) {
      if (commandType == StoredProcedureKind) {
        if (parser.GetCallable() != null) {
          return parser.GetCallable().GetSPName();
        } else if (parser.GetExec() != null) {
          return parser.GetExec().GetTableName();
        } else {
          // When neither a call nor an exec was parsed, the third token of the raw text is taken
          // as the procedure name; fewer than three tokens gives an empty name.
          string[] tokens = (string[])IntParser.w(new SqlTokenizer(parser.GetOriginal()));
          if (tokens.Length >= 3) {
            return tokens[2];
          } else {
            return "";
          }
        }
      } else {
        if (parser.GetStatement() != null) {
          return parser.GetStatement().GetTableName();
        } else {
          return "";
        }
      }
    }

    /// <summary>
    /// Applies the default column size and the Max Precision setting to a column size.
    /// </summary>
    /// <param name="size">The column size.</param>
    /// <param name="type">The data type.</param>
    /// <returns>the column size.</returns>
    protected internal string ApplyMaxPrecision(string size, string type) {
      try {
        int precision = 0;
        // An empty or missing size counts as 0, so string columns get the connection's default
        // size. A size that does not parse keeps its text unchanged, and that parse error is
        // swallowed.
        if (size != null && size.Length > 0) {
          precision = Int32.Parse(size);
        }
        if ((precision <= 0) && "string".Equals(type, StringComparison.OrdinalIgnoreCase)) {
          size = "" + this.connection.GetDefaultColumnSize();
        }
      } catch (Exception) {
      }

      // -1 marks the setting as not read yet. It is read once per instance; a missing or blank
      // value caches 0, which turns the override off.
      if (this.maxPrecision == -1) {
        string setting = this.connection.GetConnectionProperty("maxprecision") as string;
        this.maxPrecision = 0;
        if ((setting != null) && !"".Equals(setting)) {
          try {
            this.maxPrecision = Int32.Parse(setting);
          } catch (Exception) {
            throw ErrorFactory2.Y("InvalidConnectionProperty", "Incorrect value for the connection property Max Precision. It requires an integer. The following value was provided: {0}.", new object[] { setting });
          }
        }
      }

      if (this.maxPrecision > 0) {
        // is the datatype decimal?
        type = type.ToLower();
        // Example: with Max Precision 10, a "Double" column of size 38 reports "10"; integer and
        // string columns are left as they are.
        if (type.Equals("decimal") || type.Equals("double") || type.Equals("float")) {
          size = "" + this.maxPrecision;
        }
      }

      return size;
    }


    /// <summary>
    /// Gets the type to report, applying the Ignore Types setting.
    /// </summary>
    /// <returns>the type.</returns>
    protected internal string GetIgnoredTypes(string type) {
      // The Ignore Types list is parsed once and cached; entries are lowercased so the check is
      // case-insensitive.
      if (this.ignoredTypes == null) {
        this.ignoredTypes = new TypedList<string>();

        // use a comma separated list of types here i.e. "string,integer,long"
        string setting = this.connection.GetConnectionProperty("ignoretypes") as string;
        if (setting != null && !"".Equals(setting)) {
          setting = setting.ToLower();
          try {
            string[] types = StringUtil.Fx(setting, ',');
            for (int i = 0; i < types.Length; i++) {
              this.ignoredTypes.Add(types[i]);
            }
          } catch (Exception) {
            throw ErrorFactory2.Y("InvalidConnectionProperty", "Incorrect value for the connection property Ignore Types. It must be a comma-separated string of types. The following value was provided: [{0}].", new object[] { setting });
          }
        }
      }
      if (this.ignoredTypes.GetCount() > 0) {
        // "*" maps every type to string. A null type also becomes string, whether or not a list is
        // set.
        if (this.ignoredTypes.Contains("*") || (type != null && this.ignoredTypes.Contains(type.ToLower()))) {
          type = "string";
        }
      }

      if (type == null) {
        type = "string";
      }
      return type;
    }

    /// <summary>
    /// Gets the schema data store.
    /// </summary>
    /// <returns>DbProvider.</returns>
    protected internal SqlFunctions.DbProvider GetSchemaCache() {
      if (this.schemaStore == null) {
        // When several schemas are supported, every connection shares the "APIServer" store; a
        // blank schema name falls back to it as well.
        string schemaName = AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas) ? "APIServer" : this.connection.GetSchemaName();
        if (StringUtil.aR(schemaName)) {
          schemaName = "APIServer";
        }
        this.schemaStore = SqlFunctions.DbProvider.f(schemaName);
      }
      return this.schemaStore;
    }

    private SqlFunctions.DbProvider schemaStore = null;

    /// <summary>
    /// Executes the query through the scripting engine.
    /// </summary>
    /// <param name="query">The q.</param>
    /// <param name="parameters">The params.</param>
    /// <param name="maxRows">The maxrows.</param>
    /// <param name="schemaFile">The schema data.</param>
    /// <param name="properties">The query properties.</param>
    /// <returns>IResultSet.</returns>
    protected virtual IResultSet ExecuteQueryInternal(SQLQuery query, QueryParameterCollection parameters, int maxRows, string schemaFile, ObjectHashtable properties) {
      int context = 0;

      int commandType = query.GetCommandType();
      SqlParser parsed = query.GetQuery();

      // The context code picks the script action: 4 for procedures and GETDELETED, 2 update, 1
      // insert or upsert, 3 delete, 0 for a select.
      if (commandType == StoredProcedureKind || parsed.IsStoredProcedure()) {
        context = 4;
      } else if (parsed.GetStatementType() == StatementType.UPDATE) {
        context = 2;
      } else if (parsed.GetStatementType() == StatementType.INSERT || parsed.GetStatementType() == StatementType.UPSERT) {
        context = 1;
      } else if (parsed.GetStatementType() == StatementType.DELETE) {
        context = 3;
      } else if (parsed.GetStatementType() == StatementType.GETDELETED) {
        context = 4;
      }

      BaseDataStatement statement = this.FindStatement();
      // The query is logged only when it differs, ignoring case, from the statement's own text, so
      // the original text is not logged twice.
      if (statement != null && parsed != null && !StringUtil.ru(statement.GetQuery().GetOriginal(), parsed.GetOriginal())) {
        this.connection.LogMessage(TraceMessages.FormatMessage("Executing query: [{0}].", new object[] { parsed.GetOriginal() }), 2);
      }
      // With a slicer set, a query that splits into one or more subqueries runs as a chain; an
      // empty or non-array result runs the query unsliced.
      IQuerySlicer slicer = (IQuerySlicer)AppConfig.ConfigReader.GetConfigAsObject(DbOptions.QuerySlicer);
      object reader;
      if (slicer == null) {
        reader = this.CreateIterator(query, parameters, maxRows, context, schemaFile, properties);
      } else {
        object slices = slicer.T(this.connection, query);
        if (slices is SQLQuery[] && ((SQLQuery[])slices).Length > 0) {
          reader = new QueryChain(this, (SQLQuery[])slices, parameters, maxRows, context, schemaFile, properties);
        } else {
          reader = this.CreateIterator(query, parameters, maxRows, context, schemaFile, properties);
        }
      }

      return this.BuildResultSet(statement, query.GetQuery(), commandType, maxRows, (IItemReader)reader);
    }

    protected internal ResultSetBase BuildResultSet(BaseDataStatement statement, SqlParser parser, int commandType, int maxRows, IItemReader reader) {
      ISqlElement table = null;
      if (parser.GetStatement() != null) {
        table = parser.GetStatement().GetTable();
      } else if (commandType == StoredProcedureKind) {
        SqlTokenizer tokenizer = new SqlTokenizer(parser.GetOriginal());
        string[] tokens = IntParser.w(tokenizer);
        if (tokens.Length >= 3)
          table = new SqlTable(tokens[2]);
      }
      if (table == null)
        table = new SqlTable("DUMMY");

      object rows = reader.GetRows();//response data

      ResultSetBase result = null;
      // An INSERT counts as a query only when the passthrough connection setting is on; its rows
      // then get a result schema built from the response.
      bool passthroughInsert = commandType == ValueOne && StringUtil.rg(this.connection.GetConnectionProperty(ConnectionOptions4.QueryPassthroughSetting), false);
      // Exec, call and unparsed text have no statement to resolve columns against, so their schema
      // comes from the reader instead of the table metadata.
      bool noStatement = !passthroughInsert && (parser.GetExec() != null || parser.GetCallable() != null || parser.GetStatement() == null);
      if (parser.GetSelect() != null || parser.GetGetDeleted() != null || parser.GetXml() != null || noStatement || passthroughInsert) {
        object schema = reader.GetDataRows();
        string includeSchema = GetDbOption().GetResultsIncludeSchema();
        // A blank Include Schema setting falls through to column resolution; a set value is
        // replaced only when the reader has no schema rows or passthrough forces "FullSchema".
        if (!StringUtil.aR(includeSchema) || passthroughInsert) { //skip this if we have a default connection string setting
          if (schema == null) {
            includeSchema = null;
          } else if (passthroughInsert) {
            includeSchema = "FullSchema";
          }
        }
        object visitor = null;
        ISqlCloneable expanded;
        if (StringUtil.aR(includeSchema)) {
          TypedHashtable<string, ColumnInfoCollection> columnsByTable;
          if (noStatement) {
            object columns = reader.GetSchema2();
            // A statement-less call whose response yields no columns returns an empty result with
            // zero affected rows, before any visitor is built.
            if (((ColumnInfoCollection)columns).B() == 0)
              return new EmptyResultSet(0);

            columnsByTable = new TypedHashtable<string, ColumnInfoCollection>();
            columnsByTable.Put(((SqlTable)table).GetName().ToLower(), (ColumnInfoCollection)columns);

            expanded = ColumnMetadataResolver.CreateParser((ColumnInfoCollection)columns, ((SqlTable)table).GetName(), false);
          } else {
            columnsByTable = this.connection.CollectStatementColumns(parser.GetStatement());

            if (parser.GetSelect() != null && parser.GetSelect().IsAsteriskQuery())
              expanded = AsteriskExpander.ExpandParser(parser, columnsByTable, null);
            else if (parser.GetGetDeleted() != null) {
              TextBuilder deleteBy = new TextBuilder();

              // Only the first returned item is read for DELETEBY, so the column list comes from
              // that one row. Multiple names are joined as "[a], [b]".
              if (((TypedList<MelmeTro.MIRORELItem>)rows).GetCount() > 0) {
                string deleteByAttr = ((TypedList<MelmeTro.MIRORELItem>)rows).Get(0).GetAttr("DELETEBY");//API should return a common name, on many APIs call this DELETEBY but not always.
                if (!StringUtil.aR(deleteByAttr)) {
                  string[] names = StringUtil.gf(deleteByAttr, true, ',') as string[];
                  for (int i = 0; i < names.Length; i++) {
                    string name = names[i];
                    if (deleteBy.Length > 0)
                      deleteBy.Append(", ");
                    deleteBy.Append("[");
                    deleteBy.Append(name);
                    deleteBy.Append("]");
                  }
                }
              }
              string tableName = ((SqlTable)table).GetName();
              //the select list of the query is formed from the DELETEBY columns
              if (deleteBy.Length > 0) {
                string[] parts = new string[5];
                parts[0] = "SELECT ";
                parts[1] = deleteBy.ToString();
                parts[2] = " FROM [";
                parts[3] = tableName;
                parts[4] = "]";
                expanded = SqlParser.Parse(string.Concat(parts));
              } else {
                expanded = ColumnMetadataResolver.BuildSelectParser(columnsByTable.Get2(tableName.ToLower()), tableName, true, parser.GetStatement());
              }
            } else {
              expanded = parser;
            }
          }

          FormulaLookup formulas = new FormulaRegistry(this.connection);
          ((FormulaRegistry)formulas).ResolveParser(parser, null);

          visitor = new ColumnMetadataResolver(this.connection, formulas, ((SqlTable)table).GetCatalog(), ((SqlTable)table).GetSchema(), ((SqlTable)table).GetName(), columnsByTable);
        } else if ("FullSchema".Equals(includeSchema, StringComparison.OrdinalIgnoreCase)) {
          visitor = new QuerySchemaVisitor(this.connection, ((SqlTable)table).GetName(), (TypedList<MelmeTro.MIRORELItem>)rows, (TypedList<MelmeTro.MIRORELItem>)schema);

          expanded = ColumnMetadataResolver.BuildSelectParser(((QuerySchemaVisitor)visitor).GetColumns(), ((SqlTable)table).GetName(), false, parser.GetStatement());
        } else {
          // Any Include Schema value other than blank or "FullSchema" fails here.
          throw new MIRORELException("", ErrorFactory2.a("Keyword not supported: '{0}'", new object[] { includeSchema }));
        }

        //in the query visiting stage the visitor class
        //sets up some internal state outside of expanding the query,
        //so the select of the returned query is visited in all cases.
        if (((SqlParser)expanded).GetSelect() != null) {
          ((SqlParser)expanded).GetSelect().Accept((ISqlQueryVisitor)visitor);
        }

        bool fullColumnNames = AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.ADOOpsFullColumnNameForJoins, false);
        bool aliasAsPrefix = AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.ADOOpsTableAliasAsPrefix, true);
        result = new PagedResultSet(reader, ((SqlParser)expanded).GetStatement(), this.connection, statement, -1, CacheOptionFlags.IsOptionGamma(maxRows), fullColumnNames, aliasAsPrefix);
      } else {
        // A non-query reports one affected row unless the first item is flagged "@isnonquery" and
        // carries "affectedrows"; a value that does not parse also gives 1.
        int affectedRows = 1;
        //handle non queries

        if (rows != null && ((TypedList<MelmeTro.MIRORELItem>)rows).GetCount() > 0) {
          if (((TypedList<MelmeTro.MIRORELItem>)rows).Get(0).GetAttr("@isnonquery") != null) {
            affectedRows = StringUtil.rW((rows as TypedList<MelmeTro.MIRORELItem>).Get(0).GetAttr("affectedrows"), 1);
          }
          // The non-query result schema is taken from the attributes of the first returned item.
          ISqlCloneable rowQuery = ColumnMetadataResolver.CreateSelectParser((rows as TypedList<MelmeTro.MIRORELItem>).Get(0), (SqlTable)table);

          TypedHashtable<string, ColumnInfoCollection> rowColumns = this.connection.CollectStatementColumns(((SqlParser)rowQuery).GetStatement());
          ColumnMetadataResolver resolver = new ColumnMetadataResolver(this.connection, (FormulaLookup)null, ((SqlTable)table).GetCatalog(), ((SqlTable)table).GetSchema(), ((SqlTable)table).GetName(), rowColumns);
          ((SqlParser)rowQuery).GetStatement().Accept(resolver);
          result = new PagedResultSet(rows as TypedList<MelmeTro.MIRORELItem>, ((SqlParser)rowQuery).GetStatement(), this.connection, statement, affectedRows, CacheOptionFlags.IsOptionGamma(maxRows), false, true);
        } else {
          // An empty response still reports the affected count, 1 by default.
          result = new EmptyResultSet(affectedRows);
        }
      }
      // Every shown path assigns result before this point: a PagedResultSet, an EmptyResultSet, or
      // an exception for an unknown Include Schema keyword.
      return result;
    }

    /// <summary>
    /// Runs a request and returns its items.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <param name="parameters">The parameters.</param>
    /// <param name="maxRows">The maximum number of rows.</param>
    /// <param name="schemaFile">The schema file or script.</param>
    /// <param name="properties">The hashtable with query properties.</param>
    /// <param name="kind">The request kind.</param>
    /// <param name="lookup">The lookup mode.</param>
    /// <returns>The returned items.</returns>
    protected internal TypedList<MelmeTro.MIRORELItem> ExecuteCore(SQLQuery query, QueryParameterCollection parameters, int maxRows, object schemaFile, ObjectHashtable properties, int kind, LookupMode lookup) {
      CommandBase request = CreateRequest(query, parameters, kind, maxRows, schemaFile, properties, lookup);
      RetryingOperation operation = new RetryingOperation(request.GetConnection(), request);
      operation.Execute();
      object errors = operation.GetErrors();
      // Only the first error from the retried run is thrown; the items are read only after a run
      // with no errors.
      if ((errors as TypedList<FilterCondition3>).GetCount() > 0) {
        throw (errors as TypedList<FilterCondition3>).Get(0);
      }
      return request.ReadItems();
    }

    public static MelmeTro.MIRORELEngine CreateEngine(ApiServerConnectionBase dataConnection) {
      string binPath = null;
      try {
        // The engine loads its plugins from the location if that folder holds DLLs, otherwise from
        // its "bin" subfolder. Errors while probing are ignored and leave the path null.
        string location = StringUtil.Ru(dataConnection.GetLocation());
        if (!StringUtil.aR(location)) {
          string binFolder = StringUtil.P(location, "bin");
          if (StringUtil.re(location, "*.dll").Length != 0) {
            binPath = location;
          } else {
            if (StringUtil.RB(binFolder) && StringUtil.re(binFolder, "*.dll").Length != 0) {
              binPath = binFolder;
            }
          }
        }
      } catch (Exception) { }
      return new MelmeTro.MIRORELEngine((string)null, binPath, GetTypeResolver());
    }

    protected internal string GetCatalogOrDefault(string catalog) {
      if (catalog == null)
        catalog = this.connection.GetCatalogName();
      return catalog;
    }

    protected internal string GetSchemaOrDefault(string schema) {
      if (schema == null)
        schema = this.connection.GetSchemaName();
      return schema;
    }

    #region Get Names

    /// <summary>
    /// Combines the schema location and a file name.
    /// </summary>
    /// <param name="basePath">The schema location.</param>
    /// <param name="file">The file name.</param>
    /// <returns>string.</returns>
    protected internal static string CombinePath(string basePath, string file) {
      // Only one trailing slash is removed. A base path ending in "db.rsc" is cut back to its
      // folder, so scripts resolve next to that file.
      if (basePath.EndsWith("/")) {
        basePath = basePath.Substring(0, basePath.Length - 1);
      }
      if (basePath.ToLower().EndsWith("db.rsc")) {
        basePath = basePath.Substring(0, basePath.Length - "db.rsc".Length);
      }

      // A file starting with "/" is appended without an extra separator; a blank base path returns
      // the file unchanged.
      if (file.StartsWith("/", StringComparison.Ordinal)) {
        return basePath + file;
      } else {
        if (!StringUtil.aR(basePath)) {
          return basePath + "/" + file;
        } else
          return file;
      }
    }

    /// <summary>
    /// Gets the scale to report for a decimal column.
    /// </summary>
    /// <param name="size">The size.</param>
    /// <param name="scale">The scale.</param>
    /// <param name="type">The data type.</param>
    /// <returns>the scale, or null.</returns>
    protected internal static string BuildSizeSpec(string size, string scale, string type) {
      if (scale != null && !scale.Equals("") && size != null && !size.Equals("")) {
        type = type.ToLower();
        if (type.Equals("decimal") || type.Equals("double") || type.Equals("float")) {
          try {
            int scaleValue = Int32.Parse(scale);
            int sizeValue = Int32.Parse(size);
            // A scale larger than the precision is clamped to precision minus one. Example: size
            // 5, scale 8 gives "4". Non-decimal types, or a blank size or scale, return null.
            if (scaleValue > sizeValue) {
              return "" + (sizeValue - 1);
            } else {
              return "" + scale;
            }
          } catch (Exception) {
            throw ErrorFactory2.Y("InvalidConnectionProperty", "Invalid schema configuration: The scale and size (precision) must be numeric.", new object[0]);
          }
        }
      }
      return null;
    }

    #endregion

    /// <summary>
    /// Gets the resolver passed to the engine.
    /// </summary>
    /// <returns>ErrorInfo.</returns>
    private static ErrorInfo GetTypeResolver() {
      return (ErrorInfo)TypeResolver.GetInstance();
    }

    private MelmeTro.MIRORELEngine GetEngine() {
      // One engine is created lazily per instance and reset before each later use, so state from
      // an earlier request is not carried over.
      if (this.engineHolder.l == null) {
        this.engineHolder.l = DataAccessBase.CreateEngine(this.connection);
      } else {
        this.engineHolder.l.Reset();
      }
      return this.engineHolder.l;
    }

    private PrimeField2.v engineHolder = new PrimeField2.v();
    public virtual CommandBase CreateRequest(SQLQuery query, QueryParameterCollection parameters, int kind, int maxRows, object schemaFile, ObjectHashtable properties, LookupMode lookup) {
      IItemSource request = new QueryCommand(GetEngine(), this.connection, this.FindStatement(), GetSchemaCache(), query, parameters, maxRows, schemaFile, kind, lookup, properties, this);

      return request as CommandBase;
    }

    /// <summary>
    /// Creates a paged request.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <param name="parameters">The parameters.</param>
    /// <param name="kind">The request kind.</param>
    /// <param name="maxRows">The maximum number of rows.</param>
    /// <param name="schemaFile">The schema file.</param>
    /// <param name="properties">The query properties.</param>
    /// <param name="lookup">The lookup mode.</param>
    /// <param name="writer">The response writer.</param>
    /// <returns>CommandBase.</returns>
    internal virtual CommandBase CreateRequestWithContext(SQLQuery query, QueryParameterCollection parameters, int kind, int maxRows, object schemaFile, ObjectHashtable properties, LookupMode lookup, IResponseWriter writer) {
      object request = new PagedQueryCommand(GetEngine(), this.connection, this.FindStatement(), GetSchemaCache(), query, parameters, maxRows, schemaFile, kind, lookup, properties, writer, this);
      return (CommandBase)request;
    }

    /// <summary>
    /// Creates the iterator that reads the pages of a query.
    /// </summary>
    /// <param name="query">The query.</param>
    /// <param name="parameters">The parameters.</param>
    /// <param name="maxRows">The maximum number of rows.</param>
    /// <param name="context">The query context.</param>
    /// <param name="schemaFile">The schema file.</param>
    /// <param name="properties">The query properties.</param>
    /// <returns>PagedQueryBase.</returns>
    internal PagedQueryBase CreateIterator(SQLQuery query, QueryParameterCollection parameters, int maxRows, int context, string schemaFile, ObjectHashtable properties) {
      if ((AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.IteratorMode, false))) {
        // Threaded paging is used only in iterator mode with more than one thread and no HTTP test
        // file set. A test file forces a sequential run; zero or a negative count means one
        // thread.
        int maxThreads = this.connection.GetConnectionInt("MaxThreads", 5);
        if (maxThreads <= 0) {
          maxThreads = 1;
        }
        if (!(maxThreads == 1) && (StringUtil.aR(this.connection.GetConnectionProperty("HTTPTestFile")))) {
          return new ThreadedPagedQuery(this, this.connection, this.FindStatement(), query, parameters, maxRows, schemaFile, context, LookupMode.b, properties);
        } else {
          return new SequentialPagedQuery(this, this.connection, this.FindStatement(), query, parameters, maxRows, schemaFile, context, LookupMode.b, properties);
        }
      } else {
        return new SequentialPagedQuery(this, this.connection, this.FindStatement(), query, parameters, maxRows, schemaFile, context, LookupMode.b, properties);
      }
    }

    /// <summary>
    /// Gets the nearest statement among the parents.
    /// </summary>
    /// <returns>BaseDataStatement.</returns>
    private BaseDataStatement FindStatement() {
      object node = this;
      // The search starts with the parent, so this node itself is never returned even when it is a
      // statement.
      while (((node as IDataNode).GetParent() != null)) {
        node = (node as IDataNode).GetParent();
        if ((node as IDataNode) is BaseDataStatement) {
          return (BaseDataStatement)(node as IDataNode);
        }
      }
      return null;
    }

    /// <summary>
    /// Creates a schema from the output parameters of a procedure
    /// and the attributes of the returned items.
    /// </summary>
    /// <param name="catalog">The catalog (or null).</param>
    /// <param name="schema">The schema (or null).</param>
    /// <param name="table">The procedure name.</param>
    /// <param name="items">The returned items.</param>
    /// <returns>ColumnInfoCollection.</returns>
    private ColumnInfoCollection BuildProcedureSchema(string catalog, string schema, string table, TypedList<MelmeTro.MIRORELItem> items) {
      //the output parameters become the first columns
      LookupCollection<EvdeFen.Sql.SpParameterInfo> parameters = this.connection.FindProcedureParameters(catalog, schema, table);
      IParameterRows parameterRows = parameters as IParameterRows;

      TypedList<ColumnInfo> columns = new TypedList<ColumnInfo>();
      TypedList<string> names = new TypedList<string>();

      for (int i = 0; i < parameterRows.B(); i++) {
        // Only parameters of kind 4 become the leading columns, here taken as output parameters;
        // their names are recorded so item attributes with the same name are not added twice.
        if (parameterRows.Uc(i) == 4) {
          string parameterCatalog = (string)parameterRows.e(i);
          string parameterSchema = (string)parameterRows.a(i);
          string parameterTable = parameterRows.Y(i);
          string parameterName = parameterRows.x(i);
          int precision = parameterRows.Ut(i);
          int position = parameterRows.UY(i);
          string typeName = SqlMetadataHelper.TypeNameFromCode(parameterRows.F(i));

          columns.Add(SqlMetadataHelper.CreateColumnInfoFull(parameterCatalog, parameterSchema, parameterTable, parameterName, precision + "", position, typeName, false, true, null, "", "", "", false, null, false));
          names.Add(parameterName);
        }
      }

      int ordinal = 0;

      if (catalog == null) {
        catalog = this.connection.GetCatalogName();
      }
      if (schema == null) {
        schema = this.connection.GetSchemaName();
      }

      IDictionary keyIndex = null;

      if (items != null && items.GetCount() > 0) {
        object first = items.Get(0);
        if (((AttributeItem)first).IsVectorItem()) {
          keyIndex = ((AttributeItem)first).GetKeyIndex();//used later, to populate field names
        }
      }
      // Vector items supply their field names from a key index, sorted, all as string columns of
      // size 2000.
      if (keyIndex is Hashtable) {
        ObjectNameComparer keys = new ObjectNameComparer(keyIndex as Hashtable);

        keys.Sort();
        for (int i = 0; i < keys.Count(); i++) {
          columns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, keys.GetAt(i), "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
        }
      } else {
        //each attribute of the items becomes a column in the schema,
        //in the order in which it was first encountered
        TypedEnumerator<MelmeTro.MIRORELItem> enumerator = items.GetTypedEnumerator();
        try {
          while (enumerator.MoveNext()) {
            MelmeTro.MIRORELItem item = enumerator.Current;
            string[] attrs = item.ListAttrs();
            for (int i = 0; i < attrs.Length; i++) {
              //the attribute name is the "column name"
              string attr = attrs[i];
              // A key index that is not a Hashtable counts each attribute once. While tracing,
              // repeated attributes are also counted once, so they never become array columns.
              int count = keyIndex == null ? item.GetAttrCount(attr) : 1;

              if (this.connection.IsTracing()) {
                count = count > 0 ? 1 : 0;
              }

              // An attribute repeated n times yields a "name#" column plus "name#1".."name#n".
              // Example: three "tag" values give tag#, tag#1, tag#2 and tag#3.
              if (count > 1) {
                //its an array item
                //create a column called COLUMNNAME#
                string arrayName = attr + "#";
                // Column names are compared ignoring case, so the first spelling of a name is the
                // one kept.
                if (!this.ContainsIgnoreCase(names, arrayName)) {
                  columns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, arrayName, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                  names.Add(arrayName);
                }
              }
              for (int j = 0; j < count; j++) {
                string name = count > 1 ? attr + "#" + StringUtil.RG(j + 1) : attr;

                // The paging marker "rows@next" is never exposed as a column.
                if (StringUtil.ru(name, RowsNextKey)) {
                  //skip this it's to support paged requests
                  continue;
                } else if (!this.ContainsIgnoreCase(names, name)) {
                  columns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, name, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                  names.Add(name);
                }
              }
            }
          }
        } finally {
          if (enumerator != null) {
            ((IDisposable)enumerator).Dispose();
          }
        }
      }

      return new ColumnInfoCollection(columns.ToArrayOf(typeof(ColumnInfo)));
    }

    /// <summary>
    /// Checks whether string is in list, ignoring case
    /// </summary>
    private bool ContainsIgnoreCase(TypedList<string> list, string value) {
      TypedEnumerator<string> enumerator = list.GetTypedEnumerator();
      try {
        while (enumerator.MoveNext()) {
          string item = enumerator.Current;
          if (StringUtil.ru(item, value))
            return true;
        }
      } finally {
        if (enumerator != null) {
          ((IDisposable)enumerator).Dispose();
        }
      }
      return false;
    }

    /// <summary>
    /// determines if the list provided is the schema list
    /// </summary>
    /// <param name="items">The parsed API responses.</param>
    /// <returns>boolean response if it's the schema.</returns>
    private bool IsSchemaResult(TypedList<MelmeTro.MIRORELItem> items) {
      if (items != null && items.GetCount() > 0) {
        object first = items.Get(0);
        try {
          if ((first as MelmeTro.MIRORELItem).GetAttr("@isschema") != null) {
            return true;
          }
        } catch (MIRORELException) { }
      }
      return false;
    }

    internal static HybridLock GenerateSchemaFilesSetting = new HybridLock(1, "GenerateSchemaFiles");
  }
}
