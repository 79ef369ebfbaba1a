/*
 * Wraps another StreamAdapter and copies its bytes through, writing every dot that begins a line
 * twice, so ".a\n.b" comes out as "..a\n..b". Bytes read from Inner are staged in base.Key.
 * state.count is the next unread position there, Tail is how many staged bytes are still unread,
 * and state.active marks that the next byte begins a line.
 */
namespace Asn1Codec
{
    using System;

    internal sealed class DotUnstuffStream : StreamAdapter
    {
        private const byte Dot = 46;
        private const byte LineFeed = 10;
        internal StreamAdapter Inner;
        private NavigatedEntityType.PropertyState state;

        internal DotUnstuffStream(StreamAdapter inner)
        {
            state = new NavigatedEntityType.PropertyState();
            base.Key = new byte[0];
            state.count = 0;
            Tail = 0;
            // The very first byte of the stream counts as the start of a line.
            state.active = true;
            Inner = inner;
        }

        public override int ReadByte()
        {
            byte[] buffer = new byte[1];
            int result = ReadRange(buffer, 0, 1) == -1 ? -1 : (buffer[0] & 255);
            return result;
        }

        public override int ReadRange(byte[] buffer, int offset, int count)
        {
            // A refill happens only when the caller asks for more than is staged. The unread bytes
            // move to the front of a new buffer sized to count, and Inner fills the rest. An
            // end-of-stream from Inner is returned only when nothing is left staged.
            if (count > Tail)
            {
                byte[] previous = base.Key;
                base.Key = new byte[count];
                Array.Copy(previous, state.count, base.Key, 0, Tail);
                int read = Inner.ReadRange(base.Key, Tail, count - Tail);
                if (read == -1)
                {
                    if (Tail == 0)
                    {
                        return -1;
                    }
                }
                else
                {
                    Tail = Tail + read;
                }

                state.count = 0;
            }

            int written = 0;
            int end = state.count + Tail;
            while (written < count && state.count < end)
            {
                // The dot is written without advancing state.count, so the next pass writes the
                // same byte again with active now false. Both copies count toward written.
                if (base.Key[state.count] == Dot && state.active)
                {
                    buffer[offset + written++] = Dot;
                    state.active = false;
                    continue;
                }

                state.active = base.Key[state.count] == LineFeed;
                buffer[offset + written++] = base.Key[state.count++];
            }

            Tail = end - state.count;
            return written;
        }

        public override void Close()
        {
            Inner.Close();
        }
    }
}
