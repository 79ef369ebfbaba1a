namespace Asn1Codec
{
	internal static partial class KeyPairCoder
	{
		/// <summary>What an EC private key spec holds: the secret (Key) and the domain parameters (Label).</summary>
		internal sealed class PrimaryKeyEntry
		{
			internal object Key;
			internal object Label;
		}
	}
}
