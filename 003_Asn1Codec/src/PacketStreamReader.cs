/*
 * Serves bytes from a 131072-byte array that FillBuffer reloads through a CompressedDataPacket
 * whenever Position3 reaches Limit; a reload that leaves Limit at 0 means end of stream.
 */
using System;
using System.IO;

namespace Asn1Codec {
internal sealed class PacketStreamReader : StreamAdapter {
	protected internal int Position3;
	protected internal int Limit;
	protected internal byte[] buffer = new byte[131072];

	private CompressedDataPacket source = null;

	internal PacketStreamReader(CompressedDataPacket packet) {
		source = packet;
	}

	public override int ReadByte() { int ret = -1;
		if (Position3 >= Limit) {
			FillBuffer();
			if (Limit == 0)
				return ret;
		}

		// Masking keeps values in 0..255, apart from the -1 end marker.
		ret = buffer[Position3++] & 0xFF;
		return ret;
	}

	public override int Read(byte[] data) {
		return ReadRange(data, 0, data.Length);
	}

	public override int ReadRange(byte[] data, int offset, int count) {
		if (data == null)
			throw new NullReferenceException();
		if (offset < 0 || count < 0 || count > data.Length - offset)
			throw new Exception();
		
		if (count == 0)
			return 0;

		// When nothing is available this returns -1, not 0. After the first byte a short count is
		// returned: count 5 with 3 bytes left gives 3. An IOException in the loop is swallowed,
		// and the bytes stored so far are returned.
		int b = ReadByte();
		if (b == -1)
			return -1;

		data[offset] = (byte)b;
		int i = 1;
		try {
			for (i = 1; i < count; i++) {
				b = ReadByte();
				if (b == -1)
					break;

				data[offset+i] = (byte)b;
			}
		} catch (IOException) {
		}

		return i;
	}

	protected internal void FillBuffer() {
		if (source == null)
			throw new OpmlException(105, CryptoHelper4.qW(105));
			
		Position3 = 0;
		Limit = 0;

		int result = source.X(buffer, 131072);
		if (result > 0)
			Limit = result;
	}

	internal sealed class StateHolder {
		internal GcmCipher entry = null;
	}
}
} // namespace Asn1Codec
