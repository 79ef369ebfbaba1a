/*
 * Stores correlation values under a key built from an operator's target recordset and target name,
 * for example t1->id. Reads and writes lock one static object shared by every instance. A null
 * operator reads as null and is ignored on write.
 */
using EvdeFen.Sql;

namespace execmodel {
  public class CorrelationMap : Asn1Codec.TypedHashtable<string, SqlValue> {
    private static object syncRoot = new object();

    private static string MakeCorrelationKey(IOperator externalPlug) {
      var builder = externalPlug.TargetRecordset() + "->" + externalPlug.TargetName();
      var result = builder;
      return result;
    }

    public SqlValue GetDataCorrelationValue(IOperator externalPlug) {
      SqlValue correlationValue;
      if (externalPlug == null)
        correlationValue = null;
      else {
        var targetKey = MakeCorrelationKey(externalPlug);
        lock (syncRoot)
          correlationValue = ContainsKey(targetKey) ? Get2(targetKey) : null;
      }

      return correlationValue;
    }

    public void SetDataCorrelationValue(IOperator externalPlug, SqlValue value) {
      if (externalPlug == null)
        return;

      var targetKey = MakeCorrelationKey(externalPlug);

      lock (syncRoot)
        Put(targetKey, value);
    }

    /// <summary>
    /// True while the map holds at least one entry.
    /// </summary>
    public bool IsActive() {
      var result = GetCount() > 0;
      return result;
    }
  }
}
