namespace Ciphers { 
/// <summary>
/// One extra prime record: prime, exponent and coefficient, in that order.
/// </summary>
internal sealed class OtherPrimeInfo : Asn1Element {
  internal Asn1IntegerElement Prime = new Asn1IntegerElement();
  internal Asn1IntegerElement Exponent = new Asn1IntegerElement();
  internal Asn1IntegerElement Coefficient = new Asn1IntegerElement();

  public OtherPrimeInfo()
   {
    Tag = 48;
  }

  /// <summary>
  ///  encodes this OtherPrimeInfo instance and places it into its DER extended byte buffer.
  /// </summary>
  public override void Encode(BerStream g)
   {
    // The three integers go into a scratch stream first so the SEQUENCE length covers exactly
    // them.
    BerStream i = new BerStream();
    this.Prime.Encode((BerStream)i);
    Exponent.Encode((BerStream)i);
    Coefficient.Encode((BerStream)i);
    (i).SetTag(Tag);
    g.WriteSegment((i).BuildEncoded());
  }

  /// <summary>
  ///  Attempts to decode an OtherPrimeInfo from its DER extended byte buffer.
  /// </summary>
  protected internal override int ReadValue(byte[] g, int i)
   {
    // Fields are read in encode order; the position after the first unfinished field is returned
    // and the rest are skipped.
    i= this.Prime.ReadElement(g, i);
    int k;
    if (!this.Prime.IsDone)
     {
      k = i;
    }
    else {
      i= Exponent.ReadElement(g, i);
      if (!Exponent.IsDone)
       {
        k = i;
      }
      else {
        i= Coefficient.ReadElement(g, i);
        if (!Coefficient.IsDone)
         {
          k = i;
        }
        else {
          // The end marker is consumed only after all three fields are done.
          i = this.SkipEndMarker(g, i);
          k= i;
        }
      }
    }
    return k;
  }

} //OtherPrimeInfo 
} //namespace
