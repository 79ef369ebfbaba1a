namespace Asn1Codec
{
	internal static partial class BitInputBuffer
	{
		/// <summary>Call proxy: one step of the Kerberos context; true while the server must answer.</summary>
		internal static bool l(nsoftware.Sys.Internal.Public.Kerberos kerberos, string target, bool delegateCredentials, bool mutual, byte[] input, out byte[] output, int key1, int key2)
		{
			return kerberos.InitializeContext(target, delegateCredentials, mutual, input, out output);
		}
	}
}
