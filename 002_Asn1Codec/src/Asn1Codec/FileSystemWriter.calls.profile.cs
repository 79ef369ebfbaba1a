using System.Security.Principal;

namespace Asn1Codec
{
	sealed partial class FileSystemWriter
	{
		internal static WindowsIdentity GetCurrentIdentity(int key1, int key2)
		{
			return WindowsIdentity.GetCurrent();
		}
	}
}
