
/*
 * Accepts a value under any tag and keeps the tag it read for re-encoding.
 */
namespace MelmeTro
{
  #region class MirorelDataRecord

  internal sealed class MirorelDataRecord : MirorelAsnType
  {
    public MirorelDataRecord()
    {
      check_tag_ = false;
    }

    protected internal override void Decode_End()
    {
      AdoptTag();
    }
  }

  #endregion
}
