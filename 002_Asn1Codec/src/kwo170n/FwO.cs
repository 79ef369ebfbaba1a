/*
 * Wraps an Fkn instance kept in shared state and exposes its settings and operations through
 * short-named getters and setters. Mode and padding are stored as integer codes in Fkn, but they
 * can also be read and written as names through fixed mappings. Byte-array settings accept a whole
 * array, a slice copied by TextByteUtil.S, or text converted by Rij.T using the value Q.bl()
 * returns. Every setter and operation turns a CodedException into FpO, while getters pass results
 * through with only a cast. Events raised back into this object are forwarded to the optional
 * ITwofishEvents listener.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace kwo170n
{
	internal class FwO : ITwofishComponent, IEngineListener, IDisposable
    {
		/// <summary>
		/// Mode codes used by u and g; no constant has the value 6, and m and X never produce 6
		/// either.
		/// </summary>
		public const int R = 0x0;
		public const int jse = 0x1;
		public const int n = 0x2;
		public const int p = 0x3;
		public const int Y = 0x4;
		public const int d = 0x5;
		public const int O = 0x7;
		/// <summary>
		/// Padding codes used by v and E; they form a separate set from the mode codes, so F and R
		/// both being 0 is not a clash.
		/// </summary>
		public const int F = 0x0;
		public const int t = 0x1;
		public const int jsf = 0x2;
		public const int A = 0x3;
		public const int j = 0x4;

		/// <summary>
		/// Q holds the Fkn instance and T the listener; after Dispose, Q is null, so any later call
		/// that reaches Q raises NullReferenceException.
		/// </summary>
		private FkF.y state;

		/// <summary>
		/// Creates an instance without a listener, so pU and pW do nothing until D supplies one.
		/// </summary>
		public FwO() : this((ITwofishEvents)null)
		{
		}

		public FwO(ITwofishEvents listener)
		{
			this.state = new FkF.y();
			this.state.Q = null;
			this.state.T = listener;
			// An CodedException thrown while applying the defaults is swallowed, so construction never fails
			// on it; Q may then be only partly configured.
			try
			{
				// This object is passed as both constructor arguments, since FwO implements both
				// ITwofishComponent and IEngineListener.
				this.state.Q = new Fkn(this, this);
				// The defaults are mode 0 (CBC), empty text and byte settings, both flags false
				// and padding 0 (PKCS7).
				this.state.Q.J(0);
				this.state.Q.r("");
				this.state.Q.P(new byte[0]);
				this.state.Q.K(new byte[0]);
				this.state.Q.H(new byte[0]);
				this.state.Q.Hb("");
				this.state.Q.L("");
				this.state.Q.HH(false);
				this.state.Q.a(0);
				this.state.Q.HK(false);
			}
			catch (CodedException)
			{
			}
		}

		public void Dispose()
		{
			// The null check makes a second Dispose call do nothing.
			if (this.state.Q != null)
			{
				this.state.Q.Dispose();
				this.state.Q = null;
			}
		}

		public void D(ITwofishEvents listener)
		{
			this.state.T = listener;
		}

		public int g()
		{
			return this.state.Q.f();
		}
		
		public string m()
		{
			string result;
			try
			{
				// The code is read through g, so a value set directly in Fkn is mapped too; for
				// example, 7 gives 8CFB, while 6 or any unlisted code throws and is rewrapped as
				// FpO below.
				int mode = this.g();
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
					throw new CodedException("The Enum value '" + mode + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result;
		}

		public void u(int num)
		{
			try
			{
				this.state.Q.J(num);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void X(string text)
		{
			try
			{
				if (text == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Upper-casing makes the match case-insensitive, so "cbc" and "CBC" both select 0.
				string upper = text.ToUpper(CultureInfo.CurrentCulture);
				if (upper != null)
				{
					// The table is built once, on first use, and kept in a static field shared by
					// all instances.
					if (StringSwitchTables.krj == null)
					{
						Dictionary<string, int> dictionary = new Dictionary<string, int>(7);
						dictionary.Add("CBC", 0);
						dictionary.Add("ECB", 1);
						dictionary.Add("OFB", 2);
						dictionary.Add("CFB", 3);
						dictionary.Add("CTS", 4);
						dictionary.Add("8OFB", 5);
						dictionary.Add("8CFB", 6);
						StringSwitchTables.krj = dictionary;
					}
					int index;
					if (StringSwitchTables.krj.TryGetValue(upper, out index))
					{
						// Table indexes run from 0 to 6, but the mode codes skip 6, so index 6
						// (8CFB) is stored as 7; every other index passes through unchanged.
						switch (index)
						{
						case 0:
							u(0);
							return;
						case 1:
							u(1);
							return;
						case 2:
							u(2);
							return;
						case 3:
							u(3);
							return;
						case 4:
							u(4);
							return;
						case 5:
							u(5);
							return;
						case 6:
							u(7);
							return;
						}
					}
				}
				// Reached for any name not in the table, including an empty string; the message
				// quotes the caller's original text, not the upper-cased form.
				throw new CodedException("The Enum string value '" + text + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string T()
		{
			// Getters have no try block, so a CodedException from Fkn propagates unwrapped; "as"
			// yields null for a non-string result.
			object obj = this.state.Q.pJ();
			return obj as string;
		}

		public void K(string text)
		{
			try
			{
				this.state.Q.r(text);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] H()
		{
			object obj = this.state.Q.pC();
			return obj as byte[];
		}

		public void w(byte[] value)
		{
			try
			{
				this.state.Q.P(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void J(byte[] buffer, int index, int count)
		{
			try
			{
				this.state.Q.P(TextByteUtil.S(buffer, index, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void y(string text)
		{
			try
			{
				// Rij.T reads Q.bl() at call time, so the bytes stored depend on Fkn's state at
				// that moment.
				this.state.Q.P(Rij.T(text, this.state.Q.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] P()
		{
			object obj = this.state.Q.r();
			// A direct cast is used here, so a non-byte[] result raises InvalidCastException
			// instead of returning null.
			return (byte[])obj;
		}

		public void H(byte[] value)
		{
			try
			{
				this.state.Q.K(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void v(byte[] buffer, int index, int count)
		{
			try
			{
				this.state.Q.K(TextByteUtil.S(buffer, index, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void J(string text)
		{
			try
			{
				this.state.Q.K(Rij.T(text, this.state.Q.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] K()
		{
			Array array = this.state.Q.C();
			return array as byte[];
		}

		public void P(byte[] value)
		{
			try
			{
				this.state.Q.H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Q(byte[] buffer, int index, int count)
		{
			try
			{
				this.state.Q.H(TextByteUtil.S(buffer, index, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Q(string text)
		{
			try
			{
				this.state.Q.H(Rij.T(text, this.state.Q.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string i()
		{
			object obj = this.state.Q.Yf();
			return (string)obj;
		}

		public void B(string text)
		{
			try
			{
				this.state.Q.Hb(text);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string C()
		{
			object obj = this.state.Q.pf();
			return obj as string;
		}

		public void m(string text)
		{
			try
			{
				this.state.Q.L(text);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] w()
		{
			object obj = this.state.Q.pH();
			return obj as byte[];
		}

		public bool B()
		{
			bool flag = this.state.Q.Yr();
			return flag;
		}

		public void S(bool value)
		{
			try
			{
				this.state.Q.HH(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int E()
		{
			int result = this.state.Q.Q();
			return result;
		}

		public string r()
		{
			string result;
			try
			{
				// Codes 0 to 4 map to names; any other code throws and is rewrapped as FpO.
				int padding = this.E();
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
					throw new CodedException("The Enum value '" + padding + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result;
		}

		public void v(int num)
		{
			try
			{
				this.state.Q.a(num);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void DF(string text)
		{
			try
			{
				if (text == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The invariant culture is used here and names are compared one by one, so "pkcs7"
				// selects 0.
				string upper = text.ToUpper(CultureInfo.InvariantCulture);
				if (upper != null)
				{
					if (upper == "PKCS7")
					{
						v(0);
						return;
					}
					if (upper == "ZEROS")
					{
						v(1);
						return;
					}
					if (upper == "NONE")
					{
						v(2);
						return;
					}
					if (upper == "ANSIX923")
					{
						v(3);
						return;
					}
					if (upper == "ISO10126")
					{
						v(4);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + text + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public bool D()
		{
			bool flag = this.state.Q.pZ();
			return flag;
		}

		public void DD(bool value)
		{
			try
			{
				this.state.Q.HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string DA(string text)
		{
			object result;
			try
			{
				result = this.state.Q.m(text);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result as string;
		}

		public void Q()
		{
			try
			{
				this.state.Q.dZ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] T(byte[] data, bool lastBlock)
		{
			object result;
			try
			{
				// lastBlock is passed to Fkn.u unchanged, and the returned object is cast to
				// byte[].
				result = this.state.Q.u(data, lastBlock);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (byte[])result;
		}

		public void f()
		{
			try
			{
				this.state.Q.dQ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] B(byte[] data, bool lastBlock)
		{
			object result;
			try
			{
				result = this.state.Q.y(data, lastBlock);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (byte[])result;
		}

		public void Z()
		{
			try
			{
				this.state.Q.Fb();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Du(Stream stream)
		{
			try
			{
				// The stream is cast to StreamWrapperBase before the call; a cast failure is not an CodedException, so it
				// is not wrapped in FpO.
				this.state.Q.Hi((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void DX(Stream stream)
		{
			try
			{
				// This uses the same cast as Du, so a stream that is not a StreamWrapperBase
				// raises InvalidCastException.
				this.state.Q.HD((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Drops the event when no listener is set, and otherwise forwards it to qU.
		/// </summary>
		public virtual void pU(int bytesPos, string message)
		{
			if (this.state.T != null)
			{
				this.state.T.qU(bytesPos, message);
			}
		}

		public virtual void pW(long value, int dim2)
		{
			if (this.state.T != null)
			{
				this.state.T.qW(value, dim2);
			}
		}
	}
}
