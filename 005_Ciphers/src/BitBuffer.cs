/*
 * Packs values into a growable byte array, least significant bit first, and lets callers drain the
 * finished bytes. WriteBits gathers bits in bitAccumulator and stores them two bytes at a time.
 * Flush stores the leftover bits. CopyTo hands out the bytes between readPosition and
 * writePosition and rewinds both to zero once all have been read.
 */
using OperationInfo = Asn1Codec.OperationInfo;
namespace Ciphers
{
    internal sealed partial class BitBuffer
    {
        public const int BufferCapacity = 33068;

        internal byte[] buffer;
        internal int readPosition;
        internal int writePosition;
        internal int bitAccumulator;
        internal int bitCount;
        /// <summary>
        /// Write index past which WriteBits grows the array; the 20-byte margin leaves room for the
        /// two bytes it stores at once.
        /// </summary>
        internal int growThreshold;

        public BitBuffer()
        {
            buffer = new byte[BufferCapacity];
            growThreshold = BufferCapacity - 20;
        }

        public void Reset()
        {
            readPosition = 0;
            writePosition = 0;
            bitCount = 0;
        }

        public void Grow()
        {
            byte[] larger = new byte[buffer.Length * 2];
            ArrayUtil.Copy(buffer, 0, larger, 0, buffer.Length);
            buffer = larger;
            growThreshold = buffer.Length - 20;
        }

        /// <summary>
        /// Stores the low byte when any bits are pending and a second byte when more than 8 are,
        /// then clears the accumulator; for example, 11 pending bits give two bytes.
        /// </summary>
        public void Flush()
        {
            if (writePosition == buffer.Length)
            {
                Grow();
            }
            if (bitCount > 0)
            {
                buffer[writePosition++] = (byte)bitAccumulator;
            }
            if (bitCount > 8)
            {
                buffer[writePosition++] = (byte)(bitAccumulator >> 8);
            }
            bitAccumulator = 0;
            bitCount = 0;
        }

        /// <summary>
        /// Example: with 12 bits pending, a 6-bit value is shifted left by 12 and bitCount becomes
        /// 18. Two bytes go out, low first, and 2 bits stay in the accumulator.
        /// </summary>
        public void WriteBits(int value, int bits)
        {
            bitAccumulator |= value << bitCount;
            bitCount += bits;
            if (bitCount >= 16)
            {
                if (writePosition > growThreshold)
                {
                    Grow();
                }
                buffer[writePosition++] = (byte)bitAccumulator;
                buffer[writePosition++] = (byte)(bitAccumulator >> 8);
                bitAccumulator >>= 16;
                bitCount -= 16;
            }
        }

        public bool IsEmpty()
        {
            return writePosition == 0;
        }

        public int CopyTo(byte[] destination, int offset, int count)
        {
            // Moves one whole pending byte into the array first, so the copy can include bits that
            // were not yet flushed.
            if (bitCount >= 8)
            {
                buffer[writePosition++] = (byte)bitAccumulator;
                bitAccumulator >>= 8;
                bitCount -= 8;
            }
            count = SpecialFolderEntry.Minimum(count, writePosition - readPosition, 748, 763);
            ArrayUtil.Copy(buffer, readPosition, destination, offset, count);
            readPosition += count;
            // Once everything has been read, both positions go back to zero so the array is reused
            // from the start.
            if (readPosition == writePosition)
            {
                readPosition = writePosition = 0;
            }
            return count;
        }
    }
}
