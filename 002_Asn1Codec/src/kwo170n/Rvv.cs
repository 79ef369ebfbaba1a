using System;
using System.Data.SqlClient;

namespace kwo170n
{
	/// <summary>
	/// Wraps a socket connection and forwards each event to the owner tagged with its connection
	/// id.
	/// </summary>
	internal sealed class Rvv : RdL, ICloneable
	{
		internal Rvv(RHY owner, System.Net.Sockets.Socket socket, object state, string connectionId) : base((object)null, socket, state)
		{
			this.owner = null;
			this.skipState = 0;
			this.gre = false;
			this.f = null;
			this.R.F = ComponentCore.gfr;
			this.owner = owner;
			this.f = connectionId;
		}

		public override void dU(bool value)
		{
			this.gre = value;
		}

		public override bool bk()
		{
			return this.gre;
		}

		public void y(StreamWrapperBase item)
		{
			this.Fi(item);
		}

		public string Q()
		{
			return this.f;
		}

		public byte[] J()
		{
			return this.R.F;
		}

		public void u(byte[] data)
		{
			this.R.F = data;
		}

		public void Q(byte[] buffer, int offset, int count)
		{
			this.u(TextByteUtil.S(buffer, offset, count));
		}

		public string i()
		{
			return this.bo();
		}

		public override void bG()
		{
			// Marks that the next received message may be skipped, depending on the base state.
			this.skipState = (this.bZ() ? 16 : 0);
		}

		public override void YY(int code, string message)
		{
			this.owner.Q((object)this.f, code, message);
		}

		public override void bd()
		{
			this.owner.eO(this.f);
		}

		public override void Yk(byte[] data, bool flag)
		{
			// When skipping is armed, a message starting with bytes 20, 0, 0, 12 is swallowed
			// instead of forwarded; the first four bytes are read without a length check. Either
			// way the flag is cleared, so at most one message is skipped.
			if (this.skipState > 0 && data[0] == 20 && data[1] == 0 && data[2] == 0 && data[3] == 12)
			{
				this.skipState = 0;
			}
			else
			{
				this.skipState = 0;
				this.owner.O((object)this.f, data, flag);
			}
		}

		public override void YU(int code, string message)
		{
			this.owner.i(this.f, code, message);
		}

		public override void YI(int code, string message)
		{
			this.owner.g(this.f, code, message);
		}

		public override void j(byte[] data, string value1, string value2, string value3, bool[] flags)
		{
			this.owner.G(this.f, data, value1, value2, value3, flags);
		}

		public override void nU(string text)
		{
			this.owner.Q((object)this.f, text);
		}

		/// <summary>
		/// Cloning always throws.
		/// </summary>
		public object Clone()
		{
			throw new CodedException(ComponentCore.r, "Clone is not supported by Connection.");
		}

		private RHY owner;

		private int skipState;

		protected internal bool gre;

		protected internal string f;
	}
}
