using dbops.DB2DataAccess;
using RHn; using iUn.kJC;
#pragma warning disable 1591

namespace kwo170n {

  //*Not Implemented*
  /// <summary>
  /// Grouping expression.
  /// </summary>
  public sealed partial class EFE : ERT {

    private dbops.DB2DataAccess.S _group = new dbops.DB2DataAccess.S();
    /// <summary>
    /// Constructs a new grouping expression.
    /// </summary>
    /// <param name="expression">containing expressions</param>
    public EFE(ERT[] expression) {
      // The array is kept by reference, not copied.
      this._group.l = expression;
    }

    /// <summary>
    /// Gets the expressions of this group.
    /// </summary>
    /// <returns>Grouped expressions</returns>
    public ERT[] v() {
      return this._group.l as ERT[];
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
        object t = new EFE(this._group.l);
        ((EFE)t).WF(this);
        return t as EFE;
    }

    /// <summary>
    /// Nothing is copied here, so the clone keeps only what its constructor set.
    /// </summary>
    protected override void WF(ERT _target) {	  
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
