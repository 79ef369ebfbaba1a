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
      object oTmp = null;
      // Only this OID has its payload read; it is read with a FolderPathProvider as context.
      if (ObjectStack.AreStringsEqual(ContentTypeOid.OidText, "1.2.840.113549.1.9.22.1", 168, 214)) {
        nCurrOffset = ContentPayload.ReadWithContext(cbArr, nCurrOffset, new FolderPathProvider());

        if (!ContentPayload.IsDone) {
          return nCurrOffset;
        }
      } else {
        // For any other OID the exception is built but not thrown, and decoding goes on to skip
        // the end marker.
        oTmp = new CodecException(224, "Unrecognized Content-Type object identifier " + ContentTypeOid.OidText);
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
