/*
 * Parses infix expression text into a tree of Expression2 nodes and turns an evaluated tree back
 * into text. ParseWithFlags pulls tokens from Tokenizer and runs an operator-precedence algorithm
 * with two ScopeStack instances. Operand nodes go on one stack and integer operator codes on the
 * other, with 100000 at the bottom as a sentinel. ApplyOperator pops nodes and pushes
 * UnaryExpression or BinaryExpression2 nodes, so the single node left at the end is the root.
 * EvaluateToString formats the root's result using the Flags bit and the OperatorCode recorded on
 * the root.
 */
using System;
using System.Data.OleDb;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Resources;

namespace SqlFunctions {
  internal abstract class Expression2 {
    public abstract int GetPosition();
    protected internal abstract object Evaluate(string[] parameters);
    /// <summary>
    /// Set only on the root by ParseWithFlags, to the last operator it applied. It stays -1 when no
    /// operator was applied, as for a lone number.
    /// </summary>
    internal int OperatorCode = -1;
    /// <summary>
    /// Bit 1 enables quoted string literals in Tokenizer and text operands in BinaryExpression2.
    /// </summary>
    protected internal int Flags = 0;
    protected internal Expression2(int flags) {
      this.Flags = flags;
    }
    /// <summary>
    /// Flags 0 turns quoted strings off, so every operand must be numeric.
    /// </summary>
    public static Expression2 Parse(string text) {
      Expression2 expression = ParseWithFlags(text, 0);
      return expression;
    }
    public static Expression2 ParseWithFlags(string text, int flags) {
      // Null or empty text yields null rather than an exception.
      if ((Utilities.IsNullOrEmpty(text))) {
        return null;
      }
      int lastOperator = -1;
      ScopeStack operands = new ScopeStack();
      ScopeStack operators = new ScopeStack();
      // The sentinel is larger than every operator code. Precedence loops stop on it, and the
      // final drain loop ends when it is popped.
      operators.Push((object)100000);
      Tokenizer tokenizer = new Tokenizer(text, flags);
      int operatorCode = 100000;
      // Kind of the previous token, used with operatorCode to tell unary minus from binary minus.
      int previousKind = -1;
      string token;
      int pending;
      
      try {

        while (!Utilities.IsNullOrEmpty((token = tokenizer.NextToken()))) {
          switch (tokenizer.GetTokenKind()) {
            // Kind 2 covers numbers, @pN references and bare words. Kind 3 is a quoted string.
            case 2:  operands.Push(new ParameterExpression(tokenizer.GetPosition(), token, flags));
              break;
            case 3: 
              operands.Push(new ConstantExpression(tokenizer.GetPosition(), token, flags));
              break;
            case 1: 
              operatorCode = GetOperatorCode(token, previousKind, operatorCode);
              // Codes 1 and 2 are parentheses. Real operators are 11 or above, grouped by tens
              // digit, with lower groups binding tighter.
              if (operatorCode > 10) {
                // Pending operators in the same group or a tighter one are applied first. For -
                // (42) the limit is 50, so a pending 41 or 31 is applied but a pending 51 is not.
                int limit = (operatorCode / 10 + 1) * 10;
                // The unary operators (11-13) get limit 20, lowered to 10, so no pending operator
                // is applied before them; ** pops a pending ** and is left-associative.
                if (limit == 20) {
                  limit = 10;
                }
                while ((pending = PopInt(operators)) < limit && pending > 10) {
                  ApplyOperator(operands, pending, flags);
                }
                // The loop always pops one operator too many, and that one is pushed back here
                // before the new operator.
                operators.Push((object)pending);
                operators.Push((object)operatorCode);
              }
              else if (operatorCode == 1) {
                // '(' (code 1) stops precedence loops because its code is not above 10.
                operators.Push((object)operatorCode);
              }
              else if (operatorCode == 2) {
                // ')' applies operators until it pops a value not above 10, which consumes the
                // matching '('.
                while ((pending = PopInt(operators)) > 10) {
                  lastOperator = pending;
                  ApplyOperator(operands, pending, flags);
                }
              }
              break;
            default: 
              throw new ExpressionException(tokenizer.GetPosition(),  "Unknown token: " +  token +  ".");
          }
          previousKind = tokenizer.GetTokenKind();
        }

        // After the last token, the remaining operators are applied down to the sentinel.
        // lastOperator ends up as the operator applied last, which is the one that built the root
        // node.
        while ((operatorCode = PopInt(operators)) < 100000) {
          lastOperator = operatorCode;
          ApplyOperator(operands, operatorCode, flags);
        }
      }
      catch(ExpressionException error) {
        // Errors raised without a position, such as those from GetOperatorCode, take the
        // tokenizer's current position.
        if ((error.GetErrorPosition() == -1)) {
          error.SetPosition(tokenizer.GetPosition());
        }
        throw error;
      }
      catch(System.Exception error) {
        throw new ExpressionException(tokenizer.GetPosition(), Utilities.GetMessage(error));
      }

      // Anything other than exactly one node is rejected. Examples are whitespace-only text with
      // no tokens, or two adjacent quoted constants.
      if ((operands.GetCount() != 1)) { 
        throw new ExpressionException(-1, "Invalid expression");
      }
      Expression2 result = (Expression2) operands.Pop();
      result.OperatorCode = lastOperator;
      return result;
    }
    /// <summary>
    /// Throws on the "#Error!" marker. Text results pass through when flag bit 1 is set. Numbers
    /// become "true" or "false" when the root's operator is a comparison, a logical operator, ! or
    /// a match operator; other numbers are formatted with Utilities.DoubleToString.
    /// </summary>
    public string EvaluateToString(string[] parameters) {
      object result = Evaluate(parameters);
      if ((result.Equals("#Error!"))) {
        throw new ExpressionException(GetPosition(),  "Unable to evaluate the expr. Index: " +  GetPosition() +  ".");
      }
      if ((UsesNumericResults() && !IsNumber(result))) {
        return result.ToString();
      }
      else {
        double value = ToDouble(result);
        // Any value above zero prints as true, so 1 == 1 gives "true" and 0 && 1 gives "false".
        if ((IsNumber(result) &&(OperatorCode == 51 || OperatorCode == 52 || OperatorCode == 53 || OperatorCode == 54 || OperatorCode == 61 || OperatorCode == 62 || OperatorCode == 101 || OperatorCode == 111 || OperatorCode == 12 || OperatorCode == 63 || OperatorCode == 64) )) {
          return ((value > 0) ? "true" : "false");
        }
        else {
          return Utilities.DoubleToString(value);
        }
      }
    }
    protected internal bool UsesNumericResults() {
      return (Flags &1) == 1;
    }
    private static int PopInt(ScopeStack stack) {
      return (int) stack.Pop();
    }
    private static int GetOperatorCode(string token, int previousKind, int previousCode) {
      if ((token.Equals("("))) {
        return 1;
      }
      else if ((token.Equals(")"))) {
        return 2;
      }
      else if ((token.Equals("-"))) {
        // Minus is binary (42) after an operand or a ')', and unary (11) otherwise. In 2-3 it is
        // binary; in -3 or 2*-3 it is unary.
        return (previousKind == 2 || previousKind == 3 || (previousKind == 1 && previousCode == 2)) ? 42 : 11;
      }
      else if ((token.Equals("!"))) {
        return 12;
      }
      else if ((token.Equals("~"))) {
        return 13;
      }
      else if ((token.Equals("**"))) {
        return 21;
      }
      else if ((token.Equals("*"))) {
        return 31;
      }
      else if ((token.Equals("/"))) {
        return 32;
      }
      else if ((token.Equals("%"))) {
        return 33;
      }
      else if ((token.Equals("\\"))) {
        return 34;
      }
      else if ((token.Equals("+"))) {
        return 41;
      }
      else if ((token.Equals("<"))) {
        return 51;
      }
      else if ((token.Equals("<="))) {
        return 52;
      }
      else if ((token.Equals(">="))) {
        return 53;
      }
      else if ((token.Equals(">"))) {
        return 54;
      }
      else if ((token.Equals("=="))) {
        return 61;
      }
      else if ((token.Equals("!="))) {
        return 62;
      }
      else if ((token.Equals("=~"))) {
        return 63;
      }
      else if ((token.Equals("=#"))) {
        return 64;
      }
      else if ((token.Equals("&"))) {
        return 71;
      }
      else if ((token.Equals("^"))) {
        return 81;
      }
      else if ((token.Equals("|"))) {
        return 91;
      }
      else if ((token.Equals("&&"))) {
        return 101;
      }
      else if ((token.Equals("||"))) {
        return 111;
      }
      else {
        // Position -1 is replaced with the tokenizer position by the catch in ParseWithFlags.
        throw new ExpressionException(-1, "Cannot parse operator: " +  token +  ".");
      }
    }
    /// <summary>
    /// Maps codes back to operator text for error messages. Codes 11 and 42 both map to -.
    /// </summary>
    private static string GetOperatorText(int operatorCode) {
      switch (operatorCode) {
        case 1:  return "(";
        case 2:  return ")";
        case 11:  return "-";
        case 12:  return "!";
        case 13:  return "~";
        case 21:  return "**";
        case 31:  return "*";
        case 32:  return "/";
        case 33:  return "%";
        case 34:  return "\\";
        case 41:  return "+";
        case 42:  return "-";
        case 51:  return "<";
        case 52:  return "<=";
        case 53:  return ">=";
        case 54:  return ">";
        case 61:  return "==";
        case 62:  return "!=";
        case 63:  return "=~";
        case 64:  return "=#";
        case 71:  return "&";
        case 81:  return "^";
        case 91:  return "|";
        case 101:  return "&&";
        case 111:  return "||";
        default:  throw new ExpressionException(-1, "Unknown operator index.");
      }
    }
    /// <summary>
    /// The right operand is popped first, then the left one for binary codes. Too few nodes, as in
    /// "1 +", raises a Missing operands error.
    /// </summary>
    private static void ApplyOperator(ScopeStack operands, int operatorCode, int flags) {
      if ((operands.GetCount() < 1)) {
        throw new ExpressionException(-1, "Missing operands for " +  GetOperatorText(operatorCode) +  ".");
      }
      Expression2 right = (Expression2) operands.Pop();
      if ((operatorCode == 11 || operatorCode == 12 || operatorCode == 13)) {
        operands.Push(new UnaryExpression(operatorCode, right, flags));
      }
      else {
        if ((operands.GetCount() < 1)) {
          throw new ExpressionException(-1, "Missing operands for " +  GetOperatorText(operatorCode) +  ".");
        }
        Expression2 left = (Expression2) operands.Pop();
        operands.Push(new BinaryExpression2(operatorCode, right, left, flags));
      }
    }
    /// <summary>
    /// Only boxed double and int count as numbers; numeric strings do not.
    /// </summary>
    protected internal static bool IsNumber(object value) {
      return value is double || value is int;
    }
    /// <summary>
    /// Anything that is not a double or an int maps to NaN.
    /// </summary>
    protected internal static double ToDouble(object value) {
      if ((value is double)) {
        return (double) value;
      }
      else if ((value is int)) {
        return System.Convert.ToDouble(value);
      }
      else {
        return double.NaN;
      }
    }
  }
}
