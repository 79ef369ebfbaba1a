/*
 * Exposes a ZipWriter through ISession, forwarding every call to the writer kept in holder.Item.
 * The constructor picks the sink. A FileAccessor gets a RollbackZipSink, which supports
 * MarkRestorePoint and RestoreToMark. A StreamWrapper gets a BufferedZipSink with no callback, and
 * on it RestoreToMark throws.
 */
using FormatTemplate = Asn1Codec.FormatParser;
namespace Ciphers
{
internal sealed class ZipStreamAdapter : ISession
{

	private PathKeys.PathHolder holder = new PathKeys.PathHolder();

	/// <summary>
	/// Adds ready entries to the list the central directory is written from, without writing local
	/// headers for them.
	/// </summary>
	public void AddEntries(ZipEntryMetadata[] b)
	{
		holder.Item.AddEntries(b);
	}

	public void SetEnabled(bool b)
	{
		holder.Item.SetUseZip64(b);
	}

	public void SetOffset(long b)
	{
		holder.Item.SetBytesWritten(b);
	}

	public void SetTimeout(int b)
	{
		holder.Item.w(b);
	}

	public void SetActive(bool b)
	{
		holder.Item.y.SetVerbose(b);
	}

	public ZipStreamAdapter(FileAccessor b, CodecBase e, string g)
	{
		Model i = new ZipWriter((IChannelReader) new RollbackZipSink(b), e, g);
		holder.Item = (ZipWriter) i;
	}

	public ZipStreamAdapter(StreamWrapper b, CodecBase e, string g)
	{
		Model i = new ZipWriter((IChannelReader) new BufferedZipSink(b, null), e, g);
		holder.Item = (ZipWriter) i;
	}

	public void SetHandler(ZipEntryMetadata b)
	{
		holder.Item.PutNextEntry(b);
	}

	public void WriteDescriptor()
	{
		holder.Item.WriteDataDescriptor();
	}

	public void Reset()
	{
		holder.Item.CloseEntry();
	}

	public void WriteRange(byte[] b, int e, int g)
	{
		holder.Item.Write(b, e, g);
	}

	public void Write(int b)
	{
		byte[] e = new byte[1];
		e[0] = (byte) b;
		WriteRange(e, 0, 1);
	}

	public void Start()
	{
		holder.Item.WriteCentralDirectory();
	}

	public void Flush()
	{
		holder.Item.Close();
	}

	public void SetName(string b)
	{
		holder.Item.SetComment(b);
	}

	/// <summary>
	/// Only a RollbackZipSink records the mark; on the buffered sink this does nothing.
	/// </summary>
	public void MarkRestorePoint()
	{
		holder.Item.MarkRestorePoint();
	}

	public void RestoreToMark()
	{
		holder.Item.RestoreToMark();
	}

internal sealed class EntryInfo {
	internal FormatTemplate source = null;
	internal string entryName = "";
	internal string entryComment = "";
	internal int flags = 0;
	internal string extraData = "";
}
}
}
