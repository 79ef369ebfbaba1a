/*
 * Converts between strings and byte arrays in a named character set. Null passes through as null,
 * and any conversion failure is wrapped in a NamedException that keeps the original message.
 */
namespace SqlFunctions
{
    using System;
    using System.Text;

    internal class EncodingHelper
    {
        /// <summary>
        /// The charset name goes to Encoding.GetEncoding, so an unknown name fails there and comes
        /// out as a NamedException named getBytes.
        /// </summary>
        public static byte[] ToBytes(string text, string charsetName)
        {
            byte[] bytes;
            bool hasText = !(text == null);
            if (!hasText)
            {
                bytes = null;
            }
            else
            {
                try
                {
                    bytes = System.Text.Encoding.GetEncoding(charsetName).GetBytes(text);
                }
                catch (System.Exception ex)
                {
                    throw new NamedException("getBytes", ServerError.GetExceptionMessage(ex));
                }
            }

            return (bytes);
        }

        public static string ToText(byte[] data, string charsetName)
        {
            string text;
            bool hasData = !(data == null);
            if (!hasData)
            {
                text = null;
            }
            else
            {
                // Decodes the whole array by delegating to ToTextRange with offset 0 and the full
                // length.
                text = EncodingHelper.ToTextRange(data, 0, data.Length, charsetName);
            }

            return (text);
        }

        public static string ToTextRange(byte[] data, int offset, int count, string charsetName)
        {
            string text;
            bool hasData = !(data == null);
            if (!hasData)
            {
                text = null;
            }
            else
            {
                try
                {
                    // An offset and count that run past the end of data make GetString throw, and
                    // that is wrapped the same way as an unknown charset name, under the name
                    // getString.
                    text = System.Text.Encoding.GetEncoding(charsetName).GetString(data, offset, count);
                }
                catch (System.Exception ex)
                {
                    throw new NamedException("getString", ServerError.GetExceptionMessage(ex));
                }
            }

            return (text);
        }
    }
}
