using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;

namespace Ciphers {

sealed partial class EncryptedDataEncoder : Asn1Element {
internal EmptyDataEncoder identifier = new EmptyDataEncoder();
internal ContentWrapper parameters = new ContentWrapper(160);
internal Pkcs12AttributeSet paddingEncoder = new Pkcs12AttributeSet();
bool optionalChecked = false;
public EncryptedDataEncoder()
    : base() {
Tag = 48;
}
public override void Encode(BerStream output) {
    BerStream stream = new BerStream();
    this.identifier.Encode(stream);
    this.parameters.Encode(stream);
    if (this.paddingEncoder.GetBer())
    {
      this.paddingEncoder.SetTag(49);
      this.paddingEncoder.Encode(stream);
    }

    stream.SetTag(Tag);
    output.WriteSegment(stream.BuildEncoded());
    }

protected internal override int ReadValue(byte[] data, int offset) {
    offset = this.identifier.ReadElement(data, offset);
    if (!this.identifier.IsDone)
      return offset;

    object parsed = null;
    if (ObjectStack.AreStringsEqual<string, string>(this.identifier.OidText, "1.2.840.113549.1.12.10.1.2", 278, 360))
    {
      offset = this.parameters.ReadWithContext(data, offset, new SystemInfoHelper());
      if (!this.parameters.IsDone)
        return offset;
    }
    else if (ObjectStack.AreStringsEqual<string, string>(this.identifier.OidText, "1.2.840.113549.1.12.10.1.3", 631, 521))
    {
      offset = this.parameters.ReadWithContext(data, offset, new ContentTypeCodec());
      if (!this.parameters.IsDone)
        return offset;
    }
    else
    {
      parsed = new CodecException(224, MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Unrecognized Content-Type object identifier ", this.identifier.OidText, 695, 716));
    }

    if (offset < data.Length)
    {
      if (!this.optionalChecked)
      {
        CheckOptionalAttributes(data, offset);
      }

      if (this.paddingEncoder.GetBer())
      {
        offset = this.paddingEncoder.ReadElement(data, offset);
      }
    }
    offset = SkipEndMarker(data, offset);

    return offset;
        }

        void CheckOptionalAttributes(byte[] data, int offset) {
    if (ReadUnsignedByte(data, offset) == 49)
    {
      this.paddingEncoder.SetBer(true);
    }
    else
    {
      this.paddingEncoder.SetBer(false);
    }
    this.optionalChecked = true;
        }
        internal static FileAttributes GetFileAttributes<T0>(T0 info, char check, int key) where T0 : FileSystemInfo {
    if ((key ^ check) == 63)
    {
      return info.Attributes;
    }

    return 0;
    }

        internal static SHA1 CreateSha1(char check, char key) {
    if ((check ^ key) == 30)
    {
      return SHA1.Create();
    }

    return null;
        }

        internal static bool IsNullValue<T0, T1>(T0 row, T1 column, short check, char key) where T0 : DataRow where T1 : class {
    if ((key ^ check) == 22)
    {
      return row.IsNull((string)(object)column);
    }

    return true;
}
}
}
