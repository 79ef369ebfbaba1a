/*
 * Presents a ZipWriter as a StreamWrapper. Each call forwards to the writer, which sends its bytes
 * through a BufferedZipSink over the given stream and callback.
 */
namespace Ciphers
{
internal sealed class ZipOutputStream : StreamWrapper, ISession
{
	protected internal ZipWriter writer = null;

	public ZipOutputStream()
	{
	}

	public void SetOffset(long b)
	{
		writer.SetBytesWritten(b);
	}

	public ZipOutputStream(StreamWrapper b, CodecBase e, string g, Asn1Codec.IArchiveCallback i)
	{
		writer = new ZipWriter((IChannelReader) new BufferedZipSink(b, i), e, g);
	}

	public ZipOutputStream(StreamWrapper b, string e, Asn1Codec.IArchiveCallback g)
	{
		writer = new ZipWriter((IChannelReader) new BufferedZipSink(b, g), e);
	}

	public void SetEnabled(bool b)
	{
		writer.SetUseZip64(b);
	}

	public void SetTimeout(int b)
	{
		writer.w(b);
	}

	public void SetActive(bool b)
	{
		writer.y.SetVerbose(b);
	}

	public void SetHandler(ZipEntryMetadata b)
	{
		writer.PutNextEntry(b);
	}

	public void Reset()
	{
		writer.CloseEntry();
	}

	public override void WriteRange(byte[] b, int e, int g)
	{
		writer.Write(b, e, g);
	}

	/// <summary>
	/// Wraps the byte in a one-element array, so single bytes take the same path as ranges.
	/// </summary>
	public override void Write(int b)
	{
		byte[] single = new byte[1];
		single[0] = (byte) b;
		WriteRange(single, 0, 1);
	}

	public void Start()
	{
		writer.WriteCentralDirectory();
	}

	/// <summary>
	/// Flush finishes the whole archive: the writer writes the central directory, and after that no
	/// more entries can be added.
	/// </summary>
	public override void Flush()
	{
		writer.Close();
	}

	public void SetName(string b)
	{
		writer.SetComment(b);
	}
}
}
