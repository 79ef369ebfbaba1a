namespace kwo170n
{
	/// <summary>
	/// The encryption algorithm identifier of an encrypted private key (EncryptedPrivateKeyInfoElement): an algorithm
	/// identifier that adds nothing to AlgorithmIdentifierElement, as its twin 005 Ciphers.RawExtension adds nothing to
	/// its algorithm identifier.
	/// </summary>
	internal sealed class PrivateKeyEncryptionAlgorithmIdentifier : AlgorithmIdentifierElement
	{
		public PrivateKeyEncryptionAlgorithmIdentifier()
		{
		}
	}
}
