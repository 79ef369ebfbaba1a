/*
 * Encodes and decodes a SEQUENCE (tag 48) holding a version element, eight key-component elements
 * in a fixed order, and an optional trailing list of OtherPrimeInfo entries. Encode writes the
 * list only when its flag is set. ReadValue reads the mandatory elements in turn and stops at the
 * first one that is not done. After the coefficient, ReadValue peeks once at the next byte to
 * decide whether the list is present. The outcome of that peek is kept in optionalValuesRead and
 * in the list's own flag, both of which last for the life of the instance.
 */
using System;

namespace Ciphers { 
internal sealed class RsaPrivateKey : Asn1Element {
  internal CertificateExtensionEncoder Version = new CertificateExtensionEncoder();
  internal Asn1BitStringElement Modulus = new Asn1BitStringElement();
  internal Asn1BitStringElement PublicExponent = new Asn1BitStringElement();
  internal Asn1BitStringElement PrivateExponent = new Asn1BitStringElement();
  internal Asn1BitStringElement Prime1 = new Asn1BitStringElement();
  internal Asn1BitStringElement Prime2 = new Asn1BitStringElement();
  internal Asn1BitStringElement Exponent1 = new Asn1BitStringElement();
  internal Asn1BitStringElement Exponent2 = new Asn1BitStringElement();
  internal Asn1BitStringElement Coefficient = new Asn1BitStringElement();
  internal OtherPrimeInfoList OtherPrimes = new OtherPrimeInfoList();
  /// <summary>
  /// This flag is never reset. A second ReadValue on the same instance therefore skips the peek and
  /// relies on the OtherPrimes flag left from the first call.
  /// </summary>
  private bool optionalValuesRead = false;  // flag indicating whether we've already attempted to read optional values
  public RsaPrivateKey()
   {
    Tag = 48;
  }

  /// <summary>
  ///  encodes this PrivateKey instance and places it into its DER extended byte buffer.
  /// </summary>
  public override void Encode(BerStream g)
   {
    // All fields are written into a scratch stream so the body can be wrapped under Tag and
    // written to g as one segment.
    BerStream k = new BerStream();
    this.Version.Encode((BerStream)k);
    Modulus.Encode((BerStream)k);
    PublicExponent.Encode((BerStream)k);
    PrivateExponent.Encode((BerStream)k);
    Prime1.Encode((BerStream)k);
    this.Prime2.Encode((BerStream)k);
    Exponent1.Encode((BerStream)k);
    Exponent2.Encode((BerStream)k);
    Coefficient.Encode((BerStream)k);
    // The extra-prime list is written only when flagged, and then under its own tag 48, so a
    // two-prime key omits it entirely.
    if (OtherPrimes.GetBer())
     {
      OtherPrimes.SetTag(48);
      OtherPrimes.Encode((BerStream)k);
    }
    k.SetTag(Tag);
    g.WriteSegment(k.BuildEncoded());
  }

  /// <summary>
  ///  Attempts to decode a PrivateKey from its DER extended byte buffer.
  /// </summary>
  protected internal override int ReadValue(byte[] g, int k)
   {
    int m;
    // The mandatory elements are read in the same order Encode writes them. Any element that is
    // not done ends decoding at the offset reached.
    k= this.Version.ReadElement(g, k);
    if (!this.Version.IsDone)
     {
      m= k;
    }
    else {
      k= Modulus.ReadElement(g, k);
      if (!Modulus.IsDone)
       {
        m= k;
      }
      else {
        k= PublicExponent.ReadElement(g, k);
        if (!PublicExponent.IsDone)
         {
          m= k;
        }
        else {
          k= PrivateExponent.ReadElement(g, k);
          if (!PrivateExponent.IsDone)
           {
            m= k;
          }
          else {
            k= Prime1.ReadElement(g, k);
            if (!Prime1.IsDone)
             {
              m= k;
            }
            else {
              k= this.Prime2.ReadElement(g, k);
              if (!this.Prime2.IsDone)
               {
                m= k;
              }
              else {
                k= Exponent1.ReadElement(g, k);
                if (!Exponent1.IsDone)
                 {
                  m= k;
                }
                else {
                  k= Exponent2.ReadElement(g, k);
                  if (!Exponent2.IsDone)
                   {
                    m= k;
                  }
                  else {
                    k= Coefficient.ReadElement(g, k);
                    if (!Coefficient.IsDone)
                     {
                      m= k;
                    }
                    else {
                      // The presence check for the extra-prime list runs at most once per
                      // instance.
                      if (!optionalValuesRead)
                       {
                        // When the coefficient ends the buffer, there is no byte left to peek at.
                        // The list is then treated as absent, and only SkipEndMarker runs before
                        // returning.
                        if (k >= g.Length)
                         {
                          m = this.SkipEndMarker(g, k);
                          return m;
                        }
                        // ReadOptionalValues only peeks and does not advance k, so the list below
                        // is read starting at this same offset.
                        ReadOptionalValues(g,k);
                      }
                      // For example, if the byte at k is 48, the flag is set and ReadElement
                      // consumes the list from k. Any other byte leaves the flag false, so k goes
                      // straight to SkipEndMarker.
                      if (OtherPrimes.GetBer())
                       {
                          k = OtherPrimes.ReadElement(g, k);
                      }
                      k = this.SkipEndMarker(g, k);
                      m= k;
                    }
                  }
                }
              }
            }
          }
        }
      }
    }
    return m;
  }

  /// <summary>
  ///  extended decoding logic enabling handling of optional element values.
  /// </summary>
  private void ReadOptionalValues(byte[] g, int k)
   {
    // 48 is the tag Encode writes the list under, so finding it right after the coefficient marks
    // the list as present.
    if ((((int)((byte)ReadUnsignedByte(g, k))) == 48))
     {
      OtherPrimes.SetBer(true);
    }
    // The flag is set whether or not the list was found, so the peek is not repeated.
    optionalValuesRead= true;
  }

} //RsaPrivateKey 
} //namespace
