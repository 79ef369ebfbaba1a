using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed partial class OperationIterator
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct ResumeState
		{
			internal byte[] Data;
			internal ICodecOutputListener Source;
			internal StreamBuffer Buffer;
			internal ByteBuilder Builder;
			internal int Count;
			internal bool Done;
		}
	}
}
