/*
 * Bundles a counted array of unsigned words with a seed and offset, plus a helper that copies
 * bytes from unmanaged memory.
 */
namespace Asn1Codec {
    using System;
    using System.Runtime.InteropServices;

    internal sealed class ArrayBlock {
        public int Count;
        public uint Seed;
        public int Offset;
        public uint[] Values;

        public ArrayBlock(int count, uint seed, int offset, uint[] values) {
            Count = count;
            Seed = seed;
            Offset = offset;
            Values = values;
        }

        /// <summary>
        /// Marshal.Copy throws if startIndex plus length runs past the end of destination; the two
        /// seed arguments take no part in the copy.
        /// </summary>
        internal static void CopyFromPointer(IntPtr source, byte[] destination, int startIndex, int length, char seed1, int seed2) {
            Marshal.Copy(source, destination, startIndex, length);
        }
    }
}
