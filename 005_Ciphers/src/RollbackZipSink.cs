/*
 * Writes archive bytes straight to a FileAccessor with no buffering and keeps named positions, so
 * the writer can seek back, patch and return. Unlike the buffered sink it always records and
 * seeks, and IsReady always returns false. Open and SavePosition cut the file at the current
 * position.
 */
using System.Collections;

namespace Ciphers
{
internal sealed class RollbackZipSink : IChannelReader
{
	private MatchEnumerator.MatchState state = new MatchEnumerator.MatchState();

	public void SetVerbose(bool b)
	{
		this.verbose = b;
	}

	private bool verbose = false;
	internal long savedPosition = 0L;
	internal ObjectList entryNames = new ObjectList();
	internal ObjectList entryOffsets = new ObjectList();

	public RollbackZipSink(FileAccessor b)
	{
		state.context = b;
	}

	public void ReadChunk(byte[] b, int e, int g)
	{
		state.context.WriteRange(b, e, g);
	}

	public void SetPriority(int b)
	{
		state.context.WriteByte(b);
	}

	public void Close()
	{}

	public void Open()
	{
		try {
			// Cuts the file at the current position so nothing remains beyond where writing
			// stopped. The flush in finally runs even if that fails.
			state.context.SetLength(state.context.GetPosition());
		}
		finally {
			if (verbose) {
				state.context.FlushOutput();
			}
		}
	}

	public void SetPath(string b)
	{
		FinallyElement.AppendItem<object, ArrayList>(entryNames, b, 594, 'ȗ');
		entryOffsets.Add((object) state.context.GetPosition());
	}

	public bool Exists(string b)
	{
		// Saves the current position for ClearBuffer, then seeks to the newest offset recorded
		// under the name.
		savedPosition = state.context.GetPosition();
		int e = entryNames.GetCount() - 1;
		while (e >= 0) {
			if (ObjectStack.AreStringsEqual<string, string>((string) entryNames.Get(e), b, 357, 283)) {
				state.context.Seek((long) entryOffsets.Get(e));
				return true;
			}
			e--;
		}
		return false;
	}

	public void SavePosition()
	{
		state.context.SetLength(state.context.GetPosition());
	}

	public void ClearBuffer()
	{
		state.context.Seek(savedPosition);
	}

	public bool IsReady()
	{
		bool b = false;
		return b;
	}
}
}
