using System;
using System.Runtime.CompilerServices;
namespace kwo170n
{
	/// <summary>
	/// Message whose body is a single byte array.
	/// </summary>
	internal sealed class RHE : RLM
	{
		public const int A = 1;
		private RML.b data;
		public void f(byte[] value)
		{
			RHE self = this;
			System.Array array = value;
			self.data.R = (object)array as byte[];
		}
		public byte[] sM()
		{
			System.Array array = data.R;
			return (object)array as byte[];
		}
		public bool sF()
		{
			// Tests flag bit 1 only; other flag bits are ignored.
			bool result = (this.L() & 1) == 1;
			return result;
		}
		/// <summary>
		/// ORs bit 1 in, so flags already set stay set.
		/// </summary>
		public void sV()
		{
			u(this.L() | 1);
		}
		public override byte[] sh()
		{
			object writer = new Rvp();
			((Rvp)writer).uu(data.R);
			P(6);
			this.i(((Rvp)writer).r());
			object result = base.sh();
			return (byte[])result;
		}
		public override void js(byte[] bytes)
		{
			base.js(bytes);
			object reader = new Rvp(v());
			RHE self = this;
			object value = (reader as Rvp).w();
			self.data.R = (byte[])value;
		}
		/// <summary>
		/// Data starts null until f or js sets it.
		/// </summary>
		public RHE()
		{
			data = new RML.b();
			System.Array empty = null;
			data.R = (byte[])(object)empty;
		}
	}
}
