/*
 * Serves byte and block reads from a refill buffer: when BufferPosition reaches BufferLength, the
 * next chunk comes from Inner.jR, and a length of zero or less marks end of input. HasData, bM and
 * cY share this refill step and the two counters, so their calls may be mixed in any order. bh and
 * bV pass straight to Inner, so bh does not count bytes still held in the buffer.
 */
using System;
using System.Text.RegularExpressions;

namespace kwo170n
{
    /// <summary>
    /// Reads Inner through a 64 KiB buffer. The F stream set by the base constructor is a
    /// separate, empty MemoryStream.
    /// </summary>
    internal sealed class BufferedStreamWrapper : StreamWrapperBase
    {
        private byte[] buffer;

        public BufferedStreamWrapper(StreamWrapperBase inner)
        {
            Inner = null;
            buffer = new byte[65536];
            BufferLength = 0;
            BufferPosition = 0;
            Inner = inner;
        }

        /// <summary>
        /// May pull a new chunk from Inner as a side effect; bytes loaded here are returned by the
        /// next bM or cY.
        /// </summary>
        public bool HasData()
        {
            if (BufferPosition >= BufferLength)
            {
                BufferLength = Inner.jR(buffer);
                BufferPosition = 0;
            }
            return BufferPosition < BufferLength;
        }

        public override int bh()
        {
            return Inner.bh();
        }

        public override int bM()
        {
            if (BufferPosition >= BufferLength)
            {
                BufferLength = Inner.jR(buffer);
                BufferPosition = 0;
            }
            // At end of input this returns BufferLength itself, which is -1 when Inner reports end
            // the way the base cY does.
            int result = (BufferLength > 0) ? buffer[BufferPosition++] : BufferLength;
            return result;
        }

        public override int jR(byte[] target)
        {
            return cY(target, 0, target.Length);
        }

        public override int cY(byte[] target, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                if (BufferPosition >= BufferLength)
                {
                    BufferLength = Inner.jR(buffer);
                    BufferPosition = 0;
                }
                // A partial read still succeeds: with count 10 and 4 bytes left, this returns 4,
                // and only the following call returns -1.
                if (BufferLength <= 0)
                {
                    return ((total == 0) ? (-1) : total);
                }
                // Copies the smaller of what is buffered and what is still wanted: with 10 bytes
                // left in the buffer and 30 wanted, it copies 10 and the loop refills.
                int chunk = Math.Min(BufferLength - BufferPosition, count - total);
                Buffer.BlockCopy(buffer, BufferPosition, target, offset, chunk);
                BufferPosition += chunk;
                offset += chunk;
                total += chunk;
            }
            return total;
        }

        public override void bV()
        {
            Inner.bV();
        }

        internal static Match RunMatch<T0, T1>(T1 regex, T0 input, char tag, int seed) where T0 : class where T1 : System.Text.RegularExpressions.Regex
        {
            Match result = regex.Match((string)(object)input);
            return result;
        }
    }
}
