/*
 * Evaluates a two-operand expression node: it evaluates both child nodes with the same args, then
 * dispatches on the integer operation code held in Index. If both results are numbers, the numeric
 * switch applies. Otherwise, when IsFlagSet allows it, each side is turned into text and the
 * string switch applies. Comparison and logical codes yield 1 or 0, and unknown codes yield
 * ErrorText.
 */
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
namespace Ciphers
{
 internal sealed class BinaryNode : ExpressionNode
 {
  /// <summary>
  /// Holds the two children: J is the value passed as right and cxj the one passed as left, and
  /// Evaluate keeps that pairing.
  /// </summary>
  private ListSorter.Operands operands = new ListSorter.Operands();
  public BinaryNode(int operation, ExpressionNode right, ExpressionNode left, int options) : base(options)
  {
   this.operands.J = right;
   this.operands.cxj = left;
   Index = operation;
  }
  protected internal override object Evaluate(string[] args)
  {
   object right = this.operands.J.Evaluate(args);
   object left = this.operands.cxj.Evaluate(args);
   if (ExpressionNode.IsNumber(right) && ExpressionNode.IsNumber(left))
   {
    return EvaluateNumbers(ExpressionNode.ToDouble(right), ExpressionNode.ToDouble(left));
   }
   // Mixed or text operands are only compared as strings when the base flag allows it; otherwise
   // the node reports ErrorText.
   if (!IsFlagSet())
   {
    return ErrorText;
   }
   // Numeric sides go through lP and other values through ConvertToString, so a number on one side
   // still takes part in the string comparison.
   return this.EvaluateStrings(ExpressionNode.IsNumber(right) ? ExpressionEvaluator.lP(ExpressionNode.ToDouble(right)) : MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(right, 960, 991), ExpressionNode.IsNumber(left) ? ExpressionEvaluator.lP(ExpressionNode.ToDouble(left)) : MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(left, 207, 208));
  }
  private object EvaluateStrings(string right, string left)
  {
   object result;
   switch (Index)
   {
   case 41:
    result = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(left, right, 290, 345);
    break;
   case 51:
    // Each comparison maps the sign of CompareText(left, right) to 1 or 0; this one is 1 only for
    // a negative result.
    result = CatchKeyword.CompareText<string, string>(left, right, 90, 111) < 0 ? 1 : 0;
    break;
   case 52:
    int lessOrEqual;
    // A positive result gives 0, so zero or negative gives 1.
    if (CatchKeyword.CompareText<string, string>(left, right, 908, 953) > 0)
    {
     lessOrEqual = 0;
    }
    else
    {
     lessOrEqual = 1;
    }
    result = lessOrEqual;
    break;
   case 53:
    int greaterOrEqual;
    // A negative result gives 0, so zero or positive gives 1.
    if (CatchKeyword.CompareText<string, string>(left, right, 814, 795) < 0)
    {
     greaterOrEqual = 0;
    }
    else
    {
     greaterOrEqual = 1;
    }
    result = greaterOrEqual;
    break;
   case 54:
    result = CatchKeyword.CompareText<string, string>(left, right, 234, 223) > 0 ? 1 : 0;
    break;
   case 61:
    result = ObjectStack.AreStringsEqual<string, string>(left, right, 216, 166) ? 1 : 0;
    break;
   case 62:
    result = ObjectStack.AreStringsEqual<string, string>(left, right, 709, 699) ? 0 : 1;
    break;
   case 63:
    result = WildcardMatcher.MatchPattern(left, right) ? 1 : 0;
    break;
   case 64:
    // right is compiled as the pattern and left is the input, with a new Regex on every
    // evaluation; an invalid pattern makes the Regex constructor throw, and nothing here catches
    // it.
    result = ImportDirective.IsSuccessfulMatch<Group>(CryptoConfigProvider.MatchPattern<string, Regex>(new Regex(right), left, 'Ł', 'ĥ'), 'ư', 458) ? 1 : 0;
    break;
   case 101:
    // ob is tried on both sides first; if it throws, the ld checks decide instead, so this branch
    // always sets result.
    try
    {
     int both;
     if (!ExpressionEvaluator.ob(left, false) || !ExpressionEvaluator.ob(right, false))
     {
      both = 0;
     }
     else
     {
      both = 1;
     }
     result = both;
    }
    catch (Exception)
    {
     int bothText;
     if (ExpressionEvaluator.ld(left) || ExpressionEvaluator.ld(right))
     {
      bothText = 0;
     }
     else
     {
      bothText = 1;
     }
     result = bothText;
    }
    break;
   case 111:
    try
    {
     int either;
     if (!ExpressionEvaluator.ob(left, false) && !ExpressionEvaluator.ob(right, false))
     {
      either = 0;
     }
     else
     {
      either = 1;
     }
     result = either;
    }
    catch (Exception)
    {
     int eitherText;
     if (ExpressionEvaluator.ld(left) && ExpressionEvaluator.ld(right))
     {
      eitherText = 0;
     }
     else
     {
      eitherText = 1;
     }
     result = eitherText;
    }
    break;
   default:
    result = ErrorText;
    break;
   }
   return result;
  }
  private object EvaluateNumbers(double right, double left)
  {
   switch (Index)
   {
   case 21:
    return SessionProvider.PowerScaled(left, right, 770, 879);
   case 31:
    return left * right;
   case 32:
    return left / right;
   case 33:
    return left % right;
   case 34:
    // The quotient is truncated by the int cast, so 7 and 2 give 3 and -7 and 2 give -3.
    return (int)(left / right);
   case 41:
    return left + right;
   case 42:
    return left - right;
   case 51:
    return left < right ? 1 : 0;
   case 52:
    return left <= right ? 1 : 0;
   case 53:
    return left >= right ? 1 : 0;
   case 54:
    return left > right ? 1 : 0;
   case 61:
    return left == right ? 1 : 0;
   case 62:
    return left == right ? 0 : 1;
   case 71:
    // Bitwise codes truncate both doubles to int first, so 5.9 & 3 is 5 & 3 = 1.
    return (int)left & (int)right;
   case 81:
    return (int)left ^ (int)right;
   case 91:
    return (int)left | (int)right;
   case 101:
    // Only values above zero count as true, so 0 and -1 both count as false.
    return left > 0d && right > 0d ? 1 : 0;
   case 111:
    return left > 0d || right > 0d ? 1 : 0;
   default:
    return ErrorText;
   }
  }
  public override int GetPosition()
  {
   // The node's position is taken from the child stored as left.
   return this.operands.cxj.GetPosition();
  }
  [StructLayout(LayoutKind.Auto)]
  internal struct OperandPair
  {
   internal ArgumentTable Value;
  }
 }
}
