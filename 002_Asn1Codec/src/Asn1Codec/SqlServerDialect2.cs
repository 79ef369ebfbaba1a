/*
 * Describes SQL Server to the EvdeFen.Sql layer: type names, nvarchar sizing, bracket quoting,
 * sp_rename and a MERGE upsert. Parameter values are adjusted on the way in: DateTime values are
 * checked against a fixed range, and booleans become 1 or 0. BuildStatement runs SELECT statements
 * through normalization and the nested PredicateRewriter, which swaps charindex arguments, turns
 * search formulas into CONTAINS and rewrites boolean literals using this provider's MapDbType and
 * ConvertParameterValue. BuildPagedQuery then renders the SQL, emulating an offset with
 * ROW_NUMBER.
 */
using System;
using EvdeFen.Sql;

namespace Asn1Codec {
  sealed class SqlServerDialect2 : ConnectionProvider {
    public const string ProviderName = "System.Data.SqlClient";
    public SqlServerDialect2() {}
    public override Dialect GetDialect() { return DefaultDialect; }
    public override string GetConnectionPrefix() { return "date"; }
    public override string GetDefaultCollation() { return "datetime"; }
    public override string GetAutoIncrementClause() { return " INT IDENTITY(1,1) Primary Key "; }
    public override string GetSchemaName() { return "float"; }
    public override string GetCatalogName() { return "bigint"; }
    protected internal override int GetMaxDecimalPrecision() { return 38; }
    public override string GetCatalogPrefix() { return "int"; }
    public override string GetConnectionTypeName() { return "tinyint"; }

    public override string GetProviderClassName() { return "bit"; }
    public override string GetSchemaQuery() {  return "nvarchar(max)"; }
    /// <summary>
    /// Lengths above 4000 become nvarchar(max) unless keepLength is set. 5000 gives nvarchar(max),
    /// 4000 gives nvarchar(4000), and 5000 with keepLength gives nvarchar(5000).
    /// </summary>
    public override string FormatParameter(bool keepLength, int length) { return !keepLength && length > 4000 ? "nvarchar(max)" : "nvarchar("+length+")"; }
    public override string GetQuoteFormat() { return "[{0}]"; }
    public override string GetIdentifierQuote() { return "time"; }
    public override string GetProviderName() {     return ProviderName;      }
    public override bool SupportsBatching() { return false; }
    public override bool SupportsIdentity() { return true; }
    public override bool SupportsDescribe() { return false; }
    protected internal override ConnectionProvider Resolve() { return new SqlServerDialect2(); }
    private static Dialect DefaultDialect = new SqlServerDialect();
    /// <summary>
    /// These are the bounds used by ConvertParameterValue. The lower one is the earliest date SQL
    /// Server's datetime type accepts.
    /// </summary>
    public static DateTime MaxDateTime = new DateTime(9999, 12, 31, 23, 59, 59, 000);
    public static DateTime MinDateTime = new DateTime(1753, 1, 1, 0, 0, 0, 000);

    /// <summary>
    /// Boolean is reported as Int32 and every other type passes through. PredicateRewriter relies
    /// on this to choose which literals to convert.
    /// </summary>
    public override System.Data.DbType MapDbType(System.Data.DbType type) {
      return type == System.Data.DbType.Boolean ? System.Data.DbType.Int32 : type;
    }
    /// <summary>
    /// For the three date types, an out-of-range DateTime becomes null when IsEnabled is true and
    /// raises the error built by ErrorFactory2.Y otherwise. Values that are not DateTime pass
    /// unchanged. A bool under Boolean becomes 1 or 0, matching MapDbType's switch to Int32.
    /// </summary>
    public override object ConvertParameterValue(object value, System.Data.DbType type) {
      switch (type) {
        case System.Data.DbType.Date:
        case System.Data.DbType.DateTime:
        case System.Data.DbType.DateTimeOffset:
          if (value is DateTime) {
            DateTime date = (DateTime)value;
            if (EvdeFen.Functions.FROM_UNIXTIME.IsAfter(date, MaxDateTime, 43, 72) || HmacRipemd160.IsBefore(date, MinDateTime, 'Ǹ', 399)) {
              if (this.IsEnabled()) return null;
              throw ErrorFactory2.Y("SqlException", "Value [{0}] does not fall within the expected range,", new object[] { ValueHelper2.ConvertToString<object>(value, 'ͫ', 840) });
            }
          }
          break;
        case System.Data.DbType.Boolean:
          if (value is bool) value = (bool)value ? 1 : 0;
          break;
      }
      return value;
    }
    public override string BuildQualifiedName(string tableName, string newName) {
      return ValueHelper2.ConvertToString<object>(new TextBuilder().Append("sp_rename ")
      .Append(tableName).Append(",")
      .Append(newName), 'Ǩ', 459);
    }

    /// <summary>
    /// Only SELECT statements are normalized with PredictTrue and rewritten, and normalizing first
    /// means PredicateRewriter sees the normalized tree. Every statement then goes through
    /// BuildPagedQuery.
    /// </summary>
    public override string BuildStatement(SqlParser parser) {
      if (parser.GetStatement() != null && parser.GetStatement() is SqlSelectStatement) {
        NormalizationOptionBuilder options = new NormalizationOptionBuilder();
        options.Config(NormalizationOptions.PredictTrue, true);
        parser.Normalize(options.Build());
        new PredicateRewriter(this).Modify(parser);
      }
      return BuildPagedQuery(parser, GetRebuildOptions(), this.GetDialect());
    }

    /// <summary>
    /// Paging is rewritten only when both limit and offset are above zero. A limit alone, or any
    /// other statement, goes to builder.Build. ROW_NUMBER needs an ordering, so a paged query
    /// without ORDER BY raises error 403.
    /// </summary>
    internal static string BuildPagedQuery(SqlParser parser, RebuildOptions options, Dialect dialect) {
      SqlStatement statement = parser.GetSelect();
      SqlBuilder builder = SqlBuilder.CreateBuilder(dialect);
      builder.SetBuildOptions(options);
      if (statement is SqlQueryStatement && ((SqlQueryStatement)statement).GetLimit() > 0 && ((SqlQueryStatement)statement).GetOffset() > 0) {
        if (((SqlQueryStatement)statement).GetOrderBy().Size() <= 0) throw SqlErrors.CreateException(403);
        int offset = ((SqlQueryStatement)statement).GetOffset();
        int limit = ((SqlQueryStatement)statement).GetLimit();
        ((SqlQueryStatement)statement).SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, (((SqlQueryStatement)statement).GetLimit() + offset) + ""));
        ((SqlQueryStatement)statement).SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, limit + ""));
        string where = "";
        if (!StringUtil.aR(builder.BuildCriteria(((SqlQueryStatement)statement).GetCriteria()))) {
          where = " WHERE " + (object)(builder.BuildCriteria(((SqlQueryStatement)statement).GetCriteria()));
        }
        // Rows are numbered by the query's ORDER BY and then filtered. Offset 20 with limit 10
        // gives RowNum >= 21 AND RowNum < 31, which keeps rows 21 through 30.
        return "SELECT * FROM (SELECT ROW_NUMBER() OVER (" + (object)(BuildOrderBy((SqlQueryStatement)statement, options)) + ") AS RowNum, "+
        builder.BuildColumns(((SqlQueryStatement)statement).GetColumns()) + " FROM "+ ((SqlQueryStatement)statement).GetTable().GetFullName() +
        (object)(where) + ") AS RowConstrainedResult WHERE RowNum >= " + (offset + 1) +
        " AND RowNum < " + (limit + offset + 1)+ " ORDER BY RowNum";
      }
      return builder.Build(parser.GetStatement());
    }
    
    /// <summary>
    /// No separator goes before the first entry. Columns a ascending and b descending give ORDER BY
    /// a ASC ,b DESC , with each name passed through options.QuoteIdentifier.
    /// </summary>
    static string BuildOrderBy(SqlQueryStatement statement, RebuildOptions options) {
      string result = "ORDER BY ";
      for (int i = 0; i < statement.GetOrderBy().Size(); i++) {
        string separator = ",";
        SqlOrderSpec spec = statement.GetOrderBy().Get(i);
        string column = options.QuoteIdentifier(spec.GetResolvedColumnName());
        bool ascending = spec.GetOrder() == SortOrder.Asc;
        if (i == 0) separator = "";
        result = ParameterHandlerBase.ConcatStrings<string, string, string, string>(result, separator, column, ascending ? " ASC " : " DESC ", 'Ɨ', 446);
      }
      return result;
    }

    /// <summary>
    /// keys holds column positions. Key columns join source B to target A in the ON clause, linked
    /// by AND; other columns go into UPDATE SET; every column goes into INSERT and VALUES. For
    /// columns id,name with keys {0}, this gives ON (A.id=B.id) WHEN MATCHED THEN UPDATE SET
    /// A.name=B.name WHEN NOT MATCHED THEN INSERT (id,name) VALUES (B.id,B.name); with names
    /// quoted. When every column is a key, the WHEN MATCHED branch is left out because its SET list
    /// would be empty.
    /// </summary>
    public override string BuildIndexStatement(string target, string source, TypedList<string> columns, int[] keys) {
      TextBuilder condition = new TextBuilder();
      TextBuilder updates = new TextBuilder();
      TextBuilder names = new TextBuilder();
      TextBuilder values = new TextBuilder();
      for(int c = 0; c < columns.GetCount(); c++) {
        string column = columns.Get(c);
        if(names.Length >0) names.Append(",");
        names.Append(GetQuotedName(column));
        bool isKey = false;
        for(int k = 0; k < keys.Length; k++) {
          if (keys[k] == c) {
            isKey = true;
            if(condition.Length > 0) condition.Append(" AND ");
              condition.Append("A.").Append(GetQuotedName(column)).Append("=B.").Append(GetQuotedName(column));
          }
        }
        if(!isKey) {
          if(updates.Length > 0) updates.Append(",");
          updates.Append("A.").Append(GetQuotedName(column)).Append("=B.").Append(GetQuotedName(column));
        }
        if(values.Length >0) values.Append(",");
        values.Append("B.").Append(GetQuotedName(column));
      }
      return "MERGE " + target + " AS A USING " + source + " AS B ON (" + (object)condition + ")" + 
        (updates.Length >0?" WHEN MATCHED THEN UPDATE SET "+ValueHelper2.ConvertToString<object>(updates, '˗', 756):"")+
        " WHEN NOT MATCHED THEN INSERT (" + ValueHelper2.ConvertToString<object>(names, '&', 5)+") VALUES (" + values + ");";
    }

    public override string GetIdentityQuery() { return "10.0.0"; }
    /// <summary>
    /// Closing brackets are doubled, so a]b is passed on as a]]b before the [{0}] pattern is
    /// applied. Values for which StringUtil.aR holds, or that have no ], go in unchanged.
    /// </summary>
    public override string QuoteValue(string p) {
      if (StringUtil.aR(p) || p.IndexOf(']') == -1) {} else p = StringUtil.gh(p, "]", "]]");
      return ConnectionTester.@do.t<string, object>(this.GetQuoteFormat(), p, 76, '\u0006');
    }

    /// <summary>
    /// BuildStatement uses this tree modifier. It holds the provider so it can reuse MapDbType and
    /// ConvertParameterValue.
    /// </summary>
    internal sealed class PredicateRewriter : SqlModifier {
      readonly ConnectionProvider provider;

      public PredicateRewriter(ConnectionProvider provider) {
        this.provider = provider;
      }
      /// <summary>
      /// For charindex formulas the first two parameters trade places, and a new column with the
      /// same name and alias is returned. The formula must have at least two parameters.
      /// </summary>
      protected override SqlColumn Visit(SqlColumn column) {
        if (column is SqlFormulaColumn) {
          SqlFormulaColumn formula = (SqlFormulaColumn)column;
          if (StringUtil.rP(formula.GetColumnName(), "charindex")) {
            SqlCollection<SqlExpression> parameters = formula.GetParameters();
            SqlExpression expression1 = parameters.Get(0);
            SqlExpression expression2 = parameters.Get(1);
            parameters.Set(0, expression2);
            parameters.Set(1, expression1);
            return new SqlFormulaColumn(formula.GetColumnName(), formula.GetAlias(), parameters);
          }
        }
        return column;
      }

      /// <summary>
      /// Only criteria go to RewriteSearch. Its result replaces the node when it is a different
      /// object; otherwise the base class handles the node.
      /// </summary>
      protected override SqlConditionNode Visit(SqlConditionNode node) {
        SqlExpression result = null;
        if (node is SqlCriteria) {
          result = this.RewriteSearch((SqlCriteria)node);
        }
        if (result is SqlConditionNode && !object.ReferenceEquals(result, node)) {
          return (SqlConditionNode)result;
        }
        return base.Visit(node);
      }

      /// <summary>
      /// Applies to constant literals that are not parameters. When MapDbType turns the literal's
      /// type into ParameterBinder.Ug(11) and its data type code is 3, the value is read as bool
      /// and passed through ConvertParameterValue with its original type. It is then wrapped in a
      /// new literal that carries the mapped type.
      /// </summary>
      protected override SqlExpression Visit(SqlExpression expression) {
        if (expression is SqlValueExpression) {
          SqlValueExpression valueExpression = (SqlValueExpression)expression;
          if (valueExpression.IsEvaluatable() && !valueExpression.IsParameter()) {
            SqlValue evaluate = valueExpression.Evaluate();
            System.Data.DbType type = this.provider.MapDbType(ParameterBinder.Ug(evaluate.GetDataType()));
            if (type == ParameterBinder.Ug(11) && evaluate.GetDataType() == 3) {
              bool? flag = evaluate.GetValueAsBool(false);
              object converted = this.provider.ConvertParameterValue(flag, ParameterBinder.Ug(evaluate.GetDataType()));
              return new SqlValueExpression(new SqlValue((int)type, converted, null));
            }
          }
        }
        return base.Visit(expression);
      }
      /// <summary>
      /// A search formula becomes CONTAINS with grouped parameters, keeping its over clause and any
      /// alias. Any other formula gives null, which RewriteSearch takes as no replacement.
      /// </summary>
      SqlFormulaColumn ToContains(SqlFormulaColumn formula) {
        if (StringUtil.rP(formula.GetColumnName(), "search")) {
          if(formula.HasAlias()) return new SqlFormulaColumn("CONTAINS", formula.GetAlias(), GroupParameters(formula.GetParameters()), formula.GetOverClause());
          return new SqlFormulaColumn("CONTAINS", GroupParameters(formula.GetParameters()), formula.GetOverClause());
        }
        return null;
      }
      /// <summary>
      /// All but the last parameter are packed into one expression list, so a,b,c,d becomes
      /// (a,b,c),d. Null or at most two parameters are returned as they are, so search(col,'x')
      /// keeps its two arguments.
      /// </summary>
      SqlCollection<SqlExpression> GroupParameters(SqlCollection<SqlExpression> parameters) {
        if(parameters == null || parameters.Size() <= 2) return parameters;
        int size = parameters.Size();
        SqlExpression[] items = new SqlExpression[size-1];
        for(int i = 0; i < size-1; i++) items[i] = parameters.Get(i);
        SqlCollection<SqlExpression> result = new SqlCollection<SqlExpression>();
        result.Add(new SqlExpressionList(items));
        result.Add(parameters.Get(size-1));
        return result;
      }
      /// <summary>
      /// Each side that is a search formula becomes CONTAINS. If the other side is a boolean
      /// literal, the comparison gets custom operator PREDICT TRUE and is wrapped in NOT when that
      /// literal is false, so search(col,'x') = FALSE becomes NOT over CONTAINS(col,'x') with
      /// PREDICT TRUE. Sides that are not replaced keep their original expressions. When neither
      /// side is replaced, the input criteria object itself is returned.
      /// </summary>
      SqlConditionNode RewriteSearch(SqlCriteria criteria) {
        SqlCriteria expr = criteria;
        ISqlCloneable right = criteria.GetRight();
        ISqlCloneable left = criteria.GetLeft();
        bool rightReplaced = false;
        bool leftReplaced = false;
        bool negate = false;
        string customOp = expr.GetCustomOp();
        if(right is SqlExpression && ((SqlExpression)right) is SqlFormulaColumn) {
          right = ToContains((SqlFormulaColumn)((SqlExpression)right));
          rightReplaced = (((SqlExpression)right) != null);
          if(rightReplaced && left is SqlValueExpression) {
            object v = ((SqlExpression)left).Evaluate();
            if(((SqlValue)v).GetValueType() == SqlValueType.BOOLEAN) {
              customOp = "PREDICT TRUE";
              negate = !((SqlValue)v).GetValueAsBool(false);
            }
          }
        }
        if(((SqlExpression)left) is SqlFormulaColumn) {
          left = ToContains((SqlFormulaColumn)((SqlExpression)left));
          leftReplaced = (((SqlExpression)left) != null);
          if(leftReplaced && right is SqlValueExpression) {
            object v = ((SqlExpression)right).Evaluate();
            if(((SqlValue)v).GetValueType() == SqlValueType.BOOLEAN) {
              customOp = "PREDICT TRUE";
              negate = !((SqlValue)v).GetValueAsBool(false);
            }
          }
        }
        SqlCriteria crit = null;
        // When both sides became CONTAINS, neither is a literal, so customOp keeps the criteria's
        // own custom operator.
        if(rightReplaced && leftReplaced) {
          crit = new SqlCriteria(((SqlExpression)left), expr.GetOperator(), customOp, ((SqlExpression)right), expr.GetEscape());
        } else if(rightReplaced) {
          crit = new SqlCriteria(expr.GetLeft(), expr.GetOperator(), customOp, right as SqlExpression, expr.GetEscape());
        } else if(leftReplaced) {
          crit = new SqlCriteria(((SqlExpression)left), expr.GetOperator(), customOp, expr.GetRight(), expr.GetEscape());
        }
        return (negate && crit != null) ? new SqlConditionNot(crit as SqlConditionNode): (
          negate?
          new SqlConditionNot(criteria) : ((crit as SqlConditionNode) != null ? 
          crit as SqlConditionNode : criteria));
      }
    }
  }
}
