/*
 * Wraps an FnL engine, created in the constructor, behind a flat set of getters, setters and
 * actions. Most calls forward to the engine directly, to one of two sub-objects it returns from
 * a() and P(), or to the list returned by y(). Most setters and actions turn a CodedException into
 * FpO, while plain getters let engine exceptions through unchanged. Integer codes for the
 * canonicalization method and the store types are also exposed as names through switch mappings
 * and lazily built lookup tables. The virtual methods at the end relay calls to an optional Fwi
 * sink held in the same state as the engine.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace kwo170n
{
	/// <summary>
	/// The instance is passed to FnL as both constructor arguments, so the engine holds a reference
	/// back to this wrapper, including to the virtual relay methods at the end.
	/// </summary>
	internal class FwZ : FEH, IDisposable
	{
		/// <summary>
		/// These six constants carry the same values, 0 to 5, that P() maps to the canonicalization
		/// names, so t matches "C14N" and jsj matches "EXC_C14NCOMMENTS".
		/// </summary>
		public const int t = 0;

		public const int jsg = 1;

		public const int jsh = 2;

		public const int U = 3;

		public const int jsi = 4;

		public const int jsj = 5;

		/// <summary>
		/// Holds the engine in d and the event sink in y; every forwarding method reads d on each
		/// call, so after Dispose or a failed construction they dereference null.
		/// </summary>
		private global::nEv.a state;

		/// <summary>
		/// Chains to the main constructor with no event sink; one can be attached later through
		/// v(Fwi).
		/// </summary>
		public FwZ() : this((Fwi)null)
		{
		}

		public FwZ(Fwi events)
		{
			// d is cleared before the try, so if the FnL constructor throws, d stays null rather
			// than holding a half-built engine.
			this.state.d = null;
			this.state.y = null;
			this.state.y = events;
			// A CodedException from building the engine or from tP(false) is swallowed, so
			// construction itself never fails on it; the failure only shows on later calls.
			try
			{
				this.state.d = new FnL(this, this);
				// Starts the engine with tP set to false; vN(bool) changes the same setting later.
				this.state.d.tP(false);
			}
			catch (CodedException)
			{
			}
		}

		public void Dispose()
		{
			// The null check and reset make a second Dispose call a no-op instead of disposing the
			// engine twice.
			if (this.state.d != null)
			{
				this.state.d.Dispose();
				this.state.d = null;
			}
		}

		public void v(Fwi events)
		{
			// Null is accepted here, because each relay method checks the sink for null before
			// calling it.
			this.state.y = events;
		}

		/// <summary>
		/// Identifies the XML canonicalization algorithm.
		/// </summary>
		public int y()
		{
			// Unlike the setters, this read is not wrapped, so a CodedException from the engine
			// reaches the caller as is.
			int result = this.state.d.m();
			return result;
		}

		/// <summary>
		/// Identifies the XML canonicalization algorithm.
		/// </summary>
		public string P()
		{
			int method;
			string name;
			try
			{
				method = this.y();
				// Translates the engine's code to its name; for example, a code of 2 returns
				// "C14N11", and 5 returns "EXC_C14NCOMMENTS".
				switch (method)
				{
					case 0:
						name = "C14N";
						break;
					case 1:
						name = "C14NCOMMENTS";
						break;
					case 2:
						name = "C14N11";
						break;
					case 3:
						name = "C14N11COMMENTS";
						break;
					case 4:
						name = "EXC_C14N";
						break;
					case 5:
						name = "EXC_C14NCOMMENTS";
						break;
					default:
						// Thrown inside the try, so an unknown code such as 6 reaches the caller
						// as an FpO wrapping this message.
						throw new CodedException("The Enum value '" + method + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return name;
		}

		/// <summary>
		/// Identifies the XML canonicalization algorithm.
		/// </summary>
		public void P(int method)
		{
			try
			{
				// No range check is made here; the code goes to the engine as given, and only a
				// CodedException from the engine is wrapped in FpO.
				this.state.d.B(method);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Identifies the XML canonicalization algorithm.
		/// </summary>
		public void w(string name)
		{
			try
			{
				// A null name is rejected before the lookup and, like every failure in this
				// method, leaves as FpO.
				if (name == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The name is first passed through ResultColumn.F; only a string result is looked up, so
				// any other result falls through to the invalid-value error below.
				object key = ResultColumn.F<string>(name, 546, 'ȟ');
				if (key is string)
				{
					// The name table is built on the first call and kept in a static field, so
					// later calls on any instance reuse it.
					if (StringSwitchTables.rC == null)
					{
						Dictionary<string, int> names = new Dictionary<string, int>(6);
						names.Add("C14N", 0);
						names.Add("C14NCOMMENTS", 1);
						names.Add("C14N11", 2);
						names.Add("C14N11COMMENTS", 3);
						names.Add("EXC_C14N", 4);
						names.Add("EXC_C14NCOMMENTS", 5);
						StringSwitchTables.rC = names;
					}
					int index;
					// The dictionary uses its default comparer, so matching is case-sensitive:
					// "EXC_C14N" maps to 4 and calls P(4), while "exc_c14n" falls through to the
					// error.
					if (StringSwitchTables.rC.TryGetValue((string)key, out index) && index >= 0 && index <= 5)
					{
						this.P(index);
						return;
					}
				}
				// Reached when the key is not a string or the name is not in the table; the
				// message quotes the name the caller passed.
				throw new CodedException("The Enum string value '" + name + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void a()
		{
			try
			{
				// Passes null to D, which differs from L(), where D receives a newly built RSS
				// with no arguments.
				this.state.d.D((RSS)null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void L()
		{
			try
			{
				// The overloads that follow differ only in which RSS constructor they call; each
				// wraps its arguments in a new RSS and hands it to D.
				this.state.d.D(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Q(bool flag)
		{
			try
			{
				this.state.d.D(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void N(string value)
		{
			try
			{
				this.state.d.D(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void v(string value, bool flag)
		{
			try
			{
				this.state.d.D(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void i(byte[] data)
		{
			try
			{
				// The array is cloned before it goes into RSS, so changes the caller makes to it
				// afterwards do not touch the passed copy; null stays null.
				this.state.d.D(new RSS(data != null ? (byte[])data.Clone() : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void O(byte[] data, bool flag)
		{
			try
			{
				this.state.d.D(new RSS(data != null ? (byte[])data.Clone() : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void T(int type, string first, string second, string third)
		{
			try
			{
				// The type code and the strings are passed to RSS unchecked; any validation
				// happens in RSS or in D.
				this.state.d.D(new RSS(type, first, second, third));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void P(int type, string first, string second, string third, bool flag)
		{
			try
			{
				this.state.d.D(new RSS(type, first, second, third, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void N(int type, string first, string second, byte[] third)
		{
			try
			{
				this.state.d.D(new RSS(type, first, second, third != null ? (byte[])third.Clone() : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void u(int type, string first, string second, byte[] third, bool flag)
		{
			try
			{
				this.state.d.D(new RSS(type, first, second, third != null ? (byte[])third.Clone() : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void H(int type, byte[] first, string second, string third)
		{
			try
			{
				this.state.d.D(new RSS(type, first != null ? (byte[])first.Clone() : null, second, third));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void L(int type, byte[] first, string second, string third, bool flag)
		{
			try
			{
				this.state.d.D(new RSS(type, first != null ? (byte[])first.Clone() : null, second, third, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void B(int type, byte[] first, string second, byte[] third)
		{
			try
			{
				this.state.d.D(new RSS(type, first != null ? (byte[])first.Clone() : null, second, third != null ? (byte[])third.Clone() : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void i(int type, byte[] first, string second, byte[] third, bool flag)
		{
			try
			{
				this.state.d.D(new RSS(type, first != null ? (byte[])first.Clone() : null, second, third != null ? (byte[])third.Clone() : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string C()
		{
			// The accessors from here on read and write the object returned by the engine's a();
			// the reads are not wrapped in FpO.
			string result = this.state.d.a().DH();
			return result;
		}

		public byte[] m()
		{
			byte[] result = this.state.d.a().S();
			return result;
		}

		public void f(byte[] data)
		{
			try
			{
				// One of three ways to set the same field: a cloned array here, a slice in
				// T(byte[], int, int), and text in K(string).
				this.state.d.a().a(data != null ? (byte[])data.Clone() : null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void T(byte[] data, int offset, int length)
		{
			try
			{
				// Only the range from offset covering length bytes is copied by TextByteUtil.S, so a buffer
				// holding more data than the key can be passed without slicing.
				this.state.d.a().a(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void K(string text)
		{
			try
			{
				// Text is converted to bytes by TextByteUtil.HP before storing, so this and the byte
				// overloads write the same field.
				this.state.d.a().a(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string B()
		{
			string result = this.state.d.a().DR();
			return result;
		}

		public string yx()
		{
			string result = this.state.d.a().Dw();
			return result;
		}

		public void S(string value)
		{
			try
			{
				// Forwards the string to r on the a() object; a CodedException it raises surfaces
				// as FpO.
				this.state.d.a().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string yy()
		{
			string result = this.state.d.a().Ac();
			return result;
		}

		public string yk()
		{
			string result = this.state.d.a().DP();
			return result;
		}

		public string yF()
		{
			string result = this.state.d.a().DI();
			return result;
		}

		public bool ys()
		{
			bool result = this.state.d.a().Do();
			return result;
		}

		public string yP()
		{
			string result = this.state.d.a().Dn();
			return result;
		}

		public string yn()
		{
			string result = this.state.d.a().Dl();
			return result;
		}

		public string yU()
		{
			string result = this.state.d.a().Dz();
			return result;
		}

		public void O(string value)
		{
			try
			{
				this.state.d.a().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int yq()
		{
			int result = this.state.d.a().AF();
			return result;
		}

		public string yt()
		{
			string result = this.state.d.a().AD();
			return result;
		}

		public string yW()
		{
			string result = this.state.d.a().AA();
			return result;
		}

		public byte[] ya()
		{
			byte[] result = this.state.d.a().J();
			return result;
		}

		public void r(byte[] data)
		{
			try
			{
				// A second byte field on the a() object, set in the same three forms as the first:
				// a cloned array, a slice through TextByteUtil.S, or text through TextByteUtil.HP.
				this.state.d.a().O(data != null ? (byte[])data.Clone() : null);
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
				this.state.d.a().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void m(string text)
		{
			try
			{
				this.state.d.a().O(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string yj()
		{
			string result = this.state.d.a().P();
			return result;
		}

		public void E(string value)
		{
			try
			{
				this.state.d.a().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int yo()
		{
			int result = this.state.d.a().Q();
			return result;
		}

		public string yR()
		{
			int type;
			string name;
			try
			{
				// Maps the store type code to its name; for example, 3 gives "PFXBLOB" and 13
				// gives "SSHPUBLIC_KEY_FILE", so the codes do not follow a strict file/blob
				// pairing past 9.
				type = this.yo();
				switch (type)
				{
					case 0:
						name = "USER";
						break;
					case 1:
						name = "MACHINE";
						break;
					case 2:
						name = "PFXFILE";
						break;
					case 3:
						name = "PFXBLOB";
						break;
					case 4:
						name = "JKSFILE";
						break;
					case 5:
						name = "JKSBLOB";
						break;
					case 6:
						name = "PEMKEY_FILE";
						break;
					case 7:
						name = "PEMKEY_BLOB";
						break;
					case 8:
						name = "PUBLIC_KEY_FILE";
						break;
					case 9:
						name = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						name = "P7BFILE";
						break;
					case 12:
						name = "P7BBLOB";
						break;
					case 13:
						name = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						name = "PPKFILE";
						break;
					case 15:
						name = "PPKBLOB";
						break;
					case 16:
						name = "XMLFILE";
						break;
					case 17:
						name = "XMLBLOB";
						break;
					default:
						// Any code outside 0 to 17 ends here and is rethrown as FpO by the catch
						// below.
						throw new CodedException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return name;
		}

		public void J(int type)
		{
			try
			{
				// The type code goes to H on the a() object without a range check; B(string) is
				// the only path here that limits it to 0 to 17.
				this.state.d.a().H(type);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void B(string name)
		{
			try
			{
				if (name == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Works the same as w(string) but with the 18-entry store type table, cached
				// separately in StringSwitchTables.rg.
				object key = ResultColumn.F<string>(name, 666, 'ʧ');
				if (key is string)
				{
					if (StringSwitchTables.rg == null)
					{
						Dictionary<string, int> names = new Dictionary<string, int>(18);
						names.Add("USER", 0);
						names.Add("MACHINE", 1);
						names.Add("PFXFILE", 2);
						names.Add("PFXBLOB", 3);
						names.Add("JKSFILE", 4);
						names.Add("JKSBLOB", 5);
						names.Add("PEMKEY_FILE", 6);
						names.Add("PEMKEY_BLOB", 7);
						names.Add("PUBLIC_KEY_FILE", 8);
						names.Add("PUBLIC_KEY_BLOB", 9);
						names.Add("SSHPUBLIC_KEY_BLOB", 10);
						names.Add("P7BFILE", 11);
						names.Add("P7BBLOB", 12);
						names.Add("SSHPUBLIC_KEY_FILE", 13);
						names.Add("PPKFILE", 14);
						names.Add("PPKBLOB", 15);
						names.Add("XMLFILE", 16);
						names.Add("XMLBLOB", 17);
						StringSwitchTables.rg = names;
					}
					int index;
					if (StringSwitchTables.rg.TryGetValue((string)key, out index) && index >= 0 && index <= 17)
					{
						// For example, "PPKFILE" is found as 14 and set through J(14); names
						// outside the table throw below.
						this.J(index);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + name + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string yL()
		{
			string result = this.state.d.a().DG();
			return result;
		}

		public void Z(string value)
		{
			try
			{
				this.state.d.a().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string yI()
		{
			string result = this.state.d.a().Du();
			return result;
		}

		public string yG()
		{
			string result = this.state.d.a().Au();
			return result;
		}

		public string yh()
		{
			string result = this.state.d.a().AX();
			return result;
		}

		public string yC()
		{
			string result = this.state.d.a().Ae();
			return result;
		}

		public string yd()
		{
			string result = this.state.d.a().AK();
			return result;
		}

		public void vt(string value)
		{
			try
			{
				this.state.d.a().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int ye()
		{
			int result = this.state.d.a().Aw();
			return result;
		}

		public void vv(int value)
		{
			try
			{
				this.state.d.a().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string yV()
		{
			string result = this.state.d.a().Ay();
			return result;
		}

		public byte[] ym()
		{
			// These members work on the engine itself rather than a(); vP passes the caller's
			// array to J without a Clone, unlike the byte setters on a() and P().
			byte[] result = this.state.d.C();
			return result;
		}

		public void vP(byte[] data)
		{
			try
			{
				this.state.d.J(data);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void L(byte[] data, int offset, int length)
		{
			try
			{
				this.state.d.J(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void vU(string text)
		{
			try
			{
				// Text is converted with Rij.T using the engine's bl() value, not with
				// TextByteUtil.HP as the key text setters do.
				this.state.d.J(Rij.T(text, this.state.d.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string yB()
		{
			// Some settings live on the engine's base types, so the engine is cast to Fkv, ComponentCore or
			// FkY for them; those casts throw InvalidCastException, which is not wrapped in FpO.
			string result = ((Fkv)this.state.d).L();
			return result;
		}

		public void vw(string value)
		{
			try
			{
				this.state.d.i(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string yz()
		{
			string result = this.state.d.K();
			return result;
		}

		public void vQ(string value)
		{
			try
			{
				this.state.d.Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string ky()
		{
			string result = this.state.d.f();
			return result;
		}

		public void vd(string value)
		{
			try
			{
				this.state.d.r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string kP()
		{
			// Same cast to Fkv as yB(); the read is not inside a try, so a CodedException is not
			// wrapped either.
			string result = ((Fkv)this.state.d).B();
			return result;
		}

		/// <summary>
		/// The cast to Fkv is inside the try, but only CodedException is caught, so a failed cast
		/// still surfaces as InvalidCastException.
		/// </summary>
		public void vh(string value)
		{
			try
			{
				((Fkv)this.state.d).y(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public bool ka()
		{
			bool result = this.state.d.D();
			return result;
		}

		public void vN(bool flag)
		{
			try
			{
				// Changes the same engine setting that the constructor starts at false.
				this.state.d.tP(flag);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void vi(int index)
		{
			// The index is not checked here, so an out-of-range value fails in the list returned
			// by y(); these list calls are not wrapped in FpO.
			this.state.d.y().RemoveAt(index);
		}

		public void kL()
		{
			this.state.d.y().Clear();
		}

		public void kC()
		{
			// Adds an FnH built with no arguments; r(string, string, string, string, string) adds
			// one filled from five strings.
			this.state.d.y().Add(new FnH());
		}

		public void r(string first, string second, string third, string fourth, string fifth)
		{
			this.state.d.y().Add(new FnH(first, second, third, fourth, fifth));
		}

		public int km()
		{
			int result = this.state.d.y().Count;
			return result;
		}

		public string vl(int index)
		{
			// Each indexed accessor casts the list item to FnH, so an item of any other type
			// throws InvalidCastException.
			string result = ((FnH)this.state.d.y()[index]).O();
			return result;
		}

		public void g(int index, string value)
		{
			try
			{
				((FnH)this.state.d.y()[index]).w(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string vf(int index)
		{
			string result = ((FnH)this.state.d.y()[index]).f();
			return result;
		}

		public string vK(int index)
		{
			string result = ((FnH)this.state.d.y()[index]).S();
			return result;
		}

		public void u(int index, string value)
		{
			try
			{
				((FnH)this.state.d.y()[index]).f(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string vY(int index)
		{
			string result = ((FnH)this.state.d.y()[index]).w();
			return result;
		}

		public void X(int index, string value)
		{
			try
			{
				((FnH)this.state.d.y()[index]).B(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string vS(int index)
		{
			string result = ((FnH)this.state.d.y()[index]).B();
			return result;
		}

		public void w(int index, string value)
		{
			try
			{
				((FnH)this.state.d.y()[index]).a(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string kB()
		{
			string result = this.state.d.yk();
			return result;
		}

		public void vG(string value)
		{
			try
			{
				this.state.d.S(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Fy()
		{
			try
			{
				// This block mirrors a() through i(int, byte[], string, byte[], bool), but each
				// RSS goes to the engine's r instead of D, with the same cloning of byte arrays.
				this.state.d.r((RSS)null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void FP()
		{
			try
			{
				this.state.d.r(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void vO(bool flag)
		{
			try
			{
				this.state.d.r(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void vA(string value)
		{
			try
			{
				this.state.d.r(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Q(string value, bool flag)
		{
			try
			{
				this.state.d.r(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void vr(byte[] data)
		{
			try
			{
				this.state.d.r(new RSS(data != null ? (byte[])data.Clone() : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void E(byte[] data, bool flag)
		{
			try
			{
				this.state.d.r(new RSS(data != null ? (byte[])data.Clone() : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void O(int type, string first, string second, string third)
		{
			try
			{
				this.state.d.r(new RSS(type, first, second, third));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Q(int type, string first, string second, string third, bool flag)
		{
			try
			{
				this.state.d.r(new RSS(type, first, second, third, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void E(int type, string first, string second, byte[] third)
		{
			try
			{
				this.state.d.r(new RSS(type, first, second, third != null ? (byte[])third.Clone() : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void y(int type, string first, string second, byte[] third, bool flag)
		{
			try
			{
				this.state.d.r(new RSS(type, first, second, third != null ? (byte[])third.Clone() : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void S(int type, byte[] first, string second, string third)
		{
			try
			{
				this.state.d.r(new RSS(type, first != null ? (byte[])first.Clone() : null, second, third));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void f(int type, byte[] first, string second, string third, bool flag)
		{
			try
			{
				this.state.d.r(new RSS(type, first != null ? (byte[])first.Clone() : null, second, third, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void K(int type, byte[] first, string second, byte[] third)
		{
			try
			{
				this.state.d.r(new RSS(type, first != null ? (byte[])first.Clone() : null, second, third != null ? (byte[])third.Clone() : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void H(int type, byte[] first, string second, byte[] third, bool flag)
		{
			try
			{
				this.state.d.r(new RSS(type, first != null ? (byte[])first.Clone() : null, second, third != null ? (byte[])third.Clone() : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Fa()
		{
			// The accessors from here to Po() mirror those on the a() object, applied to the
			// object returned by P(), including the same clone, slice and text forms for byte
			// fields.
			string result = this.state.d.P().DH();
			return result;
		}

		public byte[] FL()
		{
			byte[] result = this.state.d.P().S();
			return result;
		}

		public void vx(byte[] data)
		{
			try
			{
				this.state.d.P().a(data != null ? (byte[])data.Clone() : null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void u(byte[] data, int offset, int length)
		{
			try
			{
				this.state.d.P().a(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void vm(string text)
		{
			try
			{
				this.state.d.P().a(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string FC()
		{
			string result = this.state.d.P().DR();
			return result;
		}

		public string Fm()
		{
			string result = this.state.d.P().Dw();
			return result;
		}

		public void vc(string value)
		{
			try
			{
				this.state.d.P().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string FB()
		{
			string result = this.state.d.P().Ac();
			return result;
		}

		public string sy()
		{
			string result = this.state.d.P().DP();
			return result;
		}

		public string sP()
		{
			string result = this.state.d.P().DI();
			return result;
		}

		public bool sa()
		{
			bool result = this.state.d.P().Do();
			return result;
		}

		public string sL()
		{
			string result = this.state.d.P().Dn();
			return result;
		}

		public string sC()
		{
			string result = this.state.d.P().Dl();
			return result;
		}

		public string sm()
		{
			string result = this.state.d.P().Dz();
			return result;
		}

		public void vE(string value)
		{
			try
			{
				this.state.d.P().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int sB()
		{
			int result = this.state.d.P().AF();
			return result;
		}

		public string Px()
		{
			string result = this.state.d.P().AD();
			return result;
		}

		public string Py()
		{
			string result = this.state.d.P().AA();
			return result;
		}

		public byte[] Pk()
		{
			byte[] result = this.state.d.P().J();
			return result;
		}

		public void vJ(byte[] data)
		{
			try
			{
				this.state.d.P().O(data != null ? (byte[])data.Clone() : null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void v(byte[] data, int offset, int length)
		{
			try
			{
				this.state.d.P().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void vB(string text)
		{
			try
			{
				this.state.d.P().O(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string PF()
		{
			string result = this.state.d.P().P();
			return result;
		}

		public void vZ(string value)
		{
			try
			{
				this.state.d.P().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int Ps()
		{
			int result = this.state.d.P().Q();
			return result;
		}

		public string PP()
		{
			int type;
			string name;
			try
			{
				// Uses the same 18 names as yR(); for example, a code of 16 from the P() object
				// returns "XMLFILE".
				type = this.Ps();
				switch (type)
				{
					case 0:
						name = "USER";
						break;
					case 1:
						name = "MACHINE";
						break;
					case 2:
						name = "PFXFILE";
						break;
					case 3:
						name = "PFXBLOB";
						break;
					case 4:
						name = "JKSFILE";
						break;
					case 5:
						name = "JKSBLOB";
						break;
					case 6:
						name = "PEMKEY_FILE";
						break;
					case 7:
						name = "PEMKEY_BLOB";
						break;
					case 8:
						name = "PUBLIC_KEY_FILE";
						break;
					case 9:
						name = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						name = "P7BFILE";
						break;
					case 12:
						name = "P7BBLOB";
						break;
					case 13:
						name = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						name = "PPKFILE";
						break;
					case 15:
						name = "PPKBLOB";
						break;
					case 16:
						name = "XMLFILE";
						break;
					case 17:
						name = "XMLBLOB";
						break;
					default:
						throw new CodedException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return name;
		}

		public void Pt(int type)
		{
			try
			{
				this.state.d.P().H(type);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Pv(string name)
		{
			try
			{
				if (name == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The third store type name table is cached in StringSwitchTables.rS, separate from StringSwitchTables.rg,
				// although both hold the same 18 entries.
				object key = ResultColumn.F<string>(name, 71, 'z');
				if (key is string)
				{
					if (StringSwitchTables.rS == null)
					{
						Dictionary<string, int> names = new Dictionary<string, int>(18);
						names.Add("USER", 0);
						names.Add("MACHINE", 1);
						names.Add("PFXFILE", 2);
						names.Add("PFXBLOB", 3);
						names.Add("JKSFILE", 4);
						names.Add("JKSBLOB", 5);
						names.Add("PEMKEY_FILE", 6);
						names.Add("PEMKEY_BLOB", 7);
						names.Add("PUBLIC_KEY_FILE", 8);
						names.Add("PUBLIC_KEY_BLOB", 9);
						names.Add("SSHPUBLIC_KEY_BLOB", 10);
						names.Add("P7BFILE", 11);
						names.Add("P7BBLOB", 12);
						names.Add("SSHPUBLIC_KEY_FILE", 13);
						names.Add("PPKFILE", 14);
						names.Add("PPKBLOB", 15);
						names.Add("XMLFILE", 16);
						names.Add("XMLBLOB", 17);
						StringSwitchTables.rS = names;
					}
					int index;
					if (StringSwitchTables.rS.TryGetValue((string)key, out index) && index >= 0 && index <= 17)
					{
						// Sets the store type on the P() object, not the a() object that B(string)
						// updates.
						this.Pt(index);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + name + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Pn()
		{
			string result = this.state.d.P().DG();
			return result;
		}

		public void PP(string value)
		{
			try
			{
				this.state.d.P().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string PU()
		{
			string result = this.state.d.P().Du();
			return result;
		}

		public string Pq()
		{
			string result = this.state.d.P().Au();
			return result;
		}

		public string Pt()
		{
			string result = this.state.d.P().AX();
			return result;
		}

		public string PW()
		{
			string result = this.state.d.P().Ae();
			return result;
		}

		public string Pa()
		{
			string result = this.state.d.P().AK();
			return result;
		}

		public void PU(string value)
		{
			try
			{
				this.state.d.P().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int Pj()
		{
			int result = this.state.d.P().Aw();
			return result;
		}

		public void Pw(int value)
		{
			try
			{
				this.state.d.P().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Po()
		{
			string result = this.state.d.P().Ay();
			return result;
		}

		public string PR()
		{
			string result = this.state.d.B();
			return result;
		}

		public void PQ(string value)
		{
			try
			{
				this.state.d.y(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Pd(string name)
		{
			string result;
			try
			{
				// Casts the engine to ComponentCore for this lookup by name; a failed cast throws
				// InvalidCastException, which the catch does not wrap.
				result = ((ComponentCore)this.state.d).m(name);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result;
		}

		public void PL()
		{
			// Casts the engine to FkY and calls C; only a CodedException from that call becomes
			// FpO.
			try
			{
				((FkY)this.state.d).C();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void PI()
		{
			try
			{
				this.state.d.Fx();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Ph(Stream stream)
		{
			try
			{
				// The stream is cast straight to StreamWrapperBase, so a plain Stream that is not an StreamWrapperBase fails
				// with InvalidCastException before the engine is reached.
				this.state.d.P((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void PN(Stream stream)
		{
			try
			{
				// Needs the same StreamWrapperBase cast as Ph(Stream), so a plain Stream throws
				// InvalidCastException before u runs.
				this.state.d.u((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void PG()
		{
			try
			{
				// PG() and Ph() run engine actions that take no arguments; a CodedException from
				// either is rethrown as FpO.
				this.state.d.yF();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Ph()
		{
			try
			{
				this.state.d.ys();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Relays to the sink's qn if a sink is set; with no sink the call does nothing, and
		/// subclasses can override it.
		/// </summary>
		public virtual void nl(int number, string text)
		{
			if (this.state.y != null)
			{
				this.state.y.qn(number, text);
			}
		}

		public virtual void xj(long value, int first, int second, bool[] flags)
		{
			if (this.state.y != null)
			{
				this.state.y.ee(value, first, second, flags);
			}
		}

		public virtual void nx(string text, bool flag)
		{
			if (this.state.y != null)
			{
				this.state.y.qo(text, flag);
			}
		}

		/// <summary>
		/// Relays the text to lAA on the sink; like the other relays it reads state.y on each call,
		/// so a sink swapped with v(Fwi) takes effect at once.
		/// </summary>
		public virtual void VG(string text)
		{
			if (this.state.y != null)
			{
				this.state.y.lAA(text);
			}
		}
	}
}
