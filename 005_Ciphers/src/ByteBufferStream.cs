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

		internal static byte[] ToByteArray<TStream>(TStream stream, int key, short check) where TStream: MemoryStream {
			return stream.ToArray();
		}
	}

	internal sealed partial class AzureFileService: MelmeTro.MIRORELFileService {
		private sealed partial class WrappedStream: Stream {
			private AccessDeniedException.StreamHolder holder;

			private AzureFileService.StorageRequest request;

			public WrappedStream(AzureFileService.StorageAccount account) {
				holder = new AccessDeniedException.StreamHolder();
				request = new AzureFileService.StorageRequest(account);
				// The upload stream is taken from the request at construction; all Stream members
				// forward to it.
				holder.Data = (Stream)request.GetWriteStream();
			}

			protected override void Dispose(bool disposing) {
				// Closing first completes the written data, then Execute sends it; clearing Data
				// makes a second Dispose do nothing.
				if ((disposing && holder.Data != null)) {
					holder.Data.Close();
					request.Execute();
					holder.Data = null;
				}
			}

			public override int EndRead(IAsyncResult asyncResult) => holder.Data.EndRead(asyncResult);

			public override void EndWrite(IAsyncResult asyncResult) => holder.Data.EndWrite(asyncResult);

			public override void Flush() => holder.Data.Flush();

			public override int Read(byte[] buffer, int offset, int count) => holder.Data.Read(buffer, offset, count);

			public override int ReadByte() => holder.Data.ReadByte();

			public override long Seek(long offset, SeekOrigin origin) => holder.Data.Seek(offset, origin);

			public override void SetLength(long value) => holder.Data.SetLength(value);

			public override void Write(byte[] buffer, int offset, int count) => holder.Data.Write(buffer, offset, count);

			public override void WriteByte(byte value) => holder.Data.WriteByte(value);

			public override bool CanRead => holder.Data.CanRead;

			public override bool CanSeek => holder.Data.CanSeek;

			public override bool CanWrite => holder.Data.CanWrite;

			public override long Length => holder.Data.Length;

			public override long Position { get => holder.Data.Position; set => holder.Data.Position = value; }
		}
	}

	internal sealed partial class StreamFileService: MelmeTro.MIRORELFileService {
		private sealed partial class StreamAdapter: Stream {
			private StreamFileService.StreamFileHandle handle;

			private Stream stream;

			public StreamAdapter(StreamFileService.StreamFileOptions options) {
				handle = new StreamFileService.StreamFileHandle(options);
				stream = handle.OpenWriteStream();
			}

			protected override void Dispose(bool disposing) {
				// The stream is closed before its handle is released, and the null guard makes
				// repeated disposal a no-op.
				if ((disposing && stream != null)) {
					stream.Close();
					handle.SendRequest();
					stream = null;
				}
			}

			public override int EndRead(IAsyncResult asyncResult) => stream.EndRead(asyncResult);

			public override void EndWrite(IAsyncResult asyncResult) => stream.EndWrite(asyncResult);

			public override void Flush() => stream.Flush();

			public override int Read(byte[] buffer, int offset, int count) => stream.Read(buffer, offset, count);

			public override int ReadByte() => stream.ReadByte();

			public override long Seek(long offset, SeekOrigin origin) => stream.Seek(offset, origin);

			public override void SetLength(long value) => stream.SetLength(value);

			public override void Write(byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);

			public override void WriteByte(byte value) => stream.WriteByte(value);

			public override bool CanRead => stream.CanRead;

			public override bool CanSeek => stream.CanSeek;

			public override bool CanWrite => stream.CanWrite;

			public override long Length => stream.Length;

			public override long Position { get => stream.Position; set => stream.Position = value; }
		}
	}
}
