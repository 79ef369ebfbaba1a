using System.IO;

namespace Ciphers
{
	/// <summary>
	/// A stream that collects what is written to it in memory.
	/// </summary>
	internal sealed class ExecBuffer : StreamWrapper
	{
		public ExecBuffer() : base(new MemoryStream())
		{
		}

		// the number of bytes written
		public long GetLength()
		{
			return BaseStream.Length;
		}

		// the bytes written so far
		public byte[] p()
		{
			return ((MemoryStream)BaseStream).ToArray();
		}

		public byte[] GetBytes()
		{
			return p();
		}

		// drops the bytes written, for reuse
		public void H()
		{
			BaseStream.SetLength(0);
		}

		public void A()
		{
			BaseStream.Close();
		}

		// writes the low byte of value
		public void fT(int value)
		{
			BaseStream.WriteByte((byte)value);
		}
	}
}
