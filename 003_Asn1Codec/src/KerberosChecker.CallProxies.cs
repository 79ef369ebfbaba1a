namespace Asn1Codec
{
	internal sealed partial class KerberosChecker
	{
		/// <summary>Call proxy: whether the GSS-API mechanism is Kerberos (its names carry a realm).</summary>
		internal static bool IsKerberosTarget(nsoftware.Sys.Internal.Public.Kerberos kerberos, int key1, int key2)
		{
			return kerberos.IsKerberos();
		}
	}
}
