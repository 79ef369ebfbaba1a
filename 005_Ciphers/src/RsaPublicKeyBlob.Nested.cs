using ValuePair = Asn1Codec.ObjectPair;

namespace Ciphers
{
  internal sealed partial class RsaPublicKeyBlob
  {
    internal sealed class KeyEntry
    {
      internal ValuePair KeyProvider;
      internal string KeyLabel;

      internal KeyEntry()
      {
      }
    }

    internal sealed class KeyMarker
    {
      internal char KeySymbol;
      internal int KeyOffset;

      internal KeyMarker()
      {
      }
    }
  }
}
