/*
 * Evaluates SQL CASE expressions in both the searched and the simple form, and infers their result
 * type from the THEN and ELSE expressions. Arguments are laid out as the operand (null for the
 * searched form), then WHEN/THEN pairs, then an ELSE that the code treats as present when the
 * count is even. Evaluate and InferResultType both rely on this layout to find the last pair.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// SQL-92 CASE expression
  /// </summary>
  internal sealed class CaseFunction : ValidatedFunctionBase {

    public CaseFunction()
      : base("CASE", -99, 1, 255) {
    }

    public override object Evaluate(object[] args) {
      if(args.Length > 0) {
        // An even length means a trailing ELSE, so the pairs stop one slot earlier: length 4 gives
        // to = 2, length 5 gives to = 4.
        bool forwardWhen = (args.Length % 2) == 0;
        int to = forwardWhen ? args.Length - 2 : args.Length - 1;
        // A null operand selects the searched form, where only a boxed true condition matches; for
        // [null, false, "a", true, "b"] the result is "b".
        if(args[0] == null) {
          for(int c = 1; c <= to; c += 2) {
            if((args[c] is bool) && (bool)args[c]) {
              return args[c + 1];
            }
          }
        }
        else {
          object arg0 = args[0];
          for(int c = 1; c <= to; c += 2) {
            bool isEq = _comparer.Compare(arg0, args[c], ComparisonType.EQUAL);
            if(isEq) {
              return args[c + 1];
            }
          }
        }

        // With no match, an even-length call returns its last argument, and an odd-length call
        // returns null.
        return forwardWhen ? args[args.Length - 1] : null;
      }

      return null;
    }

    public override bool IsEvaluatedOnServer() {
      bool retVal = false; return retVal;
    }

    ///<summary>
    ///Evaluate return data type by parameters.
    ///</summary>
    public static int InferResultType(SqlFormulaColumn arg0, TypedHashtable<string, ColumnInfoCollection> metaWraper, ColumnInfoCollection meta) {
      SqlColumnMeta target = arg0.GetMetadata();
      if(target != null && target.GetInfo() != null) {
        return target.GetInfo().GetDataType();
      }
      if(Utilities.EqualsIgnoreCase("CASE", arg0.GetColumnName())) {
        SqlCollection<SqlExpression> parameters = arg0.GetParameters();
        bool forwardWhen = (parameters.Size() % 2) == 0;
        int to = forwardWhen ? parameters.Size() - 2 : parameters.Size() - 1;
        int returnType = -99;
        // Each pass reads the THEN slot at c + 1; with an even count it steps by one after the
        // last pair so the ELSE slot is read too, e.g. for 4 parameters c goes 1 then 2, reading
        // slots 2 and 3.
        for(int c = 1; c <= to;) {
          SqlExpression arg = parameters.Get(c + 1);
          if(arg is SqlValueExpression) {
            SqlValue value = ((SqlValueExpression)arg).Evaluate();
            returnType = MergeDataType(returnType, value.GetDataType());
          }
          else if(arg is SqlGeneralColumn) {
            SqlGeneralColumn c2 = (SqlGeneralColumn)arg;
            string tableName = c2.GetTable() == null ? null : c2.GetTable().GetAlias();
            // A qualified column looks up its table's collection by the lowercased alias; an
            // unqualified one uses the default collection, and a missing collection gives 16.
            ColumnInfoCollection meta2 = Utilities.IsNullOrEmpty(tableName) ? meta : metaWraper.Get(tableName.ToLower());
            if(meta2 != null) {
              returnType = meta2.GetDataTypeOf(c2.GetColumnName());
            }
            else {
              returnType = 16;
            }
          }
          else if(arg is SqlOperationExpression) {
            if(((SqlOperationExpression)arg).GetOperator() == SqlOperationType.CONCAT) {
              returnType = 16;
            }
            else {
              returnType = 8;
            }
          }
          else if(arg is SqlFormulaColumn) {
            returnType = InferResultType((SqlFormulaColumn)arg, metaWraper, meta);
          }
          else {
            returnType = 16;
          }
          if(forwardWhen && (c + 2 > to)) {
            c++;
          }
          else {
            c += 2;
          }
        }
        return returnType;
      }
      return 16;
    }

    /// <summary>
    /// Folds the next type code into the one found so far: -99 means nothing yet, so the new code
    /// is taken; from 12 or 8 only the listed codes stay compatible, and anything else collapses to
    /// 16, e.g. 12 then 7 gives 8.
    /// </summary>
    private static int MergeDataType(int aggreated, int meta) {
      if(aggreated == -99) {
        return meta;
      }
      else if(aggreated == 12) {
        switch(meta) {
          case 2:
          case 10:
          case 11:
          case 12:
            return 12;
          case 7:
          case 8:
          case 15:
            return 8;
        }
      }
      else if(aggreated == 8) {
        switch(meta) {
          case 2:
          case 7:
          case 8:
          case 10:
          case 11:
          case 12:
          case 15:
            return 8;
        }
      }
      return 16;
    }

    private static Asn1Codec.ComparisonEvaluator _comparer = new Asn1Codec.ComparisonEvaluator();
  }
}
