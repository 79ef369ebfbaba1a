using System.Data.Common;
using System.Data.SqlTypes;
using System.Collections;
namespace kwo170n
{
	/// <summary>
	/// Message whose body is an int number and a byte payload, optionally preceded by a padding
	/// count and followed by that many zero bytes.
	/// </summary>
	internal sealed class RHn : RLM
	{
		public const int A = 4;
		public const int l = 8;
		private int padding;
		private int number;
		private FpZ.n payload;
		public void T(int value)
		{
			padding = value;
		}
		public void B(int value)
		{
			number = value;
		}
		public void L(byte[] value)
		{
			RHn self = this;
			object boxed = value;
			self.payload.f = (byte[])boxed;
		}
		public ObjectVector Q()
		{
			object entries = payload.l;
			return (ObjectVector)entries;
		}
		public bool J()
		{
			bool result = (this.L() & 4) == 4;
			return result;
		}
		public RHn(RHd owner)
		{
			payload = new FpZ.n();
			padding = 0;
			number = 0;
			object empty = null;
			payload.f = (byte[])empty;
			object entries = new ObjectVector();
			payload.l = (ObjectVector)entries;
			f = null;
			f = owner;
		}
		public override byte[] sh()
		{
			object writer = new Rvp();
			object result;
			// Flag 8 is set only when padding is positive, so the reader knows a padding count
			// comes first.
			bool noPadding = padding <= 0;
			if (!noPadding)
			{
				(writer as Rvp).uE(padding);
				u(this.L() | 8);
			}
			((Rvp)writer).uI(number);
			(writer as Rvp).uu(payload.f);
			// Zero bytes go after the payload; their count was already written before the number.
			noPadding = padding <= 0;
			if (!noPadding)
			{
				(writer as Rvp).uu(new byte[padding]);
			}
			P(5);
			this.i(((Rvp)writer).r());
			result = base.sh();
			return (byte[])result;
		}
		public override void js(byte[] data)
		{
			base.js(data);
			object reader = new Rvp(v());
			int remaining = this.T();
			bool noPadding = !((this.L() & 8) == 8);
			if (!noPadding)
			{
				padding = ((Rvp)reader).P();
				// The count plus the padding must fit in the body. For example, remaining 20 and
				// padding 3 leave 16.
				if (padding < 0 || padding > remaining - 1)
				{
					throw new System.IO.InvalidDataException();
				}
				remaining = remaining - 1 - padding;
			}
			// The int number must still fit. In the example, 16 minus 4 leaves a 12-byte payload.
			if (remaining < 4)
			{
				throw new System.IO.InvalidDataException();
			}
			number = ((Rvp)reader).m();
			RHn self = this;
			object bytes = (reader as Rvp).uh(remaining - 4);
			self.payload.f = (byte[])bytes;
			// Padding bytes sit at the payload's end, so a payload shorter than the padding is
			// rejected.
			if (payload.f == null || payload.f.Length < padding)
			{
				throw new System.IO.InvalidDataException();
			}
			RHn target = this;
			// Trailing padding is kept out of decoding, so a 12-byte payload with padding 3
			// decodes only its first 9 bytes.
			System.Collections.ArrayList list = RLi.r(payload.f, 0, payload.f.Length - padding, f.L().E());
			target.payload.l = (object)list as ObjectVector;
		}
		internal sealed class aig
		{
			internal CloneableList<ERj> i;
			internal aig()
			{
			}
		}
	}
}
