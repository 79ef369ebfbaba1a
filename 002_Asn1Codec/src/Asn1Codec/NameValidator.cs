/*
 * Serves reads from chunks pulled through the settings object's ReadProgressChunk. RefillBuffer
 * moves up to 0x20000 bytes at a time into the state's Key array, with state.Length as the read
 * cursor and available as the count of valid bytes in Key. ReadNextByte and Read refill whenever
 * the cursor reaches available, and treat an available of 0 after a refill as end of data. Flush,
 * Write, Seek and SetLength throw OpmlException, while Length and Position report 0.
 */
using System.IO;

namespace Asn1Codec
{
    internal sealed partial class NameValidator : Stream
    {
        private ColumnCollector.ColumnState state;
        private ByteBuffer3 chunk;
        private int available;

        internal NameValidator(IPgpSettings p)
        {
            this.state = new ColumnCollector.ColumnState();
            this.chunk = new ByteBuffer3();
            // Key is sized 0x20000 (131072) to match the cap applied in RefillBuffer, so a refill
            // never needs more room than the array has.
            this.state.Key = new byte[0x20000];
            this.state.Length = 0;
            this.available = 0;
            this.state.Payload = p;
        }
        public int ReadNextByte()
        {
            // Stays -1 to report end of data in the style of Stream.ReadByte; a real byte is
            // masked with 0xff into 0 to 255.
            int res = -1;
            if (this.state.Length >= this.available)
            {
                //read from Stream
                this.RefillBuffer();
                if (this.available == 0)
                {
                    return res;
                }
            }
            return this.state.Key[this.state.Length++] & 0xff;
        }
        /// <summary>
        /// The first byte is fetched through ReadNextByte, so end of data is reported as 0 before
        /// anything is written into buf.
        /// </summary>
        public override int Read(byte[] buf, int ofs, int len)
        {
            int res = this.ReadNextByte();
            if (res == -1)
            {
                return 0;
            }
            buf[ofs] = (byte)res;
            res = 1;
            len--;
            while (len > 0)
            {
                if (this.state.Length >= this.available)
                {
                    //read from Stream
                    this.RefillBuffer();
                    if (this.available == 0)
                    {
                        return res;
                    }
                }

                // Takes the smaller of the bytes still wanted and the bytes left in Key. With len
                // 10, available 8 and cursor 3, l2 is 5, and the next pass of the loop refills for
                // the remaining 5.
                int l2 = len < this.available - this.state.Length ? len : this.available - this.state.Length;
                CryptoHelper4.h(this.state.Key, this.state.Length, buf, res + ofs, l2);
                len -= l2;
                this.state.Length += l2;
                // res counts the bytes placed in buf so far, which also makes ofs + res the next
                // write index.
                res += l2;
            }

            return res;
        }
        public int GetUnreadCount()
        {
            // Always 0, so Length reports 0 whatever is still held in Key.
            return 0;
        }
        public override void Flush()
        {
            throw new OpmlException(508, "Not implemented");
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new OpmlException(508, "Not implemented");
        }
        public override void SetLength(long value)
        {
            throw new OpmlException(508, "Not implemented");
        }
        public override void Write(byte[] buf, int ofs, int len)
        {
            throw new OpmlException(508, "Not implemented");
        }
        public override bool CanRead
        {
            get
            {
                return true;
            }
        }
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }
        public override long Length
        {
            get
            {
                return this.GetUnreadCount();
            }
        }
        public override long Position
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }
        internal void RefillBuffer()
        {
            // Cursor and count are cleared first, so if no data arrives available stays 0 and both
            // readers report end of data.
            this.state.Length = 0;
            this.available = 0;
            // ReadProgressChunk is called only when chunk.Q() is 0 or below; otherwise no read
            // happens and the refill uses chunk as it stands.
            if (this.chunk.Q() <= 0)
            {
                //read from Stream
                this.state.Payload.ReadProgressChunk(this.chunk);
            }
            if (this.chunk.Q() > 0)
            {
                this.available = this.chunk.Q();
                // The cap keeps the count within Key's length: with Q() at 200000, available
                // becomes 131072, and hw later receives that same count.
                if (this.available >= 0x20000)
                {
                    this.available = 0x20000;
                }
                CryptoHelper4.h(this.chunk.r(), 0, this.state.Key, 0, this.available);
                this.chunk.hw(this.available);
            }
        }
    }
}
