using System;
using System.Globalization;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {

sealed class SafeContentsEncoder : SegmentGroup {
public SafeContentsEncoder()
    : base() {
Tag = 48;
}
public override void Encode(BerStream output) {
    BerStream stream = new BerStream();
    int i = 0;
    while (i < this.Children.GetCount())
    {
      if (!(this.Children.Get(i) is EncryptedDataEncoder))
        throw new CodecException(222, "Type validation error in SafeContents.");
      ((EncryptedDataEncoder)this.Children.Get(i)).Encode(stream);
      i += 1;
    }

    stream.SetTag(Tag);
    output.WriteSegment(stream.BuildEncoded());
    }

protected internal override Asn1Element CreateItem() {
    return new EncryptedDataEncoder();
}
internal static byte[] ExportCertStore<T0>(int flags, IntPtr store, CRYPT_BLOB blob, T0 password, uint exportFlags, char check, short key)
        where T0 : class {
    if ((check ^ key) == 81) {
        return CertMgrLib.GetPFXExportCertStore(flags, store, blob, (string)(object)password, exportFlags) as byte[];
    }

    return null;
}
internal static bool TryParseShort<T0, T1>(T0 text, NumberStyles styles, T1 provider, ref short value, int check, int key)
        where T0 : class where T1 : IFormatProvider {
    if ((key ^ check) == 27) {
        return short.TryParse((string)(object)text, styles, provider, out value);
    }

    return false;
}
}
}
