#pragma warning disable 1591

namespace Asn1Codec
{
	using System.Security.Cryptography;

	/// <summary>
	/// AES block transform with a 16 byte block.
	/// </summary>
	internal sealed class Block16CipherTransform : BlockCipherModeBase
	{
		private uint[] expandedEncryptionKey;
		private int roundCount;

		/// <summary>
		/// Creates a new instance of the transform.
		/// </summary>
		/// <param name="rgbKey">The key.</param>
		/// <param name="rgbIV">Algorithm specific initialization vector.</param>
		internal Block16CipherTransform(byte[] rgbKey, byte[] rgbIV, CipherMode mode, PaddingMode padding) : base(rgbIV, 16, 16, mode, padding)
		{
			// Room for the largest expanded key; W returns the round count for the given key
			// length.
			expandedEncryptionKey = new uint[64];
			roundCount = 10;

			// CFB and OFB only use the forward direction, so they expand the key into the other
			// schedule argument than the block modes.
			if(_cipherMode == CipherMode.CFB || _cipherMode == CipherMode.OFB)
			{
				roundCount = AesAlgorithm.W(rgbKey,expandedEncryptionKey,new uint[64]);
			}
			else
			{
				roundCount = AesAlgorithm.W(rgbKey,new uint[64],expandedEncryptionKey);
			}

			_useCng = true;
			_initialized = true;
		}

		protected override void ProcessBlock()
		{
			// Must follow the same mode test as the constructor so the step uses the schedule that
			// was filled.
			if(_cipherMode == CipherMode.CFB || _cipherMode == CipherMode.OFB)
			{
				AesAlgorithm.l(_buff, expandedEncryptionKey, roundCount);
			}
			else
			{
				AesAlgorithm.R(_buff, expandedEncryptionKey, roundCount);
			}
		}
	}
}

#pragma warning restore 1591
