
/*
 * ASN.1 INTEGER with tag 2 that encodes its raw content bytes and exposes them as a
 * MirorelBigInteger built with a first argument of 1.
 */
namespace MelmeTro
{
  #region class MirorelInteger
  internal class MirorelInteger : MirorelAsnType
  {
    public MirorelBigInteger ToBigInteger()
    {
      MirorelBigInteger value = new MirorelBigInteger(1, value_);
      return value;
    }

    public MirorelInteger()
    {
      tag_ = 2;
    }

    public override void Encode(MirorelEncoder encoder)
    {
      encoder.Out(value_, tag_);
    }
  }
  #endregion
}
