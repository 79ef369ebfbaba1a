/*
 * Tees writes: each write goes to the target stream and, tagged with the mode string, to the
 * listener. Either one may be null and is then skipped. Flush and Close reach only the target.
 */
namespace Asn1Codec
{
	internal sealed class ForwardingStream : StreamAdapter
	{
		protected internal FunctionArgs listener;
		protected internal StreamAdapter target;
		protected internal string sinkMode;
		protected internal byte[] singleByte;
		public ForwardingStream(StreamAdapter @out, FunctionArgs sinkListener, string mode)
		{
			target = null;
			listener = null;
			singleByte = new byte[1];
			listener = sinkListener;
			sinkMode = mode;
			target = @out;
		}

		public override void WriteByte(int n)
		{
			if (target != null)
			{
				target.WriteByte(n);
			}
			if (listener != null)
			{
				// Keeps the low 8 bits and reuses one shared one-byte array instead of allocating
				// on every call.
				singleByte[0] = (byte) (n & 0xFF);
				listener.AppendValue(sinkMode, singleByte, 0, 1);
			}
		}

		public override void WriteBytes(byte[] buffer)
		{
			WriteRange(buffer, 0, buffer.Length);
		}
		public override void WriteRange(byte[] buffer, int offset, int length)
		{
			if (target != null)
			{
				target.WriteRange(buffer, offset, length);
			}
			if (listener != null)
			{
				listener.AppendValue(sinkMode, buffer, offset, length);
			}
		}

		public override void Flush()
		{
			if (target != null)
			{
				target.Flush();
			}
		}
		public override void Close()
		{
			if (target != null)
			{
				target.Close();
			}
		}
	}
}
