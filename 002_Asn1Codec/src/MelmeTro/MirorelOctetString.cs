
/*
 * Keeps the base raw-byte handling and its default tag 5.
 */
namespace MelmeTro
{
  #region class MirorelOctetString

  internal class MirorelOctetString : MirorelAsnType
  {
    public MirorelOctetString()
    {
    }
  }

  #endregion
}
