/*
 * Subclasses the packet buffer aliased from Asn1Codec and changes only the converter factory, so
 * multi-byte integer reads and writes use a BufferedInt64Codec; ChunkState just groups per-chunk
 * size, data, checksum and flag fields.
 */
using PacketBuffer = Asn1Codec.PacketBuffer;
namespace Ciphers
{
	internal sealed class AlternatePacketBuffer : PacketBuffer
	{
		internal sealed class ChunkState
		{
			internal int Size;

			internal byte[] Data;

			internal uint Checksum;

			internal bool IsEncrypted;

			internal bool IsFinal;

			internal ChunkState()
			{
			}
		}

		internal AlternatePacketBuffer()
		{
		}

		internal AlternatePacketBuffer(byte[] data, int offset, int count) : this()
		{
			this.AssignSegment(data, offset, count);
		}

		internal AlternatePacketBuffer(byte[] data) : this(data, 0, data.Length)
		{
		}

		internal AlternatePacketBuffer(int capacity) : this(new byte[capacity])
		{
		}

		protected internal override Int64CodecBase CreateConverter()
		{
			Int64CodecBase converter = new BufferedInt64Codec();
			return converter;
		}
	}
}
