/*
 * Keeps the RuM engine in state.j and the listener in state.t, both inside one nwX.T object. Five
 * engine byte settings (Ht, VA, P, K, H) each have a byte[] setter, a range setter that slices
 * through TextByteUtil.S, and a string setter that converts through Rij.T using state.j.bl();
 * getters read the engine directly without wrapping its exceptions. The constructor seeds the
 * engine with empty arrays, empty strings and false flags. Dispose releases the engine and nulls
 * it, after which the engine-backed members throw NullReferenceException.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
namespace kwo170n
{
	/// <summary>
	/// Wraps an RuM engine. Engine CodedException errors are rethrown as FpO, and engine error and progress
	/// callbacks are forwarded to an optional IChaCha20Events listener.
	/// </summary>
	[ComVisible(false)]
	internal class FTv : IChaCha20Component, IEngineListener, IDisposable
	{
		/// <summary>
		/// Shared by all members: j is the engine, null after Dispose or if RuM's constructor
		/// threw; t is the listener, and null means callbacks are dropped.
		/// </summary>
		private nwX.T state = new nwX.T();

		public FTv()
			: this(null)
		{
		}

		public FTv(IChaCha20Events listener)
		{
			state.j = null;
			state.t = null;
			state.t = listener;
			try
			{
				// A CodedException from any later setter leaves j holding a partly configured
				// engine, since the catch below is empty.
				state.j = new RuM(this, this);
				state.j.Ht(new byte[0]);
				state.j.VA(new byte[0]);
				state.j.r("");
				state.j.P(new byte[0]);
				state.j.K(new byte[0]);
				state.j.H(new byte[0]);
				state.j.Hb("");
				state.j.L("");
				state.j.HH(false);
				state.j.Hn(false);
				state.j.HK(false);
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// A second call finds j null and does nothing.
		/// </summary>
		public void Dispose()
		{
			if (state.j != null)
			{
				state.j.Dispose();
				state.j = null;
			}
		}

		/// <summary>
		/// Replaces the listener; null stops forwarding from pU and pW.
		/// </summary>
		public void y(IChaCha20Events listener)
		{
			state.t = listener;
		}

		/// <summary>
		/// Unwrapped read of the engine's dH value; a non-byte[] result throws
		/// InvalidCastException.
		/// </summary>
		public byte[] y()
		{
			object result = state.j.dH();
			return (byte[])result;
		}

		public void P(byte[] value)
		{
			try
			{
				state.j.Ht(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// TextByteUtil.S extracts the range data[offset..offset+length), and that slice is passed to the
		/// engine.
		/// </summary>
		public void y(byte[] data, int offset, int length)
		{
			try
			{
				state.j.Ht(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The string goes through Rij.T with state.j.bl() as the second argument before reaching
		/// the same setter Ht as P and y.
		/// </summary>
		public void a(string value)
		{
			try
			{
				state.j.Ht(Rij.T(value, state.j.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// as byte[] turns a non-byte[] engine value into null, unlike the cast in y().
		/// </summary>
		public byte[] P()
		{
			Array result = state.j.Fj();
			return result as byte[];
		}

		public void L(byte[] value)
		{
			try
			{
				state.j.VA(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void P(byte[] data, int offset, int length)
		{
			try
			{
				state.j.VA(TextByteUtil.S(data, offset, length));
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
				state.j.VA(Rij.T(value, state.j.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string a()
		{
			object result = state.j.pJ();
			return (string)result;
		}

		public void m(string value)
		{
			try
			{
				state.j.r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] L()
		{
			Array result = state.j.pC();
			return result as byte[];
		}

		public void B(byte[] value)
		{
			try
			{
				state.j.P(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void a(byte[] data, int offset, int length)
		{
			try
			{
				state.j.P(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void yx(string value)
		{
			try
			{
				state.j.P(Rij.T(value, state.j.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] C()
		{
			Array result = state.j.r();
			return (byte[])result;
		}

		public void yy(byte[] value)
		{
			try
			{
				state.j.K(value);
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
				state.j.K(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void yk(string value)
		{
			try
			{
				state.j.K(Rij.T(value, state.j.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] m()
		{
			Array result = state.j.C();
			return result as byte[];
		}

		public void yF(byte[] value)
		{
			try
			{
				state.j.H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void C(byte[] data, int offset, int length)
		{
			try
			{
				state.j.H(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void ys(string value)
		{
			try
			{
				state.j.H(Rij.T(value, state.j.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string B()
		{
			object result = state.j.Yf();
			return (string)result;
		}

		public void yP(string value)
		{
			try
			{
				state.j.Hb(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string yx()
		{
			object result = state.j.pf();
			return (string)result;
		}

		public void yn(string value)
		{
			try
			{
				state.j.L(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] yy()
		{
			object result = state.j.pH();
			return (byte[])result;
		}

		public bool yk()
		{
			bool result = state.j.Yr();
			return result;
		}

		public void yU(bool enabled)
		{
			try
			{
				state.j.HH(enabled);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public bool yF()
		{
			bool result = state.j.dJ();
			return result;
		}

		public void yq(bool enabled)
		{
			try
			{
				state.j.Hn(enabled);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public bool ys()
		{
			bool result = state.j.pZ();
			return result;
		}

		public void yt(bool enabled)
		{
			try
			{
				state.j.HK(enabled);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The engine result is typed IConvertible and then cast, so a non-string result throws
		/// InvalidCastException.
		/// </summary>
		public string yW(string value)
		{
			IConvertible result;
			try
			{
				result = state.j.m(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (string)result;
		}

		/// <summary>
		/// yP, yn and yU each trigger a parameterless engine step (dZ, dQ, Fb), wrapping
		/// CodedException as FpO.
		/// </summary>
		public void yP()
		{
			try
			{
				state.j.dZ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Unlike m(byte[], bool), the direct cast here throws InvalidCastException when the engine
		/// result is not a byte[] instead of returning null.
		/// </summary>
		public byte[] g(byte[] input, bool last)
		{
			object result;
			try
			{
				result = state.j.u(input, last);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return (byte[])result;
		}

		public void yn()
		{
			try
			{
				state.j.dQ();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Passes the chunk to engine method y with the last flag unchanged; as returns null for a
		/// non-byte[] result.
		/// </summary>
		public byte[] m(byte[] input, bool last)
		{
			object result;
			try
			{
				result = state.j.y(input, last);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
			return result as byte[];
		}

		public void yU()
		{
			try
			{
				state.j.Fb();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The stream must actually be an StreamWrapperBase. Any other Stream throws InvalidCastException, which
		/// is outside the CodedException catch and so is not wrapped as FpO.
		/// </summary>
		public void ya(Stream stream)
		{
			try
			{
				state.j.Hi((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Same cast rule as ya: a Stream that is not a StreamWrapperBase escapes as an unwrapped
		/// InvalidCastException.
		/// </summary>
		public void yj(Stream stream)
		{
			try
			{
				state.j.HD((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Engine error callback, forwarded to IChaCha20Events.nF only while a listener is set.
		/// </summary>
		public virtual void pU(int code, string text)
		{
			if (state.t != null)
			{
				state.t.nF(code, text);
			}
		}

		/// <summary>
		/// Engine progress callback, forwarded to nV only while a listener is set; amount and
		/// progress pass through unchanged.
		/// </summary>
		public virtual void pW(long amount, int progress)
		{
			if (state.t != null)
			{
				state.t.nV(amount, progress);
			}
		}
	}
}
