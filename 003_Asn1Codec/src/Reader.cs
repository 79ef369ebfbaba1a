/*
 * Holds head and tail record sets and reads a 32-bit unsigned value from a byte array.
 */
namespace Asn1Codec {
    using System;

    internal sealed class Reader {
        public RecordSet Head = new RecordSet();

        public RecordSet Tail = new RecordSet();

        public Reader() {
        }

        /// <summary>
        /// BitConverter uses the machine's byte order, so on little-endian hardware the bytes 01 00
        /// 00 00 give 1; offset must leave at least four bytes.
        /// </summary>
        internal static uint ReadUInt32(byte[] bytes, int offset, int seed1, int seed2) {
            return BitConverter.ToUInt32(bytes, offset);
        }

        #region Nested Types

        internal sealed class Cursor {
            internal CoderBase Payload;
            internal Cursor() {
            }
        }

        #endregion
    }
}
