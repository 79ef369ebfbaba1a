using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Net.Sockets;

namespace Ciphers { 
/// <summary>
/// A two-field SEQUENCE of bit strings, Name then Payload.
/// </summary>
internal sealed class SocketEndpointEncoding : Asn1Element {
  internal Asn1BitStringElement Name = new Asn1BitStringElement();
  internal Asn1BitStringElement Payload = new Asn1BitStringElement();
  public SocketEndpointEncoding()
   {
    Tag = 48;
  }

  /// <summary>
  ///  encodes this instance and places it into its DER extended
  ///          byte buffer.
  /// </summary>
  public override void Encode(BerStream g)
   {
    // Name precedes Payload; ReadValue reads them in the same order.
    BerStream i = new BerStream();
    Name.Encode((BerStream)i);
    this.Payload.Encode((BerStream)i);
    ((BerStream)i).SetTag(Tag);
    g.WriteSegment((i).BuildEncoded());
  }

  /// <summary>
  ///  Attempts to decode this instance from its DER extended byte buffer.
  /// </summary>
  protected internal override int ReadValue(byte[] g, int i)
   {
    // An unfinished Name returns its position without touching Payload.
    i = Name.ReadElement(g, i);
    int k;
    if (!this.Name.IsDone)
     {
      k = i;
    }
    else {
      i = this.Payload.ReadElement(g, i);
      if (!this.Payload.IsDone)
       {
        k = i;
      }
      else {
        // The end marker is consumed only once both fields are done.
        i = this.SkipEndMarker(g, i);
        k = i;
      }
    }
    return k;
  }
} //SocketEndpointEncoding 
} //namespace
