using System;
using System.IO;

namespace kwo170n
{
	// 
	//  * The encryption/decryption tool.
	//  * 
	internal class FTE : ICast5Component, IEngineListener, IDisposable
	{
		// 
		//  * The CBC mode
		//  * 
		public const int joq = 0;

		// 
		//  * The ECB mode
		//  * 
		public const int W = 1;

		// 
		//  * The OFB mode
		//  * 
		public const int t = 2;

		// 
		//  * The CFB mode
		//  * 
		public const int jor = 3;

		// 
		//  * The CTS mode
		//  * 
		public const int jos = 4;

		// 
		//  * The OFB mode for 8 bits data stream
		//  * 
		public const int U = 5;

		// 
		//  * The CFB mode for 8 bits data stream
		//  * 
		public const int jot = 7;

		// 
		//  * PaddingMode which uses number of PaddingLength to do padding
		//  * 
		public const int F = 0;

		// 
		//  * PaddingMode which uses zeros to do padding
		//  * 
		public const int R = 1;

		// 
		//  * Doesn't do any padding
		//  * 
		public const int jou = 2;

		// 
		//  * PaddingMode which uses number N(N is the PaddingLength) to do padding
		//  * 
		public const int n = 3;

		// 
		//  * PaddingMode which uses random number to do padding. The last is the PaddingLength.
		//  * 
		public const int e = 4;

		/// <summary>
		/// Chains to the listener constructor with no listener, so progress and error notices are
		/// dropped until v is called.
		/// </summary>
		public FTE() : this((ICast5Events)null)
		{
		}

		private RuX Y = null;

		private ICast5Events d = null;

		/// <summary>
		/// Builds the engine with this object as both callbacks, then sets mode 0 (CBC), padding 0
		/// (PKCS7), empty key material, empty strings and both flags false. An CodedException thrown during
		/// this setup is swallowed, so construction never fails on it.
		/// </summary>
		public FTE(ICast5Events b)
		{
			d = b;
			try
			{
				Y = new RuX(this, this);
				Y.J(0);
				Y.r("");
				Y.P(new byte[0]);
				Y.K(new byte[0]);
				Y.H(new byte[0]);
				Y.Hb("");
				Y.L("");
				Y.HH(false);
				Y.a(0);
				Y.HK(false);
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// Safe to call twice: the second call sees Y as null and does nothing. Any other member
		/// called after disposal dereferences the null Y.
		/// </summary>
		public void Dispose()
		{
			if (Y != null)
			{
				Y.Dispose();
				Y = null;
			}
		}

		/// <summary>
		/// Replaces the listener. Passing null silences pU and pW.
		/// </summary>
		public void v(ICast5Events b)
		{
			d = b;
		}

		/// <summary>
		/// The getters below read Y directly. Unlike the setters, they do not turn CodedException into FpO.
		/// </summary>
		public int K()
		{
			int x = Y.f();
			return x;
		}

		/// <summary>
		/// Code 6 has no name here, so it throws like any unknown code. 8CFB is code 7.
		/// </summary>
		public string H()
		{
			int x;
			try
			{
				x = K();
				switch (x)
				{
					case 0:
						return "CBC";
					case 1:
						return "ECB";
					case 2:
						return "OFB";
					case 3:
						return "CFB";
					case 4:
						return "CTS";
					case 5:
						return "8OFB";
					case 7:
						return "8CFB";
					default:
						// Raised as CodedException so the catch below rethrows it as FpO, the only exception
						// type callers see.
						throw new CodedException("The Enum value '" + x + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void X(int b)
		{
			try
			{
				Y.J(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Matching is exact and case sensitive. For example, "cbc" is rejected.
		/// </summary>
		public void T(string b)
		{
			try
			{
				if (b == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string value = b;
				if (value is string)
				{
					// The name table is built once and kept in the shared StringSwitchTables.kqh. Its index 6 for
					// "8CFB" is only a lookup key, and the switch maps it to mode code 7.
					if (StringSwitchTables.kqh == null)
					{
						System.Collections.Generic.Dictionary<string, int> modes = new System.Collections.Generic.Dictionary<string, int>(7);
						modes.Add("CBC", 0);
						modes.Add("ECB", 1);
						modes.Add("OFB", 2);
						modes.Add("CFB", 3);
						modes.Add("CTS", 4);
						modes.Add("8OFB", 5);
						modes.Add("8CFB", 6);
						StringSwitchTables.kqh = modes;
					}
					int mode;
					if (StringSwitchTables.kqh.TryGetValue(value, out mode))
					{
						switch (mode)
						{
							case 0:
								this.X(0);
								return;
							case 1:
								this.X(1);
								return;
							case 2:
								this.X(2);
								return;
							case 3:
								this.X(3);
								return;
							case 4:
								this.X(4);
								return;
							case 5:
								this.X(5);
								return;
							case 6:
								// Table index 6 stands for 8CFB, whose mode code is 7, not 6.
								this.X(7);
								return;
						}
					}
				}

				// Reached for any name missing from the table.
				throw new CodedException("The Enum string value '" + b + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string O()
		{
			object value = Y.pJ();
			return (string)value;
		}

		public void L(string b)
		{
			try
			{
				Y.r(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] g()
		{
			System.Array value = Y.pC();
			return (byte[])value;
		}

		public void P(byte[] b)
		{
			try
			{
				Y.P(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Takes only the slice of b that starts at offset c, with length e, before handing it to
		/// the engine. The same offset and length form is used by S and X below.
		/// </summary>
		public void L(byte[] b, int c, int e)
		{
			try
			{
				Y.P(TextByteUtil.S(b, c, e));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Turns the string into bytes with the engine's current encoding from bl(), so set the
		/// encoding before the key. The same order rule applies to a and g.
		/// </summary>
		public void D(string b)
		{
			try
			{
				Y.P(Rij.T(b, Y.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] J()
		{
			object value = Y.r();
			return (byte[])value;
		}

		public void f(byte[] b)
		{
			try
			{
				Y.K(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void S(byte[] b, int c, int e)
		{
			try
			{
				Y.K(TextByteUtil.S(b, c, e));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void a(string b)
		{
			try
			{
				Y.K(Rij.T(b, Y.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Uses as, so a value of another type comes back as null instead of throwing. u, vX, m and
		/// g(byte[], bool) behave the same way.
		/// </summary>
		public byte[] a()
		{
			System.Array value = Y.C();
			return value as byte[];
		}

		public void i(byte[] b)
		{
			try
			{
				Y.H(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void X(byte[] b, int c, int e)
		{
			try
			{
				Y.H(TextByteUtil.S(b, c, e));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void g(string b)
		{
			try
			{
				Y.H(Rij.T(b, Y.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string i()
		{
			System.IEquatable<string> value = Y.Yf();
			return (string)value;
		}

		public void u(string b)
		{
			try
			{
				Y.Hb(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string D()
		{
			System.IComparable<string> value = Y.pf();
			return (string)value;
		}

		public void C(string b)
		{
			try
			{
				Y.L(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] u()
		{
			object value = Y.pH();
			return value as byte[];
		}

		public bool P()
		{
			bool value = Y.Yr();
			return value;
		}

		public void Q(bool b)
		{
			try
			{
				Y.HH(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int r()
		{
			int value = Y.Q();
			return value;
		}

		/// <summary>
		/// The codes match the constants F, R, jou, n and e in that order.
		/// </summary>
		public string L()
		{
			int x;
			try
			{
				x = r();
				switch (x)
				{
					case 0:
						return "PKCS7";
					case 1:
						return "ZEROS";
					case 2:
						return "NONE";
					case 3:
						return "ANSIX923";
					case 4:
						return "ISO10126";
					default:
						throw new CodedException("The Enum value '" + x + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void w(int b)
		{
			try
			{
				Y.a(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Names must be upper case and exact, for example "ANSIX923". Null is rejected before the
		/// switch.
		/// </summary>
		public void vY(string b)
		{
			try
			{
				if (b == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string value = b;
				if (value != null)
				{
					switch (value)
					{
						case "PKCS7":
							this.w(0);
							return;
						case "ZEROS":
							this.w(1);
							return;
						case "NONE":
							this.w(2);
							return;
						case "ANSIX923":
							this.w(3);
							return;
						case "ISO10126":
							this.w(4);
							return;
					}
				}

				throw new CodedException("The Enum string value '" + b + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public bool Z()
		{
			bool value = Y.pZ();
			return value;
		}

		public void vv(bool b)
		{
			try
			{
				Y.HK(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string vX(string b)
		{
			object result;
			try
			{
				result = Y.m(b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result as string;
		}

		public void HK()
		{
			try
			{
				Y.dZ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] m(byte[] b, bool c)
		{
			object result;
			try
			{
				result = Y.u(b, c);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result as byte[];
		}

		public void HH()
		{
			try
			{
				Y.dQ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] g(byte[] b, bool c)
		{
			object result;
			try
			{
				result = Y.y(b, c);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result as byte[];
		}

		public void Hc()
		{
			try
			{
				Y.Fb();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The stream must actually be an StreamWrapperBase. Any other Stream fails the cast with
		/// InvalidCastException, which is not turned into FpO.
		/// </summary>
		public void vT(Stream b)
		{
			try
			{
				Y.Hi((StreamWrapperBase)b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void vb(Stream b)
		{
			try
			{
				Y.HD((StreamWrapperBase)b);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Forwards engine notices to the listener if one is set. With no listener they are
		/// dropped.
		/// </summary>
		public virtual void pU(int b, string c)
		{
			if (d != null)
			{
				d.ns(b, c);
			}
		}

		public virtual void pW(long b, int c)
		{
			if (d != null)
			{
				d.nh(b, c);
			}
		}

		internal static DateTime V(ref DateTime start, TimeSpan span, short seed, int key)
		{
			DateTime result = default(DateTime);
			int square = 0;
			int counter = 0;
			byte[] table = nYd.t;
			byte[] offsets = FvF.e;
			int state = 2;
			while (true)
			{
				switch (state)
				{
					case 0:
						state = square % 2 != 0 ? table[82] : 5;
						break;
					case 1:
						state = table[82];
						break;
					case 2:
						counter = 0;
						state = 6;
						break;
					case 3:
						result = default(DateTime);
						state = 7;
						break;
					case 5:
						return result;
					case 6:
						state = ((seed ^ key) - 56 ^ counter) == 0 ? 8 : offsets[102] - offsets[41];
						break;
					case 7:
					case 10:
						counter++;
						square = seed * seed;
						square = seed + square;
						state = 0;
						break;
					case 8:
					case 9:
						result = start.Add(span);
						state = 7;
						break;
					case 11:
						state = 0;
						break;
					default:
						state = table[199];
						break;
				}
			}
		}
	}
}
