namespace Asn1Codec
{
	internal static partial class HandleWriter
	{
		/// <summary>Call proxy: sets the logon session whose Kerberos credentials are acquired.</summary>
		internal static void e(nsoftware.Sys.Internal.Public.Kerberos kerberos, System.IntPtr logonId, char key1, int key2)
		{
			kerberos.LogonId = logonId;
		}
	}
}
