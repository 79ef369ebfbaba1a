using Org.BouncyCastle.Utilities.Zlib;

namespace Asn1Codec
{
	/// <summary>
	/// The SSH session's zlib compressor (RFC 4253 6.2): one raw deflate stream for the whole
	/// connection (the session writes the zlib header itself, once), each packet's payload compressed
	/// and ended with a sync flush so the peer can decompress it at once. It runs on BouncyCastle's
	/// zlib port (ZStream).
	/// </summary>
	internal sealed class DeflateEngine
	{
		private const int DefaultLevel = 6;
		private const int ErrorCompression = 1016;

		private readonly ZStream stream = new ZStream();
		private int flushMode;

		public DeflateEngine()
		{
			// true: raw deflate, without the zlib header and trailer.
			stream.deflateInit(DefaultLevel, true);
		}

		/// <summary>The next packet payload to compress.</summary>
		internal void j(byte[] input, int offset, int count)
		{
			stream.next_in = input;
			stream.next_in_index = offset;
			stream.avail_in = count;
		}

		/// <summary>Starts a compression pass over the input, without flushing.</summary>
		internal void Q()
		{
			flushMode = JZlib.Z_NO_FLUSH;
		}

		/// <summary>Compresses input into the output range; the count of bytes written.</summary>
		internal int DF(byte[] output, int offset, int count)
		{
			return Deflate(output, offset, count, flushMode);
		}

		/// <summary>Whether all input has been taken.</summary>
		internal bool b()
		{
			return stream.avail_in == 0;
		}

		/// <summary>Writes what is still held, ending on a byte boundary with a sync flush; the count of bytes written.</summary>
		internal int K(byte[] output, int offset, int count)
		{
			return Deflate(output, offset, count, JZlib.Z_SYNC_FLUSH);
		}

		private int Deflate(byte[] output, int offset, int count, int flush)
		{
			stream.next_out = output;
			stream.next_out_index = offset;
			stream.avail_out = count;
			int result = stream.deflate(flush);
			if (result != JZlib.Z_OK && result != JZlib.Z_BUF_ERROR)
			{
				throw new OpmlException(ErrorCompression, "Compression failed: " + stream.msg);
			}
			if (stream.avail_out == 0 && (flush != JZlib.Z_NO_FLUSH || stream.avail_in > 0))
			{
				throw new OpmlException(ErrorCompression, "Compression failed: the packet buffer is full.");
			}
			return stream.next_out_index - offset;
		}
	}
}
