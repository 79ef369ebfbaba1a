using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed partial class LanguageBridge
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct BufferEntry
		{
			internal StreamFile Owner;

			internal byte[] Buffer;

			internal long Offset;
		}
	}
}
