/*
 * Exception raised while evaluating an expression, carrying the position it relates to, which
 * callers can read or replace. HasPathShape only casts its argument to string and checks
 * Path.IsPathRooted; its key parameters are ignored.
 */
using System.IO;
namespace Ciphers
{
 internal class ExpressionException : System.Exception
 {
  private int position;
  public ExpressionException(int position)
  {
   this.position = position;
  }
  public ExpressionException(int position, string message) : base(message)
  {
   this.position = position;
  }
  public int GetPosition()
  {
   return position;
  }
  public void SetPosition(int position)
  {
   this.position = position;
  }
  internal static bool HasPathShape<T0>(T0 path, int keyA, int keyB) where T0 : class
  {
   return Path.IsPathRooted((string)(object)path);
  }
 }
}
