using System;
using System.IO;
using System.Net;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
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
					handle.CloseResponse();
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
