using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed partial class PrivateKeyEntry
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct KeyDescriptor
		{
			internal MimeMultipartWriter Algorithm;
			internal bool IsEncrypted;
			internal ByteBuffer3 Parameters;
		}
	}
}
