namespace Asn1Codec
{
	internal sealed partial class QueuedFileMatcher
	{
		internal static bool CheckIdentity<T0>(T0 identity, char key1, int key2) where T0 : System.Security.Principal.WindowsIdentity
		{
			return identity.IsAuthenticated;
		}
	}
}
