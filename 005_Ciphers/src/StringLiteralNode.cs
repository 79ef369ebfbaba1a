/*
 * Leaf node that returns its stored string unchanged whatever args are passed, and reports the
 * position given at construction. ScanState is a plain holder of start, length, depth and a byte
 * buffer, with no logic of its own.
 */
using System;
namespace Ciphers
{
 internal sealed class StringLiteralNode : ExpressionNode
 {
  private string value;
  internal int Position;
  public StringLiteralNode(int position, string value, int options) : base(options)
  {
   this.Position = position;
   this.value = value;
  }
  protected internal override object Evaluate(string[] args)
  {
   return this.value;
  }
  public override int GetPosition()
  {
   return this.Position;
  }
  internal sealed class ScanState
  {
   internal int Start;
   internal int Length;
   internal int Depth;
   internal byte[] Buffer;
   internal ScanState()
   {
   }
  }
 }
}
