namespace Asn1Codec
{
	internal sealed partial class HashInitializer
	{
		/// <summary>Call proxy: starts the hash over.</summary>
		internal static void InitializeHash<T>(T hash, int key1, int key2) where T : System.Security.Cryptography.HashAlgorithm
		{
			hash.Initialize();
		}
	}
}
