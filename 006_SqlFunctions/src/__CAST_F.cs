/*
 * Holds internal helpers for a SQL layer built on CacheDataConnection. CastFunction evaluates the
 * _CAST function itself: it takes a type code and scale from its arguments and converts the first
 * argument's text through a converter cloned once in its static constructor. ParameterBuilder
 * walks a parsed statement's columns and criteria, or a procedure's parameters, and fills an
 * ExtraInfoMap that maps column names to formatted value strings. Build must run first, because it
 * sets the parser, the mapped-name counter and the per-table column metadata that the extraction
 * methods read. StreamWrapper3 wraps a System.IO.Stream and tracks its own read position, and
 * ResultState keeps a call's table, parser and two result sets so they can be logged and closed
 * together.
 */
using System;
using System.IO;
using System.Collections;

namespace SqlFunctions {
    /// <summary>
    /// This is a specific implementation of the CAST() SQL function (_CAST).
    /// <para>
    /// CAST(value, 'type'[, len[,precision]])
    /// </para>
    /// </summary>
    internal class CastFunction: ValidatedFunctionBase {
        /// <summary>
        /// Builds a two-slot argument array with a null value and the type name in the second slot,
        /// the same layout Evaluate passes to GetDataTypeCode, so a type code can be looked up
        /// without a value.
        /// </summary>
        public static int Invoke(string typeName) {
            return CastFunction2.GetDataTypeCode(new object[]{null, typeName});
        }

        /// <summary>
        /// Set up once per process. Evaluate uses it directly for non-date values and clones it for
        /// date values, so the per-call GMT-on-write setting never lands on this shared field.
        /// </summary>
        private static ValueConverter2 castConverter;
       
        /// <summary>
        /// The static constructor runs before the first use of the class, so Evaluate always sees
        /// GMT-on-read already turned off.
        /// </summary>
        static CastFunction(){
            castConverter = ValueConverter2.Instance.Clone();
            castConverter.SetGmtOnRead(false);
        }

        /// <summary>
        /// Constructor for CAST.
        /// </summary>
        public CastFunction()
          : base("_CAST", -1, 3, 255) {
        }

        public override bool IsEvaluatedOnServer() {
          return false;
        }

        /// <summary>
        /// Converts the first argument through its string form into the requested type code and
        /// scale.
        /// </summary>
        public override System.Object Evaluate(System.Object[] arguments) {
            bool hasValue=arguments != null && arguments.Length > 0 && arguments[0] != null;
            // A null or empty argument array, or a null first value, returns null before any type
            // lookup, so CAST(NULL, 'x') yields null whatever 'x' is.
            if (!hasValue){
                return null;
            }
            int dataType = CastFunction2.GetDataTypeCode(arguments);
            int scale=CastFunction2.GetScale(arguments);
            object o = arguments[0];
            // The converter always parses text. Convert.ToString formats numbers and dates with
            // the current culture before conversion.
            string sVal = System.Convert.ToString(o);
            // From here on, hasValue means "the value is a DateValue" rather than "a value
            // exists".
            hasValue= o is DateValue;
            ValueConverter2 converter = castConverter;
            if (hasValue){
                // The GMT-on-write flag is set on a per-call copy, made only for date values.
                converter = castConverter.Clone();
                // GMT-on-write is true only for a Utc DateTime kind. Local and Unspecified values
                // both give false.
                converter.SetGmtOnWrite(((DateValue) o).ToDateTime().Kind == System.DateTimeKind.Utc);
            }
            return converter.ConvertValue(sVal, dataType, scale);       
        }
    }

    /// <summary>
    /// A searchable list of index metadata that exposes catalog, schema, table and column names as
    /// lookup columns and sorts by index name.
    /// </summary>
    internal class IndexInfoList : SearchableList<EvdeFen.Sql.IndexInfo> {
        public IndexInfoList(EvdeFen.Sql.IndexInfo[] data) : base(data) {
        }

        /// <summary>
        /// Creates an empty list from a zero-length array.
        /// </summary>
        public IndexInfoList() : base(new EvdeFen.Sql.IndexInfo[0]) {
        }
        
        /// <summary>
        /// Returns the index information at the specified position.
        /// </summary>
        public EvdeFen.Sql.IndexInfo ItemAt(int index) {
            return this.GetAt(index);
        }
        
        /// <summary>
        /// Returns the value of the named column; the table name for unknown columns.
        /// </summary>
        protected internal override string GetValue(EvdeFen.Sql.IndexInfo sqlData, string columnName) {
            // Column names are matched without regard to case, so "tablename" and "TableName" both
            // select the table name.
            if (Utilities.EqualsIgnoreCase("CatalogName", columnName)) {
                return sqlData.GetCatalogName();
            }
            if (Utilities.EqualsIgnoreCase("SchemaName", columnName)) {
                return sqlData.GetSchemaName();
            }
            if (Utilities.EqualsIgnoreCase("TableName", columnName)) {
                return sqlData.GetTableName();
            }
            if (Utilities.EqualsIgnoreCase("ColumnName", columnName)) {
                return sqlData.GetColumnName();
            }
            // Any other column name, including an index-name column, falls back to the table name.
            return sqlData.GetTableName();
        }

        /// <summary>
        /// Compares by index name.
        /// </summary>
        public override int Compare(EvdeFen.Sql.IndexInfo a, EvdeFen.Sql.IndexInfo b) {
            // If either item is null, the pair compares as equal (0), so nulls keep no defined
            // order relative to other items.
            if (a != null && b != null) {
                return a.GetIndexName().CompareTo(b.GetIndexName());
            }
            return 0;
        }
        
        protected internal override string GetKey(EvdeFen.Sql.IndexInfo info) {
            string key = null;
            return key;
        }
    }

    internal class ParameterBuilder {
        /// <summary>
        /// Statement categories used only inside this class. Build picks one from the parser's
        /// statement type, and ExtractStatementValues uses it to decide whether column values are
        /// read.
        /// </summary>
        private const int OtherStatement = 0;
        private const int InsertStatement = 1;
        private const int UpdateStatement = 2;
        private const int DeleteStatement = 3;
        private const int GetDeletedStatement = 4;

        private CacheDataConnection connection;
        private EvdeFen.Sql.SqlParser parser;
        /// <summary>
        /// Replaced with a fresh map by every Build, so one call's values never carry into the
        /// next.
        /// </summary>
        private ExtraInfoMap columnValues = new ExtraInfoMap();
        /// <summary>
        /// Column metadata per table name, loaded by Build. ExtractColumnValue removes each entry
        /// as it uses it, so a column that appears twice gets its metadata only the first time and
        /// the default info the second time.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> tableColumns = new TypedHashtable<string, ColumnInfoCollection>();
        /// <summary>
        /// Suffix counter for UseMappedInput keys. Build resets it to 1, and StoreValue
        /// post-increments it.
        /// </summary>
        private int mappedIndex = 0;

        public ParameterBuilder(CacheDataConnection connection) {
            this.connection = connection;
        }

        /// <summary>
        /// Parses a EvdeFen.Sql.SqlStatement, and its EvdeFen.Sql.SqlColumn and EvdeFen.Sql.SqlCriteria children
        /// to extract the pending values along with their corresponding value.
        /// </summary>
        public ExtraInfoMap Build(EvdeFen.Sql.SqlParser parser, int commandType, EvdeFen.Sql.QueryParameterCollection parameters) {
            // Resets all per-call state before extraction. Every later method reads this.parser
            // and this.mappedIndex.
            this.parser = parser;
            this.mappedIndex = 1;
            this.columnValues = new ExtraInfoMap();

            int stmtType = OtherStatement;

            // Command type 4 or a stored procedure takes the procedure-parameter path. Everything
            // else is treated as a statement.
            if (commandType != 4 && !this.parser.IsStoredProcedure()) {
                if (this.parser.GetStatement() != null) {
                    try {
                        // A metadata failure is ignored, and tableColumns keeps whatever it held
                        // before (the initially empty table or the previous Build's result).
                        tableColumns = connection.GetStatementColumns(this.parser.GetStatement());
                    } catch (System.Exception ) {
                        // ignored.
                    }
                }
                
                // An unparsed statement is rejected only after the metadata attempt. The exception
                // leaves columnValues empty.
                if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.UNPARSED) {
                    throw ErrorFactory.W("ConnectionException", "Invalid statement for the command type specified.");
                }
                // UPSERT is grouped with INSERT. Statement types not listed here, such as a query,
                // stay OtherStatement: their column list is skipped, but their criteria are still
                // read.
                if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE) {
                    stmtType = UpdateStatement;
                } else if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.INSERT || this.parser.GetStatementType() == EvdeFen.Sql.StatementType.UPSERT) {
                    stmtType = InsertStatement;
                } else if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.DELETE) {
                    stmtType = DeleteStatement;
                } else if (this.parser.GetStatementType() == EvdeFen.Sql.StatementType.GETDELETED) {
                    stmtType = GetDeletedStatement;
                }

                if (this.parser.GetStatement() != null) {
                    ExtractStatementValues(this.columnValues, this.parser.GetStatement(), parameters, stmtType);
                }
            } else {
                this.columnValues = this.ConvertProcedureParameters(parameters);
            }

            return this.columnValues;
        }

        /// <summary>
        /// Extract updated column information from a statment into the provided ExtraInfoMap.
        /// </summary>
        private void ExtractStatementValues(ExtraInfoMap ht, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.QueryParameterCollection statementParameters, int stmtType) {
            // INSERT, UPDATE or DELETE statements that carry a sub-select return before any
            // extraction, so not even their criteria are recorded.
            bool isInsertSelect = statement is EvdeFen.Sql.SqlInsertStatement && ((EvdeFen.Sql.SqlInsertStatement) statement).GetSelect() != null;
            bool isUpdateSelect = statement is EvdeFen.Sql.SqlUpdateStatement && ((EvdeFen.Sql.SqlUpdateStatement) statement).GetSelect() != null;
            bool isDeleteSelect = statement is EvdeFen.Sql.SqlDeleteStatement && ((EvdeFen.Sql.SqlDeleteStatement) statement).GetSelect() != null;

            if (isInsertSelect || isUpdateSelect || isDeleteSelect) {
                return;
            }

            // Column values are read only for insert, update, delete and get-deleted statements.
            if (statement.GetColumns() != null && stmtType != OtherStatement) {
                ColumnInfoCollection metaData = null;
                foreach (EvdeFen.Sql.SqlColumn clmn in statement.GetColumns()) {
                    if (stmtType == UpdateStatement) {
                        // The writability check runs only for UPDATE and only when FlexibleSchema
                        // is off. The table metadata is fetched lazily, once per statement, on the
                        // first column.
                        if (!MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema, false)) {
                            if (metaData == null) {
                                EvdeFen.Sql.SqlTable tbl = statement.GetTable();
                                metaData = connection.GetColumnCollection(tbl.GetCatalog(), tbl.GetSchema(), tbl.GetName(), false, true);
                            }
                            // Throws on the first unknown or read-only column, which aborts the
                            // whole Build.
                            CheckColumnWritable(connection, clmn, metaData);
                        }
                    }
                    if (clmn is EvdeFen.Sql.SqlGeneralColumn) {
                        // Fidelity is true here, so a column given more than one value collects
                        // the values into a list instead of overwriting.
                        ExtractColumnValue(ht, (EvdeFen.Sql.SqlGeneralColumn) clmn, null, statementParameters, true);
                    }
                }
            }

            // Criteria come after columns on purpose. The parameter branch of ExtractColumnValue
            // skips a column already in the map, so a parameter-bound SET or VALUES value wins
            // over a WHERE value for the same column.
            if (statement.GetCriteria() != null) {
                this.ExtractCriteria(ht, statement.GetCriteria(), statementParameters);
            }
        }
        
        /// <summary>
        /// Extract a criteria into the provided hashtable.
        /// </summary>
        private void ExtractCriteria(ExtraInfoMap item, EvdeFen.Sql.SqlExpression expr, EvdeFen.Sql.QueryParameterCollection parameters) {
            // NOT is unwrapped, a criterion whose left side is a general column is recorded with
            // its right side, and any other SqlCondition is walked left then right. The type tests
            // run in that order, and criteria with the column on the right are ignored.
            if (expr is EvdeFen.Sql.SqlConditionNot) {
                this.ExtractCriteria(item, ((EvdeFen.Sql.SqlConditionNot) expr).GetCondition(), parameters);
            } else if (expr is EvdeFen.Sql.SqlCriteria) {
                if (((EvdeFen.Sql.SqlCriteria) expr).GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
                    // Fidelity is false for criteria, so a repeated column is stored with a plain
                    // ht.a call rather than merged into a list.
                    ExtractColumnValue(item, (EvdeFen.Sql.SqlGeneralColumn) ((EvdeFen.Sql.SqlCriteria) expr).GetLeft(), ((EvdeFen.Sql.SqlCriteria) expr).GetRight(), parameters, false);
                }
            } else if (expr is EvdeFen.Sql.SqlCondition) {
                this.ExtractCriteria(item, ((EvdeFen.Sql.SqlCondition) expr).GetLeft(), parameters);
                this.ExtractCriteria(item, ((EvdeFen.Sql.SqlCondition) expr).GetRight(), parameters);
            }
        }
        
        /// <summary>
        /// Extracts column information from the provided column data and places it in the Hashtable.
        /// </summary>
        private void ExtractColumnValue(ExtraInfoMap ht, EvdeFen.Sql.SqlGeneralColumn col, EvdeFen.Sql.SqlExpression exprJustForSetParam, EvdeFen.Sql.QueryParameterCollection statementParameters, bool useInsertSetFidelity) {
            // The lowercased statement table name is used for metadata lookup when the column has
            // no table qualifier.
            string tableName = this.parser.GetStatement().GetTableName().ToLower();
            string columnName = col.GetColumnName();

            // For SET and VALUES columns the value comes from the column's own expression; for
            // criteria the caller passes the right-hand side.
            if (exprJustForSetParam == null) {
                exprJustForSetParam = col.GetValueExpr();
            }

            string mappedName = columnName;

            // With UseInternalName, the '#' suffix is stripped and the internalcolumnname
            // attribute is looked up. A missing or empty result falls back to the column name as
            // written.
            if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseInternalName)) {
                ColumnInfoCollection metaData = connection.GetColumnCollection(null, null, tableName, false, true);
                string mappedeName = StripTypeSuffix(columnName);
                if (metaData.Contains(mappedeName)) {
                    mappedName = metaData.GetColumnName2(mappedeName, "internalcolumnname");
                }
                if (mappedName == null || mappedName.Length == 0) {
                    mappedName = columnName;
                }
            }

            // outFormatter parses incoming text into a typed object, and formatter turns that
            // object, or a non-string value, into the stored string.
            ValueConverter2 formatter = connection.GetValueFormatter();
            ValueConverter2 outFormatter = connection.GetIdentifierFormatter();
            ColumnInfoCollection tableMeta = null;
            if (col.GetTable() != null) {
                tableMeta = tableColumns.Get(col.GetTable().GetValidName());
            } else {
                tableMeta = tableColumns.Get(tableName);
            }

            // Columns without metadata use a default ColumnInfo built with 16 and 2000. A match is
            // taken out of tableMeta with Remove.
            EvdeFen.Sql.ColumnInfo ci = new EvdeFen.Sql.ColumnInfo(col.GetColumnName(), 16, 2000);
            if (tableMeta != null && tableMeta.Contains(col.GetColumnName())) {
                ci = tableMeta.Remove(col.GetColumnName());
            }

            // When Asn1Codec.IntParser.B accepts the expression, it is handled as a
            // SqlValueExpression that names a parameter, whose value is looked up in the
            // collection.
            if (Asn1Codec.IntParser.B(exprJustForSetParam)) {
                EvdeFen.Sql.QueryParameter param = FindParameter(statementParameters, ((EvdeFen.Sql.SqlValueExpression) exprJustForSetParam).GetParameterName());
                // Nothing is stored when the parameter is not found, its value is null, or the
                // column name is already in the map.
                if (param != null && param.GetOriginalValue() != null && !ht.ContainsKey(columnName)) {
                    Object o = param.GetOriginalValue();
                    String val;
                    if (o is String) {
                        // String values for type codes 7, 8, 15, 6 and 5 are parsed and
                        // reformatted. Other strings are stored as given, and non-string values go
                        // straight to the formatter.
                        if (7 == ci.GetDataType() || 8 == ci.GetDataType() || 15 == ci.GetDataType() || 6 == ci.GetDataType() || 5 == ci.GetDataType()) {
                            Object oo;
                            oo = outFormatter.ConvertValue((string) o, ci.GetDataType(), ci.GetScale());
                            val = formatter.FormatValue(oo);
                        } else {
                            val = (String) o;
                        }
                    } else {
                        val = formatter.FormatValue(param.GetOriginalValue());
                    }
                    StoreValue(ht, mappedName, val, useInsertSetFidelity);
                }
            } else if (exprJustForSetParam is EvdeFen.Sql.SqlExpressionList) {
                TextBuilder b = new TextBuilder();
                foreach (EvdeFen.Sql.SqlExpression expr in ((EvdeFen.Sql.SqlExpressionList) exprJustForSetParam).GetExprList()) {
                    if (b.W() > 0) {
                        b.TO(",");
                    }
                    // A parameter that is missing or null, or whose column is already stored,
                    // keeps an empty, unquoted entry of type UNKNOWN in the list.
                    EvdeFen.Sql.SqlValueType vType = EvdeFen.Sql.SqlValueType.UNKNOWN;
                    String valStr = "";
                    if (Asn1Codec.IntParser.B(expr)) {
                        EvdeFen.Sql.QueryParameter param = FindParameter(statementParameters, ((EvdeFen.Sql.SqlValueExpression) expr).GetParameterName());
                        if (param != null && param.GetOriginalValue() != null && !ht.ContainsKey(columnName)) {
                            vType = SchemaHelper.ToSqlValueType(ci.GetDataType());
                            Object originalValue = param.GetOriginalValue();
                            if (originalValue is String) {
                                // Unlike the single-parameter branch, a NUMBER value type also
                                // makes a string parameter go through parsing.
                                if (7 == ci.GetDataType() || 8 == ci.GetDataType() || 15 == ci.GetDataType() || 6 == ci.GetDataType() || 5 == ci.GetDataType() || EvdeFen.Sql.SqlValueType.NUMBER == vType) {
                                    Object oo;
                                    oo = outFormatter.ConvertValue((string) originalValue, ci.GetDataType(), ci.GetScale());
                                    valStr = formatter.FormatValue(oo);
                                } else {
                                    valStr = (String) originalValue;
                                }
                            } else {
                                valStr = formatter.FormatValue(originalValue);
                            }
                        }
                    } else {
                        // Literal items are evaluated directly. Numbers are converted with the
                        // global ValueConverter2.Instance rather than outFormatter.
                        EvdeFen.Sql.SqlValue sqlV = expr.Evaluate();
                        vType = sqlV.GetValueType();
                        String valStrTmp = sqlV.GetValueAsString("");
                        if (EvdeFen.Sql.SqlValueType.NUMBER == vType) {
                            Object oo;
                            oo = ValueConverter2.Instance.ConvertValue(valStrTmp, ci.GetDataType(), ci.GetScale());
                            valStr = formatter.FormatValue(oo);
                        } else {
                            valStr = valStrTmp;
                        }
                    }
                    if (vType == EvdeFen.Sql.SqlValueType.STRING || vType == EvdeFen.Sql.SqlValueType.DATETIME) {
                        b.TO("'").TO(valStr).TO("'");
                    } else {
                        b.TO(valStr);
                    }
                }
                StoreValue(ht, mappedName, "(" + b.ToString() + ")", useInsertSetFidelity);
            } else if (exprJustForSetParam is EvdeFen.Sql.SqlValueExpression) {
                EvdeFen.Sql.SqlValue value = exprJustForSetParam == null ? null : exprJustForSetParam.Evaluate();
                if (value != null && value.GetValueType() != EvdeFen.Sql.SqlValueType.NULL) {
                    String val;
                    // For type codes 7, 8 and 15, numeric literals are converted with
                    // ValueConverter2.Instance and text literals with outFormatter. Codes 6 and 5
                    // always use outFormatter, and all other types keep the literal's string form.
                    if (7 == ci.GetDataType() || 8 == ci.GetDataType() || 15 == ci.GetDataType()) {
                        if (value.GetValueType() == EvdeFen.Sql.SqlValueType.NUMBER) {
                            Object oo = ValueConverter2.Instance.ConvertValue(value.GetValueAsString(null), ci.GetDataType(), ci.GetScale());
                            val = formatter.FormatValue(oo);
                        } else {
                            Object oo = outFormatter.ConvertValue(value.GetValueAsString(null), ci.GetDataType(), ci.GetScale());
                            val = formatter.FormatValue(oo);
                        }
                    } else if (6 == ci.GetDataType() || 5 == ci.GetDataType()) {
                        Object oo = outFormatter.ConvertValue(value.GetValueAsString(null), ci.GetDataType(), ci.GetScale());
                        val = formatter.FormatValue(oo);
                    } else {
                        val = value.GetValueAsString(null);
                    }
                    StoreValue(ht, mappedName, val, useInsertSetFidelity);
                }
            }
        }

        /// <summary>
        /// Do checks on whether or not an update can be performed on the requested column.
        /// </summary>
        private static void CheckColumnWritable(CacheDataConnection ic, EvdeFen.Sql.SqlColumn col, ColumnInfoCollection metaData) {
            // An unknown column always throws. A read-only column throws unless the connection
            // property allowreadonlycolumnsinupdate is true; it defaults to false.
            if (!metaData.Contains(col.GetColumnName())) {
                throw ErrorFactory.W("ColumnDoesNotExistException", "The column [{0}] does not exist", col.GetColumnName());
            }
            if (!ic.GetBooleanProperty("allowreadonlycolumnsinupdate", false) && metaData.IsReadonlyOf(col.GetColumnName())) {
                throw ErrorFactory.W("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", col.GetColumnName());
            }
        }

        private static EvdeFen.Sql.QueryParameter FindParameter(EvdeFen.Sql.QueryParameterCollection parameter, string parameterName) {
            return SchemaHelper.FindParameterByName(parameter, parameterName);
        }

        /// <summary>
        /// Removes the datatype part after '#' that may be appended to columns where tables are being generated.
        /// </summary>
        private static string StripTypeSuffix(string colName) {
            // Only the part before the first '#' is kept. When that part is null or empty, as in
            // "#x", the result comes from Utilities.ReplaceIfNotEmpty(colName, "#", "_") instead
            // of an empty name.
            if (colName.Contains("#")) {
                string name = StringUtil.h(colName, 0, colName.IndexOf('#'));
                if (Utilities.IsNullOrEmpty(name)) {
                    name = Utilities.ReplaceIfNotEmpty(colName, "#", "_");
                }
                return name;
            }

            return colName;
        }

        /// <summary>
        /// From the parameters passed in as SqlParameters to the parameters passed in as a hashtable.
        /// </summary>
        private ExtraInfoMap ConvertProcedureParameters(EvdeFen.Sql.QueryParameterCollection inParams) {
            ExtraInfoMap values = new ExtraInfoMap();
            ValueConverter2 formatter = connection.GetValueFormatter();
            ValueConverter2 outFormatter = connection.GetIdentifierFormatter();
            // An SP statement builds its table from the parser's original text. Other statements,
            // such as a call, use the parsed statement's table.
            EvdeFen.Sql.SqlTable spTable = this.parser.GetStatementType() == EvdeFen.Sql.StatementType.SP ? new EvdeFen.Sql.SqlTable(this.parser.GetOriginal()) : this.parser.GetStatement().GetTable();
            EvdeFen.Sql.SpParameterInfo[] procedureParameters = new EvdeFen.Sql.SpParameterInfo[0];
            ExpressionList<EvdeFen.Sql.SpParameterInfo> inputSpParams = new ExpressionList<EvdeFen.Sql.SpParameterInfo>();
            // If the lookup fails, the array stays empty, and every parameter uses type 16 and
            // scale 255.
            try {
                procedureParameters = connection.GetProcedureParameters(spTable.GetCatalog(), spTable.GetSchema(), spTable.GetName());
            } catch (System.Exception) {
            }

            foreach (EvdeFen.Sql.SpParameterInfo param in procedureParameters) {
                // Parameters of type 1 or 2 are kept, in catalog order, as the inputs that query
                // parameters line up with.
                if (1 == param.GetParamType() || 2 == param.GetParamType()) {
                    inputSpParams.Add(param);
                }
            }

            for (int index = 0; inParams != null && index < inParams.Size(); index++) {
                EvdeFen.Sql.QueryParameter param = inParams.Get(index);
                int type = 16;
                int scale = 255;
                // Parameters are matched by position, not by name. The nth query parameter takes
                // the type and scale of the nth input, and any extra query parameters keep the
                // defaults.
                if (index < inputSpParams.GetCount()) {
                    type = inputSpParams.GetAt(index).GetDataType();
                    scale = inputSpParams.GetAt(index).GetScale();
                }
                // Skipped parameters still advance the index, so later parameters stay aligned
                // with their positions.
                if (param.GetName() == null || param.GetOriginalValue() == null) {
                    continue;
                }
                Object o = param.GetOriginalValue();
                String val = o.ToString();

                if (o is String) {
                    // Type code 5 is not in this list. If parsing fails, the exception is
                    // swallowed and val stays o.ToString().
                    if (7 == type || 8 == type || 15 == type || 6 == type) {
                        try {
                            Object oo;
                            oo = outFormatter.ConvertValue((string) o, type, scale);
                            val = formatter.FormatValue(oo);
                        } catch (System.Exception) {
                        }
                    } else {
                        val = (String) o;
                    }
                } else {
                    val = formatter.FormatValue(param.GetOriginalValue());
                }
                values.a(param.GetName(), val);
            }
            return values;
        }

        /// <summary>
        /// Save off a value to a specific column into a QueryHashtable.
        /// </summary>
        private void StoreValue(ExtraInfoMap ht, string tmpColName, string val, bool useInsertSetFidelity) {
            // With FlexibleSchema the name is kept as given; otherwise its '#' suffix is stripped.
            String mappedName = MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.FlexibleSchema) ? tmpColName : StripTypeSuffix(tmpColName);

            // With UseMappedInput, the real name goes under "map:mappedname<n>" and the value
            // under "mappedname<n>". For example, the first column Price gives map:mappedname1 =
            // Price and a value key of mappedname1, and the counter becomes 2. Each call gets a
            // new key, so no list merging happens in this mode.
            if (MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseMappedInput)) {
                ht.a("map:mappedname" + this.mappedIndex, mappedName);
                mappedName = "mappedname" + this.mappedIndex++;
            }
            
            // With fidelity, a second value turns the stored string into a list. For example, 'a'
            // then 'b' for column c gives c = ['a', 'b'], and later values are appended.
            if (ht.ContainsKey(mappedName) && useInsertSetFidelity) {

                Object obj = ht.GetValue(mappedName);
                if (obj is ExpressionList<string>) {
                    ((ExpressionList<string>)obj).Add(val);
                } else {
                    String curVal = (String) obj;
                    ht.TakeValue(mappedName);
                    ExpressionList<string> list = new ExpressionList<string>();
                    list.Add(curVal);
                    list.Add(val);
                    ht.a(mappedName, list);
                }
            } else {
                ht.a(mappedName, val);
            }
        }
    }

    /// <summary>
    /// Adapts a System.IO.Stream to IBlockStream and keeps its own Position, which the Seek family
    /// writes back to the stream as an absolute position.
    /// </summary>
    internal class StreamWrapper3 : IBlockStream {
        /// <summary>
        /// Set from outside, since no constructor is shown. Every stream method dereferences it.
        /// </summary>
        protected internal System.IO.Stream BaseStream;
        protected internal long Position;

        public bool CanSeek() {
            return this.BaseStream.CanSeek;
        }

        public bool IsAtEnd() {
            return false;
        }

        public bool IsClosed() {
            return true;
        }

        public bool CanWrite() {
            return true;
        }

        public bool IsReady() {
            return true;
        }

        /// <summary>
        /// Moves the underlying stream relative to the mapped origin without changing Position. A
        /// later Seek or SetLength then resets the stream from the tracked Position. Throws
        /// IOException when the stream cannot seek.
        /// </summary>
        public void WriteTo(long offset, Asn1Codec.SeekDirection origin) {
            if (this.CanSeek()) {
                switch (origin) {
                    case Asn1Codec.SeekDirection.Current:
                        this.BaseStream.Seek(offset, System.IO.SeekOrigin.Current);
                        break;
                    case Asn1Codec.SeekDirection.Begin:
                        this.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);
                        break;
                    case Asn1Codec.SeekDirection.End:
                        this.BaseStream.Seek(offset, System.IO.SeekOrigin.End);
                        break;
                }
            } else {
                throw new System.IO.IOException("Seek/reset is not supported.");
            }
        }

        /// <summary>
        /// Reads up to bytes.Length bytes at offset 0 and adds the count to Position.
        /// </summary>
        public int ReadBuffer(byte[] bytes) {
            int count = this.BaseStream.Read(bytes, 0, bytes.Length);
            Position += count == -1 ? 0 : count;
            return count;
        }

        public int Read(byte[] bytes, int offset, int length) {
            int readCount = this.BaseStream.Read(bytes, offset, length);
            Position += readCount == -1 ? 0 : readCount;

            return readCount;
        }

        public void Write(byte[] data) {
            //not supported
        }

        public void WriteRange(byte[] b, int offset, int length) {
            //not supported
        }

        /// <summary>
        /// Moves relative to the tracked Position. For example, from 10, Seek(5) gives 15, and the
        /// stream is set to 15.
        /// </summary>
        public void Seek(long count) {
            Position += count;
            this.BaseStream.Position = Position;
        }

        /// <summary>
        /// Moves the tracked and underlying position back by count. For example, from 15,
        /// SetLength(5) gives 10.
        /// </summary>
        public void SetLength(long count) {
            Position -= count;
            this.BaseStream.Position = Position;
        }

        /// <summary>
        /// Moves to the absolute position b. For example, from Position 10, b = 4 calls
        /// SetLength(6) and lands on 4, and b = 10 calls SetLength(0) and does not move.
        /// </summary>
        public void SetBufferSize(int b) {
            if (b > Position) {
                Seek(b - Position);
            } else {
                SetLength(Position - b);
            }
        }

        /// <summary>
        /// Rewinds both the tracked and underlying position to 0 through SetBufferSize.
        /// </summary>
        public void Flush() {
            SetBufferSize(0);
        }

        public void Close() {
            this.BaseStream.Close();
        }

        /// <summary>
        /// Returns the bytes left after the tracked position. For example, a length of 100 at
        /// Position 30 gives 70.
        /// </summary>
        public long GetPosition() {
            return (this.BaseStream.Length - Position);
        }
    }

    internal class ConnectionInitializer {
        /// <summary>
        /// This is a no-op for the base class, but individual providers may override this 
        /// method for connection specific processing.
        /// </summary>
        public virtual void Initialize(CacheDataConnection connection) {

        }
    }

    internal class ColumnInfoList : ColumnInfoCollection {
        public ColumnInfoList(EvdeFen.Sql.ColumnInfo[] columns) : base(columns) {
        }
        
        /// <summary>
        /// Returns true if the column at the specified index has a reference to a 
        /// remote table. 
        /// </summary>
        public bool HasReference(int col) {
            // Returns true only for a non-empty reference; null and "" give false. The cast
            // reaches the list's GetAt for the indexed column.
            string reference = ((SearchableList<EvdeFen.Sql.ColumnInfo>)this).GetAt(col).GetReference();
            return !Utilities.IsNullOrEmpty(reference);
        }
    }

    /// <summary>
    /// Resolves type names through the provider's type map.
    /// </summary>
    internal sealed class TypeResolver: EngineConfiguration {
        /// <summary>
        /// Created on the first GetInstance call and reused afterwards.
        /// </summary>
        private static EngineConfiguration instance = null;

        public static EngineConfiguration GetInstance() {
            EngineConfiguration result;
            if (instance == null) {
                instance = new TypeResolver();
            }
            result = instance;
            return result;
        }

        /// <summary>
        /// Looks up names in MySqlDbOptions.typeMap first and falls back to FormatterRegistry. It
        /// locks on the static instance, so GetInstance must have run first, because lock throws on
        /// a null reference.
        /// </summary>
        public System.Type ResolveType(string name) {
            lock (instance) {
                if(MySqlDbOptions.typeMap.ContainsKey(name)){
                 return MySqlDbOptions.typeMap.Get(name);
                }

                return FormatterRegistry.GetFormatterType(name);
            }
        }

        public object ResolveObject(string name) {
            return null;
        }
    }
    
    internal class ResultState {
        private CacheDataConnection connection;
        private EvdeFen.Sql.SqlTable table;
        private EvdeFen.Sql.SqlParser parser;
        private EvdeFen.Sql.IResultSet resultSet;
        private EvdeFen.Sql.IResultSet lastResultSet;

        /// <summary>
        /// Keeps the connection for logging properties, plus the table whose catalog, schema and
        /// name the getters expose.
        /// </summary>
        public ResultState(CacheDataConnection connection, EvdeFen.Sql.SqlTable spTable, EvdeFen.Sql.SqlParser prsr) {
            this.connection = connection;
            this.table = spTable;
            this.parser = prsr;
        }

        /// <summary>
        /// Each of the catalog, schema and name getters returns null when no table was given.
        /// </summary>
        public string GetCatalog() {
            return table == null ? null : table.GetCatalog();
        }

        public string GetSchema() {
            return table == null ? null : table.GetSchema();
        }

        public string GetName() {
            return table == null ? null : table.GetName();
        }

        public EvdeFen.Sql.SqlTable GetTable() {
            return table;
        }

        public void SetLastResultSet(EvdeFen.Sql.IResultSet requestRs) {
            lastResultSet = requestRs;
        }

        public void SetResultSet(EvdeFen.Sql.IResultSet rs) {
            resultSet = rs;
        }

        public ExpressionList<Binding> GetResults() {
            // Rows are available only when the last result set is an EmptyDataReader; any other
            // reader gives null.
            if (lastResultSet is EmptyDataReader) {
                return ((EmptyDataReader) lastResultSet).GetResults();
            }
            return null;
        }

        /// <summary>
        /// Returns the last results only when command is non-empty, results has rows, and
        /// StringUtil.n(command, command) is true. Every other case returns a new empty list rather
        /// than null.
        /// </summary>
        public ExpressionList<Binding> LogLastResults(string command) {
            ExpressionList<Binding> results = GetResults();
            if (!Utilities.IsNullOrEmpty(command) && results != null && results.GetCount() > 0) {
                if (!(command != null && !command.Equals("") && !StringUtil.n(command, command))) {
                    // Logs only at Verbosity 5 or higher (the default is 1) and only when a log
                    // file path is set.
                    int verbosity = connection.GetIntProperty("Verbosity", 1);
                    string lastRowsResult = connection.GetLogFilePath();
                    if (verbosity >= 5 && !Utilities.IsNullOrEmpty(lastRowsResult)) {
                        try {
                            String line = "";
                            Binding lastRow = results.GetAt(results.GetCount()-1);
                            String[] colNames = lastRow.GetNames();
                            for (int index = 0; index < colNames.Length; index++){
                                if (line.Length > 0){
                                    line += " ; ";
                                }
                                // The last row is written as "name : value ; name : value", with
                                // each value read through GetStringAt(name, 0).
                                line += colNames[index] + " : " + lastRow.GetStringAt(colNames[index], 0);
                            }
                            connection.SetAttribute("[LastResults] " + line + "\r\n", 5);
                        } catch (NamedException){

                        }
                    }
                    return results;
                }
            }
            return new ExpressionList<Binding>();
        }

        /// <summary>
        /// Each close has its own try, so a failure closing the first set still lets the second
        /// close. Both references are kept, so a second call closes them again.
        /// </summary>
        public void CloseResultSets() {
            if (resultSet != null){
                try {
                    resultSet.Close();
                } catch (System.Exception) {
                }
            }

            if (lastResultSet != null){
                try {
                    lastResultSet.Close();
                } catch (System.Exception) {
                }
            }
        }
    }

    internal class SyncLocks {
        private static readonly object lockObject = new object();
    }
}
