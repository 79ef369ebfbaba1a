using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;

namespace Asn1Codec
{
	/// <summary>
	/// The bzip2 encoder (zip method 12, OpenPGP compression algorithm 3; Bzip2Decoder decodes), on
	/// BouncyCastle's CBZip2OutputStream: the compressed bytes, from the "BZh" signature on, go to
	/// the output and to the callback, either of which may be null. The block size is bzip2's
	/// (1 to 9, times 100 000 bytes).
	/// </summary>
	internal sealed partial class ContentBox
	{
		private readonly Stream encoder;
		private readonly Stream buffered;

		public ContentBox(StreamAdapter output, int blockSize, IArchive callback) : this(output, blockSize, callback, 0)
		{
		}

		/// <summary>With a buffer size above zero the compressed bytes are passed on in runs of that size.</summary>
		public ContentBox(StreamAdapter output, int blockSize, IArchive callback, int bufferSize)
		{
			Stream target = new Target(output, callback);
			if (bufferSize > 0)
			{
				target = buffered = new BufferedStream(target, bufferSize);
			}
			encoder = new CBZip2OutputStream(target, blockSize);
		}

		public void Write(byte[] buffer, int offset, int count)
		{
			encoder.Write(buffer, offset, count);
		}

		public void WriteByte(int value)
		{
			encoder.WriteByte((byte)value);
		}

		/// <summary>Writes the last block and the stream trailer; the output stays open.</summary>
		public void Finish()
		{
			encoder.Close();
			if (buffered != null && buffered.CanWrite)
			{
				buffered.Flush();
			}
		}

		private sealed class Target : Stream
		{
			private readonly StreamAdapter output;
			private readonly IArchive callback;

			internal Target(StreamAdapter output, IArchive callback)
			{
				this.output = output;
				this.callback = callback;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				if (output != null)
				{
					output.WriteRange(buffer, offset, count);
				}
				if (callback != null)
				{
					callback.WriteSafely(buffer, offset, count);
				}
			}

			public override void Flush()
			{
			}

			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new System.NotSupportedException(); } }
			public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
			public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
			public override void SetLength(long value) { throw new System.NotSupportedException(); }
		}
	}
}
