using System;
using System.Collections;
using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;

namespace Ciphers
{
	/// <summary>
	/// The bzip2 decoder the feed inflater reads through (zip method 12): K() begins at the "BZh"
	/// signature of the input, m() gives the next decoded byte, -1 at the end.
	/// </summary>
	internal sealed partial class Bzip2DecoderStream : StreamWrapper
	{
		private readonly StreamWrapper input;
		private Stream decoder;

		internal Bzip2DecoderStream(StreamWrapper input) : base((Stream)null)
		{
			this.input = input;
		}

		internal void K()
		{
			decoder = new CBZip2InputStream(new WrapperInput(input));
		}

		internal int m()
		{
			return decoder.ReadByte();
		}

		public override int ReadByte()
		{
			return m();
		}

		public override int ReadBlock(byte[] i, int j, int g)
		{
			int count = decoder.Read(i, j, g);
			return count == 0 ? -1 : count;
		}


		/// <summary>The wrapper's bytes as a stream, read one at a time through its ReadByte.</summary>
		private sealed class WrapperInput : Stream
		{
			private readonly StreamWrapper wrapper;

			internal WrapperInput(StreamWrapper wrapper)
			{
				this.wrapper = wrapper;
			}

			public override int ReadByte()
			{
				return wrapper.ReadByte();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				int n = 0;
				while (n < count)
				{
					int b = wrapper.ReadByte();
					if (b < 0)
					{
						break;
					}
					buffer[offset + n++] = (byte)b;
				}
				return n;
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
