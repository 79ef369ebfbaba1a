using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using EvdeFen.Functions;
using EvdeFen.Sql;

namespace Asn1Codec
{
  internal sealed class CaseFunction : DbFunction
  {
    public const string FunctionName = "CASE"; // name

    public CaseFunction()
      : base(FunctionName, -99, 1, 255)
      { }



    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public override Object Evaluate(Object[] args)
    {

      // Arguments are laid out as args[0] (the CASE operand, or null for a searched CASE), then
      // WHEN/THEN pairs starting at index 1, then an optional ELSE value.
      if (args.Length > 0)
      {
        // Parity decides only whether an ELSE value is present; the operand-versus-searched split
        // is made by args[0] being null.
        bool isSearchedCase = ((args.Length % 2) == 0);
        // Even argument count means a trailing ELSE value follows the WHEN/THEN pairs, so the last
        // pair ends two before the end. Example: 5 args (operand, w1, t1, w2, t2) give boundary 4;
        // 6 args give boundary 4 and args[5] is the ELSE.
        int boundryIndex = isSearchedCase ? (args.Length - 2) : (args.Length - 1);
        if (args[0] == null)
        {
          // searched case
          for (int i = 1; i <= boundryIndex; i = (i + 2))
          {
            // A condition counts only when it is a boxed bool true; null or non-bool conditions
            // are skipped rather than raising an error.
            if ((args[i] is bool) && ((bool)args[i]))
              return args[i + 1];
          }
        }
        else
        {
          Object expected = args[0];
          for (int i = 1; i <= boundryIndex; i = (i + 2))
          {
            if (comparisonEvaluator.Compare(expected, args[i], EvdeFen.Sql.ComparisonType.EQUAL))
              return args[i + 1];
          }
        }

        // With no ELSE and no matching branch the result is null, as in SQL.
        return isSearchedCase ? args[args.Length - 1] : null;
      }

      // An empty argument list yields null.
      return null;
    }


    /// <summary>
    /// Returns a boolean to indicate if this function should be processed on the server.
    /// </summary>
    /// <returns>
    /// A boolean indicating if this function should be processed on the server.
    /// </returns>
    public override bool IsEvaluatedOnServer()
    {
      return false;
    }

    private static ComparisonEvaluator comparisonEvaluator = new ComparisonEvaluator();

    /// <summary>
    /// Predicts the return data type of this function.
    /// </summary>
    /// <param name="formulaColumn">The formula column that contains this function.</param>
    /// <param name="tableColumns">The columns of the tables in the query, by table alias.</param>
    /// <param name="defaultColumns">The columns used when no table alias is given.</param>
    /// <returns>The predicted data type.</returns>
    public static int ResolveColumnType(EvdeFen.Sql.SqlFormulaColumn formulaColumn, TypedHashtable<string, ColumnInfoCollection> tableColumns, ColumnInfoCollection defaultColumns)
    {
      // Metadata that is already present wins over any prediction from the branches.
      object info = formulaColumn.GetMetadata();
      if (info != null && ((SqlColumnMeta)info).GetInfo() != null)
        return ((SqlColumnMeta)info).GetInfo().GetDataType();

      if (StringUtil.ru(FunctionName, formulaColumn.GetColumnName()))
      {
        SqlCollection<SqlExpression> parameters = formulaColumn.GetParameters();

        // searched case
        bool search = ((parameters.Size() % 2) == 0);
        // Same boundary rule as Evaluate: an even parameter count reserves the last parameter for
        // ELSE.
        int boundryIndex = search ? (parameters.Size() - 2) : (parameters.Size() - 1);

        // -99 marks a type that is not known yet; WiderType treats it as "take the other type".
        int type = -99;
        // The loop visits the THEN parameter of each pair (i + 1), then finally the ELSE
        // parameter. Only literal values are widened together; a column, operation or nested
        // formula branch overwrites the type gathered so far, so the result depends on branch
        // order.
        for (int i = 1; i <= boundryIndex; )
        {
          ISqlCloneable expr = (ISqlCloneable)parameters.Get(i + 1);
          if (expr is SqlValueExpression)
          {
            SqlValue value = ((SqlValueExpression)expr).Evaluate();
            type = CaseFunction.WiderType(type, value.GetDataType());
          }
          else if (expr is SqlGeneralColumn)
          {
            SqlGeneralColumn col = (SqlGeneralColumn)expr;
            string tableName = col.GetTable() != null ? col.GetTable().GetAlias() : null;
            ColumnInfoCollection columns = StringUtil.aR(tableName) ? defaultColumns : 
              tableColumns.Get2(MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 621, 602));

            if (columns != null)
            {
              type = columns.DataTypeByName(col.GetColumnName());
            }
            else
            {
              // A column whose table alias cannot be resolved is typed as a string.
              type = (int)DbType.String;
            }
          }
          else if (expr is SqlOperationExpression)
          {
            // Concatenation gives a string; any other operator is assumed to give a number and
            // typed as Double.
            type = (((SqlOperationExpression)expr).GetOperator() == SqlOperationType.CONCAT) ?
              ((int)DbType.String) : ((int)DbType.Double);
          }
          else if (expr is SqlFormulaColumn)
          {
            type = ResolveColumnType((SqlFormulaColumn)expr, tableColumns, defaultColumns);
          }
          else
          {
            type = (int)DbType.String;
          }
          // update the top for next iteration
          if (search && ((i + 2) > boundryIndex))
            i++;
          else
            i += 2;
        }
        // A CASE with no THEN branches returns -99.
        return type;
      }

      // A formula column that is not named CASE is typed as a string.
      return (int)DbType.String;
    }

    /// <summary>
    /// Combines two type codes into one that can hold both: integers widen to Int32 or Int64, and
    /// any mix with a floating-point or decimal type gives Double. Example: Int16 + Int64 -&gt;
    /// Int64; Int32 + Decimal -&gt; Double.
    /// </summary>
    private static int WiderType(int t1, int t2)
    {
      // find the more broad type
      if (t1 == -99)
        return t2;

      // Identical types are returned unchanged, including non-numeric ones such as String or
      // Boolean.
      if (t1 == t2)
        return t2;
      if (t1 == (int)DbType.Int64)
      {
        switch (t2)
        {
          case (int)DbType.Byte:
          case (int)DbType.Int16:
          case (int)DbType.Int32:
          case (int)DbType.Int64:
            {
              return (int)DbType.Int64;
            }
          case (int)DbType.Decimal:
          case (int)DbType.Double:
          case (int)DbType.Single:
            {
              return (int)DbType.Double;
            }
        }
      }
      else if (t1 == (int)DbType.Int32 || t1 == (int)DbType.Int16 || t1 == (int)DbType.Byte)
      {
        switch (t2)
        {
          case (int)DbType.Int64:
            {
              return (int)DbType.Int64;
            }
          case (int)DbType.Byte:
          case (int)DbType.Int16:
          case (int)DbType.Int32:
            {
              // Narrow integer types are always promoted to at least Int32, so Byte + Int16 gives
              // Int32.
              return (int)DbType.Int32;
            }
          case (int)DbType.Decimal:
          case (int)DbType.Double:
          case (int)DbType.Single:
            {
              return (int)DbType.Double;
            }
        }
      }
      else if (t1 == (int)DbType.Double || t1 == (int)DbType.Single || t1 == (int)DbType.Decimal)
      {
        switch (t2)
        {
          case (int)DbType.Byte:
          case (int)DbType.Decimal:
          case (int)DbType.Double:
          case (int)DbType.Int16:
          case (int)DbType.Int32:
          case (int)DbType.Int64:
          case (int)DbType.Single:
            {
              return (int)DbType.Double;
            }
        }
      }
      // Any pairing not handled above, such as a number with a string or date, falls back to
      // String. A -99 given as t2 also ends here.
      return (int)DbType.String;
    }
  }

  internal sealed partial class CastFunction : DbFunction
  {
    public const string FunctionName = "CAST"; // name

    /// <summary>
    /// At least two arguments are required: the value and the target type name; precision and scale
    /// may follow.
    /// </summary>
    public CastFunction() :
      base(FunctionName, -99, 2, 255)
      { }

    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public override Object Evaluate(Object[] args)
    {
      // No conversion is done here; the value passes through unchanged and only the predicted type
      // changes.
      return ((args != null) && (args.Length > 0)) ? args[0] : 
        null;
    }

    /// <summary>
    /// Returns a boolean to indicate if this function should be processed on the server.
    /// </summary>
    /// <returns>
    /// A boolean indicating if this function should be processed on the server.
    /// </returns>
    public override bool IsEvaluatedOnServer()
    {
      return false;
    }

    /// <summary>
    /// Predicts the return data type of this function based on the arguments of myself.
    /// </summary>
    /// <param name="args">The function arguments</param>
    /// <returns>The predicted data type.</returns>
    public static int GetDataTypeCode(object[] args)
    {
      // args[1] holds the SQL type name; it is cast to string without a check, so a non-string
      // value throws.
      string typeName = MelmeTro.includes.infoModal_rst.GetPathPart<string>((string)args[1], 483, 468);
      string name;
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "varchar", 371, 270) ||
        MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "string", 825, 836) ||
        MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "nvarchar", 556, 593) ||
        MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "nchar", 496, 397))
      {
        name = "string";
      }
      else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(typeName, "short", 619, 579))
      {
        name = "short";
      }
      else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(typeName, "int", 390, 430))
      {
        name = "int";
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "long", 883, 782) ||
        MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "bigint", 710, 699))
      {
        name = "long";
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "float", 941, 976))
      {
        name = "float";
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "double", 139, 246) ||
        MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "real", 941, 976))
      {
        name = "double";
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "decimal", 353, 284))
      {
        name = "decimal";
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "bool", 1, 124) ||
        MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "boolean", 435, 462))
      {
        name = "boolean";
      }
      else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(typeName, "datetime", 116, 92) ||
        MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, "timestamp", 525, 624))
      {
        name = "datetime";
      }
      else if (typeName.StartsWith("date"))
      {
        name = "date";
      }
      else if (typeName.Equals("time"))
      {
        name = "time";
      }
      else
      {
        // An unrecognised type name stops the query with an error rather than falling back to
        // string.
        throw ErrorFactory2.Y("sql:function", "Unknown datatype: {0}.", new object[] { typeName });
      }

      return SqlMetadataHelper.ResolveTypeCode(name);
    }

    /// <summary>
    /// Gets the precision.
    /// </summary>
    /// <param name="args">The datat type parameters</param>
    /// <returns>The parameter.</returns>
    public static int ExtractPrecision(Object[] args)
    {
      try
      {
        if (args.Length >= 3)
        {
          // Precision is the optional third argument; -1 means it is absent or cannot be read as
          // an integer.
          return Converter.GetValueAsInt(args[2], -1);
        }
        return -1;
      }
      catch (Exception e)
      {
        throw new Exception(MimeCodecException.GetExceptionText(e));
      }
    }

    /// <summary>
    /// Gets the scale.
    /// </summary>
    /// <param name="args">The datat type parameters</param>
    /// <returns>The parameter.</returns>
    public static int ExtractScale(Object[] args)
    {
      try
      {
        if (args.Length >= 4)
        {
          // Scale is the optional fourth argument, with the same -1 rule.
          return (Converter.GetValueAsInt(args[3], -1));
        }
        return -1;
      }
      catch (Exception e)
      {
        throw new Exception(MimeCodecException.GetExceptionText(e));
      }
    }
  }


  /// <summary>
  /// Base class for single-argument aggregates; the minimum and maximum argument counts are both 1.
  /// </summary>
  internal abstract partial class AggregateFunction : DbFunction
  {
    public AggregateFunction(string name, int dataType)
      : base(name, dataType, 1, 1)
      { }

    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public abstract override Object Evaluate(Object[] args);




    ///	<summary>
    ///	Returns whether or not this aggregate function has a predictable return data type.  This should
    ///	return false for functions like COUNT.  An unpredictable return data type may be bad for performance,
    ///	consuming a lot of server resources to allocate buffers for what could be a large range of potential
    ///	return types.
    ///	</summary>
    ///	<returns>Whether or not this function has a predictable return data type.</returns>
    public override bool IsPredictableReturnDataType()
    {
      return true;
    }

    /// <summary>
    /// Predicts the return data type of this function based on the arguments of myself.  For example,
    /// the functions AVG, SUM and COUNT may have unpredictable return types that could change between
    /// rows if they are based on unknown data types (meta is not available or null), and such functions
    /// return false from isPredictableReturnDataType().
    /// </summary>
    /// <param name="formulaColumn">The parent formula column which contains this function.</param>
    /// <param name="argument">The function argument</param>
    /// <returns>The predicted data type.</returns>
    public virtual int GetColumnDataType(EvdeFen.Sql.SqlFormulaColumn formulaColumn, EvdeFen.Sql.SqlExpression argument)
    {
      // Known metadata takes precedence unless its type is still the unknown marker -99.
      object info = formulaColumn.GetMetadata();
      if (info != null && ((SqlColumnMeta)info).GetInfo() != null)
      {
        int type = (int)((SqlColumnMeta)info).GetInfo().GetDataType();
        if (type != -99)
          return type;
      }

      // For a literal argument the literal's own type is used, so SUM(5) is typed as the literal's
      // type.
      if (argument is SqlValueExpression)
      {
        ISqlCloneable param = ((SqlValueExpression)argument).Evaluate();
        return ((SqlValue)param).GetDataType();
      }
      else if (argument is SqlGeneralColumn)
      {
        info = ((SqlGeneralColumn)argument).GetMetadata();
        if (info is SqlColumnMeta && (((SqlColumnMeta)info).GetInfo() != null))
        {
          return ((SqlColumnMeta)info).GetInfo().GetDataType();
        }
      }
      // Otherwise the declared type of the function is used, which for SUM, AVG, MIN and MAX is
      // -99.
      return (int)GetReturnDataType();
    }
  }




  /// <summary>
  /// The per-row value is 1, so the server can add the values up to count rows.
  /// </summary>
  internal sealed class CountFunction : AggregateFunction
  {
    public CountFunction() :
      base("COUNT", 11)
      { }

    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public override Object Evaluate(Object[] args)
    {
      // The argument is ignored; every row contributes 1.
      return 1;
    }

    /// <summary>
    /// Returns a boolean to indicate if this function should be processed on the server.
    /// </summary>
    /// <returns>
    /// A boolean indicating if this function should be processed on the server.
    /// </returns>
    public override bool IsEvaluatedOnServer()
    {
      return false;
    }
  }

  internal sealed class CountBigFunction : AggregateFunction
  {
    public CountBigFunction() :
      base("COUNT_BIG", 12)
      { }

    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public override Object Evaluate(Object[] args)
    {
      return 1;
    }

    /// <summary>
    /// Returns a boolean to indicate if this function should be processed on the server.
    /// </summary>
    /// <returns>
    /// A boolean indicating if this function should be processed on the server.
    /// </returns>
    public override bool IsEvaluatedOnServer()
    {
      return false;
    }
  }

  internal sealed class SumFunction : AggregateFunction
  {
    public SumFunction() :
      base("SUM", -99)
      { }

    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public override Object Evaluate(Object[] args)
    {
      // SUM, MIN and MAX pass each row's value through unchanged; the aggregation across rows
      // happens elsewhere.
      return (args != null) && (args.Length > 0) ? args[0] : 
        null;
    }

    /// <summary>
    /// Returns a boolean to indicate if this function should be processed on the server.
    /// </summary>
    /// <returns>
    /// A boolean indicating if this function should be processed on the server.
    /// </returns>
    public override bool IsEvaluatedOnServer()
    {
      return false;
    }
  }

  internal sealed class AverageFunction : AggregateFunction
  {
    public AverageFunction() :
      base("AVG", -99) { }

    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public override Object Evaluate(Object[] args)
    {
      // A value that cannot be converted counts as 0.0; with no arguments the result is the boxed
      // integer 0, not a double.
      return ((args != null) && (args.Length > 0)) ?
        Converter.GetValueAsDouble(args[0], 0.0) : 
        (object)0;
    }

    public override int GetColumnDataType(EvdeFen.Sql.SqlFormulaColumn formulaColumn, EvdeFen.Sql.SqlExpression argument)
    {
      // AVG keeps Decimal for decimal input and reports Double for everything else, including
      // integer input, so AVG over an Int32 column is typed Double.
      return ((base.GetColumnDataType(formulaColumn, argument) == (int)DbType.Decimal) ?
        ((int)DbType.Decimal) : ((int)DbType.Double));
    }

    /// <summary>
    /// Returns a boolean to indicate if this function should be processed on the server.
    /// </summary>
    /// <returns>
    /// A boolean indicating if this function should be processed on the server.
    /// </returns>
    public override bool IsEvaluatedOnServer()
    {
      return false;
    }
  }

  internal sealed partial class MinFunction : AggregateFunction
  {
    public MinFunction() :
      base("MIN", -99) { }

    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public override Object Evaluate(Object[] args)
    {
      return ((args != null) && (args.Length > 0)) ? args[0] : 
        null;
    }

    /// <summary>
    /// Returns a boolean to indicate if this function should be processed on the server.
    /// </summary>
    /// <returns>
    /// A boolean indicating if this function should be processed on the server.
    /// </returns>
    public override bool IsEvaluatedOnServer()
    {
      return false;
    }
  }

  internal sealed partial class MaxFunction : AggregateFunction
  {
    public MaxFunction() :
      base("MAX", -99) { }

    /// <summary>
    /// Evaluates the function.
    /// </summary>
    /// <param name="args">The function arguments.</param>
    /// <returns>The evaluated value.</returns>
    public override Object Evaluate(Object[] args)
    {
      return ((args != null) && (args.Length > 0)) ? args[0] : 
        null;
    }

    /// <summary>
    /// Returns a boolean to indicate if this function should be processed on the server.
    /// </summary>
    /// <returns>
    /// A boolean indicating if this function should be processed on the server.
    /// </returns>
    public override bool IsEvaluatedOnServer()
    {
      return false;
    }
  }
}
