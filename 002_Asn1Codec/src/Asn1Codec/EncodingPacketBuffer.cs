using System;
using System.Text;
using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class EncodingPacketBuffer : PacketBuffer
    {
        internal EncodingPacketBuffer() : base()
        {
        }

        internal EncodingPacketBuffer(byte[] data) : this(data, 0, data.Length)
        {
        }

        internal EncodingPacketBuffer(byte[] data, int offset, int length) : this()
        {
            SetBufferRange(data, offset, length);
        }

        internal EncodingPacketBuffer(int capacity) : this(new byte[capacity])
        {
        }

        /// <summary>
        /// Runs from the base constructor, so every constructor of this type reads and writes
        /// numbers through this codec instead of the default one.
        /// </summary>
        protected internal override BlockAccessor CreateCodec()
        {
            Object obj = new SecondaryBlockAccessor();
            return (BlockAccessor)obj;
        }

        /// <summary>
        /// Wrapper for Thread.CurrentThread.
        /// </summary>
        internal static Thread GetCurrentThread(short check1, short check2)
        {
            return Thread.CurrentThread;
        }

        /// <summary>
        /// Wrapper for Encoding.GetBytes().
        /// </summary>
        internal static int GetEncodedBytes<TEncoding>(TEncoding encoding, char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex,
            short check1, short check2) where TEncoding : Encoding
        {
            // Returns the number of bytes written at byteIndex; the bytes array must have room for
            // the encoded chars.
            return encoding.GetBytes(chars, charIndex, charCount, bytes, byteIndex);
        }
    }
}
