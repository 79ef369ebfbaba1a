/*
 * Combines the boolean results of two child conditions with AND or OR as a node of the execution
 * tree. The constructor records the wrapped condition and the alias of any joined table, and that
 * alias later answers the join and target-recordset queries. The HAVING flag passed in is ORed
 * with the base class's own answer.
 */
using EvdeFen.Sql;

namespace execmodel {
  public partial class ConditionExecutor : LogicalOperator, IOperator, IProjectedSqlCollection {
    private bool m_isHavingCriteria;

    /// <summary>
    /// Its Payload holds the joined table's alias, or null when there is no join or the join has no
    /// table.
    /// </summary>
    private Asn1Codec.FtpSession.ScratchHolder _scopedCorrelationMap = new Asn1Codec.FtpSession.ScratchHolder();

    public ConditionExecutor(SqlCondition wrappedNode, IOperator parentOperator, SqlJoin join, bool having)
      : base("LOGICAL", parentOperator) {
      Condition = wrappedNode;
      AddSqlElement(wrappedNode);
      var table = join == null ? null : join.GetTable();
      _scopedCorrelationMap.Payload = table == null ? null : table.GetAlias();
      m_isHavingCriteria = having;
    }

    public SqlLogicalOperator GetLogicalOperator() {
      return Condition.GetLogicOp();
    }

    /// <summary>
    /// Any operator other than And or Or goes to the assertion branch and produces the unknown
    /// boolean.
    /// </summary>
    protected override IValue CalcFunction(IValue leftArg, IValue rightArg) {
      object obj;
      if (Condition.GetLogicOp() == SqlLogicalOperator.And)
        obj = BooleanValue.AndCompare(leftArg, rightArg);
      else if (Condition.GetLogicOp() == SqlLogicalOperator.Or)
        obj = BooleanValue.OrCompare(leftArg, rightArg);
      else {
        Debug.Assert(false, "Not expected logical operator " + Condition.GetLogicOp());
        obj = BooleanValue.NullBoolean;
      }

      return obj as IValue;
    }

    protected override IValue CalcFinalizeFunction(IValue leftArg, IValue rightArg) {
      return CalcFunction(leftArg, rightArg);
    }

    public override bool IsHavingCriteria() {
      var result = base.IsHavingCriteria() || m_isHavingCriteria;
      return result;
    }

    /// <summary>
    /// Always reports itself as criteria, whatever the wrapped condition is.
    /// </summary>
    public override bool IsCriteria() {
      var result = true;
      return result;
    }

    public override bool IsJoinCriteria() {
      // A non-empty alias makes this join criteria; without one, the base class decides.
      var result = !Utilities.IsNullOrEmpty__(_scopedCorrelationMap.Payload) || base.IsJoinCriteria();
      return result;
    }

    public override string TargetRecordset() {
      return _scopedCorrelationMap.Payload;
    }
  }
}
