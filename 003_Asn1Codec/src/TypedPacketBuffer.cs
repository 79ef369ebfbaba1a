/*
 * TypedPacketBuffer is a ByteBuffer whose constructors route data through SetData and whose
 * CreateByteSink override supplies a SecondaryChannel, so its number encoding runs through that
 * sink.
 */
namespace Asn1Codec
{
	internal sealed class TypedPacketBuffer:ByteBuffer
	{
        internal TypedPacketBuffer()
        {
        }

        internal TypedPacketBuffer(byte[] data, int offset, int len)
            : this()
        {
            SetData(data, offset, len);
        }

        internal TypedPacketBuffer(byte[] data) : this(data, 0, data.Length)
        {
        }

        internal TypedPacketBuffer(int initialSize)
            : this(new byte[initialSize])
        {
        }

        protected internal override ByteSink CreateByteSink()
        {
            object retVal = new SecondaryChannel();
            return retVal as ByteSink;
        }
    }
}
