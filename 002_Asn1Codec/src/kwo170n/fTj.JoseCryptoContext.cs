/*
 * Wraps one engine object of type RZp, kept in a private state with an optional IJweEvents
 * listener, and exposes its settings, collections and actions as flat methods. The constructor
 * builds the engine, passes this object to it twice and writes default values into it. Later calls
 * reach the engine directly, through the sub-object returned by tu(), or through the collection
 * returned by tP(). Several integer settings also have string forms: a getter turns the number
 * into an upper-case name with a switch, and a setter turns a name back into a number through a
 * dictionary cached in StringSwitchTables. Events arriving at pj, RV or pb go on to the listener
 * only when one is set, and Fjv is a base class whose three event methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace kwo170n
{
	/// <summary>
	/// All mutable data lives in the single state field, so Dispose and a listener change affect
	/// every member at once. After Dispose the engine reference is null, and any later call that
	/// touches it fails with NullReferenceException.
	/// </summary>
	internal class Fjd : FnZ, System.IDisposable
	{
		/// <summary>
		/// Two runs of public constants: jqc to l hold 0 to 5, and jqe to jqk hold 0 to 16. The
		/// name tables below use k, n, M, e and T where 10 to 14 are needed, so those values must
		/// stay equal to the case labels they stand beside.
		/// </summary>
		public const int jqc = 0;
		public const int d = 1;
		public const int U = 2;
		public const int C = 3;
		public const int jqd = 4;
		public const int l = 5;
		public const int jqe = 0;
		public const int x = 1;
		public const int jqf = 2;
		public const int F = 3;
		public const int jqg = 4;
		public const int q = 5;
		public const int jqh = 6;
		public const int jqi = 7;
		public const int p = 8;
		public const int S = 9;
		public const int k = 10;
		public const int n = 11;
		public const int M = 12;
		public const int e = 13;
		public const int T = 14;
		public const int jqj = 15;
		public const int jqk = 16;
		/// <summary>
		/// Shared by all members: x is the engine and y the listener. Both are read afresh on every
		/// call, so replacing either takes effect on the next call.
		/// </summary>
		private gC.aaa state;
		/// <summary>
		/// Chains to the listener overload with null, so events are dropped until P(listener)
		/// supplies a listener.
		/// </summary>
		public Fjd() : this(null) {}
		public Fjd(IJweEvents listener)
		{
			// The state is created before the try, so a CodedException during engine setup still
			// leaves a state that Dispose and P can use.
			state = new gC.aaa();
			state.y = listener;
			// A CodedException from any step is swallowed and construction still succeeds, but the
			// default steps after the failing one are skipped.
			try
			{
				// This wrapper is given to RZp as both constructor arguments, so the engine holds
				// references back to it.
				state.x = new RZp(this, this);
				// Defaults: the two integer settings start at 0, four text settings at empty
				// strings, two byte settings at empty arrays, and the flag at false.
				state.x.C(0);
				state.x.g(0);
				state.x.D("");
				state.x.r(new byte[0]);
				state.x.J(new byte[0]);
				state.x.y("");
				state.x.S("");
				state.x.B("");
				state.x.f(false);
			}
			catch (CodedException)
			{
			}
		}
		public void Dispose()
		{
			// The null check makes a second Dispose do nothing, because the first call has already
			// set x to null.
			if (state.x != null)
			{
				state.x.Dispose();
				state.x = null;
			}
		}
		/// <summary>
		/// Replaces the listener. Null is allowed and just stops forwarding, because pj, RV and pb
		/// check for it.
		/// </summary>
		public void P(IJweEvents listener)
		{
			state.y = listener;
		}
		public void y()
		{
			// Every setter and action follows the same rule: an CodedException thrown by the engine is
			// rewrapped in FpO, so callers only need to catch FpO. Plain getters are not wrapped
			// and let engine exceptions through unchanged.
			try
			{
				// Hands the engine null in place of an RSS value. Each overload below instead
				// builds a new RSS from its own arguments and hands that over.
				state.x.P(null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void N()
		{
			try
			{
				state.x.P(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void u(bool flag)
		{
			try
			{
				state.x.P(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void L(string encoded)
		{
			try
			{
				state.x.P(new RSS(encoded));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void v(string encoded, bool flag)
		{
			try
			{
				state.x.P(new RSS(encoded, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void i(byte[] encoded)
		{
			try
			{
				// The array is cloned before it is handed over, so changing the caller's array
				// afterwards does not change what this call passed. A null array stays null
				// instead of failing on Clone.
				state.x.P(new RSS((encoded != null) ? encoded.Clone() as byte[] : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void O(byte[] encoded, bool flag)
		{
			try
			{
				state.x.P(new RSS((encoded != null) ? encoded.Clone() as byte[] : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// The store-based overloads differ only in whether store and subject are strings or byte
		/// arrays, and whether a flag is added. Each byte array is cloned the same way as in
		/// i(byte[]).
		/// </summary>
		public void Q(int storeType, string store, string password, string subject)
		{
			try
			{
				state.x.P(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void v(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				state.x.P(new RSS(storeType, store, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void J(int storeType, string store, string password, byte[] subject)
		{
			try
			{
				state.x.P(new RSS(storeType, store, password, (subject != null) ? subject.Clone() as byte[] : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void P(int storeType, string store, string password, byte[] subject, bool flag)
		{
			try
			{
				state.x.P(new RSS(storeType, store, password, (subject != null) ? subject.Clone() as byte[] : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void i(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				state.x.P(new RSS(storeType, (store != null) ? store.Clone() as byte[] : null, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void w(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				state.x.P(new RSS(storeType, (store != null) ? store.Clone() as byte[] : null, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void v(int storeType, byte[] store, string password, byte[] subject)
		{
			try
			{
				state.x.P(new RSS(storeType, (store != null) ? store.Clone() as byte[] : null, password, (subject != null) ? subject.Clone() as byte[] : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void Q(int storeType, byte[] store, string password, byte[] subject, bool flag)
		{
			try
			{
				state.x.P(new RSS(storeType, (store != null) ? store.Clone() as byte[] : null, password, (subject != null) ? subject.Clone() as byte[] : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string a()
		{
			return state.x.tu().DH();
		}
		public byte[] X()
		{
			return state.x.tu().S();
		}
		public void r(byte[] value)
		{
			try
			{
				state.x.tu().a((value != null) ? value.Clone() as byte[] : null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void v(byte[] buffer, int offset, int length)
		{
			try
			{
				// Only the slice from offset spanning length bytes is forwarded. TextByteUtil.S decides
				// what happens when the range lies outside the buffer.
				state.x.tu().a(TextByteUtil.S(buffer, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void Q(string value)
		{
			try
			{
				// The string is turned into bytes by TextByteUtil.HP and then stored through the
				// same setter a as r(byte[]) and the slice overload. The three methods are
				// therefore alternative inputs for one value.
				state.x.tu().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string f()
		{
			return state.x.tu().DR();
		}
		public string D()
		{
			return state.x.tu().Dw();
		}
		public void y(string value)
		{
			try
			{
				state.x.tu().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string v()
		{
			return state.x.tu().Ac();
		}
		public string O()
		{
			return state.x.tu().DP();
		}
		public string B()
		{
			return state.x.tu().DI();
		}
		public bool i()
		{
			return state.x.tu().Do();
		}
		public string u()
		{
			return state.x.tu().Dn();
		}
		public string g()
		{
			return state.x.tu().Dl();
		}
		public string r()
		{
			return state.x.tu().Dz();
		}
		public void f(string value)
		{
			try
			{
				state.x.tu().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public int m()
		{
			return state.x.tu().AF();
		}
		public string Ny()
		{
			return state.x.tu().AD();
		}
		public string NN()
		{
			return state.x.tu().AA();
		}
		public byte[] Nh()
		{
			return state.x.tu().J();
		}
		public void H(byte[] value)
		{
			try
			{
				// The same three-way input as r(byte[]) and its siblings, but feeding setter O: an
				// array here, a slice in P(byte[], int, int), or a string in E.
				state.x.tu().O((value != null) ? value.Clone() as byte[] : null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void P(byte[] buffer, int offset, int length)
		{
			try
			{
				state.x.tu().O(TextByteUtil.S(buffer, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void E(string value)
		{
			try
			{
				state.x.tu().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string Nq()
		{
			return state.x.tu().P();
		}
		public void a(string value)
		{
			try
			{
				state.x.tu().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// Number form of the setting that NX names. It is read outside any try.
		/// </summary>
		public int Na()
		{
			return state.x.tu().Q();
		}
		/// <summary>
		/// Na() runs inside the try, so an engine CodedException raised while reading the number is
		/// rewrapped as FpO here, whereas a direct call to Na() lets it through. Each number from 0
		/// to 17 has one name; for example, a stored 8 yields "PUBLIC_KEY_FILE".
		/// </summary>
		public string NX()
		{
			try
			{
				int value = this.Na();
				switch (value)
				{
				case 0:
					return "USER";
				case 1:
					return "MACHINE";
				case 2:
					return "PFXFILE";
				case 3:
					return "PFXBLOB";
				case 4:
					return "JKSFILE";
				case 5:
					return "JKSBLOB";
				case 6:
					return "PEMKEY_FILE";
				case 7:
					return "PEMKEY_BLOB";
				case 8:
					return "PUBLIC_KEY_FILE";
				case 9:
					return "PUBLIC_KEY_BLOB";
				case 10:
					return "SSHPUBLIC_KEY_BLOB";
				case 11:
					return "P7BFILE";
				case 12:
					return "P7BBLOB";
				case 13:
					return "SSHPUBLIC_KEY_FILE";
				case 14:
					return "PPKFILE";
				case 15:
					return "PPKBLOB";
				case 16:
					return "XMLFILE";
				case 17:
					return "XMLBLOB";
				}
				// Values outside 0 to 17 fall through the switch. The CodedException thrown here
				// is caught just below and surfaces as FpO.
				throw new CodedException("The Enum value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// Takes the number form and passes it on with no range check here. tP is the name form and
		/// ends by calling this method.
		/// </summary>
		public void w(int value)
		{
			try
			{
				state.x.tu().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// Accepts only the exact upper-case names from the table; the dictionary lookup is
		/// case-sensitive. A null or unknown name throws CodedException inside the try, so the caller sees it
		/// as FpO.
		/// </summary>
		public void tP(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string text = value.ToString();
				if (text != null)
				{
					Dictionary<string, int> dictionary;
					// Built on the first call and stored in StringSwitchTables.kqs; later calls
					// reuse it. It must stay the exact inverse of the switch in NX, or a name read
					// by NX could not be written back.
					if ((dictionary = StringSwitchTables.kqs) == null)
					{
						dictionary = new Dictionary<string, int>(18)
						{

							{
								"USER",
								0
							},

							{
								"MACHINE",
								1
							},

							{
								"PFXFILE",
								2
							},

							{
								"PFXBLOB",
								3
							},

							{
								"JKSFILE",
								4
							},

							{
								"JKSBLOB",
								5
							},

							{
								"PEMKEY_FILE",
								6
							},

							{
								"PEMKEY_BLOB",
								7
							},

							{
								"PUBLIC_KEY_FILE",
								8
							},

							{
								"PUBLIC_KEY_BLOB",
								9
							},

							{
								"SSHPUBLIC_KEY_BLOB",
								Fjd.k
							},

							{
								"P7BFILE",
								Fjd.n
							},

							{
								"P7BBLOB",
								Fjd.M
							},

							{
								"SSHPUBLIC_KEY_FILE",
								Fjd.e
							},

							{
								"PPKFILE",
								Fjd.T
							},

							{
								"PPKBLOB",
								15
							},

							{
								"XMLFILE",
								16
							},

							{
								"XMLBLOB",
								17
							}
						};
						StringSwitchTables.kqs = dictionary;
					}
					int index;
					// Example: "PPKFILE" maps to 14, so case 14 calls w(Fjd.T), which is 14, and
					// that reaches tu().H(14). A name missing from the table skips to the throw
					// below.
					if (dictionary.TryGetValue(text, out index))
					{
						// Each case forwards the same number it matched, so the switch only passes
						// the looked-up value on unchanged.
						switch (index)
						{
						case 0:
							this.w(0);
							return;
						case 1:
							this.w(1);
							return;
						case 2:
							this.w(2);
							return;
						case 3:
							this.w(3);
							return;
						case 4:
							this.w(4);
							return;
						case 5:
							this.w(5);
							return;
						case 6:
							this.w(6);
							return;
						case 7:
							this.w(7);
							return;
						case 8:
							this.w(8);
							return;
						case 9:
							this.w(9);
							return;
						case 10:
							this.w(Fjd.k);
							return;
						case 11:
							this.w(Fjd.n);
							return;
						case 12:
							this.w(Fjd.M);
							return;
						case 13:
							this.w(Fjd.e);
							return;
						case 14:
							this.w(Fjd.T);
							return;
						case 15:
							this.w(15);
							return;
						case 16:
							this.w(16);
							return;
						case 17:
							this.w(17);
							return;
						}
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string Nc()
		{
			return state.x.tu().DG();
		}
		public void tu(string value)
		{
			try
			{
				state.x.tu().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string Nt()
		{
			return state.x.tu().Du();
		}
		public string Nf()
		{
			return state.x.tu().Au();
		}
		public string ND()
		{
			return state.x.tu().AX();
		}
		public string Np()
		{
			return state.x.tu().Ae();
		}
		public string Ns()
		{
			return state.x.tu().AK();
		}
		public void tL(string value)
		{
			try
			{
				state.x.tu().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public int Nv()
		{
			return state.x.tu().Aw();
		}
		public void ti(int value)
		{
			try
			{
				state.x.tu().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string NO()
		{
			return state.x.tu().Ay();
		}
		/// <summary>
		/// Reads the engine's y() number directly and without wrapping. NW is the name form of this
		/// value.
		/// </summary>
		public int Nl()
		{
			return state.x.y();
		}
		/// <summary>
		/// Same pattern as NX for the number from Nl(): 0 to 5 map to the six names listed, so a
		/// stored 5 gives "A256GCM". Any other number ends as FpO.
		/// </summary>
		public string NW()
		{
			try
			{
				int value = this.Nl();
				switch (value)
				{
				case 0:
					return "A128CBC_HS256";
				case 1:
					return "A192CBC_HS384";
				case 2:
					return "A256CBC_HS512";
				case 3:
					return "A128GCM";
				case 4:
					return "A192GCM";
				case 5:
					return "A256GCM";
				}
				throw new CodedException("The Enum value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// Writes engine field C, which the constructor set to 0. tQ is the name form of this
		/// setter.
		/// </summary>
		public void tr(int value)
		{
			try
			{
				state.x.C(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void tQ(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string text = value.ToString();
				if (text != null)
				{
					Dictionary<string, int> dictionary;
					// Cached in StringSwitchTables.kqt on first use and mirrors the switch in NW.
					// For example, "A192GCM" maps to 4 and ends in tr(4).
					if ((dictionary = StringSwitchTables.kqt) == null)
					{
						dictionary = new Dictionary<string, int>(6)
						{

							{
								"A128CBC_HS256",
								0
							},

							{
								"A192CBC_HS384",
								1
							},

							{
								"A256CBC_HS512",
								2
							},

							{
								"A128GCM",
								3
							},

							{
								"A192GCM",
								4
							},

							{
								"A256GCM",
								5
							}
						};
						StringSwitchTables.kqt = dictionary;
					}
					int index;
					if (dictionary.TryGetValue(text, out index))
					{
						switch (index)
						{
						case 0:
							this.tr(0);
							return;
						case 1:
							this.tr(1);
							return;
						case 2:
							this.tr(2);
							return;
						case 3:
							this.tr(3);
							return;
						case 4:
							this.tr(4);
							return;
						case 5:
							this.tr(5);
							return;
						}
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public int NB()
		{
			return state.x.f();
		}
		/// <summary>
		/// Names the number from NB() for values 0 to 16; for example, 10 gives "ECDH_ES_A256KW".
		/// Values outside that range throw and are rewrapped as FpO.
		/// </summary>
		public string Nk()
		{
			try
			{
				int value = this.NB();
				switch (value)
				{
				case 0:
					return "RSA1_5";
				case 1:
					return "RSA_OAEP";
				case 2:
					return "RSA_OAEP_256";
				case 3:
					return "A128KW";
				case 4:
					return "A192KW";
				case 5:
					return "A256KW";
				case 6:
					return "DIR";
				case 7:
					return "ECDH_ES";
				case 8:
					return "ECDH_ES_A128KW";
				case 9:
					return "ECDH_ES_A192KW";
				case 10:
					return "ECDH_ES_A256KW";
				case 11:
					return "A128GCMKW";
				case 12:
					return "A192GCMKW";
				case 13:
					return "A256GCMKW";
				case 14:
					return "PBES2_HS256_A128KW";
				case 15:
					return "PBES2_HS384_A192KW";
				case 16:
					return "PBES2_HS512_A256KW";
				}
				throw new CodedException("The Enum value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// Writes engine field g, which the constructor set to 0. tf is its name form.
		/// </summary>
		public void ty(int value)
		{
			try
			{
				state.x.g(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void tf(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string text = value.ToString();
				if (text != null)
				{
					Dictionary<string, int> dictionary;
					// Cached in StringSwitchTables.kqu with 17 entries that invert Nk. For
					// example, "A128GCMKW" gives 11, reached through Fjd.n, and ends in ty(11).
					if ((dictionary = StringSwitchTables.kqu) == null)
					{
						dictionary = new Dictionary<string, int>(17)
						{

							{
								"RSA1_5",
								0
							},

							{
								"RSA_OAEP",
								1
							},

							{
								"RSA_OAEP_256",
								2
							},

							{
								"A128KW",
								3
							},

							{
								"A192KW",
								4
							},

							{
								"A256KW",
								5
							},

							{
								"DIR",
								6
							},

							{
								"ECDH_ES",
								7
							},

							{
								"ECDH_ES_A128KW",
								8
							},

							{
								"ECDH_ES_A192KW",
								9
							},

							{
								"ECDH_ES_A256KW",
								Fjd.k
							},

							{
								"A128GCMKW",
								Fjd.n
							},

							{
								"A192GCMKW",
								Fjd.M
							},

							{
								"A256GCMKW",
								Fjd.e
							},

							{
								"PBES2_HS256_A128KW",
								Fjd.T
							},

							{
								"PBES2_HS384_A192KW",
								15
							},

							{
								"PBES2_HS512_A256KW",
								16
							}
						};
						StringSwitchTables.kqu = dictionary;
					}
					int index;
					if (dictionary.TryGetValue(text, out index))
					{
						switch (index)
						{
						case 0:
							this.ty(0);
							return;
						case 1:
							this.ty(1);
							return;
						case 2:
							this.ty(2);
							return;
						case 3:
							this.ty(3);
							return;
						case 4:
							this.ty(4);
							return;
						case 5:
							this.ty(5);
							return;
						case 6:
							this.ty(6);
							return;
						case 7:
							this.ty(7);
							return;
						case 8:
							this.ty(8);
							return;
						case 9:
							this.ty(9);
							return;
						case 10:
							this.ty(Fjd.k);
							return;
						case 11:
							this.ty(Fjd.n);
							return;
						case 12:
							this.ty(Fjd.M);
							return;
						case 13:
							this.ty(Fjd.e);
							return;
						case 14:
							this.ty(Fjd.T);
							return;
						case 15:
							this.ty(15);
							return;
						case 16:
							this.ty(16);
							return;
						}
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// The tP() collection is edited in place with no try, so whatever the collection throws,
		/// for example on a bad index, reaches the caller as thrown.
		/// </summary>
		public void tH(int index)
		{
			state.x.tP().RemoveAt(index);
		}
		public void Ni()
		{
			state.x.tP().Clear();
		}
		/// <summary>
		/// Three ways to append an RZS entry: empty, with a name and value, or with a name, value
		/// and kind. Ng reports how many entries are held.
		/// </summary>
		public void Nu()
		{
			state.x.tP().Add(new RZS());
		}
		public void g(string name, string value)
		{
			state.x.tP().Add(new RZS(name, value));
		}
		public void w(string name, string value, int kind)
		{
			state.x.tP().Add(new RZS(name, value, kind));
		}
		public int Ng()
		{
			return state.x.tP().Count;
		}
		/// <summary>
		/// Each indexed accessor casts the entry to RZS and reads or writes one of its members. The
		/// setters u, X and w rewrap only CodedException, so a failure from the collection for a
		/// bad index passes through unchanged.
		/// </summary>
		public int tE(int index)
		{
			return ((RZS)state.x.tP()[index]).B();
		}
		public void u(int index, int value)
		{
			try
			{
				((RZS)state.x.tP()[index]).f(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string ta(int index)
		{
			return ((RZS)state.x.tP()[index]).S();
		}
		public void X(int index, string value)
		{
			try
			{
				((RZS)state.x.tP()[index]).K(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string tw(int index)
		{
			return ((RZS)state.x.tP()[index]).P();
		}
		public void w(int index, string value)
		{
			try
			{
				((RZS)state.x.tP()[index]).m(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string Nr()
		{
			return state.x.u();
		}
		/// <summary>
		/// Sets engine field D, which the constructor set to an empty string.
		/// </summary>
		public void MP(string value)
		{
			try
			{
				state.x.D(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public byte[] Ne()
		{
			return state.x.P();
		}
		/// <summary>
		/// Unlike r(byte[]) and H(byte[]), the array is passed on as given rather than cloned here.
		/// </summary>
		public void Mu(byte[] value)
		{
			try
			{
				state.x.r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void Q(byte[] buffer, int offset, int length)
		{
			try
			{
				state.x.r(TextByteUtil.S(buffer, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// The string goes through Rij.T together with a value the engine returns from bl(). How
		/// the text becomes bytes therefore depends on that engine value, not on TextByteUtil.HP as
		/// in Q(string).
		/// </summary>
		public void ML(string value)
		{
			try
			{
				state.x.r(Rij.T(value, state.x.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public byte[] Nm()
		{
			return state.x.E();
		}
		/// <summary>
		/// Mi, N and Mr are the array, slice and string inputs for engine setter J, mirroring Mu, Q
		/// and ML for setter r.
		/// </summary>
		public void Mi(byte[] value)
		{
			try
			{
				state.x.J(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void N(byte[] buffer, int offset, int length)
		{
			try
			{
				state.x.J(TextByteUtil.S(buffer, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void Mr(string value)
		{
			try
			{
				state.x.J(Rij.T(value, state.x.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string Nj()
		{
			return state.x.r();
		}
		/// <summary>
		/// MQ, My and Mf write engine fields y, S and B, which the constructor started as empty
		/// strings.
		/// </summary>
		public void MQ(string value)
		{
			try
			{
				state.x.y(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string Nz()
		{
			return state.x.H();
		}
		public void My(string value)
		{
			try
			{
				state.x.S(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string hy()
		{
			return state.x.L();
		}
		public void Mf(string value)
		{
			try
			{
				state.x.B(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public byte[] hN()
		{
			return state.x.i();
		}
		public bool ha()
		{
			return state.x.a();
		}
		/// <summary>
		/// Writes the flag that the constructor set to false.
		/// </summary>
		public void MH(bool value)
		{
			try
			{
				state.x.f(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// Forwards name, value and kind to the engine's v method. ME looks a value up by name
		/// through m, and both rewrap CodedException.
		/// </summary>
		public void i(string name, string value, int kind)
		{
			try
			{
				state.x.v(name, value, kind);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public string ME(string name)
		{
			try
			{
				return state.x.m(name);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// The four actions hX, hf, hD and hv take no arguments, so whatever they use comes from
		/// state the engine already holds.
		/// </summary>
		public void hX()
		{
			try
			{
				state.x.tr();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void hf()
		{
			try
			{
				state.x.ti();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void hD()
		{
			try
			{
				state.x.tQ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void hv()
		{
			try
			{
				state.x.tL();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		public void Ma(Stream stream)
		{
			try
			{
				// The stream is cast straight to StreamWrapperBase. A Stream of any other type throws
				// InvalidCastException, which is outside the CodedException catch, so it reaches the caller
				// unwrapped.
				state.x.K((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// Same cast rule as Ma, but the stream goes to engine method Z instead of K.
		/// </summary>
		public void Mw(Stream stream)
		{
			try
			{
				state.x.Z((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}
		/// <summary>
		/// Each hook forwards to its listener method (oW, YW or op) only when a listener is set;
		/// with none, the event is dropped silently. The hooks are virtual, so a subclass can
		/// handle events itself.
		/// </summary>
		public virtual void pj(int code, string description)
		{
			if (state.y != null)
			{
				state.y.oW(code, description);
			}
		}
		public virtual void RV(string name, string value, int kind)
		{
			if (state.y != null)
			{
				state.y.YW(name, value, kind);
			}
		}
		public virtual void pb(string name, string value)
		{
			if (state.y != null)
			{
				state.y.op(name, value);
			}
		}
	}
	/// <summary>
	/// The three virtual methods have empty bodies, so a subclass overrides only the events it
	/// needs and the rest do nothing. The protected constructor means instances come only from
	/// subclasses.
	/// </summary>
	internal abstract class Fjv : FjS
	{
		public virtual void on(int code, string description)
		{
		}
		public virtual void Yp(string name, string value, int kind)
		{
		}
		public virtual void oo(string name, string value)
		{
		}
		protected Fjv()
		{
		}
	}
}
