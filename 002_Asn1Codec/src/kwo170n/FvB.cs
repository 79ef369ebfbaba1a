using System;


namespace kwo170n
{
	internal sealed class FvB:Fva, FvQ, FRE
	{
		private nEw.R state;
		
		public FvB(int level) : base()
		{
			// The level field is first set to 16 and then overwritten by the level argument, so
			// only the argument takes effect.
			this.state = new nEw.R(); this.state.w = 16; this.state.F = null as FSd; this.T = null;this.state.w = level;
			e = 0;
			G = new FvO();
			zR();
		}
		
		public override int Yk(byte[] buffer, int offset, int count)
		{
			try
			{
				switch (e)
				{
					
					// The first call only creates the encoder and moves to state 3. A positive
					// count sizes it, and zero or a negative count falls back to 4096.
					case 0:
						e = 3;
						state.F = new FSd(null, state.w, this, count > 0?count:4096) as FSd;
						break;
					
					case 3:
						break;
					
					// State 1 finishes the stream. It creates the encoder if no data was ever
					// written, flushes it, moves to state 2 and returns 0.
					case 1: 
						if ((object) state.F == null)
						{
							state.F = new FSd(null, state.w, this, count) as FSd;
						}
						state.F.y();
						e = 2;
						return 0;
					
					default: 
						return 0;
					
				}
				if (!D())
				{
					while (true)
					{
						int value = g();
						if (value == - 1)
						{
							break;
						}
						state.F.K(value);
					}
				}
				return 0;
			}
			catch (System.Exception)
			{
				throw new CodedException(104, "Error encoding data.");
			}
		}

		public void zW(FRE output)
		{
			this.T = output;
		}
		
		/// <summary>
		/// Output is forwarded to the attached sink when there is one, and failures there are
		/// passed on to the caller. The byte total grows by count only when the write succeeds.
		/// </summary>
		public void YI(byte[] buffer, int offset, int count)
		{
			if ((System.Object) (this.T) != null)
			{
				try
				{
					this.T.YI(buffer, offset, count);
				}
				catch (System.Exception)
				{
					throw;
				}
			}
			jkv += count;
		}
	}
}
