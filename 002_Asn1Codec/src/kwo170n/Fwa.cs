/*
 * Exposes an Fkk block cipher as a component. Getters read Fkk state directly, while setters and
 * processing calls run inside try blocks that turn CodedException into FpO. Modes and paddings
 * travel as integers, and P/i and ys/WO translate them to and from upper-case names. Byte values
 * can be set whole, as a slice, or from a string converted by Rij.T. pU and pW relay status and
 * progress to the ITripleDesEvents listener given at construction or later through Q.
 */
using System;
using System.IO;

namespace kwo170n
{
	/// <summary>
	/// Wraps an Fkk block cipher behind string and integer setters; every CodedException raised by Fkk is
	/// rethrown as FpO so callers see one exception type.
	/// </summary>
	internal partial class Fwa : ITripleDesComponent, IEngineListener, IDisposable
	{
		public const int o = 0;

		public const int W = 1;

		public const int r = 2;

		public const int h = 3;

		public const int D = 4;

		public const int e = 5;

		public const int I = 7;

		/// <summary>
		/// Padding numbers U through t match the values ys and WO map to PKCS7, ZEROS, NONE,
		/// ANSIX923 and ISO10126.
		/// </summary>
		public const int U = 0;

		public const int jrz = 1;

		public const int V = 2;

		public const int jsa = 3;

		public const int t = 4;

		/// <summary>
		/// Created in the constructor and set to null by Dispose; every other member goes through
		/// it.
		/// </summary>
		private Fkk cipher = null;

		/// <summary>
		/// May be null, and while it is, pU and pW drop their notifications.
		/// </summary>
		private ITripleDesEvents listener = null;

		public Fwa() : this(null)
		{
		}

		/// <summary>
		/// Listener may be null and can be replaced later through Q.
		/// </summary>
		public Fwa(ITripleDesEvents Listener)
		{
			this.listener = Listener;
			try
			{
				// This object is passed for both arguments of the Fkk constructor.
				this.cipher = new Fkk(this, this);
				// Defaults are mode 0 (CBC), empty strings and byte arrays, both flags false and
				// padding 0 (PKCS7). A CodedException from any step skips the remaining ones and
				// is swallowed, so construction never fails with that type.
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
			// The null check makes a second Dispose call do nothing.
			if (this.cipher != null)
			{
				this.cipher.Dispose();
				this.cipher = null;
			}
		}

		public void Q(ITripleDesEvents Listener)
		{
			this.listener = Listener;
		}

		/// <summary>
		/// Unlike the setters, the getters have no try block, so a CodedException from Fkk reaches
		/// the caller unwrapped.
		/// </summary>
		public int y()
		{
			int result = this.cipher.f();
			return result;
		}

		public string P()
		{
			string result;
			try
			{
				// For example, a stored 6 falls to default and ends as FpO, because no name is
				// mapped to 6.
				int num = this.y();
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
					// Raised as CodedException so the catch below wraps it into FpO the same way as a failure
					// from Fkk.
					throw new CodedException("The Enum value '" + num + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result;
		}

		public void J(int e)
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

		public void i(string e)
		{
			try
			{
				// Null is checked explicitly because Trim would otherwise throw a
				// NullReferenceException, which escapes the CodedException catch.
				if (e == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Trimming and upper-casing make input such as " cbc " select mode 0; an error
				// message still quotes the untrimmed e.
				string text = e.Trim().ToUpperInvariant();
				switch (text)
				{
				case "CBC":
					// Each case delegates to J, so a named mode takes the same path as a direct
					// integer call.
					this.J(0);
					return;
				case "ECB":
					this.J(1);
					return;
				case "OFB":
					this.J(2);
					return;
				case "CFB":
					this.J(3);
					return;
				case "CTS":
					this.J(4);
					return;
				case "8OFB":
					this.J(5);
					return;
				case "8CFB":
					this.J(7);
					return;
				}
				throw new CodedException("The Enum string value '" + e + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string a()
		{
			object value = this.cipher.pJ();
			// as returns null if Fkk hands back something other than a string.
			return value as string;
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

		public byte[] L()
		{
			object value = this.cipher.pC();
			return value as byte[];
		}

		/// <summary>
		/// L, T and O all store through Fkk.P: a whole array, a slice, or a string converted by
		/// Rij.T.
		/// </summary>
		public void L(byte[] iv)
		{
			try
			{
				this.cipher.P(iv);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Only iLen bytes starting at iOffset are taken; TextByteUtil.S produces the slice that is passed
		/// on.
		/// </summary>
		public void T(byte[] iv, int iOffset, int iLen)
		{
			try
			{
				this.cipher.P(TextByteUtil.S(iv, iOffset, iLen));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void O(string h)
		{
			try
			{
				// Rij.T gets cipher.bl() as its second argument; only CodedException is wrapped,
				// so other exception types from the conversion pass through.
				this.cipher.P(Rij.T(h, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] C()
		{
			object value = this.cipher.r();
			return value as byte[];
		}

		/// <summary>
		/// S, N and a(string) are the three ways to set the value stored through Fkk.K, mirroring
		/// L, T and O.
		/// </summary>
		public void S(byte[] k)
		{
			try
			{
				this.cipher.K(k);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void N(byte[] k, int kOffset, int kLen)
		{
			try
			{
				this.cipher.K(TextByteUtil.S(k, kOffset, kLen));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void a(string h)
		{
			try
			{
				this.cipher.K(Rij.T(h, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] m()
		{
			object value = this.cipher.C();
			return value as byte[];
		}

		/// <summary>
		/// B, H and WQ do the same for the value stored through Fkk.H.
		/// </summary>
		public void B(byte[] r)
		{
			try
			{
				this.cipher.H(r);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void H(byte[] r, int rOffset, int rLen)
		{
			try
			{
				this.cipher.H(TextByteUtil.S(r, rOffset, rLen));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void WQ(string h)
		{
			try
			{
				this.cipher.H(Rij.T(h, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string B()
		{
			object value = this.cipher.Yf();
			// A hard cast: a non-string result throws InvalidCastException here, while the byte
			// getters return null instead.
			return (string)value;
		}

		public void WJ(string s)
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

		public string yx()
		{
			object obj = this.cipher.pf();
			return (string)obj;
		}

		public void Wi(string s)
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

		public byte[] yy()
		{
			object value = this.cipher.pH();
			return value as byte[];
		}

		public bool yk()
		{
			bool result = this.cipher.Yr();
			return result;
		}

		public void Wv(bool b)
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

		public int yF()
		{
			int result = this.cipher.Q();
			return result;
		}

		public string ys()
		{
			string result;
			try
			{
				int num = this.yF();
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

		public void WL(int e)
		{
			try
			{
				// No range check here; the integer goes straight to Fkk.
				this.cipher.a(e);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void WO(string e)
		{
			try
			{
				if (e == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Same normalising as i: " pkcs7" becomes "PKCS7" and selects 0.
				string text = e.Trim().ToUpperInvariant();
				switch (text)
				{
				case "PKCS7":
					this.WL(0);
					return;
				case "ZEROS":
					this.WL(1);
					return;
				case "NONE":
					this.WL(2);
					return;
				case "ANSIX923":
					this.WL(3);
					return;
				case "ISO10126":
					this.WL(4);
					return;
				}
				throw new CodedException("The Enum string value '" + e + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public bool yP()
		{
			bool result = this.cipher.pZ();
			return result;
		}

		public void WS(bool b)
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

		public string Wa(string password)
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
			// The result of Fkk.m is returned through as, so a non-string comes back as null.
			return value as string;
		}

		/// <summary>
		/// yn, yU and yq take no input and only forward to Fkk.dZ, Fkk.dQ and Fkk.Fb.
		/// </summary>
		public void yn()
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
		/// y and P pass a chunk plus isFinal to Fkk.u and Fkk.y respectively and return the result
		/// as byte[], or null for any other type.
		/// </summary>
		public byte[] y(byte[] b, bool isFinal)
		{
			object value;
			try
			{
				value = this.cipher.u(b, isFinal);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return value as byte[];
		}

		public void yU()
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
			object value;
			try
			{
				value = this.cipher.y(b, isFinal);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return value as byte[];
		}

		public void yq()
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

		public void WB(Stream stream)
		{
			try
			{
				// The stream must actually be an StreamWrapperBase; any other Stream throws
				// InvalidCastException, which is outside the CodedException catch and so is not wrapped.
				this.cipher.Hi((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void tQ(Stream stream)
		{
			try
			{
				// The same cast rule as in WB applies here.
				this.cipher.HD((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public virtual void pU(int status, string message)
		{
			// Notifications are dropped while no listener is set.
			if (this.listener != null)
			{
				this.listener.qk(status, message);
			}
		}

		public virtual void pW(long position, int totalbyteToSend)
		{
			if (this.listener != null)
			{
				// Progress reaches qt with position and total passed on unchanged.
				this.listener.qt(position, totalbyteToSend);
			}
		}
	}
}
