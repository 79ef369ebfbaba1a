/*
 * Thin wrappers that send string encoding and byte decoding through ByteConverter's named-encoding
 * helpers.
 */
namespace Asn1Codec
{
    internal sealed class TextCodec
    {
        public static byte[] EncodeDefaultBytes(string text)
        {
            // A null name makes EncodeWithName use EncodeDefault, the code-page-0 encoding.
            return ByteConverter.EncodeWithName(text, (string)null);
        }

        public static byte[] EncodeWithCharset(string text, string charset)
        {
            return ByteConverter.EncodeWithName(text, charset);
        }

        public static byte[] Encode(string text, string charset)
        {
            return EncodeWithCharset(text, charset);
        }

        public static string DecodeWithCharset(byte[] bytes, string charset)
        {
            return ByteConverter.DecodeWithNamedEncoding(bytes, charset);
        }

        public TextCodec()
        {
        }
    }
}
