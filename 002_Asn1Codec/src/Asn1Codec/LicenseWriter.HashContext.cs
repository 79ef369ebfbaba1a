namespace Asn1Codec
{
    internal sealed partial class LicenseWriter
    {
		internal sealed class HashContext
		{
			internal System.Security.Cryptography.HashAlgorithm Hasher;

			internal string Password;

			internal byte[] Salt;

			internal byte[] Hash;

			internal int Iterations;
		};

		internal static void FillRandomBytes<T0>(T0 random, byte[] buffer, int key1, int key2) where T0 : System.Random
		{
			random.NextBytes(buffer);
		}
    }
}
