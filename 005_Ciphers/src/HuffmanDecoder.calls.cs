namespace Ciphers
{
  internal sealed partial class HuffmanDecoder
  {
    internal sealed class DecodeState
    {
      internal bool Complete;
      internal string Text;
    }
  }
}
