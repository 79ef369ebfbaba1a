using kwo170n;
namespace WelviVel
{
    /// <summary>
    /// Byte buffer used as a stream. A is the read position, and writes are appended at the end.
    /// </summary>
    internal sealed class FST : StreamWrapperBase
    {
        // Instance fields
        internal int A = 0;
        internal byte[] x = null;

        public FST(byte[] data)
        {
            this.x = data;
        }

        public byte[] y()
        {
            return this.x;
        }

        public override void jY(byte[] data)
        {
            this.ck(data, 0, data.Length);
        }

        public override void ck(byte[] data, int offset, int count)
        {
            // Grows the array to exactly count + the current length so the write lands after the
            // unread data. For example, with a length of 10 and a count of 5, the array grows to 15.
            int end = this.x.Length;
            if (count > 0)
            {
                byte[] previous = new byte[this.x.Length];
                RMO.y(this.x, 0, previous, 0, this.x.Length);
                this.x = new byte[count + end];
                RMO.y(previous, 0, this.x, 0, previous.Length);
            }
            RMO.y(data, offset, this.x, end, count);
        }

        public override int bM()
        {
            // After more than 64 KiB have been read, the bytes already consumed are dropped and A
            // is set back to 0, which keeps the array from growing without limit.
            if (this.A > 65536)
            {
                byte[] remaining = new byte[this.x.Length - this.A];
                RMO.y(this.x, this.A, remaining, 0, this.x.Length - this.A);
                this.x = remaining;
                this.A = 0;
            }
            return ((this.A < this.x.Length) ? (this.x[this.A++] & 255) : -1);
        }

        public override int jR(byte[] buffer)
        {
            return this.cY(buffer, 0, buffer.Length);
        }

        public override int cY(byte[] buffer, int offset, int count)
        {
            int read = 0;
            int value = -1;
            while (read < count && (value = this.bM()) != -1)
            {
                // A null buffer lets the caller skip bytes while still counting them.
                if (buffer != null)
                {
                    buffer[offset + read] = (byte) value;
                }
                read++;
            }
            return read;
        }
    }
}
