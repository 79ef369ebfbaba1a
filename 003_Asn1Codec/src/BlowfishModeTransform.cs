/*
 * Supplies the BlowfishAlgorithm block step to BlockCipherModeBase, using an 18-entry round key
 * array and four 256-entry S-boxes that K fills from the session key once, in the constructor.
 */
namespace Asn1Codec
{
	using System.Security.Cryptography;

	internal sealed class BlowfishModeTransform : BlockCipherModeBase
	{
		private uint[] roundKeys;
		private uint[] sbox1;
		private uint[] sbox2;
		private uint[] sbox3;
		private uint[] sbox4;

		/// <summary>
        /// Construct
		/// </summary>
		/// <param name="sessionKey">The session key</param>
		/// <param name="IV">Algorithm Specific initialization vector</param>
        internal BlowfishModeTransform(byte[] sessionKey, byte[] IV, CipherMode mode, PaddingMode padding) : base(IV, 8, 8, mode, padding)
        {
			this.roundKeys = new uint[18];
			this.sbox1 = new uint[256];
			this.sbox2 = new uint[256];
			this.sbox3 = new uint[256];
			this.sbox4 = new uint[256];

			BlowfishAlgorithm.K(sessionKey, roundKeys, sbox1, sbox2, sbox3, sbox4);

			_useCng = true;
			_initialized = true;
        }

		protected override void ProcessBlock()
		{
			// CFB and OFB call c for both directions, since those modes only run the block step
			// one way; every other mode calls b.
			if(base._cipherMode == CipherMode.CFB || base._cipherMode == CipherMode.OFB)
			{
				BlowfishAlgorithm.c(base._buff, this.roundKeys, this.sbox1, this.sbox2, this.sbox3, this.sbox4);
			}
			else
			{
				BlowfishAlgorithm.b(base._buff, this.roundKeys, this.sbox1, this.sbox2, this.sbox3, this.sbox4);
			}
		}
	}
}
