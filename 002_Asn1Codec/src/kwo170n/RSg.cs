/*
 * Wraps a named byte payload and one boolean flag on top of KeyBase, storing the name in the
 * inherited T.
 */
namespace kwo170n
{
	internal sealed class RSg : Asn1Codec.KeyBase
	{
		private byte[] content;
		private CH.w options;

		public RSg(string name, byte[] data, bool flag) : base()
		{
			options = new CH.w();
			this.T = "";
			content = new byte[0];

			options.o = false;
			this.T = name;
			// The constructor keeps the caller's array as given, whereas K(byte[]) stores the
			// result of TextByteUtil.J; Clone shares content with the copy.
			content = data;
			options.o = flag;
		}

		public string i()
		{
			var value = T as object;
			return (string)value;
		}

		public byte[] C()
		{
			return content;
		}

		public bool N()
		{
			var value = options.o;
			return value;
		}

		public void K(byte[] data)
		{
			content = TextByteUtil.J(data);
		}

		public override object Clone()
		{
			var clone = MemberwiseClone();
			return clone;
		}
	}
}
