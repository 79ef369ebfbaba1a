namespace Asn1Codec
{
	internal sealed partial class CompressedArchive
	{
		internal sealed class ParseContext
		{
			internal StringList archive;
			internal ByteBuffer3 first;
			internal ByteBuffer3 second;
			internal int count;
			internal bool isOpen;
			internal bool isDone;
			internal byte[] buffer;
			internal int offset;
			internal int length;
			internal int position;
		}
	}
}
