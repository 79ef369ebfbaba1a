/*
 * Packet header state: ReadHeader reads a 24-bit length and a one-byte sequence id from the reader
 * and always returns 0.
 */
namespace SqlFunctions
{
	internal class PacketHeader
	{
		private int packetLength;

		private byte sequenceId;

		public PacketHeader()
		{
			this.packetLength = 0;
			this.sequenceId = 0;
		}
		public int ReadHeader(PacketReader reader)
		{
			int result = 0;
			this.packetLength = reader.ReadUInt24();
			this.sequenceId = (byte)reader.ReadByte();
			return result;
		}
	}
}
