namespace Asn1Codec
{
    using System;
    using execmodel;
    using MelmeTro;

    internal sealed class HexFormatter : TarEntryHeader
    {
        public HexFormatter()
        {
        }

        public HexFormatter(string name)
            : base(name)
        {
        }

        public HexFormatter(string name, string value)
            : base(name, value)
        {
        }

        public HexFormatter(string name, OutputStream stream)
            : base(name, stream)
        {
        }

        internal static string ToBaseString(long value, int toBase, int first, int second)
        {
            // toBase must be 2, 8, 10 or 16, or ArgumentException is thrown. Other bases render
            // negatives as two's complement, so -1 in base 16 is "ffffffffffffffff".
            return Convert.ToString(value, toBase);
        }

        #region Nested Types

        /// <summary>
        /// Auto layout lets the runtime reorder fields, so this struct cannot be marshaled.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct DecodeState
        {
            internal int Index;
            internal bool HasValue;
            internal bool IsComplete;
            internal string Label;
            internal string Comment;
            internal StreamAdapter Source;
            internal FeedTarget Target;
        }

        #endregion
    }
}
