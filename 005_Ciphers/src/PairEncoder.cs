using System;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {

partial class PairEncoder : Asn1Element {
internal NullParameters primaryEncoder = new NullParameters();
internal AttributeSetOfValues secondaryEncoder = new AttributeSetOfValues();
public PairEncoder()
    : base() {
Tag = 48;
}
public override void Encode(BerStream output) {
    BerStream stream = new BerStream();
    this.primaryEncoder.Encode(stream);
    this.secondaryEncoder.Encode(stream);
    stream.BeginSequence();
    output.WriteSegment(stream.BuildEncoded());
    }

protected internal override int ReadValue(byte[] data, int offset) {
    offset = this.primaryEncoder.ReadElement(data, offset);
    if (!this.primaryEncoder.IsDone)
      return offset;

    offset = this.secondaryEncoder.ReadElement(data, offset);
    if (!this.secondaryEncoder.IsDone)
      return offset;

    offset = SkipEndMarker(data, offset);

    return offset;
}
internal static bool AcquirePrivateKey(IntPtr certificate, int flags, ref IntPtr key, ref int keySpec, ref bool callerFree, short check, char code)
        {
            if ((code ^ check) == 91)
            {
                return WinSSL.CryptAcquireCertificatePrivateKey(certificate, flags, ref key, ref keySpec, ref callerFree);
            }

            return true;
        }

internal static DateTime FromFileTime(long fileTime, short check, char code) {
    DateTime result = new DateTime();
    if ((code ^ check) == 94) {
        result = DateTime.FromFileTimeUtc(fileTime);
    }

    return result;
}
}
}
