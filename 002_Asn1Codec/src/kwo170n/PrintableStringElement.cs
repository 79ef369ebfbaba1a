namespace kwo170n
{
	/// <summary>
	/// Text value with tag 19, written through TextByteUtil.HP and read back with TextByteUtil.Hi.
	/// </summary>
	internal sealed class PrintableStringElement : BerElement
	{
		internal string o = "";

		public PrintableStringElement()
		{
			x = 19;
		}

		public PrintableStringElement(string n)
		{
			x = 19;
			o = n;
		}

		public override void GF(BerEncodingBuffer _)
		{
			_.O(TextByteUtil.HP(o), x);
		}

		protected internal override void jM()
		{
			o = TextByteUtil.Hi(t);
		}
	}
}
