/*
 * AVG aggregate that converts its argument to a double and widens a resolved type code of 7 to 8,
 * keeping every other code from the base resolution.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Avg aggregation function
  /// </summary>
  internal sealed class AverageFunction2 : AggregateFunction2 {
    
    public AverageFunction2()
      : base("AVG", -99) {
    }
    
    public override object Evaluate(object[] args) {
      // A value that cannot be converted yields 0d; an empty or null argument array returns the
      // integer 0 rather than a double.
      if(args != null && args.Length > 0) {
        return ValidatedFunctionBase.converter.ToDouble(args[0], 0d);
      }
      return 0;
    }

    public override bool IsEvaluatedOnServer() {
      bool retVal = false; return retVal;
    }

    public override int ResolveDataType(SqlFormulaColumn arg0, SqlExpression param) {
      int colType = base.ResolveDataType(arg0, param);
      switch(colType) {
        case 7:
          colType = 8;
          break;
      }
      return colType;
    }
  }
}
