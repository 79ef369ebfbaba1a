
namespace MelmeTro
{
  #region class MirorelIntegerString
  internal class MirorelIntegerString : MirorelAsnType
  {
    // Members

    private const int INTEGER_BUF_LEN=4; //stored as a 32 bit integer
    internal int int32_;

    // Constructors

    public MirorelIntegerString()
    {
      tag_ = 2;
    }

    // Decoding

    protected internal override void Decode_End()
    {
      // Content longer than 4 bytes cannot fit in int32_ and is rejected.
      if (length_ > INTEGER_BUF_LEN)	// Error if integer is longer than we can handle.
        throw new MirorelAsnException(ERR_DECODE,"Error decoding.");

      // Sign-extends from the first content byte. For example, 0xFF 0x7F gives -129.
      int32_ = (value_[0]&0x80) != 0 ? -1 : 0;
      for (int i=0; i < length_; i++)
        int32_ = (int32_ << 8) | (value_[i] & 0xFF);
    }

    // Encoding

    public override void Encode(MirorelEncoder encoder)
    {
      encoder.BaseOut(int32_, tag_);
    }
  }
  #endregion
}
