using System.Security.Cryptography;

namespace Ciphers
{
	/// <summary>
	/// An AEAD transform: encryption produces the tag, decryption checks it.
	/// </summary>
	internal interface IAuthenticatedTransform : ICryptoTransform
	{
		byte[] GetTag();
		void SetTag(byte[] tag);
	}
}
