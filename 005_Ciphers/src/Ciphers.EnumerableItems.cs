namespace Ciphers { 
/// <summary>
/// A two-field SEQUENCE, Header then Body, both bit strings.
/// </summary>
internal sealed class EnumerableItems : Asn1Element {
  internal Asn1BitStringElement Header = new Asn1BitStringElement();
  internal Asn1BitStringElement Body = new Asn1BitStringElement();

  public EnumerableItems() {
    Tag = 48;
  }

  /// <summary>
  ///  encodes this instance and places it into its DER extended byte buffer.
  /// </summary>
  public override void Encode(BerStream g) {
    BerStream i = new BerStream();
    this.Header.Encode((BerStream)i);
    Body.Encode((BerStream)i);
    ((BerStream)i).SetTag(Tag);
    g.WriteSegment(i.BuildEncoded());
  }

  /// <summary>
  ///  Attempts to decode this instance from its DER extended byte buffer.
  /// </summary>
  protected internal override int ReadValue(byte[] g, int i) {
    // Body is read only once Header is done, matching the order Encode writes them.
    i= this.Header.ReadElement(g, i);
    int k;
    if (!this.Header.IsDone) {
      k = i;
    }
    else {
      i= Body.ReadElement(g, i);
      if (!Body.IsDone)
       {
        k = i;
      }
      else {
        // The end marker is skipped only when both fields completed; otherwise the partial
        // position is returned.
        i = this.SkipEndMarker(g, i);
        k = i;
      }
    }
    return k;
  }

} //EnumerableItems 
} //namespace
