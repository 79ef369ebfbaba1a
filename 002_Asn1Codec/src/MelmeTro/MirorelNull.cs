
namespace MelmeTro
{
  #region class MirorelNull
  /// <summary>
  /// Use this class to encode/decode NULL types.  This is an ASN.1 primitive type.
  /// </summary>
	internal sealed class MirorelNull : MirorelAsnType
  {
    public MirorelNull()
    {
      tag_ = 5;
    }

    public override void Encode(MirorelEncoder encoder)
    {
      encoder.NullOut(tag_);
    }

    /// <summary>
    /// NULL must have zero length. The base Decode returns before reaching here on length 0, so any
    /// call means malformed input.
    /// </summary>
    protected internal override int DecodeValue(byte[] buf, int offset)
    {
      if (length_ != 0)
        throw new MirorelAsnException(ERR_DECODE, "Error decoding: malformed NULL.");
      return offset;
    }
  }

  #endregion
}
