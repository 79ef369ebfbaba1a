namespace Asn1Codec
{
	internal sealed partial class SignedDataEncoder2
	{
		/// <summary>Call proxy: checks the message integrity code of the data under the Kerberos context.</summary>
		internal static void VerifyKerberosSignature(nsoftware.Sys.Internal.Public.Kerberos kerberos, byte[] data, byte[] signature, char key1, int key2)
		{
			kerberos.VerifySignature(data, signature);
		}

		/// <summary>The Kerberos context a KerberosClient holds (003 only; 002's class has no Kerberos part).</summary>
		internal sealed class KerberosContext
		{
			internal nsoftware.Sys.Internal.Public.Kerberos KerberosTicket;
		}
	}
}
