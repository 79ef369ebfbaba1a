/*
 * MIN aggregate whose Evaluate returns its first argument unchanged, or null for an empty or null
 * array; its type is left at -99 for ResolveDataType to settle.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Min function
  /// </summary>
  internal sealed class MinFunction2 : AggregateFunction2 {
    
    public MinFunction2()
      : base("MIN", -99) {
    }
    
    public override object Evaluate(object[] args) {
      if(args != null && args.Length > 0) {
        return args[0];
      }
      return null;
    }

    public override bool IsEvaluatedOnServer() {
      bool retVal = false; return retVal;
    }
  }
}
