/*
 * Applies a one-operand operation to the result of the child node stored in Parent. Code 11
 * negates, code 12 gives 1 only for values of zero or below, and code 13 complements the truncated
 * int, so 5 gives -6. A non-numeric operand or any other code yields ErrorText. The static helpers
 * cast their argument and call Close, File.GetLastWriteTime or float.TryParse, and ignore their
 * key parameters.
 */
using System;
using System.Globalization;
using System.IO;
namespace Ciphers
{
 internal sealed partial class UnaryNode : ExpressionNode
 {
  private int operation;
  public UnaryNode(int operation, ExpressionNode operand, int options) : base(options)
  {
   this.operation = operation;
   Parent = operand;
  }
  protected internal override object Evaluate(string[] args)
  {
   object operand = Parent.Evaluate(args);
   if (ExpressionNode.IsNumber(operand))
   {
    double value = ExpressionNode.ToDouble(operand);
    switch (this.operation)
    {
     case 11:
      return 0d - value;
     case 12:
      return value > 0d ? 0 : 1;
     case 13:
      return ~(int)value;
    }
   }
   return ErrorText;
  }
  public override int GetPosition()
  {
   return Parent.GetPosition();
  }
  internal static void CloseReader<T0>(T0 reader, int keyA, char keyB) where T0 : System.Data.Common.DbDataReader
  {
   reader.Close();
  }
  internal static DateTime GetFileTimestamp<T0>(T0 path, short keyA, int keyB) where T0 : class
  {
   return File.GetLastWriteTime((string)(object)path);
  }
  internal static bool TryParseSingle<T0, T1>(T0 text, NumberStyles styles, T1 provider, ref float result, int keyA, short keyB) where T0 : class where T1 : IFormatProvider
  {
   return float.TryParse((string)(object)text, styles, provider, out result);
  }
 }
}
