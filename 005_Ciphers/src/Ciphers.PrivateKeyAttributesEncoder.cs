using System;

namespace Ciphers { 
/// <summary>
/// A SEQUENCE of PairEncoder children; tag 48 is the universal constructed SEQUENCE tag.
/// </summary>
internal sealed class PrivateKeyAttributesEncoder : SegmentGroup {
  public PrivateKeyAttributesEncoder()
   {
    Tag = 48;
  }

  /// <summary>
  ///  encodes this PrivateKeyAttributes instance and places it into its DER extended byte buffer.
  /// </summary>
  public override void Encode(BerStream g)
   {
    BerStream i = new BerStream();
    // Children are written in list order into a scratch stream, so the outer header can carry
    // their total length.
    for (int k= 0; (k < Children.Y()); k++)
     {
      // Any child of another type aborts the whole encode with code 222; nothing is written to g.
      if (!(Children.x(k) is PairEncoder))
       {
        throw new CodecException(222, "Type validation error in PrivateKeyAttributes.");
       }
      ((PairEncoder)Children.x(k)).Encode( (BerStream)i);
    }
    i.SetTag(Tag);
    g.WriteSegment( i.BuildEncoded());
  }

  /// <summary>
  ///  Creates a new element of the appropriate class for this type.
  /// </summary>
  protected internal override Asn1Element CreateItem()
   {
    return new PairEncoder();
  }

} //PrivateKeyAttributesEncoder 
} //namespace
