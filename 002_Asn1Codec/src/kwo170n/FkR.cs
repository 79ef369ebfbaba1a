/*
 * Keeps an id, a pair of name lists filled from an FkE, and a list m_aul that g grows only with
 * names O doesn't already find. H copies an FkE's lists into m_eleNS and privFld.S so that P can
 * look names up through FkE.y. g, J and O change and test m_aul.
 */
using System;

namespace kwo170n
{
	internal sealed class FkR
	{
		private Fpv        m_eleNS;
		
		private Fpv        m_aul;
		
		private EjZ.K privFld;
		
		public FkR()
		{
			privFld = new EjZ.K();
			m_eleNS = new Fpv();
			privFld.S = new Fpv();
			m_aul = new Fpv();
			P();
		}
		
		public void P()
		{
			m_aul.C();
			// -1 stands as the id until K(int) sets one.
			privFld.R = - 1;
			m_eleNS.C();
			privFld.S.C();
		}
		
		public int u()
		{
			return (privFld.R);
		}
		
		
		public void K(int id)
		{
			privFld.R = id;
		}
		
		public void H(FkE fke)
		{
			fke.L(m_eleNS);
			fke.C(privFld.S);
		}
		
		public bool P(string ns,GrowableByteBuffer pos)
		{
			return FkE.y(m_eleNS,privFld.S,ns,pos);
		}
		
		public bool O(string ns)
		{
			GrowableByteBuffer work = new GrowableByteBuffer();
			work.m(ns);
			
			int i;
			for(i=0;i<m_aul.r();i++)
			{
				if(work.Sc(m_aul.w(i)))
					return true;
			}
			return false;
		}
		
		public int L()
		{
			return m_aul.r();
		}
		
		public void g(string ns)
		{
			if(O(ns))
				return;
			m_aul.C(ns);
		}
		
		public void J(string ns)
		{
			GrowableByteBuffer work = new GrowableByteBuffer();
			
			work.m(ns);
			// Walks from the end, so only the last entry Sc matches is passed to E; earlier
			// matches stay.
			for(int i=m_aul.r()-1;i>=0;i--)
			{
				if(work.Sc(m_aul.w(i)))
				{
					m_aul.E(i);
					break;
				}
			}
		}
		
		public void a(Fpv ofc2)
		{
			// C() runs on ofc2 first, as P() does on this object's lists, before each m_aul entry
			// is passed to C.
			ofc2.C();
			for(int i=0;i<m_aul.r();i++)
			{
				ofc2.C(m_aul.w(i));
			}
		}

        public override string ToString()
        {
            Object buf = new GrowableByteBuffer();
            
            
            ((GrowableByteBuffer)buf).m("XmlElementId:");
            ((GrowableByteBuffer)buf).S(ConcatProxy.K<object,object>((object)privFld.R,"",'ȓ','ɬ'));
            
            ((GrowableByteBuffer)buf).S(" UsedNS:");
            ((GrowableByteBuffer)buf).S(nXk.Y<object>(m_aul,88,'\u0015'));
            
            ((GrowableByteBuffer)buf).S(" EleNS:");
            ((GrowableByteBuffer)buf).S(nXk.Y<object>(m_eleNS,681,'ˤ'));
            
            Object str = ((GrowableByteBuffer)buf).ToString();
            
            return (string)str;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct Y
        {
            internal FLi G;
        }
	}
}
