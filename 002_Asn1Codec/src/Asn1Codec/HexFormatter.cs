/*
 * Declares constructors that pass a name, a name and value, or a name and stream unchanged to the
 * base class, plus a nested struct that groups the fields of one reader's state.
 */
namespace Asn1Codec
{
    using System;
    using execmodel;
    using MelmeTro;

    internal sealed partial class HexFormatter : TarHeader
    {
        /// <summary>
        /// Adds no setup of its own; all initialisation comes from the base class's parameterless
        /// constructor.
        /// </summary>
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

        public HexFormatter(string name, StreamAdapter stream)
            : base(name, stream)
        {
        }

        #region Nested Types

        /// <summary>
        /// Auto layout lets the runtime reorder these fields, so the struct cannot be marshalled to
        /// native code.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct CompressorState
        {
            internal int BlockSize;
            internal bool IsOpen;
            internal bool MergeExtractedData;
            internal string InputFile;
            internal string OutputFolder;
            internal StreamAdapter InputStream;
            internal Bzip2InputStream Reader;
        }

        #endregion
    }
}
