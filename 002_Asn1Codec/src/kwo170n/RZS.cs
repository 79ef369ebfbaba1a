/*
 * Holds a name string, a value string and an integer kind. Name and value live in growable byte
 * buffers that are written through m and read back through i. The kind is 2 after the two shorter
 * constructors and again after X. Equality compares the bytes of both buffers and the kind.
 */
namespace kwo170n
{
	internal sealed class RZS : Asn1Codec.KeyBase
	{
		private int kind;
		private GrowableByteBuffer name = new GrowableByteBuffer();
		private GrowableByteBuffer value = new GrowableByteBuffer();

		public RZS()
		{
			this.kind = 2;
		}

		public RZS(string name, string value)
		{
			this.name.m(name);
			this.value.m(value);
			this.kind = 2;
		}

		public RZS(string name, string value, int kind)
		{
			this.name.m(name);
			this.value.m(value);
			this.kind = kind;
		}

		public string S()
		{
			object result = this.name.i();
			return (string)result;
		}

		public void K(string name)
		{
			this.name.m(name);
		}

		public string P()
		{
			object result = this.value.i();
			return (string)result;
		}

		public void m(string value)
		{
			this.value.m(value);
		}

		public int B()
		{
			return this.kind;
		}

		public void f(int kind)
		{
			this.kind = kind;
		}

		public void X()
		{
			// Returns the object to the same state the parameterless constructor leaves.
			this.name.D();
			this.value.D();
			this.kind = 2;
		}

		/// <summary>
		/// The clone gets its own name and value holders with copies of the original's strings.
		/// </summary>
		public override object Clone()
		{
			RZS copy = (RZS)this.MemberwiseClone();
			copy.name = new GrowableByteBuffer();
			copy.value = new GrowableByteBuffer();
			// A null name or value is not copied, so the copy's matching buffer stays empty
			// instead of sharing the original's.
			if (this.S() != null)
			{
				copy.name.m(this.S());
			}
			if (this.P() != null)
			{
				copy.value.m(this.P());
			}
			return copy;
		}

		public override bool Equals(object obj)
		{
			bool result;
			if (obj is RZS)
			{
				RZS other = (RZS)obj;
				result = other.name.Sq(this.name.w()) && other.value.Sq(this.value.w()) && other.kind == this.kind;
			}
			else
			{
				// Objects of any other type fall back to the base comparison.
				result = base.Equals(obj);
			}
			return result;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
