/*
 * Binds one parsed formula column to a function found through the connection's resolver and
 * evaluates it against a row. Create fills the execution context, resolves the function and checks
 * the argument count. Evaluate then hands off to EvaluateFormula, which evaluates each parameter
 * through the recursive EvaluateExpression and passes the values to the function, unless the
 * function is evaluated on the server, in which case the column's value is read straight from the
 * row. Column references are read from the row, either from an item by attribute name or from a
 * result set by ordinal, with ordinals cached per column in context.Columns. Every SqlFormula
 * shares one static ComparisonEvaluator.
 */
namespace Asn1Codec
{
    using System;

    public class SqlFormula : EvdeFen.Sql.IFormula {
        /// <summary>
        /// Resolved from the formula's column name in Create; Validate throws when it is null, so
        /// any instance returned by Create carries a function.
        /// </summary>
        private EvdeFen.Sql.IFunction function;
        private string tableName;
        private ColumnInfoCollection columns;
        private SqlValueConverter dialectConverter;
        private string functionSource;
        /// <summary>
        /// Holds the connection, engine, resolver, statement, formula column and the per-column
        /// ordinal cache that evaluation reads.
        /// </summary>
        private StatementBatch.ExecutionContext context;
        /// <summary>
        /// Static, so criteria and NOT comparisons in every formula go through this single
        /// instance.
        /// </summary>
        private static ComparisonEvaluator comparer = new ComparisonEvaluator();

        /// <summary>
        /// Private, so instances come only from Create; each instance starts with an empty ordinal
        /// cache.
        /// </summary>
        private SqlFormula()
        {
            columns = null;
            context.Columns = new TypedHashtable<EvdeFen.Sql.SqlColumn, int>();
        }

        /// <summary>
        /// context.Formula and the function are set before Validate because Validate reads both;
        /// tableColumns is assigned afterwards and is not checked. When Validate throws, no formula
        /// is returned. EvaluateExpression calls this again for each nested formula parameter, so
        /// validation repeats there on every evaluation.
        /// </summary>
        public static SqlFormula Create(ApiServerConnectionBase connection, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlFormulaColumn column, string tableName, ColumnInfoCollection tableColumns, string functionSource)
        {
            var formula = new SqlFormula();
            formula.context.Connection = connection;
            formula.context.Settings = connection.GetSqlEngine();
            formula.dialectConverter = connection.GetSqlDialect();
            formula.context.Resolver = connection.GetFunctionResolver();
            formula.context.Statement = statement;
            formula.context.Formula = column;
            formula.functionSource = functionSource;
            string statementTable = statement == null ? "Dummy" : statement.GetTableName();
            formula.function = formula.context.Resolver.ResolveFunction(column.GetColumnName());
            formula.tableName = tableName;
            formula.Validate();
            formula.columns = tableColumns;
            return formula;
        }

        private void Validate()
        {
            // An unresolved function is reported with the column name exactly as it was parsed.
            if (function == null) {
                throw ErrorFactory2.Y("sql:function", "Unknown function: {0}", new object[] { context.Formula.GetColumnName() });
            }
            // A maximum of -1 means there is no upper bound. With a maximum of 2 and three
            // parameters, 3 > 2 and the call fails; the minimum check below fails when, for
            // example, a minimum of 1 meets zero parameters.
            if (function.GetMaxArgs() != -1 && context.Formula.GetParameters().Size() > function.GetMaxArgs()) {
                throw new MelmeTro.MIRORELException("sql:function", StringJoiner.a(new object[] { "Function '", context.Formula.GetColumnName(), "' accepts at most ", function.GetMaxArgs(), " arguments." }, '\u018E', 391));
            }
            if (context.Formula.GetParameters().Size() < function.GetMinArgs()) {
                throw new MelmeTro.MIRORELException("sql:function", StringJoiner.a(new object[] { "Function '", context.Formula.GetColumnName(), "' accepts at least ", function.GetMinArgs(), " arguments." }, '\u031A', 787));
            }
        }

        public ApiServerConnectionBase GetConnection()
        {
            return context.Connection;
        }

        public ColumnInfoCollection GetMetadata2()
        {
            return columns;
        }

        /// <summary>
        /// Returns the engine object obtained from GetSqlEngine, not the dialect; GetContext
        /// returns the dialect converter.
        /// </summary>
        public SqlValueConverter GetSourceContext()
        {
            return context.Settings;
        }

        public SqlValueConverter GetContext()
        {
            return dialectConverter;
        }

        public EvdeFen.Sql.SqlStatement GetStatement()
        {
            return context.Statement;
        }

        public EvdeFen.Sql.SqlFormulaColumn GetColumn()
        {
            return context.Formula;
        }

        public EvdeFen.Sql.IFunction GetFunction()
        {
            return function;
        }

        /// <summary>
        /// With a null row, any column reference or server-evaluated function throws in
        /// EvaluateColumn, so only formulas without row data can be evaluated statically.
        /// </summary>
        public object Evaluate(object row)
        {
            return EvaluateFormula(this, row);
        }

        /// <summary>
        /// Returns -1 for any row that is not a result set. The first lookup for a column object
        /// stores its ordinal, including -1 for not found, and later calls reuse it without reading
        /// the row's metadata, so all rows seen by one formula must share one column layout.
        /// </summary>
        private static int FindColumnOrdinal(TypedHashtable<EvdeFen.Sql.SqlColumn, int> ordinals, object row, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlColumn column)
        {
            var ordinal = -1;
            if (row is EvdeFen.Sql.IResultSet) {
                var isJoin = statement != null && statement.IsJoinQuery();
                if (!MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(ordinals, column, 50, 13)) {
                    var metadata = new ColumnInfoCollection(((EvdeFen.Sql.IResultSet)row).GetMetadata());
                    string tableAlias = null;
                    // The table alias is passed only for join queries; otherwise null is passed
                    // for it.
                    if (isJoin) {
                        var table = column.GetTable();
                        tableAlias = table == null ? null : table.GetAlias();
                    }
                    string columnName = column.GetColumnName();
                    string alias = null;
                    // Alias matching is enabled only through DbOptions.SourceResolvesAliases,
                    // which defaults to false.
                    if (AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SourceResolvesAliases, false)) {
                        alias = column.GetAlias();
                    }
                    ordinal = metadata.SearchIndex(tableAlias, columnName, alias);
                    ordinals.Put(column, ordinal);
                } else {
                    ordinal = ordinals.Get2(column);
                }
            }
            return ordinal;
        }

        /// <summary>
        /// Items are read by attribute name and result sets by cached ordinal; a null row or any
        /// other row type yields null.
        /// </summary>
        private static object ReadColumnValue(TypedHashtable<EvdeFen.Sql.SqlColumn, int> ordinals, object row, EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlColumn column, ColumnInfoCollection tableColumns)
        {
            object value;
            if (row == null) {
                value = null;
            } else if (row is MelmeTro.MIRORELItem) {
                var item = row as MelmeTro.MIRORELItem;
                string name = column.GetAlias();
                // Only the last dot-separated part of the alias is used, mapped through
                // ResolveInternalName; for the alias orders.total, the part total is what gets
                // resolved.
                string[] parts = SqliteAdoDialect.SplitByChars<string>(name, new char[] { '.' }, '\0', 115) as string[];
                if (parts.Length > 0) {
                    name = ResolveInternalName(parts[parts.Length - 1], tableColumns);
                    // A non-empty table name on the column is joined back onto the name, with '.'
                    // for vector items and '_' for other items.
                    if (column.GetTableName() != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(column.GetTableName(), "", 351, 290)) {
                        if (item.IsVectorItem()) {
                            name = MessageFormatter.r<object, object, object>(column.GetTableName(), '.', name, 'U', '\\');
                        } else {
                            name = MessageFormatter.r<object, object, object>(column.GetTableName(), '_', name, '\u0130', '\u0139');
                        }
                    }
                    if (item.IsVectorItem()) {
                        name = MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 52, 3);
                    }
                }
                value = item.GetAttr(name);
            } else if (row is EvdeFen.Sql.IResultSet) {
                var resultSet = row as EvdeFen.Sql.IResultSet;
                try {
                    var ordinal = FindColumnOrdinal(ordinals, resultSet, statement, column);
                    // An ordinal of -1 means the column is absent and gives null rather than an
                    // error; failures in lookup or reading are rethrown as MIRORELException
                    // carrying the original text.
                    value = ordinal > -1 ? resultSet.GetValue(ordinal) : null;
                } catch (System.Exception ex) {
                    throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(ex));
                }
            } else {
                value = null;
            }
            return value;
        }

        private static object EvaluateColumn(EvdeFen.Sql.SqlColumn column, SqlFormula formula, object row, ColumnInfoCollection tableColumns)
        {
            // Column values exist only per row, so a static evaluation fails here instead of
            // returning null.
            if (row == null) {
                throw new MelmeTro.MIRORELException("Formula", "This function is result dependent and cannot be evaluated statically.");
            }
            var statement = formula.GetStatement();
            if (statement != null) {
                // The statement's resolved column replaces the parsed one only when it can be
                // read: found by ordinal in a result set, or with any item row. This ordinal check
                // also fills the cache for the resolved column.
                var resolved = statement.GetResolvedColumn(column.GetTableName(), column.GetColumnName());
                if (resolved != null && (FindColumnOrdinal(formula.context.Columns, row, formula.context.Statement, resolved) > -1 || row is MelmeTro.MIRORELItem)) {
                    column = resolved;
                }
            }
            return ReadColumnValue(formula.context.Columns, row, formula.context.Statement, column, tableColumns);
        }

        private static object EvaluateExpression(object expression, SqlFormula formula, object row, ColumnInfoCollection tableColumns)
        {
            object result;
            // Formula columns are tested first, so they are evaluated as nested function calls.
            // Each evaluation builds and validates a fresh SqlFormula that shares this formula's
            // connection, statement, table name, metadata and function source.
            if (expression is EvdeFen.Sql.SqlFormulaColumn) {
                result = EvaluateFormula(Create(formula.context.Connection, formula.context.Statement, (EvdeFen.Sql.SqlFormulaColumn)expression, formula.tableName, formula.columns, formula.functionSource), row);
            } else if (expression is EvdeFen.Sql.SqlColumn) {
                result = EvaluateColumn((EvdeFen.Sql.SqlColumn)expression, formula, row, tableColumns);
            } else if (expression is EvdeFen.Sql.SqlToken) {
                result = ((EvdeFen.Sql.SqlToken)expression).Value;
            } else if (expression is EvdeFen.Sql.SqlOperationExpression) {
                var operation = (EvdeFen.Sql.SqlOperationExpression)expression;
                // Column and operation operands are evaluated against the row and replaced by
                // literal value expressions typed by their runtime value: null as NULL, string as
                // STRING, bool as BOOLEAN and anything else as NUMBER. For a column holding 5, the
                // left operand becomes a NUMBER literal, so the rebuilt operation can be evaluated
                // without the row.
                object left = operation.GetLeft();
                if (left is EvdeFen.Sql.SqlColumn || left is EvdeFen.Sql.SqlOperationExpression) {
                    var leftValue = EvaluateExpression(operation.GetLeft(), formula, row, tableColumns);
                    if (leftValue == null) {
                        left = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance());
                    } else if (leftValue is string) {
                        left = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, ValueHelper2.ConvertToString<object>(leftValue, '\u01C7', 484));
                    } else if (leftValue is bool) {
                        left = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.BOOLEAN, ValueHelper2.ConvertToString<object>(leftValue, '\u0094', 183));
                    } else {
                        left = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, ValueHelper2.ConvertToString<object>(leftValue, '\u0297', 692));
                    }
                }
                object right = operation.GetRight();
                // Right operands are wrapped the same way, typed by their runtime value.
                if (right is EvdeFen.Sql.SqlColumn || right is EvdeFen.Sql.SqlOperationExpression) {
                    var rightValue = EvaluateExpression(operation.GetRight(), formula, row, tableColumns);
                    if (rightValue == null) {
                        right = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValue.GetNullValueInstance());
                    } else if (rightValue is string) {
                        right = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.STRING, ValueHelper2.ConvertToString<object>(rightValue, '\u0159', 378));
                    } else if (rightValue is bool) {
                        right = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.BOOLEAN, ValueHelper2.ConvertToString<object>(rightValue, '\u0159', 378));
                    } else {
                        right = new EvdeFen.Sql.SqlValueExpression(EvdeFen.Sql.SqlValueType.NUMBER, ValueHelper2.ConvertToString<object>(rightValue, '\u0159', 378));
                    }
                }
                try {
                    // The rebuilt operation is evaluated and unwrapped to a plain value: NULL
                    // becomes null, NUMBER goes through GetValueAsNumber with 0, BOOLEAN through
                    // GetValueAsBool with false, and any other type through GetValueAsString.
                    // Failures are rethrown as MIRORELException.
                    var value = new EvdeFen.Sql.SqlOperationExpression(operation.GetOperator(), (EvdeFen.Sql.SqlExpression)left, (EvdeFen.Sql.SqlExpression)right).Evaluate();
                    var valueType = value.GetValueType();
                    if (valueType == EvdeFen.Sql.SqlValueType.NULL) {
                        result = null;
                    } else if (valueType == EvdeFen.Sql.SqlValueType.NUMBER) {
                        result = value.GetValueAsNumber((object)0);
                    } else if (valueType == EvdeFen.Sql.SqlValueType.BOOLEAN) {
                        result = value.GetValueAsBool(false);
                    } else {
                        result = value.GetValueAsString((string)null);
                    }
                } catch (System.Exception ex) {
                    throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(ex));
                }
            } else if (expression is EvdeFen.Sql.SqlExpression && ((EvdeFen.Sql.SqlExpression)expression).IsEvaluatable()) {
                try {
                    var value = ((EvdeFen.Sql.SqlExpression)expression).Evaluate();
                    var valueType = value.GetValueType();
                    if (valueType == EvdeFen.Sql.SqlValueType.NULL) {
                        result = null;
                    } else if (valueType == EvdeFen.Sql.SqlValueType.NUMBER) {
                        result = value.GetValueAsNumber((object)0);
                    } else if (valueType == EvdeFen.Sql.SqlValueType.BOOLEAN) {
                        result = value.GetValueAsBool(false);
                    } else {
                        result = value.GetValueAsString((string)null);
                    }
                } catch (System.Exception ex) {
                    throw new MelmeTro.MIRORELException("", MimeCodecException.GetExceptionText(ex));
                }
            } else if (expression is EvdeFen.Sql.SqlCondition) {
                var condition = (EvdeFen.Sql.SqlCondition)expression;
                // Both sides are always evaluated, with no short-circuit. AND and OR give true
                // only when both sides are bool, so with left true and right null, OR yields
                // false. Any other logical operator yields false.
                var left = EvaluateExpression(condition.GetLeft(), formula, row, tableColumns);
                var right = EvaluateExpression(condition.GetRight(), formula, row, tableColumns);
                if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And) {
                    result = left is bool && right is bool && (bool)left && (bool)right;
                } else if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.Or) {
                    result = left is bool && right is bool && ((bool)left || (bool)right);
                } else {
                    result = false;
                }
            } else if (expression is EvdeFen.Sql.SqlCriteria) {
                var criteria = (EvdeFen.Sql.SqlCriteria)expression;
                var left = EvaluateExpression(criteria.GetLeft(), formula, row, tableColumns);
                var right = EvaluateExpression(criteria.GetRight(), formula, row, tableColumns);
                // A comparison that throws counts as false instead of failing the formula.
                try {
                    result = comparer.Compare(left, right, criteria.GetOperator());
                } catch (System.Exception) {
                    result = false;
                }
            } else if (expression is EvdeFen.Sql.SqlConditionNot) {
                var negation = (EvdeFen.Sql.SqlConditionNot)expression;
                var value = EvaluateExpression(negation.GetCondition(), formula, row, tableColumns);
                try {
                    // NOT yields true only when the inner value compares equal to false; a
                    // comparison that throws gives false.
                    result = comparer.Compare((object)false, value, EvdeFen.Sql.ComparisonType.EQUAL);
                } catch (System.Exception) {
                    result = false;
                }
            } else if (expression is EvdeFen.Sql.SqlExpressionList) {
                // A list becomes an object array of its evaluated elements, in the same order.
                var list = (EvdeFen.Sql.SqlExpressionList)expression;
                var items = list.GetExprList();
                var values = new object[items.Length];
                for (var i = 0; i < items.Length; ++i) {
                    values[i] = EvaluateExpression(items[i], formula, row, tableColumns);
                }
                result = values;
            } else {
                // Expression types not matched above evaluate to null.
                result = null;
            }
            return result;
        }

        private static object EvaluateFormula(SqlFormula formula, object row)
        {
            // A missing resolver or function gives null instead of an error.
            if (formula == null || formula.context.Resolver == null) {
                return null;
            }
            var args = new TypedList<object>();
            var function = formula.GetFunction();
            if (function == null) {
                return null;
            }
            // SqlFunction implementations receive the formula and the row as their first two
            // arguments, ahead of the parameter values; with two parameters, the array is formula,
            // row, p0, p1.
            if (function is SqlFunction) {
                args.Add(formula);
                args.Add(row);
            }
            var tableColumns = formula.GetMetadata2();
            var column = formula.GetColumn();
            // Functions evaluated on the server are not computed here; the value the formula
            // column already has in the row is returned.
            if (formula.GetFunction() != null && formula.GetFunction().IsEvaluatedOnServer()) {
                return EvaluateColumn(column, formula, row, tableColumns);
            } else {
                var count = column.GetParameters().Size();
                // Parameters are evaluated in order, each through EvaluateExpression against the
                // same row.
                for (var i = 0; i < count; ++i) {
                    var parameter = column.GetParameters().Get(i);
                    args.Add(EvaluateExpression(parameter, formula, row, tableColumns));
                }
                var values = args.ToArrayOf(typeof(object));
                return function.Evaluate(values);
            }
        }

        /// <summary>
        /// Maps a column name to its internal name only when DbOptions.UseInternalName is on and
        /// metadata is present. Otherwise, or when the internal name is not a non-empty string, the
        /// name is returned unchanged. Exceptions during the lookup are swallowed.
        /// </summary>
        private static string ResolveInternalName(string name, ColumnInfoCollection tableColumns)
        {
            object resolved = name;
            if (AppConfig.ConfigReader.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseInternalName) && tableColumns != null) {
                try {
                    if (tableColumns.HasColumn(null, name)) {
                        resolved = tableColumns.GetKeyName(name, "internalcolumnname");
                    }
                    if (!(resolved is string && ValueHelper.MeasureStringLength<string>((string)resolved, 173, 184) > 0)) {
                        resolved = name;
                    }
                } catch (System.Exception) {
                }
            }
            return resolved as string;
        }
    }
}
