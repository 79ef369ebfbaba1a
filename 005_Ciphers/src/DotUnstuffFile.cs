/*
 * Wraps a file opened for reading and passes its bytes through a line-aware filter: a '.' that
 * begins a line (the very first byte, or one right after a line feed) is delivered twice. Input is
 * pulled into a pending buffer in chunks. Bytes the caller had no room for stay there and are
 * delivered first on the next Read, together with the line-start state in AtLineStart.
 */
using System;

namespace Ciphers
{
    internal sealed class DotUnstuffFile : FileAccessor
    {
        private const byte Dot = 46;
        private const byte LineFeed = 10;
        /// <summary>
        /// Holds bytes read from the file. Only the run starting at pendingOffset, of length
        /// pendingCount.Offset, is still to be delivered.
        /// </summary>
        private byte[] pending;
        private int pendingOffset;
        private BerSegment.Frame pendingCount;
        
        internal DotUnstuffFile(string path) : base(path, "r")
        {
            this.pending = new byte[0];
            this.pendingOffset = 0;
            
            int i0 = 0;
            this.pendingCount.Offset = i0;
            // Starts as true so that a '.' as the first byte of the file counts as line-initial.
            this.AtLineStart = true;
        }
        
        public override int Read(byte[] destination, int offset, int count)
        {
            System.Array al0;

            int i0, i1, i2;
            // More input is fetched only when the caller asks for more bytes than are buffered;
            // otherwise the leftover alone serves the call.
            bool b0 = count <= this.pendingCount.Offset;
            int i4;

            if (!b0)
            {
                al0 = this.pending;
                this.pending = new byte[count];
                
                ArrayUtil.m(al0 as byte[], this.pendingOffset, this.pending, 0, this.pendingCount.Offset);
                
                i0 = base.Read(this.pending, this.pendingCount.Offset, count - this.pendingCount.Offset);
                
                b0 = !(i0 == -1);
                if (!b0)
                {
                    b0 = !(this.pendingCount.Offset == 0);
                    if (!b0)
                    {
                        // Nothing is buffered and base.Read reported the end (it turns an empty
                        // read into -1), so -1 is returned. When leftover bytes exist, the call
                        // still drains them.
                        return -1;
                    }
                }
                else
                {
                    i4 = this.pendingCount.Offset + i0;
                    this.pendingCount.Offset = i4;
                }
                
                i4 = 0;
                this.pendingOffset = i4;
            }
            
            i1 = 0;
            i2 = this.pendingOffset + this.pendingCount.Offset;
            
            while (i1 < count && this.pendingOffset < i2)
            {
                b0 = !(this.pending[this.pendingOffset] == 46);
                bool b2;
                if (!b0)
                {
                    b0 = !this.AtLineStart;
                    if (!b0)
                    {
                        // Emits the extra '.' without advancing pendingOffset, so the next pass
                        // copies the original dot with the flag now false. Input ".a\n.b" yields
                        // "..a\n..b". If the destination fills in between, the dot stays pending
                        // for the next call.
                        destination[offset + i1++] = (byte)46;
                        b2 = false;
                        this.AtLineStart = b2;
                        continue;
                    }
                }
                
                b2 = this.pending[this.pendingOffset] == 10;
                this.AtLineStart = b2;
                
                byte[] al1 = destination;
                int i6 = offset + i1++;
                
                byte[] al2 = this.pending;
                int i7 = this.pendingOffset;
                i4 = i7 + 1;
                this.pendingOffset = i4;
                
                al1[i6] = al2[i7];
            }
            
            // Records how many input bytes were not consumed, so the next call continues from
            // them.
            i4 = i2 - this.pendingOffset;
            this.pendingCount.Offset = i4;
            return i1;
        }
    }
}
