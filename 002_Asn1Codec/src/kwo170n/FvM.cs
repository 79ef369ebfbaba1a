/*
 * Encodes data with a PPMd model into the bit buffer G and copies the result out through Yk,
 * driven by the state field e. State 0 writes a two-byte header and allocates the model, state 3
 * encodes further input, and state 1 finishes; after that e is 2 and later calls return 0.
 */
using System;

namespace kwo170n
{
    internal sealed class FvM : Fva
	{
		private FLi model;
		private int order;
		private JsonWriterState.q parameters;
		/// <summary> Constructor.</summary>
		/// <param name="modelOrder">the PPMd order.
		/// </param>
		/// <param name="memorySize">the PPMd memory size.
		/// </param>
		public FvM(int modelOrder, int memorySize):base()
		{
            parameters = new JsonWriterState.q();
            this.h = false;
            this.order = 16;
			parameters.A=64;
			order = modelOrder;
			parameters.A = memorySize;
			G = new FvO();
			e = 0;
			jkv = 0;
			jku = new byte[Fva.i];
            base.F = 0;
            R = 0;
            zR();
        }
		
		public override int Yk(byte[] b, int c, int j)
		{
			try
			{
                int header;
                FLi.Mc context;
				switch (e)
				{
					
					case 0:
						// Shifts bind tighter than |, so order-1 is combined with (A-1) shifted
						// left by four: order 6 and size 16 give 5 | 240 = 245 before the mask.
						// The low byte is written first.
						header = Fva.i & (order - 1 | (parameters.A - 1) << 4);
						G.i(header & 255, 8);
						G.i((header >> 8) & 255, 8);
		                this.model = new FLi(order, parameters.A);
						if (!this.model.S(0))
						{
							throw new CodedException(153, "Memory allocation for PPMd failed!");
						}
						e = 3;
						break;
					
					case 3:
						break;
					
					case 1: 
						// h is set by any call that got past the switch, so the header is written
						// here only when finishing without any earlier encoding call.
						if (!h)
						{
							header = Fva.i & (order - 1 | (parameters.A - 1) << 4);
							G.i(header & 255, 8);
							G.i((header >> 8) & 255, 8);
						}
						if ((System.Object) this.model == null)
						{
                            this.model = new FLi(order, parameters.A);
							if (!this.model.S(0))
							{
								throw new CodedException(153, "Memory allocation for PPMd failed!");
							}
						}
                        context = new FLi.Mc();
                        this.model.i(context, G);
						int written = f(b, c, j);
						e = 2;
						h = false;
						return written;
					
					default: 
						return 0;
					
				}
				h = true;
                context = new FLi.Mc(this);
				int status = this.model.i(context, G);
				int count = f(b, c, j);
				// Once the model reports 1, e becomes 2 and later calls return 0.
				if (status == 1)
				{
					e = 2;
				}
				return count;
			}
			catch (System.Exception)
			{
				// Every failure, including allocation failure 153, reaches the caller as code 101.
				throw new CodedException(101, "Error encoding data.");
			}
		}
	}
}
