using System.IO;

namespace Asn1Codec
{
	/// <summary>
	/// A StreamAdapter seen as an OutputStream (the codec's stream type): every read and write
	/// goes to the adapter, so its subclass (a limited, progress or buffer stream) does the work.
	/// </summary>
	internal sealed class AdapterOutputStream : OutputStream
	{
		internal readonly StreamAdapter adapter;

		internal AdapterOutputStream(StreamAdapter adapter) : base((Stream)null)
		{
			this.adapter = adapter;
		}

		public override int ReadByte()
		{
			return adapter.ReadByte();
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return count == 0 ? 0 : adapter.ReadBlock(buffer, offset, count);
		}

		public override int Available()
		{
			return adapter.ReadLength();
		}

		public override long Seek(long count)
		{
			return adapter.Seek(count);
		}

		public override bool CanSeek()
		{
			Stream stream = adapter;
			return stream != null && stream.CanSeek;
		}

		public override void WriteByte(int value)
		{
			adapter.WriteByte(value);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			adapter.WriteRange(buffer, offset, count);
		}

		public override byte[] ToArray()
		{
			return adapter.ToArray();
		}

		public override void Flush()
		{
			adapter.Flush();
		}

		public override void Close()
		{
			adapter.Close();
		}
	}
}
