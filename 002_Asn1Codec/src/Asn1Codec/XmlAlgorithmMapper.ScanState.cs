using Asn1Codec;

namespace Asn1Codec
{
	internal partial class XmlAlgorithmMapper
	{
    internal sealed class ScanState
    {
      internal int Position;
      internal int Length;
      internal int Level;
      internal ContextState Node;

      internal ScanState()
      {
      }
    }
	}
}
