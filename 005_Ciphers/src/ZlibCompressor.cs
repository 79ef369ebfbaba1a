/*
 * Compresses through its base stream, writing a fixed two-byte header before the data and an
 * Adler32 checksum of the uncompressed input after it.
 */
using System;

namespace Ciphers
{
internal sealed class ZlibCompressor : CompressionOutputStream
{
	private static byte[] ZlibHeader;
	private TreeEncoder.TreeCoderState checksumState = new TreeEncoder.TreeCoderState();

	public ZlibCompressor(StreamWrapper b) : base(b)
	{
		checksumState.Buffer = new Adler32();
	}

	public ZlibCompressor(StreamWrapper b, bool e) : base(b)
	{
		checksumState.Buffer = new Adler32();
		this.SetFinalFlag(e);
	}

	public override void WriteRange(byte[] b, int e, int i)
	{
		// Each range is added to the checksum after compression, so the footer covers every byte
		// passed in.
		base.WriteRange(b, e, i);
		checksumState.Buffer.Update(b, e, i);
	}

	protected internal override void WriteHeader()
	{
		rangeEncoder.ReadChunk(ZlibHeader, 0, 2);
	}

	protected internal override void WriteFooter()
	{
		byte[] b = checksumState.Buffer.ToBytes();
		rangeEncoder.ReadChunk(b, 0, b.Length);
	}

	static ZlibCompressor()
	{
		ZlibCompressor.ZlibHeader = new byte[] { 120, 156 };
	}
}
}
