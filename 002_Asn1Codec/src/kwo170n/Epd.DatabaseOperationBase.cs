using System;
namespace kwo170n {
    public abstract class DatabaseOperationBase {
        public const string InfoExecuteQuery = "<mirorel:info desc='Executes a query against the database.'>";
        public const string InfoExecuteProcedure = "<mirorel:info desc='Executes a stored procedure in the database.'>";
        public const string InfoDelete = "<mirorel:info desc='Deletes the specified record from a table or view.'>";
        public const string InfoInsert = "<mirorel:info desc='Inserts a record into a table or view.'>";
        public const string InfoInsertFromFeed = "<mirorel:info desc='Inserts data from another MelmeTro feed into a table or view.'>";
        public const string InfoListColumns = "<mirorel:info desc='Lists the columns of a table or view.'>";
        public const string InfoListProcedures = "<mirorel:info desc='Lists the stored procedures in the database.'>";
        public const string InfoListTables = "<mirorel:info desc='Lists the tables in the database.'>";
        public const string InfoListViews = "<mirorel:info desc='Lists the views in the database.'>";
        public const string InfoListStoredQueries = "<mirorel:info desc='Lists all stored queries in the database.'>";
        public const string InfoSelect = "<mirorel:info desc='Selects a record from a table or view.'>";
        public const string InfoUpdate = "<mirorel:info desc='Updates the specified record in a table or view.'>";
        public const string InfoExecuteStoredQuery = "<mirorel:info desc='Executes a stored query in the database.'>";
        public const string InfoEnd = "</mirorel:info>";
        public const string InputAccessDatabase = "<input name=database source='access_db_file' desc='The path to the Access database file.' required='TRUE'/>";
        public const string InputSqliteDatabase = "<input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.'/>";
        public const string InputSqlCeDatabase = "<input name=database source='sqlce_datafile' desc='The path to the Sqlce database file.' required='TRUE'/>";
        public const string InputVistaDbDatabase = "<input name=database source='vistadb_datafile' desc='The path to the vistadb database file.' required='TRUE'/>";
        public const string InputQuery = "<input name=query desc='The SQL query string.' required=true/><input name=enforceparameterizedquery desc='Enforce the parameterized verification for the SQL statement.' source='enforce_paramaterized_query_global' />";
        public const string InputFeed = "<input name=feed desc='The URL to the source feed.' required=true/> ";
        public const string InputProcedureName = "<input name=sp desc='The name of the stored procedure.' required=true/>";
        public const string InputDynamic = "<input name=dynamic desc='The type of stored procedure. True if this is a dynamic stored procedure.' default='false'/>";
        public const string InputProcedureInParams = "<input name=inparam:* desc='Stored procedure input parameters with a value other than null.' />";
        public const string InputProcedureParamNames = "<input name='paramname#' desc='Stored procedure parameter names in the SQL statement.' required='false' />";
        public const string InputProcedureParamValues = "<input name='paramvalue#' desc='Stored procedure parameter values in the SQL statement.' required='false' />";
        public const string InputQueryName = "<input name=queryname desc='The name of the stored query.' required=true/>";
        public const string InputStoredQueryInParams = "<input name=inparam:* desc='Stored query input parameters with a value other than null.' />";
        public const string InputStoredQueryNullParams = "<input name=nullparams desc='Enter stored query parameters with a null value, separated by commas.' />";
        public const string InputOutParams = "<input name=outparams desc='Enter stored procedure output parameters, separated by commas.' />";
        public const string InputProcedureNullParams = "<input name=nullparams desc='Enter stored procedure parameters with a null value, separated by commas.' />";
        public const string InputPushReturn = "<input name=pushreturn desc='Stored procedures can have output parameters and return values which are pushed at the end. You can choose not to see this output.' values='TRUE,FALSE' default='TRUE'/>";
        public const string InputTransactionTimeout = "<input name=transactiontimeout desc='Timeout, in seconds, of this transaction. Zero (0) means no timeout. ' default='60'/>";
        public const string InputTransactionId = "<input name=transactionid desc='The Id of the transaction.'/>";
        public const string InputTransactionAction = "<input name=transactionaction desc='The action of the transaction.' value='commit, rollback'/>";
        public const string InputCommandTimeout = "<input name='commandtimeout' desc='CommandTimeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' />";
        public const string InputParams = "<input name='param:*' desc='Parameters in the SQL statement. For instance, place-holders like @city used with SQL Server, or :city used with Database.' required='false' />";
        public const string InputParamTypes = "<input name='paramtype:*' desc='The data type of a specified data column.' required='false' />";
        public const string InputParamSizes = "<input name='paramsize:*' desc='The data type of a specified data column.' required='false' />";
        public const string InputPaging = "<input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' /><input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' />";
        public const string InputReturnRows = "<input name='returnrows' desc='Indicates whether this SQL statement returns rows. For instance, SELECT queries or a stored proecedure can return rows, but an update will not. This attribute defaults to AUTO.' values='AUTO,YES,NO' default='AUTO' />";
        public const string InputBlobOutPath = "<input name='bloboutpath' desc='The directory to output blob data files.' required='false' />";
        public const string InputNewValues = "<input name=new:* desc='The record attributes that will be used for the update.' required=true/>";
        public const string InputColumns = "<input name=cols desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/>";
        public const string InputSort = "<input name=sort desc='The columns used to sort the result preceded with +/- for ascending or descending. These can be comma separated.'/>";
        public const string InputOperators = "<input name=op:* desc='The operator used to filter rows as per criteria specified using rec:*.' values='=, <>, >, <, >=, <=, LIKE' default='='/>";
        public const string InputTable = "<input name=table desc='Table (or view) to delete the record from.' required=true/>";
        public const string InputMappings = "<input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/>";
        public const string InputSearchRecord = "<input name=rec:* desc='The record attributes that will be used for searching.' default=''/>";
        public const string InputInsertRecord = "<input name=rec:* desc='Attributes of the record that will be inserted. Values are the names of the source feed atttibutes.' required=true/>";
        public const string InputParamNames = "<input name='paramname#' desc='Parameter names in the SQL statement.' required='false' />";
        public const string InputParamValues = "<input name='paramvalue#' desc='Parameter values in the SQL statement.' required='false' />";
        public const string InputBlobOutPathOptional = "<input name='bloboutpath' desc='The directory to output BLOB data files.' />";
        public const string OutputQueryDesc = "Output varies based upon the query.";
        public const string OutputProcedureDesc = "Output varies based upon the stored procedure.";
        public const string OutputStoredQueryDesc = "Output varies based upon the stored query.";
        public const string OutputSelectDesc = "Output varies based upon the cols parameter and table definition.";
        public const string OutputBlobPathDesc = "The path of blob data file.";
        public const string AttrIsResultItem = "isresultitem";
        public const string AttrParameterName = "parametername";
        public const string ReturnValueDesc = "Output was the result of a return value from the procedure or function.";
        public const string OutputCursorParameterDesc = "The name of the output cursor parameter.";
        public const string AttrRowsDeleted = "rowsdeleted";
        public const string RowsDeletedDesc = "The number of rows deleted.";
        public const string AttrRowsInserted = "rowsinserted";
        public const string RowsInsertedDesc = "The number of rows inserted.";
        public const string AttrTable = "table";
        public const string DeleteTableDesc = "The table affected by the delete.";
        public const string InsertTableDesc = "The table affected by the insert.";
        public const string AttrColumnName = "columnname";
        public const string AttrDataType = "datatype";
        public const string AttrNullable = "nullable";
        public const string ColumnNameDesc = "The name of the column.";
        public const string ColumnDataTypeDesc = "The data type of the column.";
        public const string ColumnNullableDesc = "Indicates if the column can contain a null value.";
        public const string AttrName = "name";
        public const string AttrStatus = "status";
        public const string AttrTemporary = "temporary";
        public const string AttrSchema = "schema";
        public const string AttrCatalog = "catalog";
        public const string AttrType = "type";
        public const string AttrUpdateable = "updateable";
        public const string AttrDefinition = "definition";
        public const string ViewNameDesc = "The name of the view.";
        public const string ViewStatusDesc = "The current status of the view.";
        public const string ViewTemporaryDesc = "Indicates if this is a temporary view.";
        public const string ViewSchemaDesc = "The schema to which the view belongs.";
        public const string ViewCatalogDesc = "The catalog to which the view belongs.";
        public const string ViewUpdateableDesc = "Indicates if the view is updateable or not.";
        public const string ViewDefinitionDesc = "The definition of the view.";
        public const string TableNameDesc = "The name of the table.";
        public const string TableSchemaDesc = "The schema to which the table belongs.";
        public const string TableCatalogDesc = "The catalog to which the table belongs.";
        public const string TableTypeDesc = "The type of the table.";
        public const string TableStatusDesc = "The current status of the table.";
        public const string ViewTypeDesc = "The type of the view.";
        public const string ProcedureNameDesc = "The name of the stored procedure.";
        public const string ProcedureSchemaDesc = "The schema to which the stored procedure belongs.";
        public const string ProcedureCatalogDesc = "The catalog to which the stored procedure belongs.";
        public const string ProcedureTypeDesc = "The type of stored procedure.";
        public const string ProcedureStatusDesc = "The current status of stored procedure.";
        public const string AttrAffectedRows = "affectedrows";
        public const string RowsUpdatedDesc = "The number of rows updated.";
        public const string UpdateTableDesc = "The table affected by the update.";
        public const string JetProvider = "Microsoft.Jet.OLEDB.4.0";
        public const string AceProvider = "Microsoft.ACE.OLEDB.12.0";
        public const string BlobPrefix = "blob/";
        public const string AttrProcedure = "sp";
        public const string ProcedureUpper = "SP";
        public const string Separator = ":";
        public const string NullMarker = "__rssbusnull__";
        /// <summary>
        /// Turns a type name from the input into the numeric type code for the given database kind.
        /// Every type-map helper here depends on it.
        /// </summary>
        protected internal abstract int ResolveDataType(int databaseKind, string typeName);
        /// <summary>
        /// The values order and the default both follow hasReturnValue, so the presented choice
        /// comes first.
        /// </summary>
        protected internal string HasReturnValueInput(Boolean hasReturnValue) {
            return String.Concat(new string[] {"<input name='hasreturnvalue' desc='Whether this stored procedure returns a value.' values='", hasReturnValue ? "TRUE,FALSE" : "FALSE,TRUE", "' required='FALSE' default='", hasReturnValue ? "TRUE" : "FALSE", "' />"});
        }
        protected internal string NewTypeInput(String values, String defaultValue) {
            return String.Concat(new string[] {"<input name=newtype:* desc='The data type of a specified attribute of the record.' values='", values, "' default='", defaultValue, "' />"});
        }
        protected internal string RecordTypeInput(String values, String defaultValue) {
            return String.Concat(new string[] {"<input name=rectype:* desc='The data type of a specified attribute of the record.' values='", values, "' default='", defaultValue, "' />"});
        }
        protected internal string IndexedParamTypeInput(String values, String defaultValue) {
            return String.Concat(new string[] {"<input name=paramtype# desc='The data type of a specified input or output parameter.' values='", values, "' default='", defaultValue, "' />"});
        }
        protected internal string NamedParamTypeInput(String values, String defaultValue) {
            return String.Concat(new string[] {"<input name=paramtype:* desc='The data type of a specified input or output parameter.' values='", values, "' default='", defaultValue, "' />"});
        }
        protected internal string ReturnValueTypeInput(String values, String defaultValue) {
            return String.Concat(new string[] {"<input name=returnvaluetype desc='The data type of a return value of parameter.' values='", values, "' default='", defaultValue, "' />"});
        }
        /// <summary>
        /// The version is placed directly before the literal "v1" with no separator between them.
        /// </summary>
        protected internal string NamespaceDeclaration(String prefix, String name, String version) {
            return String.Concat(new string[] {"<ns prefix=", prefix, " name=http://www.melmetro.example/ns?", name, "/", version, "v1/>"});
        }
        protected internal string OutputDeclaration(String prefix, String name, String description) {
            return String.Concat(new string[] {"<output name='", prefix, ":", name, "' desc='", description, "' />"});
        }
        protected internal string WildcardOutputDeclaration(String prefix, String description) {
            return OutputDeclaration(prefix, "*", description);
        }
        /// <summary>
        /// The overloads default to a required connection, with credentials and the driver input
        /// included.
        /// </summary>
        protected internal string ConnectionInputs(String source, String defaultDriver) {
            return ConnectionInputs(source, defaultDriver, true);
        }
        protected internal string ConnectionInputs(String source, String defaultDriver, Boolean connRequired) {
            return ConnectionInputs(source, defaultDriver, connRequired, true);
        }
        protected internal string ConnectionInputs(string source, string defaultDriver, bool connRequired, bool includeCredentials) {
            return ConnectionInputs(source, defaultDriver, connRequired, includeCredentials, true);
        }
        /// <summary>
        /// The driver input is required whenever it is included, and defaultDriver is placed into
        /// it without escaping.
        /// </summary>
        protected internal string ConnectionInputs(String source, String defaultDriver, Boolean connRequired, Boolean includeCredentials, Boolean includeDriver) {
            String inputs = includeDriver ? "<input name='driver' source='sql_driver' desc='The JDBC driver class name in the Java version or the ADO.NET provider name in the .NET version. ' default='" + defaultDriver + "' required='true'/>" : "";

            if(connRequired)
                inputs = inputs + "<input name='conn' source='" + source + "_conn' desc='The connection string or database URL.' required='true'/>";
            else
                inputs = inputs + "<input name='conn' source='" + source + "_conn' desc='The connection string or database URL.' />";

            if(includeCredentials)
            {
                inputs = inputs + "<input name='user' source='" + source + "_user' desc='The database username passed to initialize the JDBC connection object. This can also be set in the JDBC URL.' required='false' default=''/>";
                inputs = inputs + "<input name='password' source='" + source + "_password' desc='The database password passed to initialize the JDBC connection object. This can also be set in the JDBC URL.' required='false' default=''/>";
            }
            return inputs;
        }
        /// <summary>
        /// Used for paging, where maxrows defaults to -1, meaning all rows, and fromrow defaults to
        /// 0.
        /// </summary>
        protected internal long GetLong(IOperationContext input, String name, long defaultValue) {
            Object value = input.Rx(name);
            // A missing or empty value falls back to the default. Unlike GetInt and GetBool, a
            // non-string value is cast to String here, so a non-string object would throw
            // InvalidCastException instead of falling back.
            return (value != null) && (String) value != "" ? InputValueParser.P((String) value) : defaultValue;
        }
        protected internal int GetInt(IOperationContext input, String name, int defaultValue) {
            Object value = input.Rx(name);
            // Only a non-empty string is parsed; null, empty or any non-string value gives the
            // default.
            return (value is String) && (String) value != "" ? InputValueParser.y((String) value) : defaultValue;
        }
        protected internal bool GetBool(IOperationContext input, String name, bool defaultValue) {
            Object value = input.Rx(name);
            return (value is String) && (String) value != "" ? InputValueParser.a((String) value) : defaultValue;
        }
        protected internal String GetAccessConnectionString(IOperationContext input) {
            // Null and empty database both give a null connection string, so callers must handle
            // null rather than an empty string.
            String database = (String) input.Rx("database");

            if(database == null)
                return null;

            if(database == "")
                return null;

            // GetProvider falls back to the driver input when provider is empty, so an empty
            // result here means neither was given.
            String provider = GetProvider(input);

            if(provider == "")
            {
                try
                {
                    // Jet is set before the registry lookup so that it stays the provider if ACE
                    // is not registered or the lookup throws.
                    provider = JetProvider;

                    // ACE is chosen only when its ProgID key exists under HKEY_CLASSES_ROOT. Any
                    // failure reading the registry is swallowed and leaves Jet in place.
                    using(Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(AceProvider))
                    {
                        if(key != null)
                            provider = AceProvider;
                    }
                }
                catch(Exception)
                {
                }
            }
            // For example, with ACE registered and database C:\data\a.mdb this gives
            // "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=C:\data\a.mdb;".
            return String.Format("Provider={0};Data Source={1};", provider, database);
        }
        protected internal String GetDatabase(IOperationContext input) {
            Object value = Asn1Codec.StringUtil.aI(input.Rx("database"));
            return (String) value;
        }
        protected internal String GetProvider(IOperationContext input) {
            // The provider input wins over driver; driver is used only when StringTools.jd reports
            // provider as empty.
            return StringTools.jd(input.Rx("provider")) ? Asn1Codec.StringUtil.aI(input.Rx("driver")) : Asn1Codec.StringUtil.aI(input.Rx("provider"));
        }
        protected internal String GetConnectionString(IOperationContext input) {
            Object value = Asn1Codec.StringUtil.aI(input.Rx("conn"));
            return (String) value;
        }
        protected internal String GetUser(IOperationContext input) {
            Object value = input.Rx("user");
            return (String) value;
        }
        protected internal String GetPassword(IOperationContext input) {
            Object value = input.Rx("password");
            return (String) value;
        }
        protected internal String GetQuery(IOperationContext input) {
            Object value = Asn1Codec.StringUtil.aI(input.Rx("query"));
            return (String) value;
        }
        protected internal String GetTransactionId(IOperationContext input) {
            Object value = input.Rx("transactionid");
            return (String) value;
        }
        protected internal String GetTransactionAction(IOperationContext input) {
            Object value = input.Rx("transactionaction");
            return (String) value;
        }
        protected internal String GetFeed(IOperationContext input) {
            Object value = input.Rx("feed");
            return (String) value;
        }
        protected internal String GetBlobOutPath(IOperationContext input) {
            Object value = input.Rx("bloboutpath");
            return (String) value;
        }
        protected internal int GetReturnValueType(int databaseKind, IOperationContext input) {
            return ResolveDataType(databaseKind, (String)input.Rx("returnvaluetype"));
        }
        protected internal String GetQueryName(IOperationContext input) {
            Object value = Asn1Codec.StringUtil.aI(input.Rx("queryname"));
            return (String) value;
        }
        protected internal String GetProcedureName(IOperationContext input) {
            Object value = Asn1Codec.StringUtil.aI(input.Rx(DatabaseOperationBase.AttrProcedure));
            return (String) value;
        }
        protected internal String[] GetSort(IOperationContext input) {
            Object value = GetList(input, "sort");
            return (String[])value;
        }
        protected internal String[] GetColumns(IOperationContext input) {
            Object value = GetList(input, "cols");
            return (String[])value;
        }
        protected internal long GetMaxRows(IOperationContext input) {
            long value = GetLong(input, "maxrows", -1);
            return value;
        }
        protected internal long GetFromRow(IOperationContext input) {
            long value = GetLong(input, "fromrow", 0);
            return value;
        }
        protected internal bool GetNullAsEmpty(IOperationContext input) {
            bool value = GetBool(input, "getNullAsEmpty", false);
            return value;
        }
        protected internal bool GetPushReturn(IOperationContext input) {
            bool value = GetBool(input, "pushreturn", true);
            return value;
        }
        protected internal bool GetHasReturnValue(IOperationContext input) {
            bool value = GetBool(input, "hasreturnvalue", true);
            return value;
        }
        protected internal string GetTable(IOperationContext input) {
            Object value = Asn1Codec.StringUtil.aI(input.Rx(DatabaseOperationBase.AttrTable));
            return (String) value;
        }
        protected internal String GetSchema(IOperationContext input) {
            Object value = input.Rx(DatabaseOperationBase.AttrSchema);
            return (String) value;
        }
        /// <summary>
        /// Quoted identifiers keep their case with the quotes stripped, and unquoted ones are
        /// upper-cased. When skip is true the result is null, not the name, so callers must handle
        /// null.
        /// </summary>
        protected internal String NormalizeIdentifier(String name, Boolean skip) {
            if(skip)
                return null;

            if(name.StartsWith("\"") && name.EndsWith("\""))
            {
                // A bare pair of quotes ("") has length 2 and is returned unchanged, quotes
                // included.
                if(name.Length > 2)
                    name = name.Substring(1, name.Length - 2);
            }
            else
                name = name.ToUpper();

            return name;
        }
        /// <summary>
        /// Returns 0 for yes, 1 for no, 2 for auto and -1 when the value is missing or
        /// unrecognised. Matching is case-insensitive, so "YES" and "yes" give 0.
        /// </summary>
        protected internal int GetReturnRows(IOperationContext input) {
            Object value = input.Rx("returnrows");

            if(value != null)
            {
                if(((String) value).ToLower() == "yes")
                    return 0;

                if(((String) value).ToLower() == "no")
                    return 1;

                if(((String) value).ToLower() == "auto")
                    return 2;
            }
            return -1;
        }
        protected internal nk GetParamTypes(int databaseKind, IOperationContext input) {
            return ResolveTypeMap(databaseKind, "paramtype", input);
        }
        protected internal nk GetParamSizes(int databaseKind, IOperationContext input) {
            return ResolveSizeMap(databaseKind, "paramsize", input);
        }
        protected internal nk GetRecordTypes(int databaseKind, IOperationContext input) {
            return ResolveTypeMap(databaseKind, "rectype", input);
        }
        protected internal nk GetNewTypes(int databaseKind, IOperationContext input) {
            return ResolveTypeMap(databaseKind, "newtype", input);
        }
        /// <summary>
        /// Maps each prefixed input name, lower-cased, to the numeric type that ResolveDataType
        /// gives for its value. If there are no prefixed inputs the map is empty, never null.
        /// </summary>
        private nk ResolveTypeMap(int databaseKind, String prefix, IOperationContext input) {
            nk names = GetPrefixedValues(input, prefix, false);
            nk types = new nk();

            if(names != null)
            {
                a keys = names.k();

                while(keys.l())
                {
                    String key = (String) keys.A();
                    String typeName = (String) names.K(key);
                    int type = ResolveDataType(databaseKind, typeName);
                    // Keys are lower-cased so that lookups by parameter name are case-insensitive,
                    // as long as callers lower-case too.
                    types.R(key.ToLower(), type);
                }
            }
            return types;
        }
        /// <summary>
        /// Keys are kept as given, not lower-cased as ResolveTypeMap does. An entry with an empty
        /// size gets the per-database default from StringTools.KZ instead of being dropped.
        /// </summary>
        private nk ResolveSizeMap(int databaseKind, String prefix, IOperationContext input) {
            nk sizes = GetPrefixedValues(input, prefix, false);
            nk result = new nk();

            if(sizes != null)
            {
                a keys = sizes.k();

                while(keys.l())
                {
                    String key = (String) keys.A();

                    // Entries whose suffix is empty are skipped entirely.
                    if(!StringTools.jd(key))
                    {
                        String size = (String) sizes.K(key);

                        if(StringTools.jd(size))
                            size = StringTools.KZ(databaseKind);

                        result.R(key, size);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// The default timeout is 60 seconds, which matches the declared input; 0 means no timeout.
        /// </summary>
        protected internal int GetCommandTimeout(IOperationContext input) {
            int value = GetInt(input, "commandtimeout", 60);
            return value;
        }
        /// <summary>
        /// Always returns a map, never null. Names listed in nullparams are added with NullMarker
        /// as their value, so the marker, not a null, is what tells callers the parameter is null.
        /// </summary>
        protected internal nk GetInParams(IOperationContext input) {
            nk values = GetPrefixedValues(input, "inparam", false);

            if(values == null)
                values = new nk();

            String[] nullParams = GetList(input, "nullparams");

            if(nullParams != null)
            {
                // Null parameters are written after the inparam values, so a name found in both
                // ends up as NullMarker, provided R overwrites an existing key.
                for(int i = 0; i < nullParams.Length; i++)
                {
                    values.R(nullParams[i], DatabaseOperationBase.NullMarker);
                }
            }
            return values;
        }
        protected internal String[] GetOutParams(IOperationContext input) {
            Object value = GetList(input, "outparams");
            return (String[]) value;
        }
        protected internal bool GetDynamic(IOperationContext input) {
            bool value = GetBool(input, "dynamic", false);
            return value;
        }
        protected internal nk GetNewValues(IOperationContext input) {
            return GetPrefixedValues(input, "new", true);
        }
        protected internal nk GetRecordValues(IOperationContext input) {
            return GetPrefixedValues(input, "rec", true);
        }
        protected internal nk GetOperators(IOperationContext input) {
            return GetPrefixedValues(input, "op", true);
        }
        protected internal nk GetMappings(IOperationContext input) {
            return GetPrefixedValues(input, "map", true);
        }
        /// <summary>
        /// Collects every input named prefix:suffix into a map keyed by the lower-cased suffix.
        /// Returns null, not an empty map, when there are none, so callers must check for null.
        /// </summary>
        protected internal nk GetPrefixedValues(IOperationContext input, String prefix, Boolean normalize) {
            nk values = null;
            Object names = input.Ib().Yt(prefix + ":*");

            if(names is String[])
            {
                if(((String[]) names).Length > 0)
                {
                    values = new nk();

                    for(int i = 0; i < ((String[]) names).Length; i++)
                    {
                        // Skips the prefix and its colon. For example, prefix "rec" and name
                        // "rec:City" give the key "City", which is stored as "city".
                        String key = ((String[]) names)[i].Substring(prefix.Length + 1);
                        Object value = input.Rx(((String[]) names)[i]);

                        // With normalize, both key and value pass through the trim (Asn1Codec.StringUtil.aI) first. Without
                        // it, the value is stored exactly as read.
                        if(normalize)
                            values.R(Asn1Codec.StringUtil.aI(key).ToLower(), Asn1Codec.StringUtil.aI((String) value));
                        else
                            values.R(key.ToLower(), (String) value);
                    }
                }
            }
            return values;
        }
        protected internal String[] GetParamValues(IOperationContext input) {
            Object value = GetIndexedValues(input, "paramvalue");
            return (String[]) value;
        }
        protected internal String[] GetParamNames(IOperationContext input) {
            Object value = GetIndexedValues(input, "paramname");
            return (String[]) value;
        }
        /// <summary>
        /// Each indexed paramtype# value is resolved by ResolveDataType, and the result keeps the
        /// same order as the inputs.
        /// </summary>
        protected internal int[] GetIndexedParamTypes(IOperationContext input, int databaseKind) {
            String[] typeNames = GetIndexedValues(input, "paramtype");
            int[] types = new int[typeNames.Length];

            for(int i = 0; i < typeNames.Length; i++)
            {
                types[i] = ResolveDataType(databaseKind, typeNames[i]);
            }
            return types;
        }
        /// <summary>
        /// Returns the count-long list of indexed values for name, in index order. When there are
        /// none it is an empty array, never null.
        /// </summary>
        protected internal String[] GetIndexedValues(IOperationContext input, String name) {
            int count = input.Ib().Yk(name);
            String[] values = new String[count];

            for(int i = 0; i < count; i++)
            {
                values[i] = input.Ib().xV(name, i);
            }
            return values;
        }
        /// <summary>
        /// A missing, non-string or empty value gives an empty array rather than null, so the null
        /// checks on its results never fire. Items are trimmed, so "a, b" gives ["a","b"], and ",,"
        /// gives three empty strings.
        /// </summary>
        protected internal String[] GetList(IOperationContext input, String name) {
            Object value = input.Rx(name);

            if(value is string == false)
                return new string[0];

            if("" == (String)value)
                return new string[0];

            String[] parts = ((String)value).Split(',');
            String[] items = new String[parts.Length];

            for(int i = 0; i < parts.Length; i++)
            {
                items[i] = parts[i].Trim();
            }
            return items;
        }
        protected internal Boolean GetNormalizeQuery(IOperationContext input) {
            Boolean value = GetBool(input, "normalizequery", false);
            return value;
        }
        protected DatabaseOperationBase()
        {
        }
    }
}
