namespace Asn1Codec
{
	internal sealed partial class ClampHelper
	{
		/// <summary>Call proxy: the smaller of the two.</summary>
		internal static int d(int first, int second, int key1, int key2)
		{
			return System.Math.Min(first, second);
		}

		/// <summary>Call proxy: the user name of the Kerberos context.</summary>
		internal static System.IEquatable<string> g(nsoftware.Sys.Internal.Public.Kerberos kerberos, char key1, int key2)
		{
			return kerberos.GetUserName();
		}
	}
}
