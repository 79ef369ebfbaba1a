using System;
using System.Runtime.InteropServices;

namespace Ciphers {
  /// <summary>
  /// SEQUENCE of a content-type OID and a payload wrapped in context tag 160.
  /// </summary>
  sealed class ContentTypeCodec : Asn1Element {
    internal ObjectIdentifierCodec ContentTypeOid = new ObjectIdentifierCodec();
    internal ContentWrapper ContentPayload = new ContentWrapper(160);
    public ContentTypeCodec() {
      Tag = 48;
    }

    public override void Encode(BerStream stream) {

      BerStream ms = new BerStream();
      ContentTypeOid.Encode(ms);
      ContentPayload.Encode(ms);
      ms.SetTag(Tag);
      stream.WriteSegment(ms.BuildEncoded());
    }
    protected internal override int ReadValue(byte[] cbArr, int nLevelStartOffset) {
      
      int nCurrOffset = ContentTypeOid.ReadElement(cbArr, nLevelStartOffset);

      if (!ContentTypeOid.IsDone) {
        return nCurrOffset;
      }
      // An X.509 certificate payload is read with a FolderPathProvider as context.
      if (ObjectStack.AreStringsEqual(ContentTypeOid.OidText, "1.2.840.113549.1.9.22.1", 168, 214)) {
        nCurrOffset = ContentPayload.ReadWithContext(cbArr, nCurrOffset, new FolderPathProvider());

        if (!ContentPayload.IsDone) {
          return nCurrOffset;
        }
      } else {
        // Any other certificate type is read as it stands, so decoding goes on after it; the
        // store keeps only X.509 certificates.
        nCurrOffset = ContentPayload.ReadWithContext(cbArr, nCurrOffset, new Asn1ConstructedElement());

        if (!ContentPayload.IsDone) {
          return nCurrOffset;
        }
      }

      nCurrOffset = SkipEndMarker(cbArr, nCurrOffset);
      return nCurrOffset;
    }
    /// <summary>
    /// Reads a null-terminated UTF-16 string from unmanaged memory.
    /// </summary>
    internal static string ReadUnicodeString(IntPtr pointer, short seedA, char seedB) {
      return Marshal.PtrToStringUni(pointer);
    }
  }
}
