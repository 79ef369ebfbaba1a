using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys.Internal.Public;
using PacketBuffer = Asn1Codec.PacketBuffer;
using ValuePair = Asn1Codec.ObjectPair;
using RsaKeyBase = Asn1Codec.RsaKeyBase;

namespace Ciphers
{
  /// <summary>
  /// Two-block public blob with the exponent before the modulus. The caller's buffer position
  /// advances past both blocks.
  /// </summary>
  internal sealed class RsaPublicKeyBlob : RsaKeyBase
  {
    public RsaPublicKeyBlob(PacketBuffer e, string g)
    {
      try
      {
        PublicExponent = new Asn1Codec.BigNumber(1, e.ReadLengthPrefixedBytes());
        this.Modulus = new Asn1Codec.BigNumber(1, e.ReadLengthPrefixedBytes());
      }
      catch (System.Exception)
      {
        System.IComparable<string> k = "Error decoding key: password was incorrect.";
        throw new Asn1Codec.OpmlException(280, (object)k as string);
      }
      ValidateKey(g);
    }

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
