/*
 * Exposes a bounded window of another BufferedStreamBase, optionally seeking the source to a start
 * offset first. All reads pass through ReadByte, which counts down a byte budget and raises any
 * deferred seek failure.
 */
using System.IO;
using System.IO.Compression;
using System.Data.Common;
namespace Asn1Codec
{
	internal sealed class LimitedStream : BufferedStreamBase
	{
		/// <summary>
		/// payload holds the source stream; version holds the bytes still allowed, with -1 meaning
		/// no limit.
		/// </summary>
		private NamespacePath.PathSnapshot state;
		internal LimitedStream(BufferedStreamBase source, long start, long length) : this(source, start, length, true)
		{}
		internal LimitedStream(BufferedStreamBase source, long start, long length, bool leaveOpen)
		{
			state = new NamespacePath.PathSnapshot();
			this.error = null;
			this.leaveOpen = true;
			object stream = source;
			state.payload = stream as BufferedStreamBase;
			try
			{
				// A failed or short seek is stored rather than thrown, so the error only surfaces
				// on the first ReadByte.
				bool positioned = source.Seek(start) == start;
				if (!positioned)
				{
					this.error = new System.IO.IOException();
				}
			}
			catch (System.IO.IOException ex)
			{
				this.error = ex;
			}
			long remaining = length;
			state.version = remaining;
			this.leaveOpen = leaveOpen;
		}
		/// <summary>
		/// Reads from the source's current position; leaveOpen stays true, so Close never closes
		/// the source.
		/// </summary>
		internal LimitedStream(BufferedStreamBase source, long length)
		{
			state = new NamespacePath.PathSnapshot();
			this.error = null;
			this.leaveOpen = true;
			object stream = source;
			state.payload = (BufferedStreamBase)stream;
			long remaining = length;
			state.version = remaining;
		}
		public override int ReadRange(byte[] buffer, int offset, int count)
		{
			// Clamps count to the buffer's free space, e.g. a 10-byte buffer at offset 8 with
			// count 5 reads at most 2.
			bool fits = offset + count <= buffer.Length;
			if (!fits)
			{
				count = buffer.Length - offset;
			}
			int read = 0;
			while (read < count)
			{
				int value = this.ReadByte();
				bool atEnd = value == -1;
				if (!atEnd)
				{
					buffer[offset++] = (byte)value;
					read++;
					continue;
				}
				break;
			}
			return read;
		}
		public override int ReadByte()
		{
			bool ok = this.error == null;
			if (!ok)
			{
				IOException failure = this.error;
				throw failure;
			}
			int result;
			// With a budget of 3, three calls return source bytes and the fourth returns -1
			// without reading the source.
			bool unlimited = state.version == -1L;
			if (unlimited)
			{
				result = state.payload.ReadByte();
			}
			else
			{
				bool hasMore = state.version > 0L;
				if (!hasMore)
				{
					result = -1;
				}
				else
				{
					state.version = state.version - 1L;
					result = state.payload.ReadByte();
				}
			}
			return result;
		}
		public override void Close()
		{
			bool keepOpen = !this.leaveOpen;
			if (!keepOpen)
			{
				state.payload.Close();
			}
		}
	}
}
