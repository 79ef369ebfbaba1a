/*
 * Supplies the BlowfishAlgorithm step to CipherModeTransform with the same layout as
 * BlowfishModeTransform: K fills the round keys and S-boxes once, and ProcessBuffer transforms
 * _buff with them.
 */
#pragma warning disable 1591

namespace Asn1Codec
{
	using System.Security.Cryptography;

	internal sealed class BlowfishTransform : CipherModeTransform
	{
		private uint[] roundKeys;
		private uint[] sbox1;
		private uint[] sbox2;
		private uint[] sbox3;
		private uint[] sbox4;

		/// <summary>
        /// Construct
		/// </summary>
		/// <param name="sessionKey"></param>
		/// <param name="IV"></param>
		internal BlowfishTransform(byte[] sessionKey, byte[] IV, CipherMode mode, PaddingMode padding) : base(IV, 8, 8, mode, padding)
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

		protected override void ProcessBuffer()
		{
			// Unlike BlowfishModeTransform, c is applied whatever the cipher mode.
			BlowfishAlgorithm.c(_buff, roundKeys, sbox1, sbox2, sbox3, sbox4);
		}
	}
}

#pragma warning restore 1591
