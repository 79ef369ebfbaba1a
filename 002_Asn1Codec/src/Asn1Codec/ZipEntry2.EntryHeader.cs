namespace Asn1Codec
{
	internal sealed partial class ZipEntry2
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct EntryHeader
		{
			internal int version;

			internal bool hasCrc;

			internal string fileName;

			internal string comment;

			internal string extraText;

			internal int flags;

			internal string passwordText;

			internal string linkName;

			internal int method;

			internal int time;

			internal BerCodec crcInfo;

			internal int size;

			internal BerCodec sizeInfo;

			internal byte[] rawData;

			internal bool isZip64Header;

			internal EntryList primaryHeader;

			internal EntryList localHeader;

			internal EntryList centralHeader;

			internal EntryList dataDescriptor;

			internal bool isValid;

			internal IIndexSink cryptoState;
		}
	}
}
