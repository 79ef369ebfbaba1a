/*
 * Reuses the now formatter unchanged and adds a nested holder for plug operands.
 */
using Asn1Codec;
using execmodel;

namespace MelmeTro.Formatters
{
  public class date : now
  {
    internal sealed class DateOperandHolder
    {
      internal TypedList<IPlugOperand> Operands;
    }
  }
}
