/*
 * Function used only for its type: Evaluate always yields null and it reports server-side
 * evaluation, while GetResultDataType derives a result type code from the formula column, a
 * literal argument or a column argument.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Return data type evaluation function
  /// </summary>
  internal sealed class TypedColumnFunction : SqlFunctionBase {
    
    public TypedColumnFunction(string name, int type, int min, int max)
      : base(name, type, min, max) {
    }

    public override object Evaluate(object[] args) {
      object result = null;
      return result;
    }

    public override bool IsEvaluatedOnServer() {
      bool retVal = true; return retVal;
    }

    public int GetResultDataType(SqlFormulaColumn arg0, SqlExpression param) {
      SqlColumnMeta meta = arg0.GetMetadata();
      int colType;
      if(meta != null && meta.GetInfo() != null) {
        colType = meta.GetInfo().GetDataType();
        if(colType != -99) {
          return colType;
        }
      }
      if(param is SqlValueExpression) {
        SqlValue value = ((SqlValueExpression)param).Evaluate();
        return value.GetDataType();
      }
      if(param is SqlGeneralColumn) {
        meta = ((SqlGeneralColumn)param).GetMetadata();
        if(meta != null && meta.GetInfo() != null) {
          // With column metadata, only a function named SUM uses the column's type, remapping 2 to
          // 11 and 10 or 11 to 12 (a column of type 10 gives 12); any other name gets its declared
          // return type.
          if(Utilities.EqualsIgnoreCase(this.GetName(), "SUM")) {
            colType = meta.GetInfo().GetDataType();
            switch(colType) {
              case 2:
                return 11;
              case 10:
              case 11:
                return 12;
              default:
                return colType;
            }
          }
          return GetReturnDataType();
        }
      }
      return GetReturnDataType();
    }
  }
}
