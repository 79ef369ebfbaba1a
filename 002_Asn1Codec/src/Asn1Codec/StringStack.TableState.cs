namespace Asn1Codec {
    partial class StringStack
    {
		internal sealed class TableState
		{
			internal TextBuilder2 first;
			internal TextBuilder2 second;
			internal TextBuilder2 third;
			internal WebDavResource fourth;
			internal int rowCount;
			internal ByteBuilder last;

			internal TableState()
			{
			}
		}
    }
}
