/*
 * COUNT_BIG aggregate with declared type code 12; Evaluate returns the boxed integer 1 regardless
 * of its argument.
 */
using EvdeFen.Sql;
using EvdeFen;

namespace SqlFunctions {
  /// <summary>
  /// Count aggregation function
  /// </summary>
  internal sealed class CountBigFunction2 : AggregateFunction2 {
    
    public CountBigFunction2()
      : base("COUNT_BIG", 12) {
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
