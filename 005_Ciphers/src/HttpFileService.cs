using System;
using System.IO;
using System.Net;

namespace Ciphers
{
	/// <summary>
	/// File service for http and https paths: files are read with GET and written with POST;
	/// the other file operations are not supported over HTTP.
	/// </summary>
	internal sealed partial class HttpFileService
	{
		/// <summary>
		/// Only one of read or write is allowed, and append ('+') is refused; a mode with neither
		/// 'r' nor 'w' opens for reading.
		/// </summary>
		public Stream Open(string path, string mode, bool flag)
		{
			if (mode.IndexOf('w') >= 0 && mode.IndexOf('r') >= 0)
			{
				throw new NotSupportedException("Can't read and write to HTTP files at the same time");
			}
			if (mode.IndexOf('+') >= 0)
			{
				throw new NotSupportedException("Appending to HTTP files not supported at this time");
			}
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(path);
			request.UseDefaultCredentials = true;
			if (mode.IndexOf('w') >= 0)
			{
				return new HttpRequestStream(request);
			}
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			return response.GetResponseStream();
		}

		public Stream OpenWrite(string path, string mode, bool truncate)
		{
			return Open(path, mode + "w", truncate);
		}

		public void Move(string source, string destination)
		{
			throw new NotSupportedException("Move() not supported for HTTP access");
		}

		public void Delete(string path)
		{
			throw new NotSupportedException("Delete() not supported for HTTP access");
		}

		public void CreateDir(string path)
		{
			throw new NotSupportedException("CreateDir() not supported for HTTP access");
		}

		public string GetFileName(string path)
		{
			return Path.GetFileName(new Uri(path).AbsolutePath);
		}

		public long GetLastModified(string path)
		{
			throw new NotSupportedException("GetLastModified() not supported for HTTP access");
		}

		private sealed partial class HttpRequestStream
		{
			private HttpWebRequest request;
			private Stream requestStream;
		}
	}

	internal sealed partial class HttpFileService: MelmeTro.MIRORELFileService {
		private sealed partial class HttpRequestStream: Stream {
			/// <summary>
			/// Forces POST and opens the body stream at once, so the request headers must be set
			/// before this.
			/// </summary>
			public HttpRequestStream(HttpWebRequest request) {
				this.request = request;
				this.request.Method = "POST";
				requestStream = request.GetRequestStream();
			}

			protected override void Dispose(bool disposing) {
				// The body is closed before the response is fetched; setting null keeps repeated
				// Dispose calls from sending twice.
				if ((disposing && requestStream != null)) {
					requestStream.Close();
					ExtendedCertificate.FetchResponse<WebRequest>(request, 799, 885).Close();
					requestStream = null;
				}
			}

			public override int EndRead(IAsyncResult asyncResult) => requestStream.EndRead(asyncResult);

			public override void EndWrite(IAsyncResult asyncResult) => requestStream.EndWrite(asyncResult);

			public override void Flush() => requestStream.Flush();

			public override int Read(byte[] buffer, int offset, int count) => requestStream.Read(buffer, offset, count);

			public override int ReadByte() => requestStream.ReadByte();

			public override long Seek(long offset, SeekOrigin origin) => requestStream.Seek(offset, origin);

			public override void SetLength(long value) => requestStream.SetLength(value);

			public override void Write(byte[] buffer, int offset, int count) => requestStream.Write(buffer, offset, count);

			public override void WriteByte(byte value) => requestStream.WriteByte(value);

			public override bool CanRead => requestStream.CanRead;

			public override bool CanSeek => requestStream.CanSeek;

			public override bool CanWrite => requestStream.CanWrite;

			public override long Length => requestStream.Length;

			public override long Position { get => requestStream.Position; set => requestStream.Position = value; }
		}
	}
}
