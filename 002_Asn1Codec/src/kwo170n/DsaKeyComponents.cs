/*
 * Holds the five DSA key values P, Q, G, Y and X in byte buffers. Q and Y sit inside the shared
 * state object, next to the output format code q. Values come in through the constructors, the
 * byte-array setters, a DSAParameters import or one of the two key-text readers. They go out as
 * DSAParameters or as public or private key text. Every setter goes through SetBytes for its
 * bounds check. Every text export first fills a DSAParameters with L and then hands it to the
 * writer that q selects.
 */
using System.Text;
using System.Security.Cryptography;

namespace kwo170n
{
	internal sealed partial class DsaKeyComponents : RdE
	{
		private GrowableByteBuffer pValue;

		private GrowableByteBuffer gValue;

		private GrowableByteBuffer xValue;

		/// <summary>
		/// Carries Q in O, Y in V, and the format code q that picks the writer used by E and g.
		/// </summary>
		private EQE.W state;

		private GrowableByteBuffer publicKeyText;

		private GrowableByteBuffer privateKeyText;

		public DsaKeyComponents()
		{
			this.state = new EQE.W();
			this.pValue = new GrowableByteBuffer();
			this.state.O = new GrowableByteBuffer();
			this.gValue = new GrowableByteBuffer();
			this.state.V = new GrowableByteBuffer();
			this.xValue = new GrowableByteBuffer();
			this.publicKeyText = new GrowableByteBuffer();
			this.privateKeyText = new GrowableByteBuffer();
			// C runs before q is set, so a new instance starts with every buffer emptied and
			// format 0.
			this.C();
			this.state.q = 0;
		}

		public DsaKeyComponents(byte[] p, byte[] q, byte[] g, byte[] y) : this()
		{
			// This overload sets no X, so i() reports no private key and g() returns an empty
			// string.
			this.pValue.SR(p);
			this.state.O.SR(q);
			this.gValue.SR(g);
			this.state.V.SR(y);
		}

		public DsaKeyComponents(byte[] p, byte[] q, byte[] g, byte[] y, byte[] x) : this()
		{
			this.pValue.SR(p);
			this.state.O.SR(q);
			this.gValue.SR(g);
			this.state.V.SR(y);
			this.xValue.SR(x);
		}

		public byte[] f()
		{
			return this.GetBytes(this.gValue);
		}

		public void v(byte[] value)
		{
			// A null array is passed on with count 0, which SetBytes turns into emptying the
			// buffer.
			this.SetBytes(this.gValue, value, 0, (value == null) ? 0 : value.Length);
		}

		public void f(byte[] value, int offset, int count)
		{
			this.SetBytes(this.gValue, value, offset, count);
		}

		public byte[] r()
		{
			return this.GetBytes(this.pValue);
		}

		public void O(byte[] value)
		{
			this.SetBytes(this.pValue, value, 0, (value == null) ? 0 : value.Length);
		}

		public void P(byte[] value, int offset, int count)
		{
			this.SetBytes(this.pValue, value, offset, count);
		}

		public byte[] X()
		{
			return this.GetBytes(this.state.O);
		}

		public void g(byte[] value)
		{
			this.SetBytes(this.state.O, value, 0, (value == null) ? 0 : value.Length);
		}

		public void D(byte[] value, int offset, int count)
		{
			this.SetBytes(this.state.O, value, offset, count);
		}

		public byte[] L()
		{
			return this.GetBytes(this.xValue);
		}

		public void u(byte[] value)
		{
			this.SetBytes(this.xValue, value, 0, (value == null) ? 0 : value.Length);
		}

		public void E(byte[] value, int offset, int count)
		{
			this.SetBytes(this.xValue, value, offset, count);
		}

		public byte[] m()
		{
			return this.GetBytes(this.state.V);
		}

		public void X(byte[] value)
		{
			this.SetBytes(this.state.V, value, 0, (value == null) ? 0 : value.Length);
		}

		public void r(byte[] value, int offset, int count)
		{
			this.SetBytes(this.state.V, value, offset, count);
		}

		public int S()
		{
			return this.state.q;
		}

		public void w(int format)
		{
			DsaKeyComponents self = this;
			int value = format;
			self.state.q = value;
		}

		public string E()
		{
			string text;
			// With no key values at all, an empty string is returned and nothing is written.
			if (this.a())
			{
				text = "";
			}
			else
			{
				this.publicKeyText.D();
				// Format 0 uses WriteDefaultFormat and 2 uses P. Any other value, such as 1 or 5,
				// reaches v.
				if (this.state.q == 0)
				{
					this.WriteDefaultFormat(false, this.publicKeyText);
				}
				else
				{
					if (this.state.q == 2)
					{
						this.P(false, this.publicKeyText);
					}
					else
					{
						this.v(false, this.publicKeyText);
					}
				}
				text = this.publicKeyText.i();
			}
			return text;
		}

		public void Q(string keyText)
		{
			// A null text, or one for which aR.h returns zero or less, is ignored and leaves the
			// current values untouched.
			bool flag = keyText == null || aR.h<string>(keyText, '\u018C', '\u01E9') <= 0;
			if (!flag)
			{
				// ValidateKeyText throws before any parsing when no accepted marker is found, so a
				// rejected text changes no buffer.
				this.ValidateKeyText(keyText, false);
				// Fnp.Q picks the reader: y parses with RSS mode 17, and ImportText uses mode 7
				// through vY.
				bool flag2 = Fnp.Q(keyText);
				if (flag2)
				{
					this.y(keyText, false);
				}
				else
				{
					this.ImportText(keyText, false);
				}
			}
		}

		public string g()
		{
			string text;
			// i() is also true when only X is missing, so a public-only key yields an empty
			// private text.
			if (this.i())
			{
				text = "";
			}
			else
			{
				this.privateKeyText.D();
				if (this.state.q == 0)
				{
					this.WriteDefaultFormat(true, this.privateKeyText);
				}
				else
				{
					if (this.state.q == 2)
					{
						this.P(true, this.privateKeyText);
					}
					else
					{
						this.v(true, this.privateKeyText);
					}
				}
				text = (string)this.privateKeyText.i();
			}
			return text;
		}

		public void E(string keyText)
		{
			bool flag = keyText == null || aR.h<string>(keyText, '\u0344', '\u0321') <= 0;
			if (!flag)
			{
				this.ValidateKeyText(keyText, true);
				bool flag2 = Fnp.Q(keyText);
				if (flag2)
				{
					this.y(keyText, true);
				}
				else
				{
					this.ImportText(keyText, true);
				}
			}
		}

		public void vR(DSAParameters parameters)
		{
			this.a(parameters, true);
		}

		public void a(DSAParameters parameters, bool includePrivate)
		{
			this.O(parameters.P);
			this.g(parameters.Q);
			this.v(parameters.G);
			this.X(parameters.Y);
			// When includePrivate is false, X is not set here, so any X already held stays in its
			// buffer.
			bool flag = includePrivate;
			if (flag)
			{
				this.u(parameters.X);
			}
			// Fnp.u runs on all five buffers after loading, X included, whether or not X was just
			// set.
			Fnp.u(this.pValue);
			Fnp.u(this.state.O);
			Fnp.u(this.gValue);
			Fnp.u(this.state.V);
			Fnp.u(this.xValue);
		}

		public void vv(ref DSAParameters parameters)
		{
			this.L(ref parameters, true);
		}

		public void L(ref DSAParameters parameters, bool includePrivate)
		{
			// Only buffers with content are copied. A field whose buffer is empty keeps whatever
			// the caller passed in.
			bool flag = this.pValue.O() > 0;
			if (flag)
			{
				parameters.P = this.r();
			}
			flag = this.state.O.O() > 0;
			if (flag)
			{
				parameters.Q = this.X();
			}
			flag = this.gValue.O() > 0;
			if (flag)
			{
				parameters.G = this.f();
			}
			flag = this.state.V.O() > 0;
			if (flag)
			{
				parameters.Y = this.m();
			}
			flag = includePrivate && this.xValue.O() > 0;
			if (flag)
			{
				parameters.X = this.L();
			}
			RSv.g(ref parameters);
		}

		public void C()
		{
			this.pValue.D();
			this.state.O.D();
			this.gValue.D();
			this.state.V.D();
			this.xValue.D();
			this.publicKeyText.D();
			this.privateKeyText.D();
		}

		public bool a()
		{
			bool result;
			// Reports empty only when P, Q, G, Y and X all have an O() of zero or less.
			if (this.pValue.O() <= 0 && this.state.O.O() <= 0 && this.gValue.O() <= 0 && this.state.V.O() <= 0 && this.xValue.O() <= 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool i()
		{
			bool result;
			if (this.a() || this.xValue.O() <= 0)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void vn(DsaKeyComponents other)
		{
			// Copies P, G, Q and Y from other but not X, so this object's private value is left as
			// it was.
			this.pValue.g(other.pValue.w(), other.pValue.O());
			this.gValue.g(other.gValue.w(), other.gValue.O());
			this.state.O.g(other.state.O.w(), other.state.O.O());
			this.state.V.g(other.state.V.w(), other.state.V.O());
		}

		public override object Clone()
		{
			// MemberwiseClone gives a shallow copy, so the clone holds the same field references
			// as the original.
			return this.MemberwiseClone();
		}

		private byte[] GetBytes(GrowableByteBuffer buffer)
		{
			return (byte[])buffer.w();
		}

		private void SetBytes(GrowableByteBuffer buffer, byte[] data, int offset, int count)
		{
			// Null data or a count of zero or less empties the buffer instead of failing.
			bool flag = data == null || count <= 0;
			if (flag)
			{
				buffer.D();
			}
			else
			{
				// The slice must fit inside data. With a 10-byte array, offset 4 and count 8 give
				// 12 > 10 and throw code 105. Offset 2 and count 8 gives 10 and passes.
				flag = offset + count <= data.Length;
				if (flag)
				{
					buffer.SR(TextByteUtil.S(data, offset, count));
				}
				else
				{
					throw new CodedException(105, "DSA key parameters incorrect.");
				}
			}
		}

		private void WriteDefaultFormat(bool includePrivate, GrowableByteBuffer output)
		{
			DSAParameters parameters = default(DSAParameters);
			this.L(ref parameters, includePrivate);
			DsaKeyComponents.m(parameters, output);
		}

		private void ImportText(string keyText, bool includePrivate)
		{
			GrowableByteBuffer buffer = new GrowableByteBuffer();
			buffer.m(keyText);
			// Text that leaves the buffer empty is skipped, and the current values stay as they
			// are.
			bool flag = buffer.O() <= 0;
			if (!flag)
			{
				DSAParameters parameters = DsaKeyComponents.vY(keyText);
				this.a(parameters, includePrivate);
			}
		}

		public void v(bool includePrivate, GrowableByteBuffer output)
		{
			bool flag = this.a();
			if (flag)
			{
				// Unlike the default and P writers, this path throws code 102 when no value is
				// held.
				throw new CodedException(102, "No Key specified.");
			}
			DSAParameters parameters = default(DSAParameters);
			this.L(ref parameters, includePrivate);
			output.m(RSv.vR(parameters, includePrivate));
		}

		public void y(string keyText, bool includePrivate)
		{
			RSS reader = new RSS(17, keyText, "", "*");
			DSAParameters parameters = (DSAParameters)RSv.u(reader);
			this.a(parameters, includePrivate);
		}

		public void P(bool includePrivate, GrowableByteBuffer output)
		{
			DSAParameters parameters = default(DSAParameters);
			this.L(ref parameters, includePrivate);
			output.m(RSv.fu(parameters));
		}

		private void ValidateKeyText(string keyText, bool isPrivate)
		{
			bool flag = false;
			GrowableByteBuffer buffer = new GrowableByteBuffer();
			buffer.m(keyText);
			buffer.C();
			if (isPrivate)
			{
				// For private text a private PEM-style marker is enough. An XML key also needs an
				// X element, checked in either case.
				flag = buffer.Sv("-----BEGIN DSA PRIVATE") || buffer.Sv("-----BEGIN PRIVATE");
				if (!flag && buffer.Sv("<DSAKeyValue>"))
				{
					flag = buffer.So("<X>") > 0 || buffer.So("<x>") > 0;
				}
			}
			else
			{
				// Public text is accepted with a DSA, PUBLIC or XML key marker.
				flag = buffer.Sv("-----BEGIN DSA") || buffer.Sv("-----BEGIN PUBLIC") || buffer.Sv("<DSAKeyValue>");
			}
			if (!flag)
			{
				throw new CodedException(122, "The specified key is invalid.");
			}
		}

		public static void m(DSAParameters parameters, GrowableByteBuffer output)
		{
			output.S(RSv.fK(parameters));
		}

		public static DSAParameters vY(string keyText)
		{
			RSS reader = new RSS(7, keyText, "", "*");
			return (DSAParameters)RSv.u(reader);
		}
	}
}
