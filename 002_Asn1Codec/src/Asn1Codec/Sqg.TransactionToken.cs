namespace Asn1Codec
{
	internal static partial class Sqg
	{
		/// <summary>
		/// Holds the open transaction of a connection.
		/// </summary>
		internal sealed class TransactionToken
		{
			internal object P;

			internal TransactionToken()
			{
			}
		}
	}
}
