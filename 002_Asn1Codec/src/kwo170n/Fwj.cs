/*
 * Exposes an RZZ cipher with a choice of XXTEA, XTEA or TEA, plus a block mode and a padding, in
 * the same pattern as Fwa. Getters read RZZ directly, while setters and processing calls wrap
 * CodedException into FpO. The integer codes for algorithm, mode and padding each have a
 * name-based setter and a name getter. Byte values can be passed whole, as a slice, or as a string
 * converted by Rij.T with cipher.bl(). The listener lives in events.x and receives status and
 * progress through pU and pW.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace kwo170n
{
	internal class Fwj : ITeaComponent, IEngineListener, IDisposable
	{
		/// <summary>
		/// Algorithm numbers jrq, F and R match XXTEA, XTEA and TEA in P and f(string).
		/// </summary>
		public const int jrq = 0;

		public const int F = 1;

		public const int R = 2;

		/// <summary>
		/// Mode numbers jrr through M follow the same CBC-to-8CFB table as Fwa, with no 6.
		/// </summary>
		public const int jrr = 0;

		public const int jrs = 1;

		public const int j = 2;

		public const int h = 3;

		public const int Y = 4;

		public const int N = 5;

		public const int M = 7;

		/// <summary>
		/// Padding numbers jrt through V match PKCS7 through ISO10126 in fW and xK.
		/// </summary>
		public const int jrt = 0;

		public const int jru = 1;

		public const int jrv = 2;

		public const int x = 3;

		public const int V = 4;

		/// <summary>
		/// Null after Dispose; every other member reaches RZZ through it.
		/// </summary>
		private RZZ cipher;

		/// <summary>
		/// Its x member holds the ITeaEvents listener, or null.
		/// </summary>
		private nvE.c events;

		public Fwj() : this(null)
		{
		}

		public Fwj(ITeaEvents Listener)
		{
			this.cipher = null;
			// The as cast keeps a null Listener as null, so pU and pW stay silent.
			this.events.x = (Listener as ITeaEvents);
			try
			{
				// This object is supplied for both RZZ constructor arguments.
				this.cipher = new RZZ(this, this);
				// Sets the algorithm first, then the mode and the other defaults as Fwa does; any
				// CodedException raised here is swallowed.
				this.cipher.S(0);
				// The defaults after the algorithm are mode 0 (CBC), empty strings and arrays,
				// flags false and padding 0 (PKCS7).
				this.cipher.J(0);
				this.cipher.r("");
				this.cipher.P(new byte[0]);
				this.cipher.K(new byte[0]);
				this.cipher.H(new byte[0]);
				this.cipher.Hb("");
				this.cipher.L("");
				this.cipher.HH(false);
				this.cipher.a(0);
				this.cipher.HK(false);
			}
			catch (CodedException)
			{
			}
		}

		public void Dispose()
		{
			if (this.cipher != null)
			{
				this.cipher.Dispose();
				this.cipher = null;
			}
		}

		public void K(ITeaEvents Listener)
		{
			this.events.x = (Listener as ITeaEvents);
		}

		/// <summary>
		/// Reads the algorithm code from RZZ.w; there is no try block, so a CodedException passes
		/// through unwrapped.
		/// </summary>
		public int f()
		{
			int result = this.cipher.w();
			return result;
		}

		public string P()
		{
			string result;
			try
			{
				// Example: a stored 3 has no name and ends as FpO.
				int num = this.f();
				switch (num)
				{
				case 0:
					result = "XXTEA";
					break;
				case 1:
					result = "XTEA";
					break;
				case 2:
					result = "TEA";
					break;
				default:
					throw new CodedException("The Enum value '" + num + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result;
		}

		public void m(int e)
		{
			try
			{
				this.cipher.S(e);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void f(string e)
		{
			try
			{
				if (e == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// " xtea " normalises to "XTEA" and selects 1 through m.
				string text = e.Trim().ToUpperInvariant();
				switch (text)
				{
				case "XXTEA":
					this.m(0);
					return;
				case "XTEA":
					this.m(1);
					return;
				case "TEA":
					this.m(2);
					return;
				}
				throw new CodedException("The Enum string value '" + e + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int D()
		{
			// The mode code comes from RZZ.f, separate from the algorithm code in RZZ.w.
			int result = this.cipher.f();
			return result;
		}

		public string E()
		{
			string result;
			try
			{
				int num = this.D();
				switch (num)
				{
				case 0:
					result = "CBC";
					break;
				case 1:
					result = "ECB";
					break;
				case 2:
					result = "OFB";
					break;
				case 3:
					result = "CFB";
					break;
				case 4:
					result = "CTS";
					break;
				case 5:
					result = "8OFB";
					break;
				case 7:
					result = "8CFB";
					break;
				default:
					throw new CodedException("The Enum value '" + num + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result;
		}

		public void C(int e)
		{
			try
			{
				this.cipher.J(e);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void S(string e)
		{
			try
			{
				if (e == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The variable is named key but holds only the normalised mode name; the table
				// matches Fwa.i.
				string key = e.Trim().ToUpperInvariant();
				switch (key)
				{
				case "CBC":
					this.C(0);
					return;
				case "ECB":
					this.C(1);
					return;
				case "OFB":
					this.C(2);
					return;
				case "CFB":
					this.C(3);
					return;
				case "CTS":
					this.C(4);
					return;
				case "8OFB":
					this.C(5);
					return;
				case "8CFB":
					this.C(7);
					return;
				}
				throw new CodedException("The Enum string value '" + e + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string r()
		{
			// pJ returns IEnumerable<char>; as yields null unless the value is actually a string.
			IEnumerable<char> enumerable = this.cipher.pJ();
			return enumerable as string;
		}

		public void v(string s)
		{
			try
			{
				this.cipher.r(s);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] a()
		{
			Array array = this.cipher.pC();
			return array as byte[];
		}

		/// <summary>
		/// O, a(byte[], int, int) and L(string) all store through RZZ.P.
		/// </summary>
		public void O(byte[] k)
		{
			try
			{
				this.cipher.P(k);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void a(byte[] k, int kOffset, int kLen)
		{
			try
			{
				this.cipher.P(TextByteUtil.S(k, kOffset, kLen));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void L(string h)
		{
			try
			{
				this.cipher.P(Rij.T(h, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] K()
		{
			Array array = this.cipher.r();
			return array as byte[];
		}

		/// <summary>
		/// Mind the overloads: i(byte[]) stores through RZZ.K, but i(byte[], int, int) stores
		/// through RZZ.H.
		/// </summary>
		public void i(byte[] iv)
		{
			try
			{
				this.cipher.K(iv);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Likewise, L(byte[], int, int) stores through RZZ.K while L(string) stores through RZZ.P.
		/// </summary>
		public void L(byte[] iv, int iOffset, int iLen)
		{
			try
			{
				// TextByteUtil.S takes iLen bytes from iOffset before the value reaches RZZ.
				this.cipher.K(TextByteUtil.S(iv, iOffset, iLen));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void g(string h)
		{
			try
			{
				// g is the string form for the RZZ.K value, converted with Rij.T and cipher.bl().
				this.cipher.K(Rij.T(h, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] u()
		{
			object value = this.cipher.C();
			return value as byte[];
		}

		public void B(byte[] ck)
		{
			try
			{
				this.cipher.H(ck);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void i(byte[] ck, int kcOffset, int kclen)
		{
			try
			{
				this.cipher.H(TextByteUtil.S(ck, kcOffset, kclen));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// u(string) is the string form for the RZZ.H value; u() with no arguments reads it back
		/// through RZZ.C.
		/// </summary>
		public void u(string sCK)
		{
			try
			{
				this.cipher.H(Rij.T(sCK, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Q()
		{
			// Yf is typed ICloneable; as returns null for anything but a string.
			ICloneable cloneable = this.cipher.Yf();
			return cloneable as string;
		}

		public void D(string s)
		{
			try
			{
				this.cipher.Hb(s);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string g()
		{
			object obj = this.cipher.pf();
			// Unlike Fwa.yx, this uses as, so a non-string gives null rather than an exception.
			return obj as string;
		}

		public void J(string s)
		{
			try
			{
				this.cipher.L(s);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] ft()
		{
			Array array = this.cipher.pH();
			return array as byte[];
		}

		public bool ff()
		{
			bool result = this.cipher.Yr();
			return result;
		}

		public void w(bool b)
		{
			try
			{
				this.cipher.HH(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int fP()
		{
			int result = this.cipher.Q();
			return result;
		}

		public string fW()
		{
			string result;
			try
			{
				int num = this.fP();
				switch (num)
				{
				case 0:
					result = "PKCS7";
					break;
				case 1:
					result = "ZEROS";
					break;
				case 2:
					result = "NONE";
					break;
				case 3:
					result = "ANSIX923";
					break;
				case 4:
					result = "ISO10126";
					break;
				default:
					throw new CodedException("The Enum value '" + num + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result;
		}

		public void Z(int e)
		{
			try
			{
				// No range check here; the padding code goes straight to RZZ.
				this.cipher.a(e);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xK(string e)
		{
			try
			{
				if (e == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// "iso10126" normalises to "ISO10126" and selects 4.
				string text = e.Trim().ToUpperInvariant();
				switch (text)
				{
				case "PKCS7":
					this.Z(0);
					return;
				case "ZEROS":
					this.Z(1);
					return;
				case "NONE":
					this.Z(2);
					return;
				case "ANSIX923":
					this.Z(3);
					return;
				case "ISO10126":
					this.Z(4);
					return;
				}
				throw new CodedException("The Enum string value '" + e + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public bool fD()
		{
			bool result = this.cipher.pZ();
			return result;
		}

		public void xm(bool b)
		{
			try
			{
				this.cipher.HK(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string xf(string password)
		{
			object value;
			try
			{
				value = this.cipher.m(password);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			// A hard cast, unlike Fwa.Wa: a non-string result throws InvalidCastException outside
			// the FpO wrapping.
			return (string)value;
		}

		public void fh()
		{
			try
			{
				this.cipher.dZ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// y and P send a chunk and isFinal to RZZ.u and RZZ.y; the (byte[]) casts throw
		/// InvalidCastException for other array types, while a null result stays null.
		/// </summary>
		public byte[] y(byte[] b, bool isFinal)
		{
			Array array;
			try
			{
				array = this.cipher.u(b, isFinal);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (byte[])array;
		}

		/// <summary>
		/// fh, fV and fY only forward to RZZ.dZ, RZZ.dQ and RZZ.Fb.
		/// </summary>
		public void fV()
		{
			try
			{
				this.cipher.dQ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] P(byte[] b, bool isFinal)
		{
			Array array;
			try
			{
				array = this.cipher.y(b, isFinal);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (byte[])array;
		}

		public void fY()
		{
			try
			{
				this.cipher.Fb();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xC(Stream stream)
		{
			try
			{
				// The stream must be an StreamWrapperBase; other Stream types fail with InvalidCastException,
				// which is not wrapped.
				this.cipher.Hi((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xS(Stream stream)
		{
			try
			{
				// The same cast rule as in xC applies here.
				this.cipher.HD((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Forwards cipher status to qR on the ITeaEvents listener, when one is set.
		/// </summary>
		public virtual void pU(int status, string message)
		{
			if (this.events.x != null)
			{
				this.events.x.qR(status, message);
			}
		}

		/// <summary>
		/// Forwards progress to qY on the ITeaEvents listener, when one is set.
		/// </summary>
		public virtual void pW(long position, int totalbyteToSend)
		{
			if (this.events.x != null)
			{
				this.events.x.qY(position, totalbyteToSend);
			}
		}

		/// <summary>
		/// Holder of an int and an nnH, with no behaviour of its own.
		/// </summary>
		internal sealed class l
		{
			internal int jry;

			internal nnH p;
		}

		/// <summary>
		/// Holder of a uint array and a byte array, with no behaviour of its own.
		/// </summary>
		internal sealed class p
		{
			internal uint[] x;

			internal byte[] y;
		}
	}
}
