namespace Asn1Codec
{
	internal static partial class HandleReader
	{
		/// <summary>Call proxy: the logon session whose Kerberos credentials are acquired.</summary>
		internal static System.IntPtr U(nsoftware.Sys.Internal.Public.Kerberos kerberos, int key1, int key2)
		{
			return kerberos.LogonId;
		}
	}
}
