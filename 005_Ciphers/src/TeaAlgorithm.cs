/*
 * Configures a cipher with a fixed 128-bit key and 64-bit block in CBC mode with no padding. Two
 * extra settings, ChunkCount and a round count, are passed to each encryptor and decryptor it
 * creates.
 */
using System.Runtime.CompilerServices;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
	internal class TeaAlgorithm : CipherBase
	{
		public TeaAlgorithm()
		{
			this.ChunkCount = 0;
			// roundCount stays 0 until SetRoundCount is called, and that 0 is what the transforms
			// receive.
			this.roundCount = 0;
			this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[]
			{
				new System.Security.Cryptography.KeySizes(128, 128, 0)
			} as System.Security.Cryptography.KeySizes[];
			this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[]
			{
				new System.Security.Cryptography.KeySizes(64, 64, 0)
			} as System.Security.Cryptography.KeySizes[];
			this.ChunkCount = 64;
			this.BlockSizeValue = 64;
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 128;
			this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
			this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}

		public override void GenerateKey()
		{
			this.SetKeyBytes(CryptoBridge.GenerateRandomBytes(this.KeySizeValue / 8));
		}

		public override void GenerateIV()
		{
			// The IV length comes from the feedback size, 64 / 8 = 8 bytes by default.
			this.InitVector(CryptoBridge.GenerateRandomBytes(this.FeedbackSizeValue / 8));
		}

		public void SetBlockSize(int value)
		{
			// Stores the value in ChunkCount, which both transforms receive; BlockSizeValue is
			// unchanged.
			this.ChunkCount = value;
		}

		public void SetRoundCount(int value)
		{
			this.roundCount = value;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new CounterCipherWithTime(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.ChunkCount, this.roundCount) as System.Security.Cryptography.ICryptoTransform;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			return new CounterCipher(rgbKey, rgbIV, this.ModeValue, this.PaddingValue, this.ChunkCount, this.roundCount) as System.Security.Cryptography.ICryptoTransform;
		}

		/// <summary>
		/// Values for the variant argument of TeaCipher's block routines: 0 selects the first round
		/// formula, any other value the second.
		/// </summary>
		public const int FirstVariant = 0;

		public const int SecondVariant = 1;

		private int roundCount;
	}
}
