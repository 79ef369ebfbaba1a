using System;
using System.IO;

namespace Asn1Codec
{
	/// <summary>
	/// A read-only stream over a source (a file reader) that takes the source a chunk at a time:
	/// reads are served from a buffer that is refilled from the source when it runs out.
	/// </summary>
	internal sealed class ChunkedStream : Stream
	{
		private const int ChunkSize = 8192;
		private readonly Stream source;
		private readonly byte[] chunk = new byte[ChunkSize];
		private int position;
		private int count;

		public ChunkedStream(StreamAdapter source)
		{
			this.source = source;
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { return source.Length; }
		}

		/// <summary>The position in the source of the next byte read (the source's less what is still buffered).</summary>
		public override long Position
		{
			get { return source.Position - (count - position); }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] buffer, int offset, int size)
		{
			if (position == count)
			{
				count = source.Read(chunk, 0, ChunkSize);
				position = 0;
				if (count <= 0)
				{
					count = 0;
					return 0;
				}
			}
			int taken = Math.Min(size, count - position);
			Array.Copy(chunk, position, buffer, offset, taken);
			position += taken;
			return taken;
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] buffer, int offset, int size)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				source.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
