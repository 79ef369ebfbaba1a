/*
 * Follows a run of FkE messages. v(FkE) keeps the latest one in m_et and counts it in privFld.t.
 * It also counts it in privFld.v when FindName fits it to the text from i(string). f tests that
 * latest message against the parts an FkF parsed.
 */
namespace kwo170n
{
	internal sealed class Fkg
	{
		private FkE             m_foc;
		
		private FkE				m_et = null;
		
		private GrowableByteBuffer				m_clmsg;
		
		private VectorStack.j privFld;
		
		public Fkg()
		{
	       privFld   = new VectorStack.j();
	       m_clmsg   = new GrowableByteBuffer();
	       v();
		}
		
		public void v()
		{
			m_clmsg.D();
			privFld.t = 0;
			privFld.v = 0;
			privFld.P = -1;
			m_foc = null;
			m_et = null;
		}
		
		public int P()
		{
			return (privFld.P);
		}
		
		public FkE w()
		{
			return (m_foc);
		}
		
		public FkE Q()
		{
			return (m_et);
		}
		
		public void Q(int n)
		{
			privFld.P = n;
		}

		public void J(FkE mfc)
		{
			m_foc = mfc;
		}
		
		public void i(string swork)
		{
			m_clmsg.m(swork);
		}
		
		public void v(FkE msg)
		{
			m_et = msg;
			privFld.t++;
			
			if(m_clmsg.O() > 0 && FindName(msg, m_clmsg.i()))
			{
				privFld.v++;
			}
		}
		
		public bool f(FkE mo, FkF mf)
		{
			if (m_et != mo)
			{
				return (false);
			}
			

			if (mf.u())
			{
				if (!FindName(mo, mf.v()))
				{
					return (false);
				}
				
			}

			if (mf.B())
			{
				if (mf.u())
				{
					// privFld.v counts messages that fit m_clmsg, not mf.v(). With J() = 3, the
					// check passes only when exactly three had fit, the current one included.
					if (privFld.v != mf.J())
					{
						return (false);
					}
				}
				else if (privFld.t != mf.J())
				{
					return (false);
				}
			}

			if (mf.L() && !mf.u(mo))
			{
				return (false);
			}
			return (true);
		}
		
		private bool FindName(FkE mo, string name)
		{
			GrowableByteBuffer swork;
			GrowableByteBuffer pwork;
			GrowableByteBuffer dwork;
			swork = new GrowableByteBuffer();
			swork.m(name);

			if(swork.Sc(mo.P()))
			{
				return (true);
			}

			pwork = new GrowableByteBuffer();
			pwork.S(mo.P());
			
			dwork = new GrowableByteBuffer();
			dwork.S(":");
			dwork.S(swork.i());

			// Besides an exact Sc hit, the name passes only when ':' plus the name is shorter than
			// mo.P() and SW accepts it.
			if(dwork.O() >= pwork.O() || !pwork.SW(dwork.i()))
			{
				return (false);
			}

			return (true);
		}
	}
}
