namespace Asn1Codec
{
	/// <summary>
	/// Collects incoming bytes and hands each pending field to
	/// WriteChunk once enough bytes have arrived.
	/// </summary>
	internal class SlidingBuffer2
	{
		private ByteBuffer3 buffer = null;
		private int consumed = 0;
		/// <summary>
		/// Bytes still needed for the pending field; zero means nothing more is expected.
		/// </summary>
		private ProviderLimits.ValueHolder remaining = null;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public SlidingBuffer2()
		{
			remaining = new ProviderLimits.ValueHolder();
			buffer = new ByteBuffer3();
			Reset();
		}

		/// <summary>
		/// Test to see if no field is pending.
		/// </summary>
		/// <returns>"true" if done.</returns>
		public bool IsEmpty()
		{
			return remaining.Value == 0;
		}

		/// <summary>
		/// Reset the state.
		/// </summary>
		public void Reset()
		{
			buffer.l();
			remaining.Value = 0;
			consumed = 0;
		}

		/// <summary>
		/// Getter of the pending field length.
		/// </summary>
		/// <returns>The number of bytes still expected.</returns>
		public int GetCount()
		{
			return (remaining.Value);
		}

		/// <summary>
		/// Setter of the pending field length.
		/// </summary>
		/// <param name="c">Number of bytes expected next.</param>
		public void SetCount(int c)
		{
			remaining.Value = c;
		}

		/// <summary>
		/// Feeds bytes in and processes every field that becomes complete.
		/// </summary>
		/// <param name="c">Input bytes.</param>
		/// <param name="d">Start position.</param>
		/// <param name="e">Number of bytes.</param>
		/// <returns>Used count.</returns>
		public int Transfer(byte[] c, int d, int e)
		{
			int f = d;
			// All e bytes are appended first; fields are then cut from the accumulated buffer.
			byte[] g = new byte[e];
			System.Array.Copy(c, d, g, 0, e);
			buffer.S(g, e);

			// A subclass's WriteChunk sets the next count, so several fields can complete from one
			// call.
			while (remaining.Value > 0 && e > 0)
			{
				// Figure out how many bytes have not been used up yet

				int h = buffer.Q() - consumed;

				// The pending field fits in the unused bytes

				if (remaining.Value <= h)
				{
					// This field finishes somewhere inside of this chunk

					int j = e + remaining.Value + consumed - buffer.Q();
					f = f + j;
					e = e - j;

					// Process the field

					int k = remaining.Value;
					WriteChunk(buffer.r(), consumed, k);

					// Move past the processed field

					consumed = consumed + k;
				}
				else
				{
					// There was not enough information in this 
					// chunk to complete this field, so we simply
					// tell the client how many bytes were processed

					f = f + e;
					e = 0;
					break;
				}
			}

			// Return how many bytes were processed

			int n = f - d;
			return n;
		}

		public virtual void WriteChunk(byte[] c, int d, int e)
		{
			
		}
	}
}
