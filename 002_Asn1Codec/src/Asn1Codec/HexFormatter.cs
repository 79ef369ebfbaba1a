namespace Asn1Codec
{
    using System;
    using execmodel;
    using MelmeTro;

    internal sealed partial class HexFormatter : TarEntryHeader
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
