/*
 * Applies a prefix operator to one child node: code 11 negates, 12 is logical not and 13 is
 * bitwise complement. A non-numeric child, such as a quoted string, gives the "#Error!" marker.
 */
using System.Data.OleDb;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal sealed class UnaryExpression : Expression2 {
    private int operatorCode;
    private Expression2 operand;
    public UnaryExpression(int operatorCode, Expression2 operand, int flags) : 
      base(flags) {
      this.operatorCode = operatorCode;
      this.operand = operand;
    }
    protected internal override object Evaluate(string[] parameters) {
      object result = operand.Evaluate(parameters);
      if ((IsNumber(result))) {
        double value = ToDouble(result);
        switch (operatorCode) {
          case 11:  return 0d - value;
          // Only values above zero are true, so !0 and !-2 both give 1.
          case 12:  return value > 0 ? 0 : 1;
          // The value is truncated to int first, so ~5.7 is computed as ~5, which is -6.
          case 13:  int bits = (int) value;
            return ~bits;
        }
      }
      return "#Error!";
    }
    public override int GetPosition() {
      return operand.GetPosition();
    }
  }
}
