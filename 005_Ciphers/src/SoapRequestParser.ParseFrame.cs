namespace Ciphers
{
  internal sealed partial class SoapRequestParser
  {
    internal sealed class ParseFrame
    {
      internal ArgumentTable Node;
      internal object Payload;
      internal int Position;

      internal ParseFrame()
      {
      }
    }
  }
}
