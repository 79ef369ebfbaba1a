/*
 * Wraps an RuC engine behind IDesComponent and passes each setting and operation straight to the
 * engine. Setters and operations catch the engine's CodedException and rethrow it as FpO, while
 * plain getters let engine exceptions pass unchanged. Mode and padding are stored as integer
 * codes: m and u turn codes into names, and C and FQ turn names back into codes through Q and Fw.
 * The engine is built with this object passed twice, and the IEngineListener callbacks pU and pW
 * forward to whatever listener the constructor or w set last.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace kwo170n
{
	[ComVisible(false)]
	internal class FTp : IDesComponent, IEngineListener, IDisposable
	{
		/// <summary>
		/// Mode codes, matching the names m() returns: 0 CBC, 1 ECB, 2 OFB, 3 CFB, 4 CTS, 5 8OFB,
		/// and 7 (not 6) for 8CFB.
		/// </summary>
		public const int jow = 0;

		public const int jox = 1;

		public const int j = 2;

		public const int joy = 3;

		public const int U = 4;

		public const int joz = 5;

		public const int b = 7;

		/// <summary>
		/// Padding codes, matching u(): 0 PKCS7, 1 ZEROS, 2 NONE, 3 ANSIX923, 4 ISO10126.
		/// </summary>
		public const int jpa = 0;

		public const int jpb = 1;

		public const int M = 2;

		public const int R = 3;

		public const int p = 4;

		/// <summary>
		/// Set in the constructor and cleared by Dispose; it stays null if RuC's constructor threw,
		/// and the members that use it then throw NullReferenceException.
		/// </summary>
		private RuC cipher;

		/// <summary>
		/// Holds the listener in Y; while Y is null, callbacks are dropped.
		/// </summary>
		private RSL.Q events = new RSL.Q();

		/// <summary>
		/// Chains to the listener constructor with no listener, so callbacks are dropped until w is
		/// called.
		/// </summary>
		public FTp()
			: this((IDesEvents)null)
		{
		}

		public FTp(IDesEvents listener)
		{
			cipher = null;
			events.Y = null;
			events.Y = listener;
			try
			{
				// Defaults are mode 0 (CBC) and padding 0 (PKCS7), with empty keys and strings. An
				// CodedException during setup is swallowed, so cipher may be null afterwards.
				cipher = new RuC(this, this);
				// If a later setter throws, cipher keeps a partly configured engine with only the
				// earlier defaults applied.
				cipher.J(0);
				cipher.r("");
				cipher.P(new byte[0]);
				cipher.K(new byte[0]);
				cipher.H(new byte[0]);
				cipher.Hb("");
				cipher.L("");
				cipher.HH(false);
				cipher.a(0);
				cipher.HK(false);
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// A second call finds cipher null and does nothing, so Dispose never reaches a disposed
		/// engine twice.
		/// </summary>
		public void Dispose()
		{
			if (cipher != null)
			{
				cipher.Dispose();
				cipher = null;
			}
		}

		/// <summary>
		/// Replaces the listener at any time; null stops forwarding.
		/// </summary>
		public void w(IDesEvents listener)
		{
			events.Y = listener;
		}

		/// <summary>
		/// Reads the raw mode code; unlike the setters, an engine CodedException is not wrapped
		/// here.
		/// </summary>
		public int K()
		{
			int result = cipher.f();
			return result;
		}

		/// <summary>
		/// Maps the numeric mode to its name. An unknown code throws CodedException, and that is rethrown as
		/// FpO.
		/// </summary>
		public string m()
		{
			int mode;
			object result;
			try
			{
				mode = K();
				switch (mode)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", mode, "' is invalid.", '\u0310', 832));
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (string)result;
		}

		public void Q(int mode)
		{
			try
			{
				cipher.J(mode);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void C(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The dictionary lookup is exact and case-sensitive against the string
				// ResultColumn.F returns, because the Dictionary uses the default string comparer.
				string text = ResultColumn.F<string>(value, 901, 'θ') as string;
				if (text != null)
				{
					// The name table is built lazily once and cached in the static StringSwitchTables.kqk.
					// Concurrent first calls may each build it, but they produce identical tables.
					if (StringSwitchTables.kqk == null)
					{
						global::System.Collections.Generic.Dictionary<string, int> names = new global::System.Collections.Generic.Dictionary<string, int>(7)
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
						};
						StringSwitchTables.kqk = names;
					}
					int index;
					if (StringSwitchTables.kqk.TryGetValue(text, out index))
					{
						switch (index)
						{
						case 0:
							Q(0);
							return;
						case 1:
							Q(1);
							return;
						case 2:
							Q(2);
							return;
						case 3:
							Q(3);
							return;
						case 4:
							Q(4);
							return;
						case 5:
							Q(5);
							return;
						// Index 6 ("8CFB") maps to code 7, so the name round-trips through m().
						case 6:
							Q(7);
							return;
						}
					}
				}
				// Reached when the name is not in the table, or when ResultColumn.F returns null.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", '\u0016', 32));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string f()
		{
			object result = cipher.pJ();
			// as string yields null if the engine returns a non-string; O() and L() use direct
			// casts, which throw instead.
			return result as string;
		}

		public void N(string value)
		{
			try
			{
				cipher.r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] C()
		{
			object result = cipher.pC();
			// Direct cast: a non-byte[] engine value throws InvalidCastException rather than
			// returning null.
			return (byte[])result;
		}

		public void u(byte[] value)
		{
			try
			{
				cipher.P(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Only data[offset..offset+length) is sent, taken out by TextByteUtil.S; errors from that
		/// call are wrapped only if they are CodedException.
		/// </summary>
		public void r(byte[] data, int offset, int length)
		{
			try
			{
				cipher.P(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Converts the text with Rij.T, passing cipher.bl() as the second argument, and stores the
		/// result through the same engine setter P as u and r.
		/// </summary>
		public void K(string value)
		{
			try
			{
				cipher.P(Rij.T(value, cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] S()
		{
			object result = cipher.r();
			return (byte[])result;
		}

		/// <summary>
		/// a, D(byte[], int, int) and D(string) are the byte, range and text forms of one engine
		/// setter, K, just as u, r and K(string) are for P.
		/// </summary>
		public void a(byte[] value)
		{
			try
			{
				cipher.K(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void D(byte[] data, int offset, int length)
		{
			try
			{
				cipher.K(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void D(string value)
		{
			try
			{
				cipher.K(Rij.T(value, cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] v()
		{
			Array result = cipher.C();
			return result as byte[];
		}

		/// <summary>
		/// E, B and g(string) form the same trio for the engine setter H.
		/// </summary>
		public void E(byte[] value)
		{
			try
			{
				cipher.H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void B(byte[] data, int offset, int length)
		{
			try
			{
				cipher.H(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void g(string value)
		{
			try
			{
				cipher.H(Rij.T(value, cipher.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string O()
		{
			object result = cipher.Yf();
			return (string)result;
		}

		public void T(string value)
		{
			try
			{
				cipher.Hb(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string L()
		{
			object result = cipher.pf();
			return (string)result;
		}

		public void O(string value)
		{
			try
			{
				cipher.L(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] i()
		{
			object result = cipher.pH();
			return (byte[])result;
		}

		public bool g()
		{
			bool result = cipher.Yr();
			return result;
		}

		public void Z(bool enabled)
		{
			try
			{
				cipher.HH(enabled);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Raw padding code; u() gives its name.
		/// </summary>
		public int B()
		{
			int result = cipher.Q();
			return result;
		}

		/// <summary>
		/// Maps the numeric padding code to its name. An unknown code throws CodedException, wrapped as FpO.
		/// </summary>
		public string u()
		{
			int padding;
			object result;
			try
			{
				padding = B();
				switch (padding)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", padding, "' is invalid.", '\u0085', 213));
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (string)result;
		}

		/// <summary>
		/// Fw does no range check of its own, so checking the code is left to the engine.
		/// </summary>
		public void Fw(int padding)
		{
			try
			{
				cipher.a(padding);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Each comparison is made against the string ResultColumn.F returned, not against the raw value.
		/// PKCS7 is checked first.
		/// </summary>
		public void FQ(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string text = ResultColumn.F<string>(value, 546, 'ȟ') as string;
				if (text != null)
				{
					if (!FRC.F<string, string>(text, "PKCS7", 24, 33))
					{
						if (FRC.F<string, string>(text, "ZEROS", 1009, 968))
						{
							Fw(1);
							return;
						}
						if (FRC.F<string, string>(text, "NONE", 760, 705))
						{
							Fw(2);
							return;
						}
						if (FRC.F<string, string>(text, "ANSIX923", 707, 762))
						{
							Fw(3);
							return;
						}
						if (FRC.F<string, string>(text, "ISO10126", 796, 805))
						{
							Fw(4);
							return;
						}
					}
					else
					{
						Fw(0);
						return;
					}
				}
				// Reached when no known name matches, or when ResultColumn.F returns null.
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public bool D()
		{
			bool result = cipher.pZ();
			return result;
		}

		public void FC(bool enabled)
		{
			try
			{
				cipher.HK(enabled);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Passes a string through the engine's m and returns its result; a non-string result makes
		/// the cast throw InvalidCastException.
		/// </summary>
		public string FN(string value)
		{
			object result;
			try
			{
				result = cipher.m(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (string)result;
		}

		/// <summary>
		/// J, w and Z each run a parameterless engine step (dZ, dQ, Fb) with FpO wrapping.
		/// </summary>
		public void J()
		{
			try
			{
				cipher.dZ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Sends one input chunk to engine method u with the last flag as given; the as cast
		/// returns null instead of throwing when the result is not a byte[].
		/// </summary>
		public byte[] v(byte[] input, bool last)
		{
			object result;
			try
			{
				result = cipher.u(input, last);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result as byte[];
		}

		public void w()
		{
			try
			{
				cipher.dQ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Same pattern as v(byte[], bool), but through engine method y.
		/// </summary>
		public byte[] g(byte[] input, bool last)
		{
			object result;
			try
			{
				result = cipher.y(input, last);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result as byte[];
		}

		public void Z()
		{
			try
			{
				cipher.Fb();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The stream must be an StreamWrapperBase. Any other Stream throws InvalidCastException, which is not
		/// wrapped as FpO.
		/// </summary>
		public void Fu(Stream stream)
		{
			try
			{
				cipher.Hi((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Same cast rule as Fu: only a StreamWrapperBase passes, and an InvalidCastException
		/// escapes unwrapped.
		/// </summary>
		public void FK(Stream stream)
		{
			try
			{
				cipher.HD((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Engine error callback. It goes to IDesEvents.nz only when a listener is set.
		/// </summary>
		public virtual void pU(int code, string text)
		{
			if (events.Y != null)
			{
				events.Y.nz(code, text);
			}
		}

		/// <summary>
		/// Engine progress callback. It goes to IDesEvents.oA only when a listener is set.
		/// </summary>
		public virtual void pW(long amount, int progress)
		{
			if (events.Y != null)
			{
				events.Y.oA(amount, progress);
			}
		}
	}
}
