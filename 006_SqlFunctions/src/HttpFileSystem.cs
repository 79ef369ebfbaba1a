/*
 * Gives plain HTTP URLs the same stream operations as the other file services. Reading returns a
 * GET response body, while writing returns an UploadStream that POSTs its body and fetches the
 * response when disposed. Every request uses the default credentials. Move, delete, directory
 * creation and last-modified throw NotSupportedException, and the file name is taken from the URL
 * path alone.
 */
using System;
using System.IO;
using System.Net;

namespace SqlFunctions {
internal sealed class HttpFileSystem : FileService {
	/// <summary>
	/// A mode holding 'r' together with 'w', or any '+', throws before a request is built.
	/// Otherwise 'w' selects writing and anything else reads, so "r" performs the GET at once while
	/// "w" opens a POST body.
	/// </summary>
	public Stream OpenHttpStream(string url, string mode, bool flag) {
		bool ok = mode.IndexOf('w') < 0 || mode.IndexOf('r') < 0;
		if (!ok) {
			throw new NotSupportedException("Can't read and write to HTTP files at the same time");
		}

		ok = mode.IndexOf('+') < 0;
		if (!ok) {
			throw new NotSupportedException("Appending to HTTP files not supported at this time");
		}

		HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
		request.UseDefaultCredentials = true;
		bool reading = mode.IndexOf('w') < 0;
		Stream stream;
		if (!reading) {
			stream = new UploadStream(request);
		} else {
			HttpWebResponse response = (HttpWebResponse) request.GetResponse();
			stream = response.GetResponseStream();
		}

		return stream;
	}

	public void MoveHttpFile(string source, string target) {
		throw new NotSupportedException("Move() not supported for HTTP access");
	}

	public void DeleteHttpFile(string url) {
		throw new NotSupportedException("Delete() not supported for HTTP access");
	}

	public void CreateHttpDirectory(string url) {
		throw new NotSupportedException("CreateDir() not supported for HTTP access");
	}

	public string GetHttpFileName(string url) {
		Uri uri = new Uri(url);
		string name = Path.GetFileName(uri.AbsolutePath);
		return name;
	}

	public long GetHttpLastModified(string url) {
		throw new NotSupportedException("GetLastModified() not supported for HTTP access");
	}

	/// <summary>
	/// Adding 'w' makes the call always write; a mode already holding 'r' is rejected.
	/// </summary>
	public Stream CreateHttpStream(string url, string mode, bool flag) {
		Stream stream = this.OpenHttpStream(url, mode + "w", flag);
		return stream;
	}

	/// <summary>
	/// Setting POST and opening the request body happen in the constructor, so the body is open as
	/// soon as the stream exists.
	/// </summary>
	private sealed class UploadStream : Stream {
		private HttpWebRequest request;
		private Stream stream;
		public UploadStream(HttpWebRequest request) {
			this.request = request;
			this.request.Method = "POST";
			stream = request.GetRequestStream();
		}

		/// <summary>
		/// Closing the body and then fetching the response completes the POST, and an HTTP error
		/// surfaces here from GetResponse; nulling stream makes a second Dispose do nothing.
		/// </summary>
		protected override void Dispose(bool disposing) {
			bool open = disposing && stream != null;
			if (open) {
				stream.Dispose();
				request.GetResponse().Close();
				stream = null;
			}

		}

		public override int EndRead(IAsyncResult result) {
			int count = stream.EndRead(result);
			return count;
		}

		public override void EndWrite(IAsyncResult result) {
			stream.EndWrite(result);
		}

		public override void Flush() {
			stream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count) {
			int read = stream.Read(buffer, offset, count);
			return read;
		}

		public override int ReadByte() {
			int value = stream.ReadByte();
			return value;
		}

		public override long Seek(long offset, SeekOrigin origin) {
			long position = stream.Seek(offset, origin);
			return position;
		}

		public override void SetLength(long length) {
			stream.SetLength(length);
		}

		public override void Write(byte[] buffer, int offset, int count) {
			stream.Write(buffer, offset, count);
		}

		public override void WriteByte(byte value) {
			stream.WriteByte(value);
		}

		public override bool CanRead {
			get {
				bool value = stream.CanRead;
				return value;
			}

		}

		public override bool CanSeek {
			get {
				bool value = stream.CanSeek;
				return value;
			}

		}

		public override bool CanWrite {
			get {
				bool value = stream.CanWrite;
				return value;
			}

		}

		public override long Length {
			get {
				long value = stream.Length;
				return value;
			}

		}

		public override long Position {
			get {
				long value = stream.Position;
				return value;
			}

			set {
				stream.Position = value;
			}

		}

		}
	}
}
