using System;
using System.Collections.Generic;
using System.Globalization;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Binds one function column to its function, the cache connection and the table's column
  /// details, and evaluates it against a result row or item (the part 002's Asn1Codec.SqlFormula
  /// plays for its connection).
  /// </summary>
  internal sealed class FormulaBuilder : IFormula {
    private static Asn1Codec.ComparisonEvaluator comparer = new Asn1Codec.ComparisonEvaluator();

    private CacheDataConnection connection;
    private SqlStatement statement;
    private SqlFormulaColumn column;
    private IFunctionResolver resolver;
    private IFunction function;
    private string tableName;
    private ColumnInfoCollection columns;
    private string functionSource;
    // Ordinal of each column in the row metadata, searched once per formula (-1: not found).
    private Dictionary<SqlColumn, int> ordinals = new Dictionary<SqlColumn, int>();

    private FormulaBuilder() {
    }

    /// <summary>
    /// The function is validated before it is returned. A null statement resolves the function
    /// against the table name "Dummy".
    /// </summary>
    public static FormulaBuilder Create(CacheDataConnection connection, SqlStatement statement, SqlFormulaColumn column, string tableName, ColumnInfoCollection tableColumns, string functionSource) {
      FormulaBuilder formula = new FormulaBuilder();
      formula.connection = connection;
      formula.statement = statement;
      formula.column = column;
      formula.resolver = connection.GetFunctionResolver();
      formula.functionSource = functionSource;
      formula.function = formula.resolver.ResolveFunction(column.GetColumnName());
      formula.tableName = tableName;
      formula.Validate();
      formula.columns = tableColumns;
      return formula;
    }

    /// <summary>
    /// A maximum of -1 means no upper limit.
    /// </summary>
    private void Validate() {
      if (function == null) {
        throw new NamedException("sql:function", "Unknown function: " + column.GetColumnName());
      }
      if (function.GetMaxArgs() != -1 && column.GetParameters().Size() > function.GetMaxArgs()) {
        throw new NamedException("sql:function", "Function '" + column.GetColumnName() + "' accepts at most " + function.GetMaxArgs() + " arguments.");
      }
      if (column.GetParameters().Size() < function.GetMinArgs()) {
        throw new NamedException("sql:function", "Function '" + column.GetColumnName() + "' accepts at least " + function.GetMinArgs() + " arguments.");
      }
    }

    /// <summary>
    /// The cache connection the formula runs on.
    /// </summary>
    public CacheDataConnection l() {
      return connection;
    }

    public SqlStatement GetStatement() {
      return statement;
    }

    public SqlFormulaColumn GetColumn() {
      return column;
    }

    public IFunction GetFunction() {
      return function;
    }

    public object Evaluate(object row) {
      return EvaluateFormula(this, row);
    }

    /// <summary>
    /// Functions the data source evaluates take the column's value from the row; SQL functions of
    /// this engine get the formula and the row as their first two arguments, then the evaluated
    /// parameters.
    /// </summary>
    private static object EvaluateFormula(FormulaBuilder formula, object row) {
      if (formula.resolver == null || formula.function == null) {
        return null;
      }
      if (formula.function.IsEvaluatedOnServer()) {
        return formula.EvaluateColumn(formula.column, row);
      }
      List<object> args = new List<object>();
      if (formula.function is SqlFunctionBase) {
        args.Add(formula);
        args.Add(row);
      }
      SqlCollection<SqlExpression> parameters = formula.column.GetParameters();
      for (int i = 0; i < parameters.Size(); i++) {
        args.Add(formula.EvaluateExpression(parameters.Get(i), row));
      }
      return formula.function.Evaluate(args.ToArray());
    }

    /// <summary>
    /// A null row means no data to read, so a column-dependent formula cannot be folded to a
    /// constant.
    /// </summary>
    private object EvaluateColumn(SqlColumn target, object row) {
      if (row == null) {
        throw new NamedException("Formula", "This function is result dependent and cannot be evaluated statically.");
      }
      if (statement != null) {
        SqlColumn resolved = statement.GetResolvedColumn(target.GetTableName(), target.GetColumnName());
        if (resolved != null && (row is Binding || FindOrdinal(row, resolved) > -1)) {
          target = resolved;
        }
      }
      if (row is Binding) {
        Binding item = (Binding)row;
        string name = target.GetAlias();
        if (!Utilities.IsNullOrEmpty(target.GetTableName())) {
          name = target.GetTableName() + (item.IsArray() ? "." : "_") + name;
        }
        return item.GetString(name);
      }
      if (row is IResultSet) {
        int ordinal = FindOrdinal(row, target);
        return ordinal > -1 ? ((IResultSet)row).GetValue(ordinal) : null;
      }
      return null;
    }

    /// <summary>
    /// In joins the table alias tells same-named columns apart.
    /// </summary>
    private int FindOrdinal(object row, SqlColumn target) {
      if (!(row is IResultSet)) {
        return -1;
      }
      int ordinal;
      if (!ordinals.TryGetValue(target, out ordinal)) {
        ColumnInfoCollection metadata = new ColumnInfoCollection(((IResultSet)row).GetMetadata());
        string tableAlias = null;
        if (statement != null && statement.IsJoinQuery() && target.GetTable() != null) {
          tableAlias = target.GetTable().GetAlias();
        }
        string alias = MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false) ? target.GetAlias() : null;
        ordinal = metadata.SearchColumnIndex(tableAlias, target.GetColumnName(), alias);
        ordinals[target] = ordinal;
      }
      return ordinal;
    }

    private object EvaluateExpression(SqlExpression expression, object row) {
      if (expression is SqlFormulaColumn) {
        // A nested function is built and validated on each evaluation.
        return EvaluateFormula(Create(connection, statement, (SqlFormulaColumn)expression, tableName, columns, functionSource), row);
      }
      if (expression is SqlColumn) {
        return EvaluateColumn((SqlColumn)expression, row);
      }
      if (expression is SqlOperationExpression) {
        SqlOperationExpression operation = (SqlOperationExpression)expression;
        SqlExpression left = Literal(operation.GetLeft(), row, false);
        SqlExpression right = Literal(operation.GetRight(), row, true);
        return ValueOf(new SqlOperationExpression(operation.GetOperator(), left, right).Evaluate());
      }
      if (expression is SqlCondition) {
        SqlCondition condition = (SqlCondition)expression;
        object left = EvaluateExpression(condition.GetLeft(), row);
        object right = EvaluateExpression(condition.GetRight(), row);
        if (condition.GetLogicOp() == SqlLogicalOperator.And) {
          return left is bool && right is bool && (bool)left && (bool)right;
        }
        if (condition.GetLogicOp() == SqlLogicalOperator.Or) {
          return left is bool && right is bool && ((bool)left || (bool)right);
        }
        return false;
      }
      if (expression is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)expression;
        try {
          return comparer.Compare(EvaluateExpression(criteria.GetLeft(), row), EvaluateExpression(criteria.GetRight(), row), criteria.GetOperator());
        } catch (Exception) {
          return false;
        }
      }
      if (expression is SqlConditionNot) {
        try {
          return comparer.Compare(false, EvaluateExpression(((SqlConditionNot)expression).GetCondition(), row), ComparisonType.EQUAL);
        } catch (Exception) {
          return false;
        }
      }
      if (expression is SqlExpressionList) {
        SqlExpression[] items = ((SqlExpressionList)expression).GetExprList();
        object[] values = new object[items.Length];
        for (int i = 0; i < items.Length; i++) {
          values[i] = EvaluateExpression(items[i], row);
        }
        return values;
      }
      if (expression != null && expression.IsEvaluatable()) {
        return ValueOf(expression.Evaluate());
      }
      return null;
    }

    /// <summary>
    /// A column or operation operand is evaluated and rewrapped as a literal, since an operation
    /// evaluates literals only: the left one typed by its value, the right one as a string.
    /// </summary>
    private SqlExpression Literal(SqlExpression operand, object row, bool asString) {
      if (!(operand is SqlColumn) && !(operand is SqlOperationExpression)) {
        return operand;
      }
      object value = EvaluateExpression(operand, row);
      if (value == null) {
        return new SqlValueExpression(SqlValue.GetNullValueInstance());
      }
      string text = Convert.ToString(value, CultureInfo.InvariantCulture);
      if (asString || value is string) {
        return new SqlValueExpression(SqlValueType.STRING, text);
      }
      if (value is bool) {
        return new SqlValueExpression(SqlValueType.BOOLEAN, text);
      }
      return new SqlValueExpression(SqlValueType.NUMBER, text);
    }

    private static object ValueOf(SqlValue value) {
      switch (value.GetValueType()) {
        case SqlValueType.NULL:
          return null;
        case SqlValueType.NUMBER:
          return value.GetValueAsNumber((object)0);
        case SqlValueType.BOOLEAN:
          return value.GetValueAsBool(false);
        default:
          return value.GetValueAsString((string)null);
      }
    }
  }
}
