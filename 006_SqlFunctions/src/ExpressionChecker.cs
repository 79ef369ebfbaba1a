using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// The SQL reading helpers of the query engine (the part 002's Asn1Codec.IntParser plays for
  /// its copy): qualified names, token lists, reference expressions, literals, and which selects
  /// give rows that are not rows of their table.
  /// </summary>
  internal static class ExpressionChecker {
    /// <summary>
    /// A dotted name read by the dialect's rules, its parts in order.
    /// </summary>
    public static string[] t(SqlTokenizer tokenizer, Dialect dialect) {
      return Asn1Codec.IntParser.ParseQualifiedName(tokenizer, dialect);
    }

    /// <summary>
    /// A dotted name as catalog, schema and name: the parts are right-aligned, so "db.proc" gives
    /// { null, "db", "proc" }.
    /// </summary>
    public static string[] ParseQualifiedName(SqlTokenizer tokenizer) {
      string[] parts = Asn1Codec.IntParser.ParseQualifiedName(tokenizer, SqlParser.StandardDialect.Instance);
      string[] id = new string[3];
      for (int i = 0; i < parts.Length && i < 3; i++) {
        id[2 - i] = parts[parts.Length - 1 - i];
      }
      return id;
    }

    /// <summary>
    /// The values of the tokens left to read.
    /// </summary>
    public static string[] Tokenize(SqlTokenizer tokenizer) {
      List<string> values = new List<string>();
      SqlToken token;
      while ((token = tokenizer.NextToken()) != null) {
        values.Add(token.Value);
      }
      return values.ToArray();
    }

    /// <summary>
    /// A reference expression: a parenthesized list of items, or one item (an item is Name =
    /// Table.Column or a column).
    /// </summary>
    public static SqlExpression q(SqlTokenizer tokenizer, SqlStatement statement) {
      return SqlParser.ReadExpressionList(tokenizer, statement == null ? null : statement.GetDialectProcessor());
    }

    /// <summary>
    /// A literal value (not a parameter).
    /// </summary>
    public static bool IsLiteral(SqlExpression expression) {
      return expression is SqlValueExpression && !((SqlValueExpression)expression).IsParameter();
    }

    /// <summary>
    /// True where the select's rows are not rows of its table: it joins tables, groups or is
    /// DISTINCT (such results are not stored in the table's cache).
    /// </summary>
    public static bool V(SqlSelectStatement select) {
      return select.IsJoinQuery() || select.GetTables().Size() > 1 || select.GetGroupBy().Size() > 0 || select.IsDistinct();
    }
  }
}
