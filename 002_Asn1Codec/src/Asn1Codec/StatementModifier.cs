/*
 * Rewrites the literal values in a parsed SQL statement so that numeric text written in invariant
 * culture reaches the connection in the connection's own culture. The two Visit overrides pick out
 * literals that sit beside a column, either a column's value in the COLUMNS clause or one side of
 * a criteria, and pass them to NormalizeValue. NormalizeValue uses column metadata from the
 * connection to decide whether the text is a double or a decimal, and ConvertNumberString reparses
 * and reformats it. Nodes are only rebuilt when something changed, so untouched parts of the tree
 * keep their original instances.
 */
using System;
using System.Globalization;

using EvdeFen.Sql;

namespace Asn1Codec
{
  public class StatementModifier : SqlModifier
  {
    private const string DefaultDateFormat = "yyyy-MM-dd HH:mm:ss";
    /// <summary>
    /// Supplies both the target culture and the column metadata used by NormalizeValue.
    /// </summary>
    ApiServerConnectionBase connection;

    #region Methods - Public

    public StatementModifier(ApiServerConnectionBase c) : base()
    {
      connection = c;
    }
    #endregion

    #region Methods - Protected

    protected override SqlColumn Visit(SqlColumn c)
    {
      // Only column values in the COLUMNS clause are rewritten here; other clauses fall through to
      // the base visitor.
      if(_clause == SqlModifier.CLAUSE_TYPE.COLUMNS && c is SqlGeneralColumn)
      {
        SqlGeneralColumn column = (SqlGeneralColumn) c;
        if(column.GetValueExpr() != null)
        {
          return (SqlColumn) this.NormalizeValue(column, null);
        }
      }
      return base.Visit(c);
    }

    protected override SqlConditionNode Visit(SqlConditionNode c)
    {
      if(c is SqlCriteria)
      {
        SqlCriteria criteria = (SqlCriteria) c;
        SqlExpression left = criteria.GetLeft();
        SqlExpression right = criteria.GetRight();
        // When the left side is a literal, it is rebuilt with a value type chosen from its runtime
        // value, so a numeric or NUMBER-typed value is tagged NUMBER, a bool is tagged BOOLEAN,
        // and anything else is tagged STRING.
        if(IntParser.B(left))
        {
          SqlValueExpression valueExpr = left as SqlValueExpression;
          if(valueExpr != null)
          {
            SqlValue value = valueExpr.Evaluate();
            object original = value.GetOriginalValue();
            if(original == null)
            {
              left = new SqlValueExpression(SqlValue.GetNullValueInstance());
            }
            else if(SqlFunctions.SchemaHelper.IsNumeric(original) || value.GetValueType() == SqlValueType.NUMBER)
            {
              left = new SqlValueExpression(SqlValueType.NUMBER, value.GetValueAsString((string) null));
            }
            else if(original is bool)
            {
              left = new SqlValueExpression(SqlValueType.BOOLEAN, value.GetValueAsString((string) null));
            }
            else
            {
              left = new SqlValueExpression(SqlValueType.STRING, value.GetValueAsString((string) null));
            }
          }
        }
        // Whichever side holds the column supplies the metadata used to convert the literal on the
        // other side.
        if(left is SqlGeneralColumn && right is SqlValueExpression)
        {
          right = this.NormalizeValue((SqlGeneralColumn) left, (SqlValueExpression) right);
        }
        else if(left is SqlValueExpression && right is SqlGeneralColumn)
        {
          left = this.NormalizeValue((SqlGeneralColumn) right, (SqlValueExpression) left);
        }
        // The comparison is by reference, so a new criteria is built only when one side was
        // replaced, and the original node is returned otherwise.
        if(!ReferenceEquals(left, criteria.GetLeft()) || !ReferenceEquals(right, criteria.GetRight()))
        {
          return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right);
        }
      }
      return c;
    }

    SqlExpression NormalizeValue(SqlGeneralColumn c, SqlValueExpression h)
    {
      // With no literal given, the column's own value is used, and the result is then the rebuilt
      // column rather than the bare expression.
      bool isCondition = true;
      if(h == null)
      {
        h = c.GetValueExpr() as SqlValueExpression;
        isCondition = false;
      }
      // Parameters and NULL values are never converted.
      if(h != null && !h.IsParameter())
      {
        SqlValue value = h.Evaluate();
        if(value != null && value.GetValueType() != SqlValueType.NULL)
        {
          object original = value.GetOriginalValue();
          CultureInfo targetCulture = connection.GetSettings().GetCulture();
          CultureInfo parseCulture = CultureInfo.InvariantCulture;
          // Conversion happens only for string text typed NUMBER, and only when the connection
          // culture differs from the invariant culture the text is assumed to be written in.
          if(original is string && IsNumeric(value.GetValueType()) && !this.CulturesEqual(targetCulture, parseCulture))
          {
            SqlTable table = _statement.GetResolvedTable(c.GetTable() == null ? null : c.GetTable().GetAlias());
            object columns = connection.CollectStatementColumns(_statement).Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(table.GetName(), 265, 318));
            string converted = this.ConvertNumberString(columns as ColumnInfoCollection, c.GetColumnName(), (string) original, parseCulture, targetCulture);
            // ConvertNumberString hands back the same instance when it leaves the text alone, so a
            // reference check is enough to detect a change.
            if((object) converted != original)
            {
              h = new SqlValueExpression((string) null, new SqlValue(value.GetValueType(), converted, targetCulture));
              if(isCondition)
              {
                return h;
              }
              // The rebuilt column keeps its alias when it has one.
              if(c.HasAlias())
              {
                return new SqlGeneralColumn(c.GetTable(), c.GetColumnName(), c.GetAlias(), h);
              }
              return new SqlGeneralColumn(c.GetTable(), c.GetColumnName(), h);
            }
          }
        }
      }
      if(isCondition)
      {
        return h;
      }
      return c;
    }

    /// <summary>
    /// Two null cultures count as equal, and a null culture never equals a non-null one.
    /// </summary>
    bool CulturesEqual(CultureInfo c, CultureInfo h)
    {
      if(c == null)
      {
        return h == null;
      }
      return c.Equals(h);
    }

    string ConvertNumberString(ColumnInfoCollection c, string h, string j, CultureInfo k, CultureInfo n)
    {
      // Null or empty text, missing metadata, or a collection whose B() is zero or less returns
      // the input unchanged.
      if(j == null || j.CompareTo("") <= 0 || c == null || c.B() <= 0)
      {
        return j;
      }
      string result = j;
      // The starting value 16 matches neither numeric branch, so an unknown column leaves the text
      // alone, and a failed type lookup returns it unchanged.
      int dataType = 16;
      if(c.Q(h))
      {
        try
        {
          dataType = c.DataTypeByName(h);
        }
        catch(Exception)
        {
          return result;
        }
      }
      // Code 8 is converted as a double and code 7 as a decimal; a parse failure is swallowed and
      // the original text is kept.
      if(dataType == 8)
      {
        try
        {
          object format = execmodel.BaseOperator.GetNumberFormat<CultureInfo>(k, 520, 'ȸ');
          double number = Convert.ToDouble(j, (IFormatProvider) format);
          result = DoubleToString(number, n);
        }
        catch(Exception)
        {
        }
      }
      else if(dataType == 7)
      {
        try
        {
          object format = execmodel.BaseOperator.GetNumberFormat<CultureInfo>(k, 62, '\u000E');
          decimal number = Convert.ToDecimal(result, (IFormatProvider) format);
          result = DecimalToString(number, n);
        }
        catch(Exception)
        {
        }
      }
      return result;
    }

    private static bool IsNumeric(SqlValueType c)
    {
      return c == SqlValueType.NUMBER;
    }

    /// <summary>
    /// Uses the general numeric format of the given culture, for example 1234.5 with de-DE gives
    /// "1234,5".
    /// </summary>
    public static string DoubleToString(double c, CultureInfo h)
    {
      return c.ToString(null, (IFormatProvider) h);
    }

    public static string DecimalToString(decimal c, CultureInfo h)
    {
      return c.ToString(null, (IFormatProvider) h);
    }

    /// <summary>
    /// Uses the first configured preferred date format, or the default format when none is
    /// configured.
    /// </summary>
    public static string DateToString(DateTime c, CultureInfo h)
    {
      Array j = AppConfig.ConfigReader.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.PreferredDateFormats);
      string[] formats = j as string[];
      string format = formats != null && formats.Length > 0 ? formats[0] : DefaultDateFormat;
      return c.ToString(format, (IFormatProvider) h);
    }

    #endregion

    /// <summary>
    /// Holds a single transaction reference.
    /// </summary>
    internal sealed class TransactionHolder { internal System.Data.IDbTransaction Transaction; internal TransactionHolder() {} }
  }
}
