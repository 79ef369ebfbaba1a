/*
 * Puts a 64 KiB read buffer in front of another StreamAdapter. Reads refill Buffer from
 * InnerStream whenever BufferPosition has reached BufferLength, then serve bytes from it.
 * ReadLength and Close go straight to the inner adapter.
 */
using System;

namespace Asn1Codec
{
	internal sealed class BufferedStreamReader : StreamAdapter
	{
		public BufferedStreamReader(StreamAdapter n)
		{
			InnerStream = null;
			Buffer = new byte[65536];
			BufferLength = 0;
			BufferPosition = 0;
			InnerStream = n;
		}
		
		/// <summary>
		/// Refills when the buffer is used up, so this call can take a read from InnerStream even
		/// though it only returns a flag.
		/// </summary>
		public bool HasMoreData()
		{
			bool n;
			bool o = BufferPosition < BufferLength;
			if (!o)
			{
				BufferLength = InnerStream.Read(Buffer);
				BufferPosition = 0;
			}
			n = BufferPosition < BufferLength;
			return n;
		}
		
		public override int ReadLength()
		{
			return InnerStream.ReadLength();
		}
		
		public override int ReadByte()
		{
			int n;
			bool o = BufferPosition < BufferLength;
			if (!o)
			{
				BufferLength = InnerStream.Read(Buffer);
				BufferPosition = 0;
			}
			int af;
			// A refill result of zero or less is returned as it is, so an inner -1 at end of data
			// comes back as -1.
			if (BufferLength <= 0)
			{
				af = BufferLength;
			}
			else
			{
				byte[] z = Buffer;
				int v;
				BufferPosition = (v = BufferPosition) + 1;
				af = (int)z[v];
			}
			n = af;
			return n;
		}
		
		public override int Read(byte[] n)
		{
			return ReadBlock(n, 0, n.Length);
		}
		
		public override int ReadBlock(byte[] n, int o, int v)
		{
			int z = 0;
			while (z < v)
			{
				int ac;
				bool af = BufferPosition < BufferLength;
				if (!af)
				{
					BufferLength = InnerStream.Read(Buffer);
					BufferPosition = 0;
				}
				af = BufferLength > 0;
				if (!af)
				{
					// At end of data this returns -1 if nothing was copied, else the partial
					// count. For example, v=10 with 4 bytes left and then none returns 4.
					return z == 0 ? -1 : z;
				}
				ac = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(BufferLength - BufferPosition, v - z, 68, 'x');
				ArrayCopier2.CopyArray(Buffer, BufferPosition, n, o, ac);
				BufferPosition += ac;
				o += ac;
				z += ac;
			}
			return z;
		}

		public override void Close()
		{
			InnerStream.Close();
		}
		
		internal sealed class BufferHolder
		{
			internal byte[] Data;

			internal BufferHolder()
			{
			}
		}
	}
}
