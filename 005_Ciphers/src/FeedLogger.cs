namespace Ciphers
{
	/// <summary>
	/// Holder of the three key values the RSA private key classes keep together.
	/// </summary>
	internal sealed class FeedLogger
	{
		internal sealed class PropertyTriple
		{
			internal CipherKey Primary;
			internal CipherKey Secondary;
			internal CipherKey Tertiary;
		}
	}
}
