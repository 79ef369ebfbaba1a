using System;
using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;

namespace Asn1Codec
{
	/// <summary>
	/// Reads a bzip2 archive (one or more bzip2 streams one after another) on BouncyCastle's
	/// CBZip2InputStream. Each stream is one entry: ReadByte and ReadBlock give its data and -1 at
	/// its end, and the next read starts the following stream. ReadHeader reads and checks the
	/// "BZh" signature and block size of the next stream ahead of its data.
	/// </summary>
	internal sealed partial class Bzip2InputStream : StreamAdapter
	{
		private readonly StreamAdapter input;
		private readonly long length;
		private bool checkHeader = true;
		private bool closeStream = true;
		private byte[] header;
		private int peeked = -1;
		private Stream member;
		private bool ended;

		internal Bzip2InputStream(StreamAdapter input)
		{
			this.input = input;
			Stream stream = input.BaseStream;
			this.length = stream != null && stream.CanSeek ? stream.Length - stream.Position : 0;
		}

		/// <summary>The length is the size of the compressed input, which GetLength reports.</summary>
		internal Bzip2InputStream(StreamAdapter input, long length)
		{
			this.input = input;
			this.length = length;
		}

		public long GetLength()
		{
			return this.length;
		}

		public void SetCheckHeader(bool value)
		{
			this.checkHeader = value;
		}

		public void SetCloseStream(bool value)
		{
			this.closeStream = value;
		}

		/// <summary>True while the current stream has data left or another stream follows.</summary>
		public bool HasMoreData()
		{
			if (this.member != null || this.header != null || this.peeked >= 0)
			{
				return true;
			}
			if (this.ended)
			{
				return false;
			}
			this.peeked = this.input.ReadByte();
			this.ended = this.peeked < 0;
			return !this.ended;
		}

		/// <summary>Reads the signature of the next stream; it is kept and handed to the decoder.</summary>
		public void ReadHeader()
		{
			if (this.member != null || this.header != null)
			{
				return;
			}
			byte[] bytes = new byte[4];
			int count = 0;
			if (this.peeked >= 0)
			{
				bytes[count++] = (byte)this.peeked;
				this.peeked = -1;
			}
			while (count < bytes.Length)
			{
				int b = this.input.ReadByte();
				if (b < 0)
				{
					break;
				}
				bytes[count++] = (byte)b;
			}
			if (count < bytes.Length || bytes[0] != 'B' || bytes[1] != 'Z' || bytes[2] != 'h' || bytes[3] < '1' || bytes[3] > '9')
			{
				throw new OpmlException("Not a bzip2 stream: invalid header.");
			}
			this.header = bytes;
		}

		public override int ReadByte()
		{
			if (!this.OpenMember())
			{
				return -1;
			}
			int b = this.member.ReadByte();
			if (b < 0)
			{
				this.EndMember();
			}
			return b;
		}

		public override int Read(byte[] data)
		{
			return this.ReadBlock(data, 0, data.Length);
		}

		public override int ReadBlock(byte[] data, int offset, int count)
		{
			if (count == 0)
			{
				return 0;
			}
			if (!this.OpenMember())
			{
				return -1;
			}
			int read = this.member.Read(data, offset, count);
			if (read <= 0)
			{
				this.EndMember();
				return -1;
			}
			return read;
		}

		/// <summary>After Close no more data is reported.</summary>
		public override void Close()
		{
			this.ended = true;
			this.member = null;
			this.header = null;
			this.peeked = -1;
			if (this.closeStream)
			{
				this.input.Close();
			}
		}

		private bool OpenMember()
		{
			if (this.member != null)
			{
				return true;
			}
			if (this.header == null)
			{
				if (!this.HasMoreData())
				{
					return false;
				}
				if (this.checkHeader)
				{
					this.ReadHeader();
				}
			}
			byte[] start = this.header;
			if (start == null)
			{
				start = new byte[] { (byte)this.peeked };
			}
			else if (this.peeked >= 0)
			{
				throw new InvalidOperationException();
			}
			this.header = null;
			this.peeked = -1;
			this.member = new CBZip2InputStream(new Replay(start, this.input));
			return true;
		}

		/// <summary>The next stream's header is checked again unless the caller says otherwise.</summary>
		private void EndMember()
		{
			this.member = null;
			this.checkHeader = true;
		}

		/// <summary>The bytes already read from the input, then the rest of the input.</summary>
		private sealed class Replay : Stream
		{
			private readonly byte[] start;
			private int position;
			private readonly StreamAdapter rest;

			internal Replay(byte[] start, StreamAdapter rest)
			{
				this.start = start;
				this.rest = rest;
			}

			public override int ReadByte()
			{
				if (this.position < this.start.Length)
				{
					return this.start[this.position++];
				}
				return this.rest.ReadByte();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				if (this.position < this.start.Length)
				{
					int n = Math.Min(count, this.start.Length - this.position);
					Array.Copy(this.start, this.position, buffer, offset, n);
					this.position += n;
					return n;
				}
				int read = this.rest.ReadBlock(buffer, offset, count);
				return read < 0 ? 0 : read;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}
	}
}
