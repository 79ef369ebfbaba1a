using System.Runtime.InteropServices;

namespace Asn1Codec
{
	/// <summary>
	/// Passes only write progress to the writer; the name, entry, count and index events are
	/// ignored.
	/// </summary>
	internal sealed class CallbackSink : CompressionOptions, IBatchWriter
	{
		internal ICountWriter target;

		public CallbackSink(ICountWriter writer)
		{
			this.target = writer;
		}

		/// <summary>
		/// With no writer attached, progress is dropped without error.
		/// </summary>
		public void OnChunk(byte[] data, string name, long count, int percent)
		{
			if (this.target != null)
			{
				this.target.OnWriteProgress(count, percent);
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

		[StructLayout(LayoutKind.Auto)]
		internal struct ErrorInfo
		{
			internal object Payload;

			internal int Code;

			internal string Message;

			internal bool IsFatal;

			internal long Position;

			internal string Source;
		}
	}
}
