/*
 * Keeps a mode number on its RuQ base: y stores a new mode and then calls eC and B, B passes a
 * per-mode number to u, and dx adds a TeaAlgorithm property.
 */
namespace kwo170n
{
	internal sealed class RZF : RuQ
	{
		public RZF(object listener, object owner) : base(listener, owner, 0)
		{
		}

		public void y(int mode)
		{
			bool unchanged = this.pQ() == mode;
			if (!unchanged)
			{
				this.Z(mode);
				this.eC();
				this.B();
			}
		}

		public int u()
		{
			int mode = this.pQ();
			return mode;
		}

		protected internal override string dx(RTZ request)
		{
			if (request.y("TeaAlgorithm"))
			{
				if (request.a())
				{
					return ConcatProxy.K<object, object>("", (object)this.YQ(), 'α', 'ώ');
				}
				this.HV(request.yx());
				return "";
			}
			return base.dx(request);
		}

		public void B()
		{
			int mode = this.u();
			// Modes 1, 5, 6 and 8 pass 448, 128, 2048 and 192; mode 7 and any other mode leave the
			// value as it was.
			switch (mode)
			{
				case 1:
					this.u(448);
					break;
				case 5:
					this.u(128);
					break;
				case 6:
					this.u(2048);
					break;
				case 8:
					this.u(192);
					break;
				case 7:
					break;
			}
		}
	}
}
