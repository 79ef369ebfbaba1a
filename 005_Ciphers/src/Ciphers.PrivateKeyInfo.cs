/*
 * Encodes and decodes a DER SEQUENCE (tag 48) of three parts, written and read in a fixed order: a
 * PrivateKeyInfoHeader, a PssSignatureEncoder and a CountSegment. Encode gathers the children into
 * a scratch stream before wrapping them under the tag. ReadValue reads the children one by one and
 * stops at the first one that is not done.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Ciphers;
namespace Ciphers { 
internal sealed class PrivateKeyInfo : Asn1Element {
  internal PrivateKeyInfoHeader Version = new PrivateKeyInfoHeader();
  internal PssSignatureEncoder Algorithm = new PssSignatureEncoder();
  internal CountSegment PrivateKey = new CountSegment();
  public PrivateKeyInfo()
   {
    Tag = 48;
  }

  public override void Encode(BerStream g)
   {
    // The children go into a scratch stream first, so the whole body can be wrapped under Tag and
    // written to g as a single segment.
    BerStream i = new BerStream();
    Version.Encode((BerStream)i);
    Algorithm.Encode((BerStream)i);
    PrivateKey.Encode((BerStream)i);
    ((BerStream)i).SetTag(Tag);
    g.WriteSegment(((BerStream)i).BuildEncoded());
  }

  protected internal override int ReadValue(byte[] g, int i)
   {
    i = Version.ReadElement(g, i);
    int k;
    // If a child is left incomplete, decoding ends here and returns the offset reached, and the
    // later children are not read.
    if (!Version.IsDone)
     {
      k = i;
    }
    else {
      i = Algorithm.ReadElement(g, i);
      if (!Algorithm.IsDone)
       {
        k = i;
      }
      else {
        i = PrivateKey.ReadElement(g, i);
        if (!PrivateKey.IsDone)
         {
          k = i;
        }
        else {
          // The end marker is skipped only after all three children have finished.
          i = this.SkipEndMarker(g, i);
          k = i;
        }
      }
    }
    return k;
  }

} //PrivateKeyInfo 

} //namespace
