/*
 * Buffers bytes read from a StreamAdapter and hands out codes of a given width, least significant
 * bit first, from one bit cursor. FillBuffer calls Compact first to slide the unread bytes to the
 * front.
 */
using System;

namespace Asn1Codec
{
    sealed class BitReader
    {
        internal byte[] Buffer = new byte[1 << 16];
        internal int BitPosition = 0;
        internal int ByteCount = 0;

        public BitReader()
        {
        }

        public void Compact()
        {
            // Only whole bytes behind the cursor are dropped, so the sub-byte offset survives:
            // position 77 becomes 5.
            int consumed = Math.Min(BitPosition >> 3, ByteCount);
            ByteCount -= consumed;
            ArrayCopier.F(Buffer, consumed, Buffer, 0, ByteCount);
            BitPosition -= consumed << 3;
        }

        public bool HasBits(int bits)
        {
            // Parsed as (ByteCount - ByteCount % bits) << 3; ByteCount 20 and bits 9 give 144.
            int threshold = ByteCount - ByteCount % bits << 3;
            return BitPosition >= threshold;
        }

        public int FillBuffer(StreamAdapter stream)
        {
            Compact();
            int read = stream.ReadBlock(Buffer, ByteCount, Buffer.Length - ByteCount - 1);
            if (read <= 0) return read;
            ByteCount += read;
            return read;
        }

        public int BitsRemaining()
        {
            int bytesLeft = ByteCount - (BitPosition >> 3);
            int bitsLeft = (bytesLeft << 3) - (BitPosition % 8);
            return bitsLeft;
        }

        public int ReadBits(int bits)
        {
            int offset = BitPosition >> 3;
            // Three bytes gathered little-endian cover widths up to 17 at any bit offset.
            int result = (((ByteAt(offset)) | ((ByteAt(offset + 1)) << 8) |
                ((ByteAt(offset + 2)) << 16)) >> (BitPosition % 8)) & ~(-1 << bits);
            BitPosition += bits;
            return result;
        }

        private int ByteAt(int index)
        {
            return index >= 0 && index < Buffer.Length ? (Buffer[index] & 0xFF) : 0;
        }

        public void AlignTo(int bits)
        {
            int blockBits = bits << 3;
            // Rounds up to a multiple of bits * 8; with bits 9, position 100 becomes 144, and an
            // aligned position stays put.
            BitPosition = BitPosition - 1 + blockBits - ((BitPosition - 1 + blockBits) % blockBits);
        }
    }

    sealed class LzwReserved
    {
        public LzwReserved()
        {
        }
    }
}
