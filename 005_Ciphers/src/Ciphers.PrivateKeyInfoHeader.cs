/*
 * Encodes and decodes a SEQUENCE (tag 48) of four parts in a fixed order: a version, a NameHolder,
 * a SubjectPublicKeyInfo and an attribute set. The constructor retags the attribute set as 160.
 * Encode writes the parts into a scratch stream, then wraps them under the outer tag. ReadValue
 * reads the parts in the same order and stops at the first one that does not complete. The
 * one-letter properties expose the same four objects.
 */
using System;

namespace Ciphers { 
internal sealed class PrivateKeyInfoHeader : Asn1Element {
  internal CertificateExtensionEncoder Version = new CertificateExtensionEncoder();
  internal NameHolder AlgorithmIdentifier = new NameHolder();
  internal SubjectPublicKeyInfo PrivateKeyData = new SubjectPublicKeyInfo();
  internal AttributeTypeSet Attributes = new AttributeTypeSet();

  // the fields above under the names the certificate request code uses
  internal CertificateExtensionEncoder S { get { return Version; } set { Version = value; } }
  /// <summary>
  /// Like S, the properties J, F and B read and write the backing fields directly. Assigning one
  /// replaces the object that Encode and ReadValue then use.
  /// </summary>
  internal NameHolder J { get { return AlgorithmIdentifier; } set { AlgorithmIdentifier = value; } }
  internal SubjectPublicKeyInfo F { get { return PrivateKeyData; } set { PrivateKeyData = value; } }
  internal AttributeTypeSet B { get { return Attributes; } set { Attributes = value; } }

  public PrivateKeyInfoHeader()
   {
    Tag = 48;
    // Tag 160 is 0xA0, the context-specific constructed [0] tag. The attributes are therefore
    // written and expected under that tag and not under their own default.
    Attributes.Tag = 160;
  }

  /// <summary>
  ///  Encodes this instance and places it into its DER extended byte buffer.
  /// </summary>
  public override void Encode(BerStream g)
   {
    // The write order must match the read order in ReadValue, or a round trip would assign the
    // bytes to the wrong fields.
    BerStream i = new BerStream();
    this.Version.Encode((BerStream)i);
    AlgorithmIdentifier.Encode((BerStream)i);
    PrivateKeyData.Encode((BerStream)i);
    Attributes.Encode((BerStream)i);
    ((BerStream)i).SetTag(Tag);
    g.WriteSegment(((BerStream)i).BuildEncoded());
  }

  /// <summary>
  ///  Attempts to decode this instance from the DER extended byte buffer.
  /// </summary>
  protected internal override int ReadValue(byte[] g, int i)
   {
    // Each part must report IsDone before the next is read. The first part that is incomplete
    // returns its offset, and the end marker is not skipped.
    i = this.Version.ReadElement(g, i);
    int k;
    if (!this.Version.IsDone)
     {
      k = i;
    }
    else {
      i = AlgorithmIdentifier.ReadElement(g, i);
      if (!AlgorithmIdentifier.IsDone)
       {
        k = i;
      }
      else {
        i = PrivateKeyData.ReadElement(g, i);
        if (!PrivateKeyData.IsDone)
         {
          k = i;
        }
        else {
          i= Attributes.ReadElement(g, i);
          if (!Attributes.IsDone)
           {
            k = i;
          }
          else {
            i = this.SkipEndMarker(g, i);
            k = i;
          }
        }
      }
    }
    return k;
  }

} //PrivateKeyInfoHeader 

} //namespace
