/*
 * Stores the eight RSA key parts in separate GrowableByteBuffer holders and moves them between
 * those holders, RSAParameters and key text. The public setters go through WriteBytes, which
 * clears a part on a null array or zero length. T fills parts from RSAParameters, and N fills
 * RSAParameters only from parts that hold data. Text output picks a writer by m_keyFormat. Text
 * input checks the header with CheckKeyText before Fnp.Q chooses a reader.
 */
#pragma warning disable CS0108
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	/// <summary>
	/// Holds the parts of an RSA key and converts them to and from text.
	/// </summary>
	internal sealed class RZu: RdE
	{
		private GrowableByteBuffer						m_aglE;
		
		private GrowableByteBuffer						m_aglP;
		
		private GrowableByteBuffer						m_aglDP;
		
		private GrowableByteBuffer						m_aglR;
		
		private int						m_keyFormat;
	
		/// <summary>
		/// privFld holds modulus (b), D (h), DQ (a), InverseQ (L) and the private text buffer (i).
		/// Exponent, P, DP and the public text have their own fields, and Q lives in base.L.
		/// </summary>
		private nOi.acm                 privFld;
		
		public RZu():base()
		{
			m_aglE= new GrowableByteBuffer();
			privFld.b = new GrowableByteBuffer();

			m_aglP= new GrowableByteBuffer();
			base.L = new GrowableByteBuffer();
			m_aglDP= new GrowableByteBuffer();
			privFld.a = new GrowableByteBuffer();
			privFld.L = new GrowableByteBuffer();
			privFld.h = new GrowableByteBuffer();
			m_aglR= new GrowableByteBuffer();
			privFld.i = new GrowableByteBuffer();

			ff();                 

			m_keyFormat     = 0;

		}

		public RZu(byte[] bNo,byte[] bE):this()
		{
			privFld.b.SR(bNo);
			m_aglE.SR(bE);
		}

        /// <summary>
        /// InverseQ has no argument here and stays empty until B or T sets it.
        /// </summary>
        public RZu(byte[] bNo, byte[] bD, byte[] bP, byte[] bQ, byte[] bDP, byte[] bDQ) : this()
		{
			privFld.b.SR(bNo);
			privFld.h.SR(bD);
			m_aglP.SR(bP);
			base.L.SR(bQ);
			m_aglDP.SR(bDP);
			privFld.a.SR(bDQ);
		}
       
		public byte[] f()
		{
			return ReadBytes(m_aglE);
		}
		
		public void i(byte[] buff)
		{
			WriteBytes(m_aglE,buff,0,buff==null?0:buff.Length);
		}
		
		public void f(byte[] buff,int offset,int len)
		{
			WriteBytes(m_aglE,buff,offset,len);
		}
		
		public byte[] P()
		{
			return ReadBytes(privFld.b);
		}
		
		public void Q(byte[] buff)
		{
			WriteBytes(privFld.b,buff,0,buff==null?0:buff.Length);
		}
		
		public void r(byte[] buff,int offset,int len)
		{
			WriteBytes(privFld.b,buff,offset,len);
		}
		
		public byte[] D()
		{
			return ReadBytes(base.L);
		}
		
		public void u(byte[] buff)
		{
			WriteBytes(base.L,buff,0,buff==null?0:buff.Length);
		}
		
		public void X(byte[] buff,int offset,int len)
		{
			WriteBytes(base.L,buff,offset,len);
		}
		
		public byte[] E()
		{
			return ReadBytes(m_aglP);
		}
		
		public void L(byte[] buff)
		{
			WriteBytes(m_aglP,buff,0,buff==null?0:buff.Length);
		}
		
		public void L(byte[] buff,int offset,int len)
		{
			WriteBytes(m_aglP,buff,offset,len);
		}
		
		public byte[] r()
		{
			return ReadBytes(m_aglDP);
		}
		
		public void y(byte[] buff)
		{
			WriteBytes(m_aglDP,buff,0,buff==null?0:buff.Length);
		}
		
		public void m(byte[] buff,int offset,int len)
		{
			WriteBytes(m_aglDP,buff,offset,len);
		}
		
		public byte[] a()
		{
			return ReadBytes(privFld.a);
		}
		
		public void N(byte[] buff)
		{
			WriteBytes(privFld.a,buff,0,buff==null?0:buff.Length);
		}
		
		public void S(byte[] buff,int offset,int len)
		{
			WriteBytes(privFld.a,buff,offset,len);
		}
		
		public byte[] K()
		{
			return ReadBytes(privFld.L);
		}
		
		public void B(byte[] buff)
		{
			WriteBytes(privFld.L,buff,0,buff==null?0:buff.Length);
		}
		
		public void E(byte[] buff,int offset,int len)
		{
			WriteBytes(privFld.L,buff,offset,len);
		}
		
		public byte[] u()
		{
			return ReadBytes(privFld.h);
		}
		
		public void J(byte[] buff)
		{
			WriteBytes(privFld.h,buff,0,buff==null?0:buff.Length);
		}
		
		public void g(byte[] buff,int offset,int len)
		{
			WriteBytes(privFld.h,buff,offset,len);
		}
		
		public int Q()
		{
			return (m_keyFormat);
		}
		
		public void K(int bk)
		{
			m_keyFormat = bk;
		}
		
		/// <summary>
		/// Format 0 uses WriteXmlKey, 2 uses WriteEncodedKey, and any other value uses O. The
		/// result stays in m_aglR until the next call clears it.
		/// </summary>
		public string g()
		{
			if(fP())
				return "";
			
			m_aglR.D();

			if(m_keyFormat == 0)
				WriteXmlKey(false,m_aglR);
			else if(m_keyFormat == 2)
				WriteEncodedKey(false,m_aglR);
			else
				O(false,m_aglR);
			
			return m_aglR.i();
		}
		
		public void a(string n)
		{
			// Null input returns without a change. A header that CheckKeyText rejects throws code
			// 122 before anything is read.
			if(n == null || (aR.h<string>(n, '¹', 'Ü') <= 0) )
				return;
			
			CheckKeyText(n,false);
			
			if(Fnp.Q(n))
				E(n,false);
			else
				ReadXmlKey(n,false);
		}
		
		public string ft()
		{
			if(fW())
				return ("");
			
			privFld.i.D();

			if(m_keyFormat == 0)
				WriteXmlKey(true,privFld.i);
			else if(m_keyFormat == 2)
				WriteEncodedKey(true,privFld.i);
			else
				O(true,privFld.i);
			
			return privFld.i.i();
		}
		
		public void H(string n)
		{
			if(n == null || (aR.h<string>(n, 'ρ', 'Τ') <= 0) )
				return;
			
			CheckKeyText(n,true);
			
			if(Fnp.Q(n))
				E(n,true);
			else
				ReadXmlKey(n,true);
		}
		
		public void S(RSAParameters rsap)
		{
			T(rsap,true);
		}
		
		/// <summary>
		/// With pbInc false, only exponent and modulus are written, and the six private parts keep
		/// their old contents. A null array in rpa clears its part through WriteBytes.
		/// </summary>
		public void T(RSAParameters rpa,bool pbInc)
		{
			i(rpa.Exponent);
			Q(rpa.Modulus);
			
			if(pbInc)
			{
				J(rpa.D);
				L(rpa.P);
				u(rpa.Q);
				y(rpa.DP);
				N(rpa.DQ);
				B(rpa.InverseQ);
			}
		}
		
		public void r(ref RSAParameters RSAP)
		{
			N(ref RSAP,true);
		}
		
		public void N(ref RSAParameters r,bool pbInc)
		{
			// Each part is copied only when its buffer holds data, so fields of r for empty parts
			// keep whatever the caller put there.
			if(m_aglE.O() > 0)
				r.Exponent = f();
			
			if(privFld.b.O() > 0)
				r.Modulus = P();
			
			if(pbInc)
			{
				if(privFld.h.O() > 0)
					r.D = u();
				
				if(m_aglP.O() > 0)
					r.P = E();
				
				if(base.L.O() > 0)
					r.Q = D();
				
				if(m_aglDP.O() > 0)
					r.DP = this.r();
				
				if(privFld.a.O() > 0)
					r.DQ = a();
				
				if(privFld.L.O() > 0)
					r.InverseQ = K();
			}
			
			RSv.ft(ref r);
		}
		
		public void ff()
		{
			m_aglE.D();
			privFld.b.D();

			m_aglP.D();
			base.L.D();
			m_aglDP.D();
			privFld.a.D();
			privFld.L.D();
			privFld.h.D();
			m_aglR.D();
			privFld.i.D();
		}

		public bool fP()
		{
			// Only the eight key parts count; the text buffers m_aglR and privFld.i are not
			// checked.
			if(privFld.b.O() <= 0 && m_aglE.O() <= 0
				&& m_aglP.O() <= 0
				&& base.L.O() <= 0
				&& m_aglDP.O() <= 0
				&& privFld.a.O() <= 0
				&& privFld.L.O() <= 0
				&& privFld.h.O() <= 0)
				return true;
			else
				return false;
		}
		
		public bool fW()
		{
			if(!fP())
			{
				// Worked case: with D empty, P set and Q empty, the inner test is true, so fW
				// returns true. With D set, or with all four of P, Q, DP and DQ set, it returns
				// false.
				if(!(privFld.h.O() <= 0 && (m_aglP.O() <= 0 
				     || base.L.O() <= 0 || m_aglDP.O() <= 0 
				     || privFld.a.O() <= 0)))
					return false;
			}
			
			return true;
		}
		
		public void pi(RZu agl)
		{
			// Only modulus and exponent are copied; pQ calls this after copying the six private
			// parts.
			privFld.b.g(agl.privFld.b.w(),agl.privFld.b.O());
			m_aglE.g(agl.m_aglE.w(),agl.m_aglE.O());
		}
		
		public void pQ(RZu agl)
		{
			privFld.h.SN(agl.privFld.h);
			m_aglP.SN(agl.m_aglP);
			base.L.SN(((RdE)agl).L);
			m_aglDP.SN(agl.m_aglDP);
			privFld.a.SN(agl.privFld.a);
			privFld.L.SN(agl.privFld.L);
			
			pi(agl);
		}
		
		private byte[] ReadBytes(GrowableByteBuffer ofc)
		{
			// The as cast yields null when w() holds anything other than a byte array.
			return ofc.w() as byte[];
		}
		
		
		private void WriteBytes(GrowableByteBuffer bu,byte[] buff,int offset,int len)
		{
			if(buff == null || len <= 0)
			{
				bu.D();
				return;
			}
			
			// Worked case: an 8-byte array with offset 4 and len 5 needs 9 bytes, so code 105 is
			// thrown and the part keeps its old value.
			if((offset + len) > buff.Length)
				throw new CodedException(105,"RSA key parameters incorrect.");
			
			bu.SR(TextByteUtil.S(buff,offset,len));
		}
		
		private void WriteXmlKey(bool inc,GrowableByteBuffer buff)
		{
			RSAParameters rsap = new RSAParameters();
			
			N(ref rsap,inc);
			r(rsap,buff);
		}
		
		private void ReadXmlKey(string str,bool inc)
		{
			GrowableByteBuffer buff = new GrowableByteBuffer();
			
			buff.m(str);
			
			// Empty text returns without touching any part.
			if(buff.O() <= 0)
				return;
			
			RSAParameters rpa;
			
			rpa = pL(str);
			T(rpa,inc);
		}
		
		public void O(bool blslash,GrowableByteBuffer str)
		{
			// g and ft return empty text before reaching here, but a direct call with no parts set
			// throws code 102.
			if(fP())
				throw new CodedException(102,"No Key specified.");
			
			RSAParameters rpa = new RSAParameters();
			
			N(ref rpa,blslash);
			str.m(RSv.E(rpa,blslash));
		}
		
		public void E(string str,bool inc)
		{
			RSAParameters pr;
			
			// Same path as pL, except that the number given to RSS is 17 instead of 7. Fnp.Q in a
			// and H picks between them.
			pr = (RSAParameters)RSv.K(new RSS(17,str,"","*"));
			T(pr,inc);
		}
		
		private void WriteEncodedKey(bool blslash,GrowableByteBuffer str)
		{
			RSAParameters rpa = new RSAParameters();
			
			N(ref rpa,blslash);
			str.m(RSv.fc(rpa));
		}
		
		private void CheckKeyText(string str,bool inc)
		{
			bool flag = false;
			
			GrowableByteBuffer buff = new GrowableByteBuffer();
			
			Object tmp;
			buff.m(str);
			buff.C();
			// The private check accepts text where Sv matches either BEGIN string, or an
			// RSAKeyValue text where So finds <D> or <d> past position 0.
			if(inc)
			{
				tmp = "-----BEGIN RSA PRIVATE";
				
				Object btmp = "-----BEGIN PRIVATE";
				
				Object ztmp = "<RSAKeyValue>";
				
				flag = buff.Sv((string)tmp) || buff.Sv((string)btmp);
				
				if(!flag && buff.Sv((string)ztmp))
					flag = (buff.So("<D>") > 0 || buff.So("<d>") > 0);
				
			}else
			{
				tmp = "-----BEGIN RSA";
				
				Object btmp = "-----BEGIN PUBLIC";
				
				Object ztmp = "<RSAKeyValue>";
				
				flag = buff.Sv((string)tmp) || buff.Sv((string)btmp) || buff.Sv((string)ztmp);
			}
			
			if(!flag)
				throw new CodedException(122,"The specified key is invalid.");
		}
		
		public static void r(RSAParameters r,GrowableByteBuffer buff)
		{
			buff.S(RSv.fj(r));
		}
		
		public static RSAParameters pL(string xml)
		{
			RdE s = new RSS(7,xml,"","*");
			RSAParameters rpa = (RSAParameters)RSv.K((RSS)s);
			
			return rpa;
		}

        public override object Clone()
        {
            // The copy is shallow, so both objects share the same GrowableByteBuffer part holders.
            object retValue = (object)this.MemberwiseClone();
            // m_keyFormat is copied as a value, so changing it on the clone leaves the source's
            // format alone.
            return retValue;
        }
	}
}
