/*
 * Parses an infix expression string into a tree of ExpressionNode objects and turns an evaluated
 * tree's result into text. ParseExpression reads tokens from Tokenizer and pushes operand nodes on
 * one stack and operator codes on a second. When an incoming operator binds no tighter than the
 * pending ones, it reduces them through HandleTopPriority into UnaryNode or BinaryNode objects.
 * The code of the last operator reduced at the top level is stored on the root. EvaluateText later
 * uses that code to print comparison and logical results as true or false instead of numbers.
 */
using System;

namespace Ciphers {
  internal abstract class ExpressionNode {
    public const string ErrorText = "#Error!";

    /// <summary>
    /// Operator codes returned by GetPriority use the tens digit as the binding group, and a lower
    /// group binds tighter, so 31 (Multiply) is reduced before 41 (Add); the Base values only mark
    /// the groups.
    /// </summary>
    public const int OpenParen = 1;
    public const int CloseParen = 2;

    public const int UnaryMinusBase = 10;
    public const int UnaryMinus = 11;
    public const int LogicalNot = 12;
    public const int BitwiseNot = 13;

    public const int ExponentBase = 20;
    public const int Power = 21;

    public const int MultiplyBase = 30;
    public const int Multiply = 31;
    public const int Divide = 32;
    public const int Modulo = 33;
    public const int IntegerDivide = 34;

    public const int AddBase = 40;
    public const int Add = 41;
    public const int Subtract = 42;

    public const int CompareBase = 50;
    public const int LessThan = 51;
    public const int LessOrEqual = 52;
    public const int GreaterOrEqual = 53;
    public const int GreaterThan = 54;

    public const int EqualityBase = 60;
    public const int Equal = 61;
    public const int NotEqual = 62;
    public const int RegexMatch = 63;
    public const int RegexNotMatch = 64;

    public const int BitAndBase = 70;
    public const int BitAnd = 71;
    public const int BitXorBase = 80;
    public const int BitXor = 81;
    public const int BitOrBase = 90;
    public const int BitOr = 91;

    public const int LogicalAndBase = 100;
    public const int LogicalAnd = 101;
    public const int LogicalOrBase = 110;
    public const int LogicalOr = 111;
    public const int ParseDone = 120;

    /// <summary>
    /// Sentinel pushed first on the operator-code stack; because it is larger than every code, it
    /// stops the final reduction loop.
    /// </summary>
    public const int EndMarker = 100000;

    public const int NoOperator = 0;
    public const int UnaryFlag = 1;

    /// <summary>
    /// Token kinds, compared with the value of Tokenizer.Type().
    /// </summary>
    private const int TokenOperator = 1;
    private const int TokenText = 2;
    private const int TokenString = 3;

    internal ExpressionNode Parent;
    internal int Index;

    public abstract int GetPosition();
    protected internal abstract object Evaluate(string[] saArgs);

    /// <summary>
    /// Stays -1 unless ParseExpression sets it on the node it returns.
    /// </summary>
    internal int OperatorCode = -1;
    protected internal int Flags = 0;

    protected internal ExpressionNode(int iFlags) {
      Flags = iFlags;
    }

    // Static methods
    public static ExpressionNode Parse(string statement) {
      return ParseExpression(statement, 0);
    }

    /// <summary>
    /// Returns null for a null or empty statement. For 1+2*3, + (41) is pushed; then * (31) finds
    /// only 41 pending, which is not below 40, so 41 stays. At the end 31 and then 41 are reduced,
    /// giving 1+(2*3) with OperatorCode 41.
    /// </summary>
    public static ExpressionNode ParseExpression(string statement, int iFlags) {
      if (ExpressionEvaluator.IsNullOrEmpty(statement))
        return null;

      int mainPriority = -1;
      OperandStack opStack = new OperandStack();
      OperandStack priorityStack = new OperandStack();
      priorityStack.Push(EndMarker);

      Tokenizer tokenizer = new Tokenizer(statement, iFlags);

      int topPriority = EndMarker;
      int prev = -1;
      try {
        string token;

        while (!ExpressionEvaluator.IsNullOrEmpty(token = tokenizer.GetNextToken())) {
          switch (tokenizer.Type()) {
            case TokenText: {
              opStack.Push(new NumericTextNode(tokenizer.Position(), token, iFlags));
              break;
            }
            case TokenString: {
              opStack.Push(new StringLiteralNode(tokenizer.Position(), token, iFlags));
              break;
            }
            case TokenOperator: {
              // topPriority still holds the previous operator's code here, which lets a '-' right
              // after ')' be read as Subtract.
              topPriority = GetPriority(token, prev, topPriority);
              if (topPriority > 10) {
                // Pending operators of a tighter or the same group as the new one are reduced
                // first, so operators of one group associate left; for * (31) the limit is 40, so
                // any pending code from 11 to 39 is reduced but 41 is not.
                int loweri = (topPriority / 10 + 1) * 10;

                // For unary codes 11 to 13 the limit would be 20; lowering it to 10 makes the loop
                // below reduce nothing, so a prefix operator never reduces what precedes it. A
                // pending unary is still reduced by a later **, so -2**2 parses as (-2)**2.
                if (loweri == ExponentBase)
                  loweri = 10;

                int lowerp;
                while ((lowerp = GetPriority(priorityStack)) < loweri && lowerp > 10) {
                  HandleTopPriority(opStack, lowerp, iFlags);
                }

                // GetPriority(stack) pops, so the code that ended the loop must be pushed back
                // beneath the new operator.
                priorityStack.Push(lowerp);
                priorityStack.Push(topPriority);
              }
              else if (topPriority == OpenParen) {
                // The 1 on the stack stops the reduction loops, which only reduce codes over 10.
                priorityStack.Push(topPriority);
              }
              else if (topPriority == CloseParen) {
                // Reduces everything back to the matching '('; that popped 1 is not pushed back,
                // which removes the parenthesis.
                int lowerp;
                while ((lowerp = GetPriority(priorityStack)) > 10)
                  HandleTopPriority(opStack, lowerp, iFlags);
              }
              break;
            }
            default: {
              throw new ExpressionException(tokenizer.Position(), "Unknown token: " + token + ".");
            }
          }

          // Kind of this token, read by GetPriority at the next operator to tell binary from unary
          // minus.
          prev = tokenizer.Type();
        }

        // Reduces every pending operator; the last one reduced becomes the root, and its code is
        // kept as mainPriority. A statement with no operator outside parentheses leaves it at -1.
        while ((topPriority = GetPriority(priorityStack)) < EndMarker) {
          mainPriority = topPriority;
          HandleTopPriority(opStack, topPriority, iFlags);
        }
      } catch (ExpressionException ex) {
        // Errors raised without a position, such as those from GetPriority or HandleTopPriority,
        // get the tokenizer's current position.
        if (ex.GetPosition() == -1)
          ex.SetPosition(tokenizer.Position());
        throw ex;
      } catch (Exception ex) {
        throw new ExpressionException(tokenizer.Position(), ExpressionEvaluator.GetMessage(ex));
      }

      // check the number of items remaining in the stack
      if (opStack.Size() != 1) {
        // More than one node left means operands with no operator between them; for example, '1 2'
        // leaves two.
        throw new ExpressionException(-1, "Invalid expression");
      }

      ExpressionNode ret = (ExpressionNode)opStack.Pop();
      ret.OperatorCode = mainPriority;

      return ret;
    }

    // Public methods
    public string EvaluateText(string[] saArgs) {
      object obj = Evaluate(saArgs);
      // A result equal to ErrorText is turned into an exception carrying this node's position.
      if (Equals(obj, ErrorText)) {
        throw new ExpressionException(this.GetPosition(),
          "Unable to evaluate the expr. Index: " + this.GetPosition() + ".");
      }

      string ret;

      if (IsFlagSet() && !IsNumber(obj)) {
        ret = Convert.ToString(obj);
      }
      else {
        double d = ToDouble(obj);
        // When the root is a comparison, logical or regex operator, a numeric result prints as
        // true if positive and false otherwise, so 1 gives true and 0 or -1 gives false; other
        // results go through FormatDouble.
        if (IsNumber(obj) == true &&
          (this.OperatorCode == LessThan
          || this.OperatorCode == LessOrEqual
          || this.OperatorCode == GreaterOrEqual
          || this.OperatorCode == GreaterThan
          || this.OperatorCode == Equal
          || this.OperatorCode == NotEqual
          || this.OperatorCode == LogicalAnd
          || this.OperatorCode == LogicalOr
          || this.OperatorCode == LogicalNot
          || this.OperatorCode == RegexMatch
          || this.OperatorCode == RegexNotMatch)) {
          ret = d > 0 ? "true" : "false";
        }
        else {
          ret = ExpressionEvaluator.FormatDouble(d);
        }
      }

      return ret;
    }

    protected internal bool IsFlagSet() {
      return ((Flags & UnaryFlag) == UnaryFlag);
    }

    /// <summary>
    /// Pops rather than peeks; callers push back any value they need to keep.
    /// </summary>
    private static int GetPriority(OperandStack stack) {
      return (int)stack.Pop();
    }

    private static int GetPriority(String token, int prev, int upper) {
      if (token.Equals("("))
        return OpenParen;

      if (token.Equals(")"))
        return CloseParen;

      if (token.Equals("-")) {
        // Minus is binary after an operand or right after ')'; elsewhere, such as at the start or
        // after another operator, it is unary.
        return (prev == TokenText || upper == CloseParen) ? Subtract : UnaryMinus;
      }

      if (token.Equals("!"))
        return LogicalNot;

      if (token.Equals("~"))
        return BitwiseNot;

      if (token.Equals("**"))
        return Power;

      if (token.Equals("*")) {
        return Multiply;
      }

      if (token.Equals("/"))
        return Divide;

      if (token.Equals("%")) {
        return Modulo;
      }

      if (token.Equals("\\"))
        return IntegerDivide;

      if (token.Equals("+"))
        return Add;

      if (token.Equals("<")) {
        return LessThan;
      }
      else if (token.Equals("<=")) {
        return LessOrEqual;
      }

      if (token.Equals(">=")) {
        return GreaterOrEqual;
      }
      else if (token.Equals(">")) {
        return GreaterThan;
      }

      if (token.Equals("==")) {
        return Equal;
      }
      else if (token.Equals("!=")) {
        return NotEqual;
      }
      else if (token.Equals("=~")) {
        return RegexMatch;
      }
      else if (token.Equals("=#")) {
        return RegexNotMatch;
      }

      if (token.Equals("&"))
        return BitAnd;

      if (token.Equals("^"))
        return BitXor;

      if (token.Equals("|"))
        return BitOr;

      if (token.Equals("&&"))
        return LogicalAnd;

      if (token.Equals("||"))
        return LogicalOr;

      throw new ExpressionException(-1, "Cannot parse operator: " + token + ".");
    }

    /// <summary>
    /// Inverse of GetPriority, used here only to name the operator in error messages.
    /// </summary>
    private static string OperatorToString(int priority) {
      switch (priority) {
        case OpenParen:
          return "(";
        case CloseParen:
          return ")";
        case UnaryMinus:
          return "-";
        case LogicalNot:
          return "!";
        case BitwiseNot:
          return "~";
        case Power:
          return "**";
        case Multiply:
          return "*";
        case Divide:
          return "/";
        case Modulo:
          return "%";
        case IntegerDivide:
          return "\\";
        case Add:
          return "+";
        case Subtract:
          return "-";
        case LessThan:
          return "<";
        case LessOrEqual:
          return "<=";
        case GreaterOrEqual:
          return ">=";
        case GreaterThan:
          return ">";
        case Equal:
          return "==";
        case NotEqual:
          return "!=";
        case RegexMatch:
          return "=~";
        case RegexNotMatch:
          return "=#";
        case BitAnd:
          return "&";
        case BitXor:
          return "^";
        case BitOr:
          return "|";
        case LogicalAnd:
          return "&&";
        case LogicalOr:
          return "||";
      }
      throw new ExpressionException(-1, "Unknown operator index.");
    }

    /// <summary>
    /// The operand pushed last is popped first, so for a binary operator o1 is the right-hand
    /// operand and o2 the left, and they go to BinaryNode in that order. A unary operator takes
    /// only o1.
    /// </summary>
    private static void HandleTopPriority(OperandStack opStack, int priority, int iFlags) {
      if (opStack.Size() < 1) {
        throw new ExpressionException(-1, "Missing operands for " +
            OperatorToString(priority) + ".");
      }

      ExpressionNode o1 = (ExpressionNode)opStack.Pop(), o2;
      if (priority == UnaryMinus || priority == LogicalNot
          || priority == BitwiseNot) {
        opStack.Push(new UnaryNode(priority, o1, iFlags));
      }
      else {
        if (opStack.Size() < 1) {
          throw new ExpressionException(-1, "Missing operands for " +
              OperatorToString(priority) + ".");
        }
        o2 = (ExpressionNode)opStack.Pop();

        opStack.Push(new BinaryNode(priority, o1, o2, iFlags));
      }
    }

    protected internal static bool IsNumber(Object o) {
      return (o is double || o is int);
    }

    protected internal static double ToDouble(Object o) {
      if (o is double)
        return (double)o;
      else if (o is int)
        return (int)o;
      else return double.NaN;
    }
  }
}
