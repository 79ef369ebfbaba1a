/*
 * Leaf node for a quoted string token. Evaluate returns the literal text unchanged, so any
 * operator applied to it takes the text path or yields the error marker.
 */
namespace SqlFunctions {
  internal sealed class ConstantExpression : Expression2 {
    private string value;
    internal int Position;
    public ConstantExpression(int position, string value, int flags) : 
      base(flags) {
      this.Position = position;
      this.value = value;
    }
    protected internal override object Evaluate(string[] parameters) {
      return value;
    }
    public override int GetPosition() {
      return this.Position;
    }
  }
}
