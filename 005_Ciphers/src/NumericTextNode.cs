/*
 * Leaf node that turns its text into a number, either straight from the text or, after the "@p"
 * check, from an entry of args chosen by the number after the first two characters. Any failure,
 * including a missing or out-of-range parameter, ends in an ExpressionException carrying this
 * node's Position.
 */
using System;
namespace Ciphers
{
 internal sealed partial class NumericTextNode : ExpressionNode
 {
  private string text;
  internal int Position;
  public NumericTextNode(int position, string text, int options) : base(options)
  {
   this.Position = position;
   this.text = text;
  }
  protected internal override object Evaluate(string[] args)
  {
   try
   {
    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(this.text, "@p", 155, 234))
    {
     string number = ByteConverter.SubstringFromIndex(this.text, 2);
     // od falls back to -1, giving -2 and no lookup; a number of 2 gives index 1, so args[1] is
     // read.
     int index = ExpressionEvaluator.od(number, -1) - 1;
     if (args != null && args.Length > 0 && index > -1)
     {
      return ExpressionEvaluator.oq(args[index], 0d);
     }
    }
    else
    {
     return ExpressionEvaluator.oq(this.text, 0d);
    }
   }
   catch (Exception)
   {
   }
   // Reached when a parameter cannot be resolved or any step above throws, since the catch
   // swallows the error.
   throw new ExpressionException(this.Position, Pbkdf2.JoinStrings<string, string, string>("Unable to convert the value [", this.text, "] to a double.", 'ʈ', 'ʀ'));
  }
  public override int GetPosition()
  {
   return this.Position;
  }
 }
}
