/*
 * Adapts an RZM instance to IRijndaelComponent. Every setter, including X and v, forwards its
 * value to one RZM method inside a try block that rewraps CodedException as FpO, while the getters
 * return RZM results cast, with no wrapping. Mode and padding are stored as integers, and f, X, Z
 * and v translate them to and from fixed upper-case names. The constructor creates the RZM with
 * this object as both arguments and pushes defaults through the same RZM methods the setters use.
 * Error and progress notifications reaching pU and pW go to the listener kept in events, which y
 * may replace at any time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelmeTro.FeedOps.Sort;

namespace kwo170n
{
	/// <summary>
	/// Wraps the cipher component and reports its error and progress callbacks to one optional
	/// listener; component errors of type CodedException leave every wrapped call as FpO.
	/// </summary>
	internal class FwF : IRijndaelComponent, IEngineListener, IDisposable
	{
		internal sealed class p
		{
			internal p()
			{
			}
		}

		/// <summary>
		/// Mode codes matching the numbers f translates; no mode uses 6, so "8CFB" is 7.
		/// </summary>
		public const int x = 0;

		public const int jrj = 1;

		public const int k = 2;

		public const int F = 3;

		public const int s = 4;

		public const int P = 5;

		public const int n = 7;

		/// <summary>
		/// Padding codes matching the numbers Z translates and v sets, from PKCS7 as 0 through
		/// ISO10126 as 4.
		/// </summary>
		public const int U = 0;

		public const int q = 1;

		public const int t = 2;

		public const int W = 3;

		public const int jrk = 4;

		/// <summary>
		/// Every member except Dispose dereferences this without a null check, so any call after
		/// Dispose throws NullReferenceException.
		/// </summary>
		private RZM cipher;

		/// <summary>
		/// Holds the current listener in its t field, which may be null.
		/// </summary>
		private aca events;

		/// <summary>
		/// Starts with no listener, so notifications are dropped until y supplies one.
		/// </summary>
		public FwF() : this(null)
		{
		}

		public FwF(ICryptographyServiceEvents listener)
		{
			this.events = new aca();
			this.cipher = null;
			object obj = null;
			this.events.t = (obj as ICryptographyServiceEvents);
			object obj2 = listener;
			this.events.t = (ICryptographyServiceEvents)obj2;
			// A CodedException here is dropped rather than rethrown; if the RZM constructor itself
			// throws, cipher stays null and every later call fails with NullReferenceException.
			try
			{
				this.cipher = new RZM(this, this);
				// Defaults use the same RZM methods as the setters: J as in D (mode 0, "CBC"), r
				// as in C, P, K and H with empty arrays as in f, O and w, Hb as in B, L as in
				// a(string), HH as in m(bool), a as in K (padding 0, "PKCS7") and HK as in
				// Z(bool).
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
			// A second call does nothing because the reference is nulled after the first disposal.
			bool flag = this.cipher == null;
			if (!flag)
			{
				this.cipher.Dispose();
				this.cipher = null;
			}
		}

		/// <summary>
		/// Passing null silences later notifications.
		/// </summary>
		public void y(ICryptographyServiceEvents listener)
		{
			FwF fwF = this;
			object obj = listener;
			fwF.events.t = (ICryptographyServiceEvents)obj;
		}

		/// <summary>
		/// Raw mode code from cipher.f; like the other getters, a CodedException from it reaches
		/// the caller unwrapped.
		/// </summary>
		public int L()
		{
			int result = this.cipher.f();
			return result;
		}

		/// <summary>
		/// Example: a stored 7 gives "8CFB", while a stored 6 has no name, so the default branch's
		/// CodedException is caught below and rethrown as FpO.
		/// </summary>
		public string f()
		{
			try
			{
				int num = this.L();
				switch (num)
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
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Ŗ', 262));
				}
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// The integer is passed on without being checked here; only X restricts input to the named
		/// modes.
		/// </summary>
		public void D(int value)
		{
			try
			{
				this.cipher.J(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public void X(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Only a string result from ResultColumn.F is looked up; anything else falls
				// through to the invalid-value exception.
				object obj = ResultColumn.F<string>(value, 755, 'ˎ');
				if (obj is string)
				{
					Dictionary<string, int> modes;
					// Built on first use and cached in StringSwitchTables.kra; with no comparer
					// given, keys match only by exact, case-sensitive ordinal comparison.
					if ((modes = StringSwitchTables.kra) == null)
					{
						modes = (StringSwitchTables.kra = new Dictionary<string, int>(7)
						{
							{
								"CBC",
								0
							},
							{
								"ECB",
								1
							},
							{
								"OFB",
								2
							},
							{
								"CFB",
								3
							},
							{
								"CTS",
								4
							},
							{
								"8OFB",
								5
							},
							{
								"8CFB",
								6
							}
						});
					}
					int num2;
					if (modes.TryGetValue((string)obj, out num2))
					{
						// Table indexes run 0 to 6 while the mode codes skip 6, so index 6
						// ("8CFB") becomes D(7).
						switch (num2)
						{
							case 0:
								this.D(0);
								return;
							case 1:
								this.D(1);
								return;
							case 2:
								this.D(2);
								return;
							case 3:
								this.D(3);
								return;
							case 4:
								this.D(4);
								return;
							case 5:
								this.D(5);
								return;
							case 6:
								this.D(7);
								return;
						}
					}
				}
				// The message carries the caller's original value, not the ResultColumn.F result.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ʆ', 688));
			}
			catch (CodedException ex)
			{
				object obj2 = ex;
				throw new FpO(obj2 as CodedException);
			}
		}

		public string K()
		{
			object result = this.cipher.pJ();
			return (string)result;
		}

		public void C(string value)
		{
			try
			{
				this.cipher.r(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public byte[] B()
		{
			Array result = this.cipher.pC();
			return (byte[])result;
		}

		public void f(byte[] value)
		{
			try
			{
				this.cipher.P(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// Stores the result of TextByteUtil.S over value, offset and count through the same
		/// cipher.P call that f(byte[]) uses.
		/// </summary>
		public void Q(byte[] value, int offset, int count)
		{
			try
			{
				this.cipher.P(TextByteUtil.S(value, offset, count));
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// Converted by Rij.T with the cipher.bl() value current at call time, so the bytes stored
		/// depend on that setting.
		/// </summary>
		public void H(string value)
		{
			try
			{
				this.cipher.P(Rij.T(value, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public byte[] u()
		{
			object result = this.cipher.r();
			return (byte[])result;
		}

		/// <summary>
		/// O, T and u(string) mirror the three forms of f, Q and H but store through cipher.K.
		/// </summary>
		public void O(byte[] value)
		{
			try
			{
				this.cipher.K(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public void T(byte[] value, int offset, int count)
		{
			try
			{
				this.cipher.K(TextByteUtil.S(value, offset, count));
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public void u(string value)
		{
			try
			{
				this.cipher.K(Rij.T(value, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public byte[] a()
		{
			Array result = this.cipher.C();
			return (byte[])result;
		}

		/// <summary>
		/// w and both J overloads mirror the same three forms through cipher.H.
		/// </summary>
		public void w(byte[] value)
		{
			try
			{
				this.cipher.H(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public void J(byte[] value, int offset, int count)
		{
			try
			{
				this.cipher.H(TextByteUtil.S(value, offset, count));
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public void J(string value)
		{
			try
			{
				this.cipher.H(Rij.T(value, this.cipher.bl()));
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public string E()
		{
			object result = this.cipher.Yf();
			return (string)result;
		}

		public void B(string value)
		{
			try
			{
				this.cipher.Hb(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public string O()
		{
			object result = this.cipher.pf();
			return (string)result;
		}

		public void a(string value)
		{
			try
			{
				this.cipher.L(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public byte[] m()
		{
			Array result = this.cipher.pH();
			return (byte[])result;
		}

		public bool D()
		{
			bool result = this.cipher.Yr();
			return result;
		}

		public void m(bool value)
		{
			try
			{
				this.cipher.HH(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// Raw padding code from cipher.Q; Z turns it into a name.
		/// </summary>
		public int w()
		{
			int result = this.cipher.Q();
			return result;
		}

		/// <summary>
		/// Example: code 3 gives "ANSIX923"; any code outside 0 to 4 becomes FpO through the
		/// default branch.
		/// </summary>
		public string Z()
		{
			try
			{
				int num = this.w();
				switch (num)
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
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Ɣ', 452));
				}
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public void K(int value)
		{
			try
			{
				this.cipher.a(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// Names are tested in order with FRC.F, and the first match stores its code through K; if
		/// none matches, the message embeds the caller's value.
		/// </summary>
		public void v(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 723, 'ˮ');
				if (obj is string)
				{
					if (FRC.F<string, string>((string)obj, "PKCS7", 872, 849))
					{
						this.K(0);
						return;
					}
					if (FRC.F<string, string>((string)obj, "ZEROS", 989, 996))
					{
						this.K(1);
						return;
					}
					if (FRC.F<string, string>((string)obj, "NONE", 42, 19))
					{
						this.K(2);
						return;
					}
					if (FRC.F<string, string>((string)obj, "ANSIX923", 782, 823))
					{
						this.K(3);
						return;
					}
					if (FRC.F<string, string>((string)obj, "ISO10126", 836, 893))
					{
						this.K(4);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				object obj2 = ex;
				throw new FpO(obj2 as CodedException);
			}
		}

		public bool jL()
		{
			bool result = this.cipher.pZ();
			return result;
		}

		public void Z(bool value)
		{
			try
			{
				this.cipher.HK(value);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// Returns null instead of throwing when cipher.m yields something other than a string.
		/// </summary>
		public string Dy(string name)
		{
			object obj;
			object result;
			try
			{
				result = this.cipher.m(name);
			}
			catch (CodedException ex)
			{
				obj = ex;
				throw new FpO(obj as CodedException);
			}
			return result as string;
		}

		/// <summary>
		/// jf, jK and jB each call one argument-less RZM method (dZ, dQ, Fb) under the same FpO
		/// wrapping.
		/// </summary>
		public void jf()
		{
			try
			{
				this.cipher.dZ();
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// The as cast turns a result that is not a byte[] into null.
		/// </summary>
		public byte[] O(byte[] data, bool final)
		{
			object result;
			object obj;
			try
			{
				result = this.cipher.u(data, final);
			}
			catch (CodedException ex)
			{
				obj = ex;
				throw new FpO(obj as CodedException);
			}
			return result as byte[];
		}

		public void jK()
		{
			try
			{
				this.cipher.dQ();
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// Unlike O(byte[], bool), the direct cast below throws InvalidCastException for a result
		/// that is not a byte[], outside the wrapping catch.
		/// </summary>
		public byte[] i(byte[] data, bool final)
		{
			Array result;
			try
			{
				result = this.cipher.y(data, final);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO((CodedException)obj);
			}
			return (byte[])result;
		}

		public void jB()
		{
			try
			{
				this.cipher.Fb();
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		public void DD(Stream stream)
		{
			try
			{
				// The stream must really be an StreamWrapperBase; any other Stream fails the cast with
				// InvalidCastException, which is not wrapped.
				this.cipher.Hi((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// Same cast requirement as DD.
		/// </summary>
		public void DX(Stream stream)
		{
			try
			{
				this.cipher.HD((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				object obj = ex;
				throw new FpO(obj as CodedException);
			}
		}

		/// <summary>
		/// Forwards errors to the listener as qA and drops them when none is set; being virtual, a
		/// subclass may route them differently.
		/// </summary>
		public virtual void pU(int code, string text)
		{
			bool flag = this.events.t != null;
			if (flag)
			{
				this.events.t.qA(code, text);
			}
		}

		/// <summary>
		/// Forwards progress to the listener as ql under the same null rule.
		/// </summary>
		public virtual void pW(long amount, int value)
		{
			bool flag = this.events.t != null;
			if (flag)
			{
				this.events.t.ql(amount, value);
			}
		}
	}
}
