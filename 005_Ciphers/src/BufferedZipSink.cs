/*
 * Collects archive bytes and passes them to a StreamWrapper and, when one is given, to an archive
 * callback. Single bytes wait in a 1000-byte buffer until a chunk write, Close or Open pushes them
 * out. When no callback is set and the underlying stream can seek, SetPath records named
 * positions, Exists jumps back to them and ClearBuffer returns to the saved end, so the writer can
 * patch headers in place. Each method that records or moves the position empties the buffer first,
 * so positions match bytes actually written.
 */
using System.Collections;
using System.IO;
using ItemAccessor = Asn1Codec.AttributeItem;
using IMetadataHandler = Asn1Codec.DateBound;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
internal sealed class BufferedZipSink : IChannelReader
{
	/// <summary>
	/// Names and their stream offsets share indices: SetPath adds to both together, and Exists
	/// reads them by the same index.
	/// </summary>
	internal ObjectList entryNames = new ObjectList();
	internal ObjectList entryOffsets = new ObjectList();
	/// <summary>
	/// End position saved by Exists and returned to by ClearBuffer.
	/// </summary>
	internal long restorePosition = 0L;
	private StreamWrapper output = null;
	internal byte[] buffer = new byte[1000];
	internal int bufferCount = 0;
	private bool verbose = false;
	private MaskGenerationAlgorithm.IssuerState issuerState = new MaskGenerationAlgorithm.IssuerState();

	public void SetVerbose(bool b)
	{
		this.verbose = b;
	}

	public BufferedZipSink(StreamWrapper b, Asn1Codec.IArchiveCallback e)
	{
		issuerState = new MaskGenerationAlgorithm.IssuerState();
		entryNames = new ObjectList();
		entryOffsets = new ObjectList();
		restorePosition = 0L;
		buffer = new byte[1000];
		bufferCount = 0;
		verbose = false;
		output = b;
		issuerState.IssuerName = e;
	}

	/// <summary>
	/// Pending buffered bytes go out before the new chunk, so byte order is kept. A zero length
	/// only flushes, which is how Close, Open, SetPath, Exists and ClearBuffer push pending bytes
	/// out.
	/// </summary>
	public void ReadChunk(byte[] b, int e, int g)
	{
		if (bufferCount != 0) {
			if (output != null) {
				output.WriteRange(buffer, 0, bufferCount);
			}
			if (issuerState.IssuerName != null) {
				issuerState.IssuerName.TryWrite(buffer, 0, bufferCount);
			}
			bufferCount = 0;
		}
		if (g != 0) {
			if (output != null) {
				output.WriteRange(b, e, g);
			}
			if (issuerState.IssuerName != null) {
				issuerState.IssuerName.TryWrite(b, e, g);
			}
		}
	}

	public void SetPriority(int b)
	{
		// A full buffer is written out before storing, so the 1001st byte starts a fresh buffer.
		if (bufferCount == buffer.Length) {
			if (output != null) {
				output.WriteRange(buffer, 0, buffer.Length);
			}
			if (issuerState.IssuerName != null) {
				issuerState.IssuerName.TryWrite(buffer, 0, buffer.Length);
			}
			bufferCount = 0;
		}
		buffer[bufferCount++] = (byte) b;
	}

	public void Close()
	{
		ReadChunk((byte[]) null, 0, 0);
		if (output != null) {
			output.Finish();
		}
	}

	public void Open()
	{
		ReadChunk((byte[]) null, 0, 0);
		if (output != null) {
			if (verbose) {
				output.Flush();
			}
		}
	}

	public void SetPath(string b)
	{
		if (output != null) {
			if (issuerState.IssuerName == null) {
				ReadChunk((byte[]) null, 0, 0);
				FinallyElement.AppendItem<object, ArrayList>(entryNames, b, 168, 'í');
				entryOffsets.Add((object) SubjectAltNameExtension.GetPosition<Stream>(output.BaseStream, 503, 450));
			}
		}
	}

	public bool Exists(string b)
	{
		bool found;
		if (issuerState.IssuerName == null && output != null && Md5Hasher.IsStreamSeekable<Stream>(output.BaseStream, 696, 'ʟ')) {
			ReadChunk((byte[]) null, 0, 0);
			restorePosition = SubjectAltNameExtension.GetPosition<Stream>(output.BaseStream, 328, 381);
			int e = entryNames.GetCount() - 1;
			// Searches from the newest entry, so a name recorded again, once per archive entry,
			// resolves to its latest offset.
			while (e >= 0) {
				if (ObjectStack.AreStringsEqual<string, string>((string) entryNames.Get(e), b, 705, 703)) {
					PatternFilter.SeekStream<Stream>(output.BaseStream, (long) entryOffsets.Get(e), SeekOrigin.Begin, 326, 305);
					return true;
				}
				e--;
			}
			found = false;
		}
		else {
			found = false;
		}
		return found;
	}

	public void ClearBuffer()
	{
		if (issuerState.IssuerName == null && output != null && Md5Hasher.IsStreamSeekable<Stream>(output.BaseStream, 431, 'ƈ')) {
			ReadChunk((byte[]) null, 0, 0);
			output.BaseStream.Seek(restorePosition, SeekOrigin.Begin);
		}
	}

	public bool IsReady()
	{
		// True means positions can't be revisited, so the writer sets flag 8 for a trailing
		// descriptor.
		if (issuerState.IssuerName != null || output == null || !Md5Hasher.IsStreamSeekable<Stream>(output.BaseStream, 557, 'Ȋ')) {
			return true;
		}
		else {
			return false;
		}
	}

internal sealed class RestorePoint {
	internal string name;
	internal int index;
}

internal sealed class SavedState {
	internal IMetadataHandler header;
	internal FeedContext trailer;
	internal ItemAccessor extra;
}
}
}
