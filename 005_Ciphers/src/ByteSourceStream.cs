using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers {
	/// <summary>
	/// Forward-only, read-only byte source; subclasses supply ReadInternalByte and AvailableBytes.
	/// </summary>
	internal class ByteSourceStream: Stream {
		public override bool CanRead => true;

		public override bool CanSeek => false;

		public override bool CanWrite => false;

		public override void Flush() {
		}

		/// <summary>
		/// Length reports bytes still unread, not a total, so it shrinks as reading proceeds.
		/// </summary>
		public override long Length => AvailableBytes();

		public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

		public override int Read(byte[] buffer, int offset, int count) {
			if (buffer == null)
				throw new NullReferenceException();
			if ((offset < 0 || count < 0 || count > buffer.Length - offset))
				throw new IndexOutOfRangeException();
			if (count == 0)
				return 0;
			// An exhausted source on the first byte returns -1 instead of 0.
			int value = ReadInternalByte();
			if (value == -1)
				return -1;
			buffer [offset] = (byte)value;
			int read = 1;
			// An IOException after the first byte ends the read early and returns the bytes
			// already copied.
			try {
				while (read < count) {
					value = ReadInternalByte();
					if (value == -1)
						break;
					buffer [offset + read] = (byte)value;
					read++;
				}
			} catch (IOException) {
			}
			return read;
		}

		public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

		public override void SetLength(long value) => throw new NotSupportedException();

		public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

		/// <summary>
		/// The base reports nothing available and returns 0 per byte; subclasses override both.
		/// </summary>
		public virtual int AvailableBytes() => 0;

		public virtual int ReadInternalByte() => 0;

		public override int ReadByte() => ReadInternalByte();

		public ByteSourceStream() {
		}

		internal static int GetErrorCode<TException>(TException exception, int key, short check) where TException: ExternalException {
			return exception.ErrorCode;
		}

		internal static string GetLastErrorText(int key, int check) {
			return NSSystem.FormatLastError();
		}

		internal static DSAParameters ExportDsaParameters<TDsa>(TDsa dsa, bool includePrivateParameters, int key, int check) where TDsa: DSA {
			return dsa.ExportParameters(includePrivateParameters);
		}
	}
}
