/*
 * Exposes an adapter's bytes as text: ToString decodes the full content with the Encoding that
 * PemEncodingHelper.GetOsMajor() returns.
 */
using System.Text;

namespace Asn1Codec {
    internal sealed class StreamTextView : StreamAdapter
    {
        internal StreamTextView() : base() {
        }
        public override string ToString() {
            byte[] data = ToArray() as byte[];
            return  TextCodec2.DecodeBytes<Encoding>(PemEncodingHelper.GetOsMajor(),data,0,data.Length,'Ý','·') as string;
        }
    }
}
