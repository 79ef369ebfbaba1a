using System;
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {

  /// <summary>
  /// Connection specific SQL function to fetch the last insert ID
  /// </summary>
  internal sealed class ScopeIdentityFunction : SqlFunctionBase {
    
    public ScopeIdentityFunction()
      : base("SCOPE_IDENTITY", 16, 0, 0) {
    }

    /// <summary>
    /// Expects at least two arguments, the first being the statement; with fewer, null is returned.
    /// </summary>
    public override object Evaluate(object[] args) {
      if(args == null || args.Length < 2)
        return null;
      // 1st argument should be a sql statement object
      FormulaBuilder cmd = (FormulaBuilder)args[0];
      if(cmd == null)
        return null;
      // Raw connection of the statement
      CacheDataConnection conn = cmd.l();
      if(conn == null)
        return null;

      ResultState psInfo = conn.GetContext();
      if(psInfo != null) {
        try {
          // Find the auto-increment column
          // check meta-infos
          ColumnInfoCollection columns = conn.GetColumnSet(psInfo.GetCatalog(), psInfo.GetSchema(), psInfo.GetName());
          // The value of the first key column found in the first result row is returned; with no
          // key column, null is returned.
          for(int i = 0; i < columns.m(); i++) {
            if(columns.IsKeyAt(i)) {
              string name = columns.GetColumnNameAt(i);
              ExpressionList<Binding> identityValues = psInfo.GetResults();
              if(identityValues != null && identityValues.GetCount() > 0 &&
                name != null) {
                // return the value of the first result
                return identityValues.GetAt(0).pK(name.ToLower());
              }
            }
          }
        }
        catch(Exception) {}
      }
      
      return null;
    }
  }
}
