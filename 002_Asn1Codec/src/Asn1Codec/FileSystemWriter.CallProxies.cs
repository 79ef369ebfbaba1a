using System.Security.Principal;

namespace Asn1Codec
{
    sealed partial class FileSystemWriter
    {
		internal static WindowsIdentity GetCurrentIdentity(int check1, int check2) {
			return WindowsIdentity.GetCurrent();
		}
    }

    internal sealed partial class QueuedFileMatcher
    {
		internal static bool CheckIdentity<T0>(T0 identity, char check1, int check2) where T0 : WindowsIdentity {
			return identity.IsAuthenticated;
		}
    }
}
