using System;

namespace Ciphers { 
/// <summary>
/// A SEQUENCE of OtherPrimeInfo entries, encoded in list order.
/// </summary>
internal sealed partial class OtherPrimeInfoList : SegmentGroup {
  public OtherPrimeInfoList()
   {
    Tag = 48;
  }

  /// <summary>
  ///  encodes this OtherPrimeInfos instance and places it into its DER extended byte buffer.
  /// </summary>
  public override void Encode(BerStream g)
   {
    BerStream i = new BerStream();
    for (int k= 0; (k < Children.Y()); k++)
     {
      // A child of any other type stops encoding with code 222 before anything reaches g.
      if (!(Children.x(k) is OtherPrimeInfo))
       {
        throw new CodecException(222, "Type validation error in OtherPrimeInfos.");
      }
      ((OtherPrimeInfo)Children.x(k)).Encode( (BerStream)i);
    }
    i.SetTag(Tag);
    g.WriteSegment(((BerStream)i).BuildEncoded());
  }

  /// <summary>
  ///  Creates a new element of the appropriate class for this type.
  /// </summary>
  protected internal override Asn1Element CreateItem()
   {
    return new OtherPrimeInfo();
  }

} //OtherPrimeInfoList 
} //namespace
