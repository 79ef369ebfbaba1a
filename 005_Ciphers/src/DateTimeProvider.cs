using System;
using System.IO;

namespace Ciphers
{
	/// <summary>
	/// A stream over another one that can push bytes back to be read again (up to size bytes).
	/// </summary>
	internal sealed partial class DateTimeProvider : StreamWrapper
	{
		private StreamWrapper input;
		private byte[] pushback;
		private int position;

		public DateTimeProvider(StreamWrapper input, int size) : base((Stream)input)
		{
			if (size <= 0) {
				throw new ArgumentException("size <= 0");
			}
			this.input = input;
			this.pushback = new byte[size];
			this.position = size;
		}

		public override int ReadByte()
		{
			if (position < pushback.Length) {
				return pushback[position++] & 0xFF;
			}
			return input.ReadByte();
		}

		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			int total = 0;
			int available = pushback.Length - position;
			if (available > 0) {
				total = count < available ? count : available;
				Array.Copy(pushback, position, buffer, offset, total);
				position += total;
				offset += total;
				count -= total;
			}
			if (count > 0) {
				int read = input.ReadBlock(buffer, offset, count);
				if (read == -1) {
					return total == 0 ? -1 : total;
				}
				total += read;
			}
			return total;
		}

		public override int Available()
		{
			return (pushback.Length - position) + input.Available();
		}

		public override long Seek(long count)
		{
			long skipped = 0;
			int available = pushback.Length - position;
			if (available > 0) {
				skipped = count < available ? count : available;
				position += (int)skipped;
				count -= skipped;
			}
			if (count > 0) {
				skipped += input.Seek(count);
			}
			return skipped;
		}

		// pushes back count bytes of buffer from offset, to be read next
		public void S(byte[] buffer, int offset, int count)
		{
			if (count > position) {
				throw new IOException("Push back buffer is full");
			}
			position -= count;
			Array.Copy(buffer, offset, pushback, position, count);
		}


		internal sealed class WriterOptions
		{
			internal string Method;
			internal TextBuilder NamespaceAttributes;
		}

		internal struct IncludeState
		{
			internal string BasePath;
			internal ArgumentTable Cache;
			internal FeedNode Node;
		}
	}
}
