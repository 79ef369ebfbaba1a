using dbops.DB2DataAccess;
using RHn; using iUn.kJC;
#pragma warning disable 1591

namespace kwo170n {

  //*Not Implemented*
  /// <summary>
  /// Grouping expression.
  /// </summary>
  public sealed partial class GroupingExpression : SqlExpressionNode {

    private dbops.DB2DataAccess.S _group = new dbops.DB2DataAccess.S();
    /// <summary>
    /// Constructs a new grouping expression.
    /// </summary>
    /// <param name="expression">containing expressions</param>
    public GroupingExpression(SqlExpressionNode[] expression) {
      // The array is kept by reference, not copied.
      this._group.l = expression;
    }

    /// <summary>
    /// Gets the expressions of this group.
    /// </summary>
    /// <returns>Grouped expressions</returns>
    public SqlExpressionNode[] v() {
      return this._group.l as SqlExpressionNode[];
    }

    /// <summary>
    /// Grouping is not evaluated, so nn() always gives the shared SqlLiteral.L() value.
    /// </summary>
    public override bool np() {
      return false;
    }

    public override SqlLiteral nn() {
      return SqlLiteral.L();
    }

    public override object nY() {
        // The clone shares the same expression array with the source.
        object t = new GroupingExpression(this._group.l);
        ((GroupingExpression)t).WF(this);
        return t as GroupingExpression;
    }

    /// <summary>
    /// Nothing is copied here, so the clone keeps only what its constructor set.
    /// </summary>
    protected override void WF(SqlExpressionNode _target) {	  
    }
    internal sealed class Item
    {
    internal string Text;
    internal int Index;
    internal p Link;
    internal Item()
    {
    }
    }
  }
}
