namespace Asn1Codec
{
	/// <summary>
	/// Passes only read progress to the reader; the other batch events do nothing.
	/// </summary>
	internal sealed class ProgressSink : ArchiveSinkBase, IBatchWriter
	{
		internal ICountReader sink;

		public ProgressSink(ICountReader reader)
		{
			sink = reader;
		}

		/// <summary>
		/// With no reader attached, progress is dropped without error.
		/// </summary>
		public void OnChunk(byte[] data, string name, long count, int percent)
		{
			if (sink != null)
			{
				sink.OnReadProgress(count, percent);
			}
		}

		public void OnNames(string[] names, bool[] flags)
		{
		}

		public void OnEntry(string name, int code, int index, string text, bool[] flags)
		{
		}

		public void OnCount(int count, bool[] flags)
		{
		}

		public void OnIndex(int index)
		{
		}
	}
}
