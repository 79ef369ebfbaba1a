using System.Runtime.InteropServices;

namespace Asn1Codec
{
	internal sealed partial class NntpSession
	{
		internal static GCHandle AllocHandle<T0>(T0 target, GCHandleType type, int key1, int key2)
		{
			return GCHandle.Alloc(target, type);
		}
	}
}
