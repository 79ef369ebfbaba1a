/*
 * Routes encoding and decoding by encoding name to ByteConverter; ParseState only groups mutable
 * fields and has no behavior.
 */
using System;

namespace Ciphers
{
    internal sealed class StringCodec
    {
        /// <summary>
        /// A null name makes EncodeWithName use DefaultEncoding.
        /// </summary>
        public static byte[] EncodeText(string text)
        {
            return ByteConverter.EncodeWithName(text, null);
        }
        public static byte[] EncodeNamedText(string text, string encodingName)
        {
            return ByteConverter.EncodeWithName(text, encodingName);
        }
        /// <summary>
        /// A null or empty name decodes with ByteConverter.FallbackEncodingName rather than the
        /// default encoding used for encoding.
        /// </summary>
        public static string DecodeNamedText(byte[] bytes, string encodingName)
        {
            return ByteConverter.DecodeWithName(bytes, encodingName);
        }

        internal sealed class ParseState
        {
            internal string Label;
            internal string Text;
            internal int StartIndex;
            internal int EndIndex;
            internal int Length;
            internal long Value;
            internal bool IsNegative;
            internal bool IsSet;
            internal long Total;
            internal int Count;
            internal int Version;
            internal byte[] Data;
            internal string Separator;
            internal int Offset;
            internal int Limit;
        }
    }
}
