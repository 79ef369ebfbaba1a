namespace kwo170n
{
	/// <summary>
	/// Wraps an RZE component and rethrows each CodedException it raises as FpO, so callers handle a single
	/// exception type.
	/// </summary>
	internal class FTQ : FnX, System.IDisposable
	{
		private nER.f state;

		public FTQ() : this(null)
		{

		}

		/// <summary>
		/// The listener may be null. Nothing is reported until one is set, either here or through
		/// Q.
		/// </summary>
		public FTQ(FTY listener)
		{
			state = new nER.f();
			state.K = null;
			state.x = null as FTY;
			state.x = listener;
			// Starts the component from a known blank state: empty strings, an empty byte array
			// and both flags false.
			try
			{
				// This object is passed as both constructor arguments, so the component calls back
				// into po.
				state.K = new RZE(this, this);
				state.K.P("");
				state.K.y(new byte[]{});
				state.K.a("");
				state.K.L(false);
				state.K.C(false);
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// Calling Dispose twice is harmless because K is cleared after the first call. After
		/// Dispose, every other member dereferences a null K.
		/// </summary>
		public void Dispose()
		{
			if (state.K != null)
			{
				state.K.Dispose();
				state.K = null as RZE;
			}
		}

		/// <summary>
		/// Replaces the listener, and passing null stops notifications. Only calls to po made after
		/// this point reach the new one.
		/// </summary>
		public void Q(FTY listener)
		{
			state.x = listener as FTY;
		}

		public string S()
		{
			string result = (string)state.K.w();
			return result;
		}

		public void J(string value)
		{
			// Every setter in this class follows the same pattern: an CodedException becomes FpO with the
			// original as its inner cause. Other exception types pass through unchanged.
			try
			{
				state.K.P(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] D()
		{
			byte[] result = state.K.a() as byte[];
			return result;
		}

		/// <summary>
		/// The caller's array is passed on without a copy, so later changes the caller makes to it
		/// may reach the component.
		/// </summary>
		public void i(byte[] data)
		{
			try
			{
				state.K.y(data);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Only the slice of data from offset to offset + length is passed. For example, offset 2
		/// and length 3 on a 10-byte array send bytes 2, 3 and 4.
		/// </summary>
		public void f(byte[] data, int offset, int length)
		{
			try
			{
				state.K.y(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// The string is converted to bytes with the encoding the component reports through bl(),
		/// so the resulting bytes depend on that setting.
		/// </summary>
		public void v(string value)
		{
			try
			{
				state.K.y(Rij.T(value, state.K.bl()));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Passing null to m clears the value, while T below sets a new empty RZR. The two calls
		/// leave different states.
		/// </summary>
		public void v()
		{
			try
			{
				state.K.m(null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void T()
		{
			try
			{
				state.K.m(new RZR());
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Each non-null part is cloned before use, so the component does not share arrays with the
		/// caller. A null part stays null.
		/// </summary>
		public void P(byte[] part1, byte[] part2, byte[] part3)
		{
			try
			{
				state.K.m(new RZR(part1 != null ? ((System.Array)part1.Clone()) as byte[] : null, part2 != null ? ((System.Array)part2.Clone()) as byte[] : null, part3 != null ? ((System.Array)part3.Clone()) as byte[] : null));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void i(byte[] part1, byte[] part2, byte[] part3, byte[] part4)
		{
			try
			{
				state.K.m(new RZR(part1 != null ? ((System.Array)part1.Clone()) as byte[] : null, part2 != null ? ((System.Array)part2.Clone()) as byte[] : null, part3 != null ? ((System.Array)part3.Clone()) as byte[] : null, part4 != null ? ((System.Array)part4.Clone()) as byte[] : null));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] X()
		{
			byte[] result = state.K.i().u() as byte[];
			return result;
		}

		/// <summary>
		/// The array is cloned, so changing the caller's array afterwards has no effect on the
		/// stored value.
		/// </summary>
		public void L(byte[] data)
		{
			try
			{
				state.K.i().Q(data != null ? ((System.Array)data.Clone()) as byte[] : null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void D(byte[] data, int offset, int length)
		{
			try
			{
				state.K.i().Q(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// The string goes through TextByteUtil.HP before it is stored. This is the same path used by the
		/// other string setters on i() and N().
		/// </summary>
		public void O(string value)
		{
			try
			{
				state.K.i().Q(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// This getter and the ones like it return what the component returns, with no copy made
		/// here.
		/// </summary>
		public byte[] y()
		{
			byte[] result = state.K.i().E() as byte[];
			return result;
		}

		/// <summary>
		/// The setters on i() each come in three forms: a cloned array, a slice, and a string
		/// converted through HP. All three forms of one setter reach the same component call.
		/// </summary>
		public void S(byte[] data)
		{
			try
			{
				state.K.i().f(data != null ? ((System.Array)data.Clone()) as byte[] : null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void E(byte[] data, int offset, int length)
		{
			try
			{
				state.K.i().f(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void a(string value)
		{
			try
			{
				state.K.i().f(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public string N()
		{
			string result = (string)state.K.i().Q();
			return result;
		}

		public void B(string value)
		{
			try
			{
				state.K.i().g(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public string L()
		{
			string result = (string)state.K.i().a();
			return result;
		}

		public void WQ(string value)
		{
			try
			{
				state.K.i().J(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] u()
		{
			byte[] result = state.K.i().P() as byte[];
			return result;
		}

		public void WJ(byte[] data)
		{
			try
			{
				state.K.i().O(data != null ? ((System.Array)data.Clone()) as byte[] : null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void r(byte[] data, int offset, int length)
		{
			try
			{
				state.K.i().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void Wi(string value)
		{
			try
			{
				state.K.i().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] m()
		{
			byte[] result = state.K.i().r() as byte[];
			return result;
		}

		public void Wv(byte[] data)
		{
			try
			{
				state.K.i().i(data != null ? ((System.Array)data.Clone()) as byte[] : null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void a(byte[] data, int offset, int length)
		{
			try
			{
				state.K.i().i(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void WL(string value)
		{
			try
			{
				state.K.i().i(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// The getters on N() mirror those on i(). The two groups address separate sub-objects of
		/// the component.
		/// </summary>
		public string SR()
		{
			string result = (string)state.K.O();
			return result;
		}

		public void WO(string value)
		{
			try
			{
				state.K.a(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] SS()
		{
			byte[] result = state.K.B() as byte[];
			return result;
		}

		public bool SD()
		{
			bool result = state.K.f();
			return result;
		}

		public void WS(bool value)
		{
			try
			{
				state.K.L(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Passing null to B clears the value, whereas Sk installs an empty RZR.
		/// </summary>
		public void SA()
		{
			try
			{
				state.K.B(null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void Sk()
		{
			try
			{
				state.K.B(new RZR());
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Null parts are kept as null and the others are cloned, following the same rule as P
		/// above.
		/// </summary>
		public void K(byte[] part1, byte[] part2, byte[] part3)
		{
			try
			{
				state.K.B(new RZR(part1 != null ? ((System.Array)part1.Clone()) as byte[] : null, part2 != null ? ((System.Array)part2.Clone()) as byte[] : null, part3 != null ? ((System.Array)part3.Clone()) as byte[] : null));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void Q(byte[] part1, byte[] part2, byte[] part3, byte[] part4)
		{
			try
			{
				state.K.B(new RZR(part1 != null ? ((System.Array)part1.Clone()) as byte[] : null, part2 != null ? ((System.Array)part2.Clone()) as byte[] : null, part3 != null ? ((System.Array)part3.Clone()) as byte[] : null, part4 != null ? ((System.Array)part4.Clone()) as byte[] : null));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] Sc()
		{
			byte[] result = state.K.N().u() as byte[];
			return result;
		}

		public void Wa(byte[] data)
		{
			try
			{
				state.K.N().Q(data != null ? ((System.Array)data.Clone()) as byte[] : null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void u(byte[] data, int offset, int length)
		{
			try
			{
				state.K.N().Q(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void WB(string value)
		{
			try
			{
				state.K.N().Q(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] Sj()
		{
			byte[] result = state.K.N().E() as byte[];
			return result;
		}

		public void tQ(byte[] data)
		{
			try
			{
				state.K.N().f(data != null ? ((System.Array)data.Clone()) as byte[] : null);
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
				state.K.N().f(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void tJ(string value)
		{
			try
			{
				state.K.N().f(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public string SW()
		{
			string result = (string)state.K.N().Q();
			return result;
		}

		public void ti(string value)
		{
			try
			{
				state.K.N().g(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public string Sv()
		{
			string result = (string)state.K.N().a();
			return result;
		}

		public void tv(string value)
		{
			try
			{
				state.K.N().J(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] Sq()
		{
			byte[] result = state.K.N().P() as byte[];
			return result;
		}

		public void tL(byte[] data)
		{
			try
			{
				state.K.N().O(data != null ? ((System.Array)data.Clone()) as byte[] : null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void g(byte[] data, int offset, int length)
		{
			try
			{
				state.K.N().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void tO(string value)
		{
			try
			{
				state.K.N().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public byte[] So()
		{
			byte[] result = state.K.N().r() as byte[];
			return result;
		}

		public void tS(byte[] data)
		{
			try
			{
				state.K.N().i(data != null ? ((System.Array)data.Clone()) as byte[] : null);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void ft(byte[] data, int offset, int length)
		{
			try
			{
				state.K.N().i(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void ta(string value)
		{
			try
			{
				state.K.N().i(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public bool SG()
		{
			bool result = state.K.S();
			return result;
		}

		public void tB(bool value)
		{
			try
			{
				state.K.C(value);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// The component's result is cast directly to string. A non-string result raises
		/// InvalidCastException, which this method does not wrap.
		/// </summary>
		public string JQ(string configuration)
		{
			try
			{
				System.ICloneable result = state.K.m(configuration);
				return (string)result;
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void Se()
		{
			try
			{
				state.K.L();
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void ST()
		{
			try
			{
				state.K.T();
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void SX()
		{
			try
			{
				state.K.u();
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		public void Sy()
		{
			try
			{
				state.K.Z();
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// The stream is cast to StreamWrapperBase, so any other Stream type throws InvalidCastException before
		/// the component sees it. That exception is not wrapped in FpO.
		/// </summary>
		public void JW(System.IO.Stream stream)
		{
			try
			{
				state.K.yx((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				System.Exception error = ex;
				throw new FpO(error as CodedException);
			}
		}

		/// <summary>
		/// Forwards a code and message to the listener's oe, and does nothing when no listener is
		/// set.
		/// </summary>
		public virtual void po(int code, string message)
		{
			if (state.x != null)
			{
				state.x.oe(code, message);
			}
		}
	}
}
