namespace Asn1Codec
{
	public partial class ByteBuffer3
	{
		/// <summary>Puts one byte at an index inside the content.</summary>
		public void x(int index, byte value)
		{
			this.data[index] = value;
		}
	}

	public partial class StringList
	{
		/// <summary>Adds the first length characters of a value.</summary>
		public void F(string value, int length)
		{
			this.items.Add(value.Substring(0, length));
		}
	}
}
