/*
 * Builds a comma-separated list of the columns an UPDATE statement sets to null, whether written
 * as a literal NULL or passed as a parameter with no value.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
  internal class UpdateColumnListBuilder
  {
    public string BuildUpdateColumns(SqlStatement _statement)
    {
      TextBuilder _out = new TextBuilder(200);
      if (_statement is SqlUpdateStatement)
      {
        SqlUpdateStatement update = (SqlUpdateStatement) _statement;
        foreach (SqlColumn col in update.GetColumns())
        {
          bool _valueIsNull = false;
          if (col.IsValueNull())
            _valueIsNull = true;
          else if (col.IsValueParameter())
          {
            SqlValueExpression valueExpr = (SqlValueExpression) col.GetValueExpr();
            // A parameter column counts as null when it has no value expression or its bound
            // parameter value is null. Columns with any other value are left out.
            if (valueExpr == null || valueExpr.GetParameterValue() == null)
              _valueIsNull = true;
          }
          if (_valueIsNull)
          {
            // The comma goes only between names, so if columns a and c are null the result is
            // "a,c". A statement that is not an UPDATE gives an empty string.
            if (_out.GetLength() > 0)
              _out.Append(",");
            _out.Append(col.GetColumnName());
          }
        }
      }
      return _out.ToString();
    }
  }
}
