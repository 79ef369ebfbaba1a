/*
 * A counter kept in the inherited integer value: the constructor sets it to zero, Increment adds
 * one and ReadCount returns the current count.
 */
namespace Asn1Codec
{
  internal class LongValue : execmodel.Value
  {

    internal execmodel.IValue counter;

    public LongValue(object value) : base(value, -99)
    {
      base.IntegerValue = 0L;
    }
    public void Increment()
    {
      base.IntegerValue++;
    }
    public long ReadCount()
    {
      return base.IntegerValue;
    }
  }
}
