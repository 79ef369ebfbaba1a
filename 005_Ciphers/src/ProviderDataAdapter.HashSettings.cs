namespace Ciphers
{
	internal partial class ProviderDataAdapter
	{
		/// <summary>The hash name and salt the PBKDF1/PBKDF2 key derivation keeps.</summary>
		internal sealed class HashSettings
		{
			internal string HashName;
			internal byte[] Salt;
		}
	}
}
