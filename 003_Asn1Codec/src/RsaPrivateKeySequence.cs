/*
 * Encodes and decodes an RSA private key SEQUENCE: a version field, eight fields from Modulus to
 * Coefficient, and an optional trailing OtherPrimes list. Encoding writes the fixed fields in
 * order and adds OtherPrimes only when its valid flag is set. Decoding reads the same fields, then
 * on its first pass looks at the next byte to decide whether an OtherPrimes list follows.
 * IsOptional serves as state: false means that check has not yet run for this object.
 */
namespace Asn1Codec {
  using System;
  using System.Net.Mail;
  using System.Net.Sockets;
  using System.Runtime.Remoting;
  using System.Web;
  using System.Xml.Serialization;
  using System.Web.SessionState;
  using System.Web.UI;
  using System.Xml.XPath;
  using System.Windows.Forms;

  internal sealed class RsaPrivateKeySequence : Asn1Reader {
    
    internal EmptyField Version = new EmptyField();
    internal Asn1StatusWriter Modulus = new Asn1StatusWriter();
    internal Asn1StatusWriter PublicExponent = new Asn1StatusWriter();
    internal Asn1StatusWriter PrivateExponent = new Asn1StatusWriter();
    internal Asn1StatusWriter Prime1 = new Asn1StatusWriter();
    internal Asn1StatusWriter Prime2 = new Asn1StatusWriter();
    internal Asn1StatusWriter Exponent1 = new Asn1StatusWriter();
    internal Asn1StatusWriter Exponent2 = new Asn1StatusWriter();
    internal Asn1StatusWriter Coefficient = new Asn1StatusWriter();
    /// <summary>
    /// Its valid flag decides whether the list is written and read, and CheckOtherPrimes sets it
    /// while decoding.
    /// </summary>
    internal OtherPrimeInfosEncoder OtherPrimes = new OtherPrimeInfosEncoder();

    public RsaPrivateKeySequence() {
      // IsOptional starts false so that the first decode pass runs CheckOtherPrimes, which sets it
      // to true.
      IsOptional = false;
      ExpectedTag = 0x30;
    }

    public override void Encode(BerCodec encoder) {
      BerCodec codec = new BerCodec();
      Version.Encode(codec);
      Modulus.Encode(codec);
      PublicExponent.Encode(codec);
      PrivateExponent.Encode(codec);
      Prime1.Encode(codec);
      Prime2.Encode(codec);
      Exponent1.Encode(codec);
      Exponent2.Encode(codec);
      Coefficient.Encode(codec);
      // Other primes are written only when marked valid, with the list's own 0x30 tag.
      if (OtherPrimes.ReadIsValid()) {
        OtherPrimes.SetTag(0x30);
        OtherPrimes.Encode(codec);
      }
      codec.SetTag(ExpectedTag);
      encoder.WriteEncoded(codec.EncodeValue());
    }

    protected internal override int DecodeContent(byte[] data, int offset) {
      offset = Version.Decode(data, offset);
      if (!Version.IsComplete) {
        return offset;
      }
      offset = Modulus.Decode(data, offset);
      if (!Modulus.IsComplete) {
        return offset;
      }
      offset = PublicExponent.Decode(data, offset);
      if (!PublicExponent.IsComplete) {
        return offset;
      }
      offset = PrivateExponent.Decode(data, offset);
      if (!PrivateExponent.IsComplete) {
        return offset;
      }
      offset = Prime1.Decode(data, offset);
      if (!Prime1.IsComplete) {
        return offset;
      }
      offset = Prime2.Decode(data, offset);
      if (!Prime2.IsComplete) {
        return offset;
      }
      offset = Exponent1.Decode(data, offset);
      if (!Exponent1.IsComplete) {
        return offset;
      }
      offset = Exponent2.Decode(data, offset);
      if (!Exponent2.IsComplete) {
        return offset;
      }
      offset = Coefficient.Decode(data, offset);
      if (!Coefficient.IsComplete) {
        return offset;
      }
      // On the first pass, if the data ends right after Coefficient, the method finishes through
      // SkipEndOfContents without setting IsOptional. For example, with a data length of 100 and
      // an offset of 100 after Coefficient, it returns straight away.
      if (!IsOptional) {
        if (offset >= data.Length) {
          return base.SkipEndOfContents(data, offset);
        }
        CheckOtherPrimes(data, offset);
      }
      // If the byte after Coefficient was 0x30, the list is decoded here; any other byte leaves it
      // unread. On later passes, with IsOptional already true, the flag left by an earlier pass
      // decides.
      if (OtherPrimes.ReadIsValid()) {
        offset = OtherPrimes.Decode(data, offset);
      }
      offset = base.SkipEndOfContents(data, offset);
      return offset;
    }

    private void CheckOtherPrimes(byte[] data, int offset) {
      // Only a SEQUENCE tag (0x30) marks an OtherPrimes list. The flag is never cleared here, so a
      // true value set earlier stays.
      if (ReadByte(data, offset) == 0x30) {
        OtherPrimes.SetIsValid(true);
      }

      // IsOptional becomes true whatever the byte was, so later DecodeContent calls skip this
      // check unless IsOptional is set back to false.
      IsOptional = true;
    }
  }
}
