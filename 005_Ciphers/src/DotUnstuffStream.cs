/*
 * Applies the same line-start dot doubling as DotUnstuffFile, but over another StreamWrapper
 * instead of a file. Each ReadBlock refills readBuffer from the inner stream when the caller wants
 * more than is buffered. It then copies bytes out and inserts an extra '.' before any dot that
 * opens a line. readBuffer carries the unconsumed bytes and the line-start flag (IsComplete)
 * between calls, so a read may stop anywhere, even between the inserted dot and its original.
 * ReadByte goes through ReadBlock, and Flush goes straight to the inner stream.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;

namespace Ciphers
{
    internal sealed class DotUnstuffStream : StreamWrapper
    {
        private const byte Dot = 46;
        private const byte LineFeed = 10;
        
        internal StreamWrapper InnerStream2;
        /// <summary>
        /// Data, Offset and Length describe the bytes not yet delivered. IsComplete is true while
        /// the next byte begins a line.
        /// </summary>
        private FileModes.ReadBuffer readBuffer;
        
        internal DotUnstuffStream(StreamWrapper inner)
        {
            this.readBuffer = new FileModes.ReadBuffer();
            
            object b0 = new byte[0];
            this.readBuffer.Data = b0 as byte[];
            
            int i0 = 0;
            this.readBuffer.Offset = i0;
            
            int i1 = 0;
            this.readBuffer.Length = i1;
            
            bool b1 = true;
            // True at the start so that a dot as the stream's first byte is treated as
            // line-initial.
            this.readBuffer.IsComplete = b1;
            
            this.InnerStream2 = inner;
        }
        
        public override int ReadByte()
        {
            System.Array al0 = new byte[1];
            
            // Reads through ReadBlock so that single bytes get the same dot handling. The byte is
            // masked to 0 to 255 so that only -1 signals the end.
            int vs0 = this.ReadBlock(al0 as byte[], 0, 1) == -1 ? -1 : (int)(byte)((al0 as byte[])[0] & 255);
            return vs0;
        }

        public override int ReadBlock(byte[] destination, int offset, int count)
        {
            System.Array al0;
            
            int i0, i1, i2, i3;
            bool b0 = count <= this.readBuffer.Length;
            int i4;
            
            if (!b0)
            {
                al0 = this.readBuffer.Data;
                this.readBuffer.Data = new byte[count];
                
                ArrayUtil.m(al0 as byte[], this.readBuffer.Offset, this.readBuffer.Data, 0, this.readBuffer.Length);
                
                // Requests only the gap between the buffered length and count, placing new bytes
                // right after the leftover copied to the front of the new array.
                i0 = this.InnerStream2.ReadBlock(this.readBuffer.Data, this.readBuffer.Length, count - this.readBuffer.Length);
                b0 = !(i0 == -1);
                if (!b0)
                {
                    b0 = !(this.readBuffer.Length == 0);
                    if (!b0)
                    {
                        // Returns -1 only when the inner stream reports its end and nothing is
                        // buffered. Leftover bytes are still delivered.
                        return -1;
                    }
                }
                else
                {
                    i4 = this.readBuffer.Length + i0;
                    this.readBuffer.Length = i4;
                }

                i4 = 0;
                this.readBuffer.Offset = i4;
            }
            
            i1 = 0;
            i2 = this.readBuffer.Offset + this.readBuffer.Length;
            
            while (i1 < count && this.readBuffer.Offset < i2)
            {
                b0 = !(this.readBuffer.Data[this.readBuffer.Offset] == 46);
                bool b2;
                if (!b0)
                {
                    b0 = !this.readBuffer.IsComplete;
                    if (!b0)
                    {
                        // Emits the extra dot but leaves Offset on the original, which the next
                        // pass copies because IsComplete is now false.
                        destination[offset + i1++] = (byte)46;
                        b2 = false;
                        this.readBuffer.IsComplete = b2;
                        continue;
                    }
                }
                
                b2 = this.readBuffer.Data[this.readBuffer.Offset] == 10;
                this.readBuffer.IsComplete = b2;
                byte[] al1 = destination;
                int i6 = offset + i1++;
                byte[] al2 = this.readBuffer.Data;
                int i7 = (i3 = this.readBuffer.Offset);
                i4 = i3 + 1;
                this.readBuffer.Offset = i4;
                al1[i6] = al2[i7];
            }
            
            // Stores how many unread bytes remain in Data from Offset, for the next call.
            i4 = i2 - this.readBuffer.Offset;
            this.readBuffer.Length = i4;
            return i1;
        }
        
        public override void Flush()
        {
            this.InnerStream2.Flush();
        }

        /// <summary>
        /// Sets the algorithm's KeySize to keySize; key1 and key2 play no part.
        /// </summary>
        internal static void SetKeySize<T0>(T0 algorithm, int keySize, short key1, int key2) where T0 : System.Security.Cryptography.AsymmetricAlgorithm
        {
            algorithm.KeySize = keySize;
        }
        
        /// <summary>
        /// Returns whatever the factory's CreateConnection gives; key1 and key2 play no part.
        /// </summary>
        internal static System.Data.Common.DbConnection CreateDbConnection<T0>(T0 factory, int key1, int key2) where T0 : System.Data.Common.DbProviderFactory
        {
            return factory.CreateConnection();
        }
    }
}
