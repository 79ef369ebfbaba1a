using System;
using System.IO;
using System.Net;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	internal sealed partial class AzureFileService: MelmeTro.MIRORELFileService {
		private sealed partial class WrappedStream: Stream {
			private AccessDeniedException.StreamHolder holder;

			private AzureFileService.StorageRequest request;

			public WrappedStream(AzureFileService.StorageAccount account) {
				holder = new AccessDeniedException.StreamHolder();
				request = new AzureFileService.StorageRequest(account);
				// The upload stream is taken from the request at construction; all Stream members
				// forward to it.
				holder.Data = request.GetWriteStream();
			}

			protected override void Dispose(bool disposing) {
				// Closing first completes the written data, then Execute sends it; clearing Data
				// makes a second Dispose do nothing.
				if ((disposing && holder.Data != null)) {
					holder.Data.Close();
					request.Execute();
					request.CloseResponse();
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
}
