/*
 * Defines string constants for entry kinds (file, directory, all, unknown), access-mode letters,
 * an empty pattern and an encoding name, plus a nested ReadBuffer that holds a byte array with an
 * offset, a length and a completion flag.
 */
using System;
using MelmeTro;

namespace Ciphers
{
    internal sealed class FileModes
    {
        public const String FileKind = "file";
        public const String DirectoryKind = "dir";
        public const String AllKind = "all";
        public const String UnknownKind = "unknown";
        public const String ReadMode = "r";
        public const String WriteMode = "w";
        public const String ReadWriteMode = "+";
        public const String FileOnlyMode = "f";
        public const String BinaryMode = "b";
        public const String EmptyPattern = "";
        public const String Utf8Name = "utf-8";

        /// <summary>
        /// A new ReadBuffer starts with the language defaults: null Data, zero Offset and Length,
        /// and IsComplete false.
        /// </summary>
        internal sealed class ReadBuffer
        {
            internal byte[] Data;
            internal int Offset;
            internal int Length;
            internal bool IsComplete;
            internal ReadBuffer()
            {
            }
        }
        public FileModes()
        {
        }
    }
}
