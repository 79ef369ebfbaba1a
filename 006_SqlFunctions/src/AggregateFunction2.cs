/*
 * Base for single-argument aggregate functions: it fixes the argument count at exactly one,
 * reports itself as an aggregate, and leaves Evaluate to subclasses while offering a default way
 * to resolve the result type from metadata.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// An aggregate function
  /// </summary>
  internal abstract class AggregateFunction2 : ValidatedFunctionBase {
    
    public AggregateFunction2(string name, int type)
      : base(name, type, 1, 1) {
    }
    
    /// <summary>
    /// Indicates if this is an SQL aggregate function
    /// </summary>
    public override bool IsAggregate() {
      bool retVal = true; return retVal;
    }
    
    public override abstract object Evaluate(object[] args);

    /// <summary>
    /// Default evaluation
    /// </summary>
    public virtual int ResolveDataType(SqlFormulaColumn arg0, SqlExpression param) {
      // Resolution order: the formula column's own metadata wins unless its type code is -99,
      // which this method treats as unresolved; then a literal argument's type; then a column
      // argument's metadata type, returned as is; otherwise the declared return type.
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
          return meta.GetInfo().GetDataType();
        }
      }
      return GetReturnDataType();
    }
  }
}
