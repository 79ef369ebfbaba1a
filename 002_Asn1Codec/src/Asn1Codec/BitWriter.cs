/*
 * Packs values of any bit width into a growable byte buffer, least significant bits first, and
 * lets callers drain the packed bytes in chunks. WriteBits and FlushBits append at WritePos,
 * CopyTo reads from ReadPos, and both positions return to zero once everything written has been
 * read, so the same buffer is reused.
 */
using System;

namespace Asn1Codec
{
    internal sealed class BitWriter
    {
        public const int BufferSize = 33068;
        
        protected internal byte[] Buffer;
        internal int ReadPos;
        
        internal int WritePos;
        
        internal int BitAccum;
        
        internal int PendingBits;
        
        internal int FlushLimit;
        
        public BitWriter()
        {
            Buffer = new byte[BitWriter.BufferSize];
            // Kept 20 bytes below the buffer length, the same margin Grow keeps, so the two bytes
            // WriteBits emits after its check still fit.
            FlushLimit = 33048;
        }

        public void Reset()
        {
            ReadPos = 0;
            WritePos = 0;
            BitAccum = 0;
            PendingBits = 0;
        }

        public void Grow()
        {
            byte[] e = new byte[Buffer.Length * 2];
            Array.Copy(Buffer, 0, e, 0, Buffer.Length);
            Buffer = e;
            FlushLimit = Buffer.Length - 20;
        }

        public void FlushBits()
        {
            if (WritePos == Buffer.Length)
                Grow();
            if (PendingBits > 0)
                Buffer[WritePos++] = (byte)BitAccum;
            if (PendingBits > 8)
                Buffer[WritePos++] = (byte)(BitAccum >> 8);
            BitAccum = 0;
            PendingBits = 0;
        }

        public void WriteBits(int e, int f)
        {
            // Example: WriteBits(5, 3) then WriteBits(0x1FFF, 13) builds 0xFFFD with 16 pending
            // bits, which is written as FD then FF.
            BitAccum |= e << PendingBits;
            PendingBits += f;
            if (PendingBits >= 16)
            {
                if (WritePos > FlushLimit)
                    Grow();
                Buffer[WritePos++] = (byte)BitAccum;
                Buffer[WritePos++] = (byte)(BitAccum >> 8);
                BitAccum >>= 16;
                PendingBits -= 16;
            }
        }

        public bool IsEmpty()
        {
            return WritePos == 0;
        }

        public int CopyTo(byte[] e, int f, int h)
        {
            int j;
            // One whole byte still in the accumulator is moved into the buffer first so it can be
            // read; the remaining bits, fewer than 8, stay pending.
            if (PendingBits >= 8)
            {
                Buffer[WritePos++] = (byte)BitAccum;
                BitAccum >>= 8;
                PendingBits -= 8;
            }
            h = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(h, WritePos - ReadPos, 130, '¾');
            Array.Copy(Buffer, ReadPos, e, f, h);
            ReadPos += h;
            if (ReadPos == WritePos)
            {
                ReadPos = WritePos = 0;
            }
            j = h;
            return j;
        }
    }
}
