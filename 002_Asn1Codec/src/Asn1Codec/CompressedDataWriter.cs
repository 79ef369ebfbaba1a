/*
 * Collects a compressor's output in a 131072-byte buffer and hands each flushed batch to the
 * packet's BufferedPacketStream.WriteBytes, which adds the header and the length framing.
 */
using System;

namespace Asn1Codec
{
    internal sealed class CompressedDataWriter : StreamAdapter
    {
        protected internal byte[] Buffer5;
        protected internal int Used;

        internal CompressedDataWriter(CompressedDataPacket packet)
        {
            this.Handler = null;
            this.Buffer5 = new byte[131072];
            this.Handler = packet;
        }

        /// <summary>
        /// A full buffer is flushed only when the next byte arrives or Flush is called, so exactly
        /// 131072 bytes can sit here unsent.
        /// </summary>
        public override void WriteByte(int value)
        {
            bool hasRoom = Used < 131072;
            if (!hasRoom)
            {
                this.FlushBuffer();
            }
            Buffer5[Used++] = (byte)(value & 255);
        }

        public override void WriteBytes(byte[] data)
        {
            WriteRange(data, 0, data.Length);
        }

        public override void WriteRange(byte[] data, int offset, int count)
        {
            bool valid = !(data == null);
            if (!valid)
            {
                throw new System.NullReferenceException();
            }
            valid = offset >= 0 && offset <= data.Length && count >= 0 && offset + count <= data.Length && !(offset + count < 0);
            if (!valid)
            {
                throw new System.Exception();
            }
            for (int index = 0; index < count; index++)
            {
                WriteByte((int)data[offset + index]);
            }
        }

        public override void WriteString(string text)
        {
            WriteBytes(BufferHelper.Ux(text));
        }

        /// <summary>
        /// Only the low 8 bits survive, because WriteByte masks with 255; WriteChar behaves the
        /// same way.
        /// </summary>
        public override void WriteLong(long value)
        {
            WriteByte((int)value);
        }

        public override void WriteChar(char value)
        {
            WriteByte((int)value);
        }

        public override void Flush()
        {
            this.FlushBuffer();
        }

        /// <summary>
        /// Close only flushes; finishing the packet is left to BufferedPacketStream.Finish.
        /// </summary>
        public override void Close()
        {
            this.FlushBuffer();
        }

        /// <summary>
        /// Throws 106 when no handler is set. The cast selects the framing
        /// BufferedPacketStream.WriteBytes rather than CompressedDataPacket's hiding WriteBytes,
        /// which would recompress into RawData. The call is made even when Used is 0.
        /// </summary>
        protected internal void FlushBuffer()
        {
            bool hasHandler = !(this.Handler == null);
            if (!hasHandler)
            {
                throw new OpmlException(106, CryptoHelper4.GetErrorMessage(106));
            }
            ((BufferedPacketStream)this.Handler).WriteBytes(this.Buffer5, Used);
            Used = 0;
        }
    }
}
