using System.Security.Cryptography;

namespace Ciphers { 
/// <summary>
/// A three-field SEQUENCE of bit strings: Header, Value2, Trailer, in that order.
/// </summary>
internal sealed class DateTimeEncoding : Asn1Element {
  internal Asn1BitStringElement Header = new Asn1BitStringElement();
  internal Asn1BitStringElement Value2 = new Asn1BitStringElement();
  internal Asn1BitStringElement Trailer = new Asn1BitStringElement();

  public DateTimeEncoding()
   {
    Tag = 48;
  }

  /// <summary>
  ///  encodes this instance and places it into its DER extended byte buffer.
  /// </summary>
  public override void Encode(BerStream i)
   {
    // Fields are built in a scratch stream so the outer tag and length wrap exactly these three.
    BerStream k = new BerStream();
    Header.Encode((BerStream)k);
    this.Value2.Encode((BerStream)k);
    Trailer.Encode((BerStream)k);
    ((BerStream)k).SetTag(Tag);
    i.WriteSegment(((BerStream)k).BuildEncoded());
  }

  /// <summary>
  ///  Attempts to decode this instance from its DER extended byte buffer.
  /// </summary>
  protected internal override int ReadValue(byte[] i, int k)
   {
    // Decoding follows encode order; an unfinished field returns its position and leaves the later
    // fields unread.
    k= Header.ReadElement(i, k);
    int l;
    if (!Header.IsDone)
     {
      l= k;
    }
    else {
      k= this.Value2.ReadElement(i, k);
      if (!this.Value2.IsDone)
       {
        l= k;
      }
      else {
        k = Trailer.ReadElement(i, k);
        if (!Trailer.IsDone)
         {
          l = k;
        }
        else {
          // The end marker is consumed only after Trailer completes.
          k = this.SkipEndMarker(i, k);
          l = k;
        }
      }
    }
    return l;
  }

} //DateTimeEncoding 

} //namespace
