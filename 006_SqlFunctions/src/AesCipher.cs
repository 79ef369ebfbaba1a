using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	/// This class provides the services for AES encryption algorithm.
	/// </summary>
	internal class AesCipher:SymmetricCipherBase
	{
		/// <summary>
		/// Initializes an instance of the AesCipher class.
		/// </summary>
		/// <remarks>
		/// This is a default constructor.
		/// </remarks>
		public AesCipher()
		{
			// Key sizes of 128, 192 and 256 bits (step 64); the block is fixed at 128 bits.
			LegalKeySizesValue=new KeySizes[]{new KeySizes(128,256,64)};
			LegalBlockSizesValue=new KeySizes[]{new KeySizes(128,128,0)};
			BlockSizeValue=128;
			FeedbackSizeValue=128;
			KeySizeValue=256;
			ModeValue=CipherMode.CBC;
			// No padding: input must already be a whole number of 16-byte blocks.
			PaddingValue=PaddingMode.None;
		}

		/// <summary>
		/// Generates a random secret key to use for the symmetric algorithm.
		/// </summary>
		/// <remarks>
		/// This method overrides the GenerateKey method defined in SymmetricAlgorithm abstract class.
		/// </remarks>
		public override void GenerateKey()
		{
			// KeySize is in bits; 256 gives a 32-byte key.
			SetKey(CryptoHelper.GenerateRandomBytes(KeySize / 8));
		}
		
		/// <summary>
		/// Generates a random initialization vector to use for symmetric algorithm.
		/// </summary>
		public override void GenerateIV()
		{
			// The IV length follows the block size, 128 bits, so 16 bytes whatever the feedback
			// size.
			SetIV(CryptoHelper.GenerateRandomBytes(BlockSizeValue / 8));
		}

		/// <summary>
		/// Creates a symmetric AES decryptor object.
		/// </summary>
		/// <remarks>
		/// This method overrides the CreateDecryptor method defined in SymmetricAlgorithm abstract class.
		/// </remarks>
		/// <param name="c">The key.</param>
		/// <param name="e">The initialization value.</param>
		/// <returns>Returns the symmetric decryptor object.</returns>
		public override ICryptoTransform CreateDecryptor(byte[] c, byte[] e)
		{
			// Captures the current mode and padding; later changes do not affect the returned
			// transform.
			ICryptoTransform result=new ffZ(c,e,ModeValue,PaddingValue);
            return result;
		}
		
		/// <summary>
		/// Creates a symmetric AES encryptor object.
		/// </summary>
		/// <remarks>
		/// This method overrides the CreateEncryptor method defined in SymmetricAlgorithm abstract class.
		/// </remarks>
		/// <param name="c">The key.</param>
		/// <param name="e">The initialization setting.</param>
		/// <returns>Returns the symmetric encryptor object.</returns>
		public override ICryptoTransform CreateEncryptor(byte[] c, byte[] e)
		{
			ICryptoTransform result=new ffQ(c,e,ModeValue,PaddingValue);
            return result;
		}
	}
}
