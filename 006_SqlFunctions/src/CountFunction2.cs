/*
 * COUNT aggregate with declared type code 11; Evaluate returns the boxed integer 1 regardless of
 * its argument.
 */
using EvdeFen.Sql;
using EvdeFen;

namespace SqlFunctions {
  /// <summary>
  /// Count aggregation function
  /// </summary>
  internal sealed class CountFunction2 : AggregateFunction2 {
    
    public CountFunction2()
      : base("COUNT", 11) {
    }

    public override object Evaluate(object[] args) {
      object i = 1;
      return i;
    }

    public override bool IsEvaluatedOnServer() {
      bool retVal = false; return retVal;
    }
  }
}
