using System;
using System.IO;
using System.Net;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class ByteBufferStream: ByteSourceStream {
		private ByteBuffer buffer;

		// The index of the byte read last; -1 before the first read.
		private int readIndex;

		public ByteBufferStream() {
			buffer = new ByteBuffer();
			// -1 means nothing has been read yet; ReadInternalByte moves to the next index before
			// reading.
			readIndex = -1;
		}

		public void AppendBytes(byte[] data) => buffer.AppendBytes(data);

		public void AppendRange(byte[] data, int offset, int count) => buffer.AppendRange(data, offset, offset + count);

		public void FlushBuffer() {
			// Drops the bytes before readIndex, then restarts indexing from the front. The byte at
			// readIndex stays, so it is returned again on the next read.
			if (readIndex >= 0 && buffer.GetLength() > 0) {
				buffer.RemoveRange(0, readIndex);
				readIndex = -1;
			}
		}

		public override int ReadInternalByte() {
			readIndex++;
			int result;
			if ((readIndex >= 0 && readIndex < buffer.GetLength()))
				result = buffer.ByteAt(readIndex) & 255;
			else {
				// Reading past the end discards the whole buffer and resets the index, so later
				// appends are read from their start.
				readIndex = -1;
				buffer.Reset();
				result = -1;
			}
			return result;
		}

		public override int AvailableBytes() {
			int available;
			// Before any read the whole buffer counts; afterward the current byte is excluded.
			// Example: 10 bytes, index 3 gives 6.
			if ((readIndex < 0))
				available = buffer.GetLength();
			else
				available = buffer.GetLength() - readIndex - 1;
			return available;
		}

		public override void Close() {
			buffer.Reset();
			readIndex = -1;
		}

	}
}
