using Certificate = Asn1Codec.Certificate;
namespace Ciphers
{
  internal sealed partial class HuffmanDecoder
  {
    [System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct DecoderContext
    {
      internal Certificate Source;
      internal int Start;
      internal int Limit;
      internal int Index;
      internal int Length;
      internal string Name;
      internal string Val;
      internal string Query;
      internal string Authority;
      internal string Fragment;
      internal byte[] Buffer;
      internal System.IO.StringWriter Output;
    }

    internal sealed class DecodeState
    {
      internal bool Complete;
      internal string Text;
    }
  }
}
