/*
 * Splits one expression into up to three parts: a leading text kept in privFld.u, an '@' part
 * split at '=' into privFld.K and privFld.j, and a number kept in privFld.e. P runs T() first, so
 * each parse starts with empty parts and e = -1. It returns 0 on success and 1 on any rejected
 * form. The query methods report which parts were filled, and u(FkE) and L(FkE) test a parsed
 * expression against an FkE.
 */
using System;

namespace kwo170n
{
	internal sealed class FkF
	{
		private HX.aak privFld;
		
		public FkF()
		{
			privFld = new HX.aak();
			privFld.K = new GrowableByteBuffer();
			privFld.j = new GrowableByteBuffer();
			privFld.u = new GrowableByteBuffer();
			T();
		}
		
		public void T()
		{
			privFld.e = - 1;
			privFld.K.D();
			privFld.j.D();
			privFld.u.D();
		}
		
		private void sbs(GrowableByteBuffer str,int p1,int p2)
		{
			str.H(p1,p2);
		}

		private void sbs(GrowableByteBuffer str,int p1)
		{
			str.Sk(p1);
		}
		
		public int P(string mse1)
		{
			this.T();
			
			GrowableByteBuffer mse = new GrowableByteBuffer();
			
			mse.m(mse1);
			
			int result;
			
			if(mse.Sv("@"))
			{
				result = this.ExpsNS(mse.i());
			}
			else
			{
				// Both positions index mse, which holds the same text as mse1, so they also apply
				// to the copies of mse1 made below.
				int leftPos = mse.So("[");
				int rightPos = mse.So("]");

				if(leftPos >= 0 && rightPos > leftPos)
				{
					GrowableByteBuffer str = new GrowableByteBuffer();
					
					privFld.u.m(mse1);
					
					this.sbs(privFld.u,0,leftPos);
					privFld.u.C();
					
					str.m(mse1);
					sbs(str,leftPos+1,rightPos);
					str.C();
					
					sbs(mse,rightPos + 1);
					mse.C();
					
					// If mse still has content after Sk(rightPos + 1), the expression is rejected
					// and the leading part already stored in privFld.u is cleared.
					if(mse.O() > 0)
					{
						privFld.u.D();
						result = 1;
					}
					else if(str.Sv("@"))
					{
						result = this.ExpsNS(str.i());
					}
					else
					{
						result = this.ParseXPath(str.i());
					}
				}
				else if(leftPos < 0 && rightPos < 0)
				{
					privFld.u.m(mse1);
					privFld.u.C();
					
					result = 0;
				}
				else
				{
					// A lone bracket, or ']' before '[', is rejected.
					result = 1;
				}
			}
			
			return (result);
		}
		
		
		public bool B()
		{
			return (privFld.e > 0);
		}
		
		public bool L()
		{
			return (privFld.K.O() > 0 && privFld.j.O() > 0);
		}
		
		public bool u()
		{
			return (privFld.u.O() > 0);
		}
		
		public string v()
		{
			return (privFld.u.i());
		}
		
		public int J()
		{
			return (privFld.e);
		}
		
		public bool u(FkE fk)
		{
			GrowableByteBuffer ns = new GrowableByteBuffer();
			return(fk.S(privFld.K.i(),ns) && ns.Sc(privFld.j.i()));
		}
		
		public bool L(FkE fk)
		{
			if(privFld.u.Sc(fk.P()))
			{
				return (true);
			}

			GrowableByteBuffer work1 = new GrowableByteBuffer();
			work1.S(fk.P());
			GrowableByteBuffer work2 = new GrowableByteBuffer();
			work2.S(":");
			work2.S(privFld.u.i());

			if (work2.O() >= work1.O() || !work1.SW(work2.i()))
			{
				return (false);
			}

			return(true);
		}
		
		private int ExpsNS(string ns)
		{
			Object tmp = new GrowableByteBuffer();
			
			((GrowableByteBuffer)tmp).m(ns);
			
			if(((GrowableByteBuffer)tmp).Sv("@"))
			{
				int eqPos = ((GrowableByteBuffer)tmp).SG('=');

				// An eqPos of 0 or less takes the failure path, which empties both K and j.
				if(eqPos > 0)
				{
					privFld.K.m(((GrowableByteBuffer)tmp).i());
					privFld.j.m(((GrowableByteBuffer)tmp).i());
					
					this.sbs(privFld.K,1,eqPos);
					this.sbs(privFld.j,eqPos+1);
					
					privFld.K.C();
					privFld.j.C();
					
					return (0);
				}
			}

			privFld.K.D();
			privFld.j.D();
			
			return (1);
		}
		
		private int ParseXPath(string xpath)
		{
			GrowableByteBuffer arg = new GrowableByteBuffer();
			
			arg.m(xpath);
			privFld.e = ((GrowableByteBuffer)arg).X();

			if(privFld.e > 0)
				return 0;

			// Any value from X() that is not positive is stored as -1, so B() reads false.
			privFld.e = -1;
			return 1;
		}
		
		sealed internal class y
		{
			internal Fkn Q;
			internal ITwofishEvents T;
		}
	}
}
