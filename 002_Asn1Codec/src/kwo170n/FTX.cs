namespace kwo170n
{
	/// <summary>
	/// Wraps an RZF component. The constants below are the integer codes accepted by the cipher,
	/// mode and padding setters, and an CodedException from the component is rethrown as FpO.
	/// </summary>
	internal class FTX : IMultiCipherComponent, IEngineListener, System.IDisposable
	{
		public const int n = 0;
		public const int jpi = 1;
		public const int A = 2;
		public const int jpj = 3;
		public const int jpk = 4;
		public const int b = 5;
		public const int M = 6;
		public const int c = 7;
		public const int U = 8;
		public const int q = 9;
		public const int jpl = 10;
		public const int p = 11;
		/// <summary>
		/// A second group of codes starts again at 0, and code 6 is skipped in this group. The mode
		/// mapping below follows the same gap.
		/// </summary>
		public const int jpm = 0;
		public const int s = 1;
		public const int F = 2;
		public const int X = 3;
		public const int jpn = 4;
		public const int K = 5;
		public const int I = 7;
		/// <summary>
		/// A third group of codes, again starting at 0.
		/// </summary>
		public const int J = 0;
		public const int D = 1;
		public const int jpo = 2;
		public const int h = 3;
		public const int Y = 4;
		private IMultiCipherEvents listener;
		private EMu.w state;

		public FTX() : this(null)
		{

		}

		/// <summary>
		/// The listener may be null, in which case pU and pW report nothing.
		/// </summary>
		public FTX(IMultiCipherEvents eventListener)
		{
			state = new EMu.w();
			state.o = null as RZF;
			listener = null;
			listener = eventListener;
			// Every property is given a blank start value: code 0, empty strings and arrays, and
			// false flags. An CodedException raised here is swallowed.
			try
			{
				state.o = new RZF(this, this);
				state.o.y(0);
				state.o.J(0);
				state.o.r("");
				state.o.P(new byte[]{});
				state.o.K(new byte[]{});
				state.o.H(new byte[]{});
				state.o.Hb("");
				state.o.L("");
				state.o.HH(false);
				state.o.a(0);
				state.o.HK(false);
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// Dispose can be called repeatedly because o is cleared after the first call. Other
		/// members used after disposal dereference null.
		/// </summary>
		public void Dispose()
		{
			if (state.o != null)
			{
				state.o.Dispose();
				state.o = null as RZF;
			}
		}

		public void T(IMultiCipherEvents eventListener)
		{
			listener = eventListener;
		}

		public int P()
		{
			int result = state.o.u();
			return result;
		}

		/// <summary>
		/// Maps the stored code 0 to 11 to its name. Any other code throws, and the resulting CodedException
		/// is rewrapped as FpO.
		/// </summary>
		public string u()
		{
			try
			{
				int value = P();
				switch (value)
				{
					case 0:
					{
						string name = "AES";
						return name;
					}
					case 1:
					{
						string name = "BLOWFISH";
						return name;
					}
					case 2:
					{
						string name = "CAST";
						return name;
					}
					case 3:
					{
						string name = "DES";
						return name;
					}
					case 4:
					{
						string name = "IDEA";
						return name;
					}
					case 5:
					{
						string name = "RC2";
						return name;
					}
					case 6:
					{
						string name = "RC4";
						return name;
					}
					case 7:
					{
						string name = "TEA";
						return name;
					}
					case 8:
					{
						string name = "TRIPLE_DES";
						return name;
					}
					case 9:
					{
						string name = "TWOFISH";
						return name;
					}
					case 10:
					{
						string name = "RIJNDAEL";
						return name;
					}
					case 11:
					{
						string name = "CHA_CHA";
						return name;
					}
					default:
					{
						throw new CodedException("The Enum value '" + value + "' is invalid.");
					}
				}
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void v(int value)
		{
			try
			{
				state.o.y(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Accepts a name and stores its code, for example "RC4" sets 6. A null or unknown name
		/// throws.
		/// </summary>
		public void L(string name)
		{
			try
			{
				if (name == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				System.ICloneable normalized = ResultColumn.F<string>(name, 98, '_');
				if (normalized is string)
				{
					// The lookup table is built lazily and cached in a shared static. Concurrent
					// first calls may each build one, but the tables are identical, so the last
					// assignment does no harm.
					if (StringSwitchTables.kqo == null)
					{
						System.Collections.Generic.Dictionary<string, int> lookup = new System.Collections.Generic.Dictionary<string, int>(12);
						lookup.Add("AES", 0);
						lookup.Add("BLOWFISH", 1);
						lookup.Add("CAST", 2);
						lookup.Add("DES", 3);
						lookup.Add("IDEA", 4);
						lookup.Add("RC2", 5);
						lookup.Add("RC4", 6);
						lookup.Add("TEA", 7);
						lookup.Add("TRIPLE_DES", 8);
						lookup.Add("TWOFISH", 9);
						lookup.Add("RIJNDAEL", 10);
						lookup.Add("CHA_CHA", 11);
						StringSwitchTables.kqo = lookup;
					}
					int index;
					// The switch passes the same number it looked up, so the table values must
					// match the codes handled in u().
					if (StringSwitchTables.kqo.TryGetValue(normalized as string, out index))
					{
						switch (index)
						{
							case 0:
							{
								v(0);
								break;
							}
							case 1:
							{
								v(1);
								break;
							}
							case 2:
							{
								v(2);
								break;
							}
							case 3:
							{
								v(3);
								break;
							}
							case 4:
							{
								v(4);
								break;
							}
							case 5:
							{
								v(5);
								break;
							}
							case 6:
							{
								v(6);
								break;
							}
							case 7:
							{
								v(7);
								break;
							}
							case 8:
							{
								v(8);
								break;
							}
							case 9:
							{
								v(9);
								break;
							}
							case 10:
							{
								v(10);
								break;
							}
							case 11:
							{
								v(11);
								break;
							}
						}
						return;
					}
				}
				throw new CodedException("The Enum string value '" + name + "' is invalid.");
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public int L()
		{
			int result = state.o.f();
			return result;
		}

		/// <summary>
		/// Mode codes are 0 to 5 and 7. Code 6 has no name and throws, like any other unmapped
		/// value.
		/// </summary>
		public string i()
		{
			try
			{
				int value = this.L();
				switch (value)
				{
					case 0:
					{
						string name = (string)"CBC";
						return name;
					}
					case 1:
					{
						string name = (string)"ECB";
						return name;
					}
					case 2:
					{
						string name = (string)"OFB";
						return name;
					}
					case 3:
					{
						string name = (string)"CFB";
						return name;
					}
					case 4:
					{
						string name = (string)"CTS";
						return name;
					}
					case 5:
					{
						string name = (string)"8OFB";
						return name;
					}
					case 7:
					{
						string name = (string)"8CFB";
						return name;
					}
					default:
					{
						throw new CodedException("The Enum value '" + value + "' is invalid.");
					}
				}
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void P(int value)
		{
			try
			{
				state.o.J(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Looks up a mode name and stores its code. A null or unknown name throws.
		/// </summary>
		public void r(string name)
		{
			try
			{
				if (name == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				System.Collections.Generic.IEnumerable<char> normalized = ResultColumn.F<string>(name, 236, 'Ñ');
				if (normalized != null)
				{
					if (StringSwitchTables.kqp == null)
					{
						System.Collections.Generic.Dictionary<string, int> lookup = new System.Collections.Generic.Dictionary<string, int>(7);
						lookup.Add("CBC", 0);
						lookup.Add("ECB", 1);
						lookup.Add("OFB", 2);
						lookup.Add("CFB", 3);
						lookup.Add("CTS", 4);
						lookup.Add("8OFB", 5);
						lookup.Add("8CFB", 6);
						StringSwitchTables.kqp = lookup;
					}
					int index;
					if (StringSwitchTables.kqp.TryGetValue(normalized as string, out index))
					{
						switch (index)
						{
							case 0:
							{
								P(0);
								break;
							}
							case 1:
							{
								P(1);
								break;
							}
							case 2:
							{
								P(2);
								break;
							}
							case 3:
							{
								P(3);
								break;
							}
							case 4:
							{
								P(4);
								break;
							}
							case 5:
							{
								P(5);
								break;
							}
							case 6:
							{
								P(7);
								break;
							}
						}
						return;
					}
				}
				throw new CodedException("The Enum string value '" + name + "' is invalid.");
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public string r()
		{
			string result = (string)state.o.pJ();
			return result;
		}

		public void E(string value)
		{
			try
			{
				state.o.r(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] Q()
		{
			byte[] result = state.o.pC() as byte[];
			return result;
		}

		public void u(byte[] data)
		{
			try
			{
				state.o.P(data);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Only bytes offset to offset + length - 1 are passed to the component.
		/// </summary>
		public void T(byte[] data, int offset, int length)
		{
			try
			{
				state.o.P(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// This string setter and the next two convert text to bytes with the encoding reported by
		/// bl().
		/// </summary>
		public void y(string value)
		{
			try
			{
				state.o.P(Rij.T(value, state.o.bl()));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] y()
		{
			byte[] result = state.o.r() as byte[];
			return result;
		}

		public void a(byte[] data)
		{
			try
			{
				state.o.K(data);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void f(byte[] data, int offset, int length)
		{
			try
			{
				state.o.K(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void S(string value)
		{
			try
			{
				state.o.K(Rij.T(value, state.o.bl()));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] f()
		{
			byte[] result = state.o.C() as byte[];
			return result;
		}

		public void f(byte[] data)
		{
			try
			{
				state.o.H(data);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void Q(byte[] data, int offset, int length)
		{
			try
			{
				state.o.H(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void w(string value)
		{
			try
			{
				state.o.H(Rij.T(value, state.o.bl()));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public string H()
		{
			string result = (string)state.o.Yf();
			return result;
		}

		public void O(string value)
		{
			try
			{
				state.o.Hb(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public string E()
		{
			string result = (string)state.o.pf();
			return result;
		}

		public void H(string value)
		{
			try
			{
				state.o.L(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] a()
		{
			byte[] result = state.o.pH() as byte[];
			return result;
		}

		public bool w()
		{
			bool result = state.o.Yr();
			return result;
		}

		public void N(bool value)
		{
			try
			{
				state.o.HH(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public int tP()
		{
			int result = state.o.Q();
			return result;
		}

		/// <summary>
		/// Maps padding codes 0 to 4 to names. Any other code throws.
		/// </summary>
		public string tu()
		{
			try
			{
				int value = tP();
				switch (value)
				{
					case 0:
					{
						string name = "PKCS7";
						return name;
					}
					case 1:
					{
						string name = "ZEROS";
						return name;
					}
					case 2:
					{
						string name = "NONE";
						return name;
					}
					case 3:
					{
						string name = "ANSIX923";
						return name;
					}
					case 4:
					{
						string name = "ISO10126";
						return name;
					}
					default:
					{
						throw new CodedException("The Enum value '" + value + "' is invalid.");
					}
				}
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void Z(int value)
		{
			try
			{
				state.o.a(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Names are compared in order with FRC.F. The first match sets its code and returns, and a
		/// name that matches none throws.
		/// </summary>
		public void qT(string name)
		{
			try
			{
				if (name == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				System.ICloneable normalized = ResultColumn.F<string>(name, 84, 'i');
				if (normalized is string)
				{
					// A match on "PKCS7" takes the else branch at the end, which sets code 0.
					if (!FRC.F<string, string>(normalized as string, "PKCS7", 210, 235))
					{
						if (FRC.F<string, string>(normalized as string, "ZEROS", 736, 729))
						{
							this.Z(1);
							return;
						}
						else
						{
							if (FRC.F<string, string>(normalized as string, "NONE", 687, 662))
							{
								this.Z(2);
								return;
							}
							else
							{
								if (FRC.F<string, string>(normalized as string, "ANSIX923", 838, 895))
								{
									this.Z(3);
									return;
								}
								else
								{
									if (FRC.F<string, string>(normalized as string, "ISO10126", 116, 77))
									{
										this.Z(4);
										return;
									}
								}
							}
						}
					}
					else
					{
						this.Z(0);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + name + "' is invalid.");
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public bool tL()
		{
			bool result = state.o.pZ();
			return result;
		}

		public void qv(bool value)
		{
			try
			{
				state.o.HK(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Unlike JQ in the other class, this uses "as", so a non-string result comes back as null
		/// instead of throwing.
		/// </summary>
		public string qL(string configuration)
		{
			try
			{
				System.ICloneable result = state.o.m(configuration);
				return result as string;
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void ti()
		{
			try
			{
				state.o.dZ();
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Passes one chunk to the component. isLast marks the final chunk of a sequence, and the
		/// transformed bytes are returned.
		/// </summary>
		public byte[] u(byte[] data, bool isLast)
		{
			try
			{
				System.Array result = state.o.u(data, isLast);
				return result as byte[];
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void tr()
		{
			try
			{
				state.o.dQ();
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// This is the counterpart of u(data, isLast) and uses the same chunk and isLast contract.
		/// </summary>
		public byte[] B(byte[] data, bool isLast)
		{
			try
			{
				System.Array result = state.o.y(data, isLast);
				return result as byte[];
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void tQ()
		{
			try
			{
				state.o.Fb();
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Both stream methods cast to StreamWrapperBase, so any other Stream type throws InvalidCastException,
		/// which is not wrapped in FpO.
		/// </summary>
		public void qP(System.IO.Stream stream)
		{
			try
			{
				state.o.Hi((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void qr(System.IO.Stream stream)
		{
			try
			{
				state.o.HD((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Forwards code and message to the listener, and does nothing when none is set.
		/// </summary>
		public virtual void pU(int code, string message)
		{
			if (listener != null)
			{
				listener.oc(code, message);
			}
		}

		/// <summary>
		/// Forwards progress values unchanged to the listener's oI.
		/// </summary>
		public virtual void pW(long amount, int value)
		{
			if (listener != null)
			{
				listener.oI(amount, value);
			}
		}
	}
}
