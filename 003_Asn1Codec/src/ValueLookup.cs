/*
 * Forwards charset conversions to PemEncodingHelper. LookupBytes passes both strings to
 * EncodeWithCharset and LookupText passes its bytes and string to fh; each casts the result with
 * as.
 */
namespace Asn1Codec {
    internal sealed class ValueLookup
    {
        public static byte[] LookupBytes(string a, string b) {
            return  (PemEncodingHelper.EncodeWithCharset(a,b) as byte[]);
        }
        public static string LookupText(byte[] a, string b) {
            return  (PemEncodingHelper.fh(a,b) as string);
        }
    }
}
