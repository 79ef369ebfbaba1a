/*
 * Encodes by pushing each byte read from the input range into an OutputBuffer, and counts the
 * bytes it writes back through TryWrite, forwarding them to an attached child. Transform acts on
 * Status: 0 creates the buffer and moves to 3, 0 and 3 feed all pending input, and 1 calls R and
 * moves to 2. Any exception becomes CodecException 104.
 */
using System;

namespace Ciphers
{
	internal sealed partial class Encoder : CodecBase, IChildNode, Asn1Codec.IArchiveCallback
	{
		private int windowSize = 16;
		private Asn1Codec.IArchiveCallback child;

		public Encoder(int windowSize)
		{
			Output = null;
			child = null;
			this.windowSize = windowSize;
			Status = 0;
			coder = new BitBuffer();
			Reset();
		}

		public override int Transform(byte[] buffer, int offset, int count)
		{
			int p;
			try
			{
				int r = Status;
				switch (r)
				{
					case 0:
					case 3:
						if (r == 0)
						{
							Status = 3;
							// A count of zero or less falls back to a capacity of 4096.
							Output = new OutputBuffer(null, this.windowSize, this, count > 0 ? count : 4096);
						}

						if (!IsInputExhausted())
						{
							while (true)
							{
								p = ReadByte();
								if (p == -1)
								{
									break;
								}
								Output.b(p);
							}
						}
						return 0;

					case 1:
						if (Output == null)
						{
							Output = new OutputBuffer(null, this.windowSize, this, count);
						}
						Output.R();
						Status = 2;
						return 0;
				}
			}
			catch (Exception)
			{
				throw new CodecException(104, "Error encoding data.");
			}
			return 0;
		}

		public void AttachChild(Asn1Codec.IArchiveCallback host)
		{
			child = host;
		}

		public void TryWrite(byte[] buffer, int offset, int count)
		{
			if (child != null)
			{
				try
				{
					child.TryWrite(buffer, offset, count);
				}
				catch (Exception) {}
			}
			// TotalBytes grows even when the child is absent or throws.
			TotalBytes += count;
		}

		internal static System.DateTime ParseDateTime<T0, T1>(T1 text, T0 provider, short check1, char check2) where T0 : System.IFormatProvider where T1 : class
		{
			// Returns default(DateTime) unless check1 XOR check2 equals 59.
			if ((check1 ^ check2) - 59 != 0)
			{
				return default(System.DateTime);
			}
			return System.DateTime.Parse((string)(object)text, provider);
		}
	}
}
