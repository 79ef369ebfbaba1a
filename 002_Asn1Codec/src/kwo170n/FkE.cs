/*
 * Holds two pairs of index-matched Fpv lists (m_bIn with privFld.f, m_bOut with privFld.l), a text
 * in privFld.K, a flag and an integer id. Lookups test each entry of a pair's first list with Sc.
 * On the first hit they append the entry at that same index of the second list to the caller's
 * buffer. The no-argument y() puts every member back to its start state, and the constructor runs
 * it.
 */
using System;

namespace kwo170n
{
	internal sealed class FkE
	{
		private Fpv             m_bIn;
		
		private Fpv				m_bOut;
		
		private bool			m_bIsUseRule;
		
		private Eui.e privFld;
		
		public FkE()
		{
		   privFld = new Eui.e();
		   m_bIn = new Fpv();
		   privFld.f = new Fpv();
		   m_bOut = new Fpv();
		   privFld.l = new Fpv();
		   privFld.K = new GrowableByteBuffer();
		   y();
		}
		
		public void y()
		{
			m_bIn.C();
			privFld.f.C();
			
			m_bOut.C();
			privFld.l.C();
			
			privFld.K.D();
			m_bIsUseRule = false;
			privFld.E = - 1;
		}
		
		public string P()
		{
			return (string)privFld.K.i();
		}
		
		
		public void y(string n)
		{
			privFld.K.m(n);
		}
		
		public bool a()
		{
			return (m_bIsUseRule);
		}
		
		public void P(bool n)
		{
			m_bIsUseRule = n;
		}
		
		/// <summary>
		/// Passing both names in one call keeps m_bIn and privFld.f in step, which the index-based
		/// lookup in the static y relies on.
		/// </summary>
		public void m(string ns1,string ns2)
		{
			m_bIn.C(ns1);
			privFld.f.C(ns2);
		}
		
		public void g(string ns1,string ns2)
		{
			m_bOut.C(ns1);
			privFld.l.C(ns2);
		}
		
		public bool T(string ns,GrowableByteBuffer pos)
		{
			return(y(m_bIn,privFld.f,ns,pos));
		}
		
		/// <summary>
		/// Reads aglOut at the index matched in aglIn, so aglOut needs at least as many entries as
		/// aglIn. Returns false and leaves sP untouched when no entry hits.
		/// </summary>
		public static bool y(Fpv aglIn,Fpv aglOut,string es,GrowableByteBuffer sP)
		{
			GrowableByteBuffer buff = new GrowableByteBuffer();
			buff.m(es);
			
			for(int i=0;i<aglIn.r();i++)
			{
				if(buff.Sc(aglIn.w(i)))
				{
					sP.m(aglOut.w(i));
					return(true);
				}
			}
			
			return(false);
		}
		
		public bool C(string ns,GrowableByteBuffer pos)
		{
			GrowableByteBuffer buff = new GrowableByteBuffer();
			buff.m(ns);
			
			for(int i=0;i<m_bOut.r();i++)
			{
				if(buff.Sc(m_bOut.w(i)))
				{
					pos.m(privFld.l.w(i));
					return(true);
				}
			}
			
			return(false);
		}
		
		public bool S(string usedNS,GrowableByteBuffer pos)
		{
			GrowableByteBuffer swork = new GrowableByteBuffer();
			GrowableByteBuffer dwork = new GrowableByteBuffer();
			
			swork.m(usedNS);
			
			// When So gives a position p for ':', Sk(p + 1) is applied to both sides before Sc is
			// called. Texts where So gives a negative value go to Sc as they are.
			int p = swork.So(":");
			
			if(p >= 0)
				swork.Sk(p + 1);
			
			for(int i=0;i<m_bOut.r();i++)
			{
				dwork.m(m_bOut.w(i));
				
				p = dwork.So(":");
				if(p >= 0)
					dwork.Sk(p+1);
				
				if(swork.Sc(dwork.i()))
				{
					pos.m(privFld.l.w(i));
					return(true);
				}
			}
			
			return(false);
		}
		
		public int L()
		{
			return (privFld.E);
		}
		
		public void a(int id)
		{
			privFld.E =id;
		}
		
		public void L(Fpv ns)
		{
			X(ns,false);
		}
		
		public void C(Fpv ns)
		{
			for(int i=0;i<privFld.f.r();i++)
			{
				if(ns.D(privFld.f.w(i)) != (-1))
					continue;
				ns.C(privFld.f.w(i));
			}
		}
		
		public void X(Fpv ns,bool bslash)
		{
			for(int i=0;i<m_bIn.r();i++)
			{
				// With bslash false, as L(Fpv) passes it, every entry goes to C even when D
				// already finds it in ns.
				if(bslash && ns.D(m_bIn.w(i)) != (-1))
					continue;
				ns.C(m_bIn.w(i));
			}
		}
		
		public void m(Fpv ns)
		{
			for(int i=0;i<m_bOut.r();i++)
			{
				ns.C(m_bOut.w(i));
			}
		}

        public override string ToString()
        {
            Object buf = new GrowableByteBuffer();
            
            
            ((GrowableByteBuffer)buf).m(nXk.Y<object>(privFld.K,297,'Ť'));
            
            ((GrowableByteBuffer)buf).S(": ");
            ((GrowableByteBuffer)buf).S(nXk.Y<object>(m_bIn,449,'ƌ'));
            
            Object str = ((GrowableByteBuffer)buf).ToString();
            
            return((string)str);
        }
	}
}
