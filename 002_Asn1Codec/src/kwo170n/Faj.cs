/*
 * Wraps an Rpi instance behind a getter-and-setter API. Getters forward to it directly, while
 * setters and actions forward inside try blocks that rethrow any CodedException as FpB. The
 * constructor stores an optional Fap listener in base.R.F, creates the Rpi with this object passed
 * as both constructor arguments, and sets its starting values. tU and Mx relay calls to that
 * listener when one is set. The sixteen integer constants are the format codes that y and O
 * translate to and from names.
 */
using System;
using System.Collections.Generic;
namespace kwo170n
{
	internal class Faj : RQS, IDisposable
	{
		public const int e = 0;
		public const int juy = 1;
		public const int j = 2;
		public const int u = 3;
		public const int F = 4;
		public const int d = 5;
		public const int o = 6;
		public const int Y = 7;
		public const int M = 8;
		public const int X = 9;
		public const int juz = 10;
		public const int h = 11;
		public const int jva = 12;
		public const int l = 13;
		public const int t = 14;
		public const int g = 15;
		/// <summary>
		/// Set in the constructor and cleared by Dispose. The forwarding members use it without a
		/// null check, so after Dispose they throw NullReferenceException.
		/// </summary>
		private Rpi encoder;
		public Faj() : this((Fap) null)
		{
		}
		/// <summary>
		/// Any CodedException raised while building or configuring the Rpi is swallowed. This
		/// leaves encoder null if the Rpi constructor failed, or only partly configured if a later
		/// setter failed.
		/// </summary>
		public Faj(Fap listener)
		{
			base.R = new RiC.n();
			this.encoder = null;
			object initial = null;
			base.R.F = (Fap) initial;
			object target = listener;
			// The listener may be null; tU and Mx check for that before calling it.
			base.R.F = (Fap) target;
			try
			{
				this.encoder = new Rpi(this, this);
				this.encoder.w("");
				this.encoder.Q("");
				this.encoder.g("");
				// vp is the setter S uses, so the starting format code is 0, which y reports as
				// UUENCODE.
				this.encoder.vp(0);
				this.encoder.vt("0755");
				this.encoder.vv(false);
				this.encoder.v(1);
			}
			catch (CodedException)
			{
			}
		}
		/// <summary>
		/// Safe to call more than once: the null check makes later calls do nothing.
		/// </summary>
		public void Dispose()
		{
			bool disposed = this.encoder == null;
			if (!disposed)
			{
				this.encoder.Dispose();
				this.encoder = null;
			}
		}
		/// <summary>
		/// Replaces the listener used by tU and Mx; passing null stops the relaying.
		/// </summary>
		public void v(Fap listener)
		{
			Faj self = this;
			Fap target = listener;
			self.R.F = (Fap) target;
		}
		/// <summary>
		/// Uses as, so it returns null rather than throwing when the Rpi's value is not a byte[].
		/// </summary>
		public byte[] i()
		{
			object data = this.encoder.u();
			return data as byte[];
		}
		public void P(byte[] data)
		{
			try
			{
				this.encoder.u(data);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		/// <summary>
		/// TextByteUtil.S builds the range given by offset and count before it reaches the Rpi.
		/// </summary>
		public void T(byte[] data, int offset, int count)
		{
			try
			{
				this.encoder.u(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		/// <summary>
		/// Rij.T turns the text into bytes using encoder.bl(), and the result goes to the same
		/// encoder.u call that P uses.
		/// </summary>
		public void w(string text)
		{
			try
			{
				this.encoder.u(Rij.T(text, this.encoder.bl()));
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		/// <summary>
		/// A direct cast outside any try, so a non-string value throws InvalidCastException, which
		/// is not turned into FpB.
		/// </summary>
		public string C()
		{
			ICloneable value = this.encoder.r();
			return (string) value;
		}
		public void Q(string value)
		{
			try
			{
				this.encoder.w(value);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		/// <summary>
		/// This getter, the two N setters and i mirror i, P, T and w, but they read through
		/// encoder.P and write through encoder.X.
		/// </summary>
		public byte[] N()
		{
			Array data = this.encoder.P();
			return data as byte[];
		}
		public void N(byte[] data)
		{
			try
			{
				this.encoder.X(data);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public void N(byte[] data, int offset, int count)
		{
			try
			{
				this.encoder.X(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public void i(string text)
		{
			try
			{
				this.encoder.X(Rij.T(text, this.encoder.bl()));
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public string D()
		{
			object value = this.encoder.L();
			return (string) value;
		}
		public void f(string value)
		{
			try
			{
				this.encoder.Q(value);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public int B()
		{
			int value = this.encoder.HD();
			return value;
		}
		public string w()
		{
			object value = this.encoder.D();
			return (string) value;
		}
		public void K(string value)
		{
			try
			{
				this.encoder.g(value);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		/// <summary>
		/// Returns the raw code; y turns it into a name, while S and O set it.
		/// </summary>
		public int f()
		{
			int format = this.encoder.HH();
			return format;
		}
		/// <summary>
		/// Maps each code from 0 to 15 to the name of the constant with that value; for example, 8
		/// gives "HEX". Any other code raises a CodedException that the catch turns into FpB.
		/// </summary>
		public string y()
		{
			int format;
			try
			{
				format = this.f();
				int selector = format;
				switch (selector)
				{
				case 0:
				{
					object name = "UUENCODE";
					return name as string;
				}
				case 1:
				{
					object name = "BASE_64";
					return name as string;
				}
				case 2:
				{
					object name = "QP";
					return name as string;
				}
				case 3:
				{
					object name = "URL";
					return name as string;
				}
				case 4:
				{
					object name = "JIS";
					return name as string;
				}
				case 5:
				{
					object name = "YENCODE";
					return name as string;
				}
				case 6:
				{
					object name = "MD5HASH";
					return name as string;
				}
				case 7:
				{
					object name = "SHA1HASH";
					return name as string;
				}
				case 8:
				{
					object name = "HEX";
					return name as string;
				}
				case 9:
				{
					object name = "HTML";
					return name as string;
				}
				case 10:
				{
					object name = "HMAC";
					return name as string;
				}
				case 11:
				{
					object name = "UTF8";
					return name as string;
				}
				case 12:
				{
					object name = "UTF7";
					return name as string;
				}
				case 13:
				{
					object name = "BASE_32";
					return name as string;
				}
				case 14:
				{
					object name = "BASE_64URL";
					return name as string;
				}
				case 15:
				{
					object name = "SHA256HASH";
					return name as string;
				}
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", format, "' is invalid.", 'Ç', 151));
				}
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public void S(int format)
		{
			try
			{
				this.encoder.vp(format);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		/// <summary>
		/// Accepts the same names y returns; for example, "BASE_64" finds 1 and calls S(1). The
		/// name first goes through ResultColumn.F, and only a string result is looked up. The table
		/// uses the default comparer, so the match is case-sensitive.
		/// </summary>
		public void O(string name)
		{
			try
			{
				bool notNull = !(name == null);
				if (!notNull)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(name, 886, '͋');
				bool isString = normalized is string;
				if (isString)
				{
					// The shared table is built once, on first use, and kept in StringSwitchTables.hS. It has 16
					// entries, one for each format constant.
					bool needsTable = StringSwitchTables.hS == null;
					if (needsTable)
					{
						Dictionary<string, int> table = new Dictionary<string, int>(16);
						table.Add("UUENCODE", 0);
						table.Add("BASE_64", 1);
						table.Add("QP", 2);
						table.Add("URL", 3);
						table.Add("JIS", 4);
						table.Add("YENCODE", 5);
						table.Add("MD5HASH", 6);
						table.Add("SHA1HASH", 7);
						table.Add("HEX", 8);
						table.Add("HTML", 9);
						table.Add("HMAC", 10);
						table.Add("UTF8", 11);
						table.Add("UTF7", 12);
						table.Add("BASE_32", 13);
						table.Add("BASE_64URL", 14);
						table.Add("SHA256HASH", 15);
						StringSwitchTables.hS = table;
					}
					int format;
					bool found = StringSwitchTables.hS.TryGetValue(normalized as string, out format);
					if (found)
					{
						switch (format)
						{
						case 0:
							this.S(0);
							return;
						case 1:
							this.S(1);
							return;
						case 2:
							this.S(2);
							return;
						case 3:
							this.S(3);
							return;
						case 4:
							this.S(4);
							return;
						case 5:
							this.S(5);
							return;
						case 6:
							this.S(6);
							return;
						case 7:
							this.S(7);
							return;
						case 8:
							this.S(8);
							return;
						case 9:
							this.S(9);
							return;
						case 10:
							this.S(10);
							return;
						case 11:
							this.S(11);
							return;
						case 12:
							this.S(12);
							return;
						case 13:
							this.S(13);
							return;
						case 14:
							this.S(14);
							return;
						case 15:
							this.S(15);
							return;
						}
					}
				}
				// Reached for a name that is not in the table and for a non-string result of
				// ResultColumn.F; the catch below wraps it as FpB.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", name, "' is invalid.", '͟', 873));
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public string E()
		{
			IComparable value = this.encoder.HV();
			return (string) value;
		}
		/// <summary>
		/// The constructor calls this same setter, vt, with "0755".
		/// </summary>
		public void r(string value)
		{
			try
			{
				this.encoder.vt(value);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public bool a()
		{
			bool value = this.encoder.Z();
			return value;
		}
		/// <summary>
		/// The constructor calls this same setter, vv, with false.
		/// </summary>
		public void m(bool value)
		{
			try
			{
				this.encoder.vv(value);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public int Q()
		{
			int value = this.encoder.a();
			return value;
		}
		/// <summary>
		/// The constructor calls this same setter, v, with 1.
		/// </summary>
		public void E(int value)
		{
			try
			{
				this.encoder.v(value);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public string J(string name)
		{
			Exception error;
			object result;
			try
			{
				// The lookup goes through the ComponentCore view of the encoder, and the result is returned
				// as a string.
				result = ((ComponentCore) this.encoder).m(name);
			}
			catch (CodedException ex)
			{
				error = ex;
				throw new FpB((CodedException) error);
			}
			// The cast is outside the try, so a non-string result throws InvalidCastException
			// without being wrapped.
			return (string) result;
		}
		/// <summary>
		/// li, lC, lN and lD each run one argument-free Rpi action, turning a CodedException into
		/// FpB.
		/// </summary>
		public void li()
		{
			try
			{
				this.encoder.g();
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public void lC()
		{
			try
			{
				this.encoder.J();
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public void lN()
		{
			try
			{
				this.encoder.H();
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public void lD()
		{
			try
			{
				this.encoder.O();
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		public void B(global::System.IO.Stream stream)
		{
			try
			{
				// The stream must also be an StreamWrapperBase, or this cast throws InvalidCastException, which
				// is not wrapped as FpB.
				this.encoder.E((StreamWrapperBase) stream);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		/// <summary>
		/// Has the same rule as B: the stream must also be a StreamWrapperBase.
		/// </summary>
		public void Z(global::System.IO.Stream stream)
		{
			try
			{
				this.encoder.vR((StreamWrapperBase) stream);
			}
			catch (CodedException ex)
			{
				Exception error = ex;
				throw new FpB((CodedException) error);
			}
		}
		/// <summary>
		/// Passes code and message to the listener's Gj, or does nothing without a listener. A
		/// subclass can override this relay.
		/// </summary>
		public virtual void tU(int code, string message)
		{
			bool noListener = base.R.F == null;
			if (!noListener)
			{
				base.R.F.Gj(code, message);
			}
		}
		/// <summary>
		/// Passes value to the listener's lAb, or does nothing when base.R.F is null.
		/// </summary>
		public virtual void Mx(int value)
		{
			bool noListener = base.R.F == null;
			if (!noListener)
			{
				base.R.F.lAb(value);
			}
		}
	}
}
