using kwo170n;
namespace kwo170n
{
	/// <summary>
	/// A SET OF (tag 49) or, where a subclass sets tag 48, SEQUENCE OF: its children are created by jF and decoded one
	/// after another.
	/// </summary>
	internal abstract class CollectionElement : BerElement
	{
		internal ObjectVector K;

		private JsonWriterState.q i;

		public abstract override void GF(BerEncodingBuffer _);

		protected internal abstract BerElement jF();

		public CollectionElement()
		{
			// i.A counts the bytes that child elements have used so far, compared against m to
			// detect the end.
			i = new JsonWriterState.q();
			int num = 0;
			i.A = num;
			K = new ObjectVector();
			x = 49;
		}

		public void a(BerElement _)
		{
			K.Add(_);
		}

		public int f()
		{
			return K.v();
		}

		public BerElement L(int _)
		{
			return K.r(_) as BerElement;
		}

		protected internal override int Yc(byte[] _, int _0)
		{
			while (!P)
			{
				BerElement rgT;
				int num = K.v();
				// An unfinished last child is resumed, so input that arrives in chunks continues
				// where it stopped.
				if (num > 0 && !L(num - 1).P)
				{
					rgT = L(num - 1);
				}
				else
				{
					rgT = jF();
					K.Add(rgT);
				}
				rgT.B(false);
				_0 = rgT.Ye(_, _0);
				if (!rgT.P)
				{
					// The child needs more bytes, so the sequence stays open and returns the
					// offset reached.
					return _0;
				}
				rgT.v();
				_0 = v(rgT.q + rgT.m, _, _0);
			}
			return _0;
		}

		protected internal int v(int _, byte[] _0, int _1)
		{
			i.A = i.A + _;
			if (M)
			{
				// With M set, the sequence ends at two zero bytes, which are consumed.
				if (_0.Length > _1 + 1 && B(_0, _1) == 0 && B(_0, _1 + 1) == 0)
				{
					P = true;
					_1 += 2;
				}
			}
			else if (i.A >= m)
			{
				P = true;
			}
			return _1;
		}
	}
}
