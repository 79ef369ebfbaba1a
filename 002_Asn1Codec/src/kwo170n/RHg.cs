using System;
using MelmeTro.Data;
namespace kwo170n
{
	/// <summary>
	/// Message holding a byte array plus the entries decoded from it on read.
	/// </summary>
	internal sealed class RHg : RLM
	{
		public const int d = 4;
		private ObjectVector entries;
		private RHd owner;
		private RkB.t data;
		public void L(byte[] value)
		{
			RHg self = this;
			object boxed = value;
			self.data.gaw = boxed as byte[];
		}
		public byte[] T()
		{
			System.Array array = data.gaw;
			return (object)array as byte[];
		}
		public ObjectVector N()
		{
			System.Collections.ArrayList list = entries;
			return (ObjectVector)(object)list;
		}
		public bool H()
		{
			bool result = (this.L() & 4) == 4;
			return result;
		}
		/// <summary>
		/// Entries start empty and change only in js; owner must be set because js uses it to
		/// decode.
		/// </summary>
		public RHg(RHd parent)
		{
			data = new RkB.t();
			object empty = null;
			data.gaw = (byte[])empty;
			entries = new ObjectVector();
			this.owner = null;
			this.owner = parent;
		}
		public override byte[] sh()
		{
			object writer = new Rvp();
			(writer as Rvp).uu(data.gaw);
			P(9);
			this.i((writer as Rvp).r());
			object result = base.sh();
			return (byte[])result;
		}
		public override void js(byte[] bytes)
		{
			base.js(bytes);
			object reader = new Rvp(v());
			RHg self = this;
			System.Array array = (reader as Rvp).w();
			self.data.gaw = (object)array as byte[];
			// Entries are decoded from the array start using base.T() as the length, not the array
			// length.
			entries = RLi.r(data.gaw, 0, base.T(), this.owner.L().E());
		}
	}
}
