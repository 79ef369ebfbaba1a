namespace kwo170n
{
	internal sealed class FvO
	{
		public const int jkw = 33068;
		protected internal byte[] Y;
		internal int p;
		internal int Q;
		internal int u;
		internal int t;
		internal int F;
		/// <summary> Constructor. The buffer size is 33068 bytes.</summary>
		public FvO()
		{
			this.Y = new byte[33068];
			// The limit sits 20 bytes below capacity so that i can always store two bytes after
			// its check. For example, 33068 - 20 = 33048.
			F = 33048;
		}
		
		
		/// <summary> Resets the buffer.</summary>
		public void f()
		{
			this.p = 0;
			Q = 0;
			t = 0;
		}
		
		/// <summary> Enlarges the buffer.</summary>
		public void r()
		{
			 // Doubling keeps bytes 0..Q unchanged. For example, 33068 becomes 66136 and the limit
			 // becomes 66116.
			 object larger = new byte[(this.Y.Length) * 2];
			RMO.y(this.Y, 0, (byte[])larger, 0, this.Y.Length);
			this.Y = larger as byte[];
			F = this.Y.Length - 20;
		}
		
		/// <summary> Flushes the bits in the buffer.</summary>
		public void X()
		{
			// The buffer grows first when it is exactly full, so the up to two pending bytes fit.
			bool flag = !(Q == this.Y.Length);
			if (!flag)
			{
				r();
			}
			flag = t > 0;
			int position;
			if (flag)
			{
				byte[] first=this.Y;
				Q = (position = Q)+1;
				first[position]=(byte) u;
			}
			// More than 8 pending bits need a second byte. For example, 12 bits write u and then u
			// >> 8.
			flag = t > 8;
			if (flag)
			{
				byte[] second=this.Y;
				Q = (position = Q)+1;
				second[position]=(byte) (u >> 8);
			}
			u = 0;
			t = 0;
		}
		
		/// <summary> Puts <code>bitCount</code> bits into the buffer.</summary>
		/// <param name="value">the value.
		/// </param>
		/// <param name="bitCount">the number of bits.
		/// </param>
		public void i(int value, int bitCount)
		{
			// Bits are packed LSB-first. value must fit in bitCount bits, or it will corrupt the
			// higher pending bits.
			u |= value << t;
			t += bitCount;
			// Once 16 or more bits are pending, two bytes are emitted and the rest carry over. For
			// example, t = 14 plus 5 bits writes 2 bytes and leaves t = 3.
			bool notFull = t < 16;
			if (!notFull)
			{
				notFull = Q <= F;
				if (!notFull)
				{
					r();
				}
				byte[] first=this.Y;
				int position;
				Q = (position = Q)+1;
				first[position]=(byte) u;
				byte[] second=this.Y;
				Q = (position = Q)+1;
				second[position]=(byte) (u >> 8);
				u >>= 16;
				t -= 16;
			}
		}
		
		/// <summary> Returns <code>true</code> if the buffer is empty.</summary>
		/// <returns>true if the buffer is empty.
		/// </returns>
		public bool L()
		{
			bool empty = (Q == 0);
			return empty;
		}
		
		/// <summary> Reads buffer to an array.</summary>
		/// <param name="destination">the buffer.
		/// </param>
		/// <param name="offset">the index.
		/// </param>
		/// <param name="length">the maximum number of bytes to read.
		/// </param>
		/// <returns> the number of bytes read.
		/// </returns>
		public int f(byte[] destination, int offset, int length)
		{
			int result;
			// At least 8 pending bits are written out as one byte before reading. Fewer than 8
			// stay pending for a later flush.
			bool flag = t < 8;
			if (!flag)
			{
				byte[] buffer=this.Y;
				int position;
				Q = (position = Q)+1;
				buffer[position]=(byte) u;
				u >>= 8;
				t -= 8;
			}
			length = MathMinProxy.j(length, Q - this.p, 179, 193);
			RMO.y(this.Y, this.p, destination, offset, length);
			this.p += length;
			// When the reader catches up with the writer, both indices reset to 0, so the buffer
			// is reused without growing.
			flag = !(this.p == Q);
			if (!flag)
			{
				this.p = Q = 0;
			}
			result=length;
			return result;
		}

        internal sealed class K
		{
            internal FLd T;

            internal K()
            {
            }
		}
	}
}
