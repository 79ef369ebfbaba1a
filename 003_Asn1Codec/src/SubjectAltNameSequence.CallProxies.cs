namespace Asn1Codec
{
	internal sealed partial class SubjectAltNameSequence
	{
		/// <summary>Call proxy: the message integrity code (MIC) of the data under the Kerberos context.</summary>
		internal static object SignData(nsoftware.Sys.Internal.Public.Kerberos kerberos, byte[] data, int key1, int key2)
		{
			return kerberos.MakeSignature(data);
		}
	}
}
