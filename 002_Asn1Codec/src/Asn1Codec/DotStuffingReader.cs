using System.Xml;

namespace Asn1Codec
{
	/// <summary>
	/// Reads from the base stream and copies bytes through; a '.' at the start of a line is handled
	/// specially so mail stream dots are written out.
	/// </summary>
	internal sealed class DotStuffingReader : DataStream
	{
		private byte[] pending;

		internal DataStream baseStream;

		internal DotStuffingReader(DataStream c)
		{
			this.pending = new byte[0];
			base.M = 0;
			base.U = 0;
			// J is true at the start of the stream, so a leading dot counts as line-leading.
			this.J = true;
			this.baseStream = c;
		}

		public override int ReadByte()
		{
			byte[] array = new byte[1];
			return (this.Read(array, 0, 1) != -1) ? ((int)array[0] & 255) : -1;
		}

		public override int Read(byte[] c, int d, int p)
		{
			// When more is asked for than is buffered, leftover bytes move to the front of a new
			// buffer of size p and the base stream fills the rest.
			bool flag = p > this.U;
			if (flag)
			{
				byte[] array = this.pending;
				this.pending = new byte[p];
				Clock.c(array, this.M, this.pending, 0, this.U);
				int num = this.baseStream.Read(this.pending, this.U, p - this.U);
				flag = (num == -1);
				if (flag)
				{
					// End of stream is reported as -1 only once no buffered bytes remain;
					// otherwise the leftovers are still returned.
					flag = (this.U == 0);
					if (flag)
					{
						return -1;
					}
				}
				else
				{
					this.U += num;
				}
				this.M = 0;
			}
			int num2 = 0;
			int num3 = this.M + this.U;
			while (num2 < p && this.M < num3)
			{
				// A line-leading '.' (46) emits an extra '.' without moving M, so the original dot
				// is copied on the next pass with J now false.
				flag = (this.pending[this.M] == 46);
				if (flag)
				{
					flag = this.J;
					if (flag)
					{
						c[d + num2++] = 46;
						this.J = false;
						continue;
					}
				}
				// J is set only after a '\n' (10), so only a dot following a line feed counts as
				// line-leading.
				this.J = (this.pending[this.M] == 10);
				c[d + num2++] = this.pending[this.M++];
			}
			this.U = num3 - this.M;
			return num2;
		}

		public override void Close()
		{
			this.baseStream.Close();
		}

		internal static bool SkipToNextSibling<T0, T1>(T0 c, T1 d, short p, short t) where T0 : XmlReader where T1 : class
		{
			return c.ReadToNextSibling(d as string);
		}
	}
}
