/*
 * Evaluates one binary operator node of a parsed expression tree. Both child nodes are evaluated
 * first. The pair then goes to a numeric operator table or a text operator table, chosen by
 * whether both results are numbers. Operator codes are the ones Expression2.GetOperatorCode
 * assigns, and the tens digit is the precedence group the parser used. Failures are not thrown
 * here; they come back as the "#Error!" marker, which Expression2.EvaluateToString turns into an
 * ExpressionException.
 */
using System;
using System.Data.OleDb;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Resources;

namespace SqlFunctions {
  internal sealed class BinaryExpression2 : Expression2 {
    private Expression2 leftOperand;
    private Expression2 rightOperand;
    /// <summary>
    /// Code from Expression2.GetOperatorCode, such as 41 for + or 63 for =~. A code missing from a
    /// table yields "#Error!".
    /// </summary>
    private int operatorCode;
    /// <summary>
    /// The right operand comes before the left one here, matching the order in which
    /// Expression2.ApplyOperator pops them.
    /// </summary>
    public BinaryExpression2(int operatorCode, Expression2 right, Expression2 left, int flags) : 
      base(flags) {
      rightOperand = right;
      leftOperand = left;
      this.operatorCode = operatorCode;
    }
    /// <summary>
    /// Both children are evaluated again on every call, right first, so results for one parameter
    /// set never carry over to another.
    /// </summary>
    protected internal override object Evaluate(string[] parameters) {
      object rightValue = rightOperand.Evaluate(parameters);
      object leftValue = leftOperand.Evaluate(parameters);
      // Parameter nodes give doubles and constant nodes give strings, so any quoted constant sends
      // the node down the text path.
      if ((!IsNumber(rightValue) || !IsNumber(leftValue))) {
        // Text operands are allowed only when flag bit 1 is set. A numeric side is reformatted
        // with Utilities.DoubleToString first, so it is compared as text.
        if ((UsesNumericResults())) {
          return EvaluateStrings(IsNumber(rightValue) ? Utilities.DoubleToString(ToDouble(rightValue)) : rightValue.ToString(), IsNumber(leftValue) ? Utilities.DoubleToString(ToDouble(leftValue)) : leftValue.ToString());
        }
        else {
          return "#Error!";
        }
      }
      return EvaluateNumbers(ToDouble(rightValue), ToDouble(leftValue));
    }
    /// <summary>
    /// Comparisons use string.CompareTo and return the ints 1 or 0, not booleans.
    /// </summary>
    private object EvaluateStrings(string right, string left) {
      switch (operatorCode) {
        case 41:  return left + right;
        case 51:  return left.CompareTo(right) < 0 ? 1 : 0;
        case 52:  return left.CompareTo(right) > 0 ? 0 : 1;
        case 53:  return left.CompareTo(right) < 0 ? 0 : 1;
        case 54:  return left.CompareTo(right) > 0 ? 1 : 0;
        case 61:  return left.Equals(right) ? 1 : 0;
        case 62:  return left.Equals(right) ? 0 : 1;
        // =~ matches left against the pattern on the right through WildcardMatcher2. =# treats
        // right as a .NET regular expression and succeeds on any match inside left, not only on a
        // full match.
        case 63:  return WildcardMatcher2.IsMatch(left, right) ? 1 : 0;
        case 64:  return new System.Text.RegularExpressions.Regex(right).Match(left).Success ? 1 : 0;
        // If parsing either side as a boolean throws, && falls back to true only when both strings
        // are non-empty.
        case 101:  try {
            return Utilities.ParseBool(left, false) && Utilities.ParseBool(right, false) ? 1 : 0;
          }
          catch (System.Exception) {
            return Utilities.IsNullOrEmpty(left) || Utilities.IsNullOrEmpty(right) ? 0 : 1;
          }
        // If parsing throws, || falls back to true unless both strings are empty.
        case 111:  try {
            return Utilities.ParseBool(left, false) || Utilities.ParseBool(right, false) ? 1 : 0;
          }
          catch (System.Exception) {
            return Utilities.IsNullOrEmpty(left) && Utilities.IsNullOrEmpty(right) ? 0 : 1;
          }
        default:  return "#Error!";
      }
    }
    /// <summary>
    /// Arithmetic follows IEEE double rules, so 1/0 gives infinity rather than an exception.
    /// </summary>
    private object EvaluateNumbers(double right, double left) {
      switch (operatorCode) {
        case 21:  return System.Math.Pow(left, right);
        case 31:  return left * right;
        case 32:  return left / right;
        case 33:  return left % right;
        // Truncating division: 7 \ 2 gives 3, and -7 \ 2 gives -3.
        case 34:  return (int) (left / right);
        case 41:  return left + right;
        case 42:  return left - right;
        case 51:  return left < right ? 1 : 0;
        case 52:  return left <= right ? 1 : 0;
        case 53:  return left >= right ? 1 : 0;
        // Bitwise operators truncate both sides to int first, so 6.9 & 3 is computed as 6 & 3,
        // giving 2.
        case 54:  return left > right ? 1 : 0;
        case 61:  return left == right ? 1 : 0;
        case 62:  return left == right ? 0 : 1;
        case 71:  int andRight = (int) right;
          int andLeft = (int) left;
          return andLeft & andRight;
        case 81:  int xorRight = (int) right;
          int xorLeft = (int) left;
          return xorLeft ^ xorRight;
        case 91:  int orRight = (int) right;
          int orLeft = (int) left;
          return orLeft | orRight;
        // Logical operators count only values above zero as true, so -1 && 1 gives 0.
        case 101:  return (left > 0 && right > 0) ? 1 : 0;
        case 111:  return (left > 0 || right > 0) ? 1 : 0;
        default:  return "#Error!";
      }
    }
    /// <summary>
    /// Delegates to the left operand, so error positions follow the leftmost leaf of the subtree.
    /// </summary>
    public override int GetPosition() {
      return leftOperand.GetPosition();
    }
  }
}
