/*
 * Supplies the Cast5Algorithm step to PaddedCipherTransform, keyed once by V into 16 subkeys and a
 * 16-byte buffer, with V's return value kept in expandedKeyLength for every block call.
 */
namespace Asn1Codec
{
	using System;
	using System.Security.Cryptography;

	internal sealed class KeyedModeTransform : PaddedCipherTransform
	{
		private DataSource.KeyState ourBlowfish;
		private int expandedKeyLength;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="IV"></param>
		/// <param name="mode"></param>
		/// <param name="padding"></param>
		internal KeyedModeTransform(byte[] key, byte[] IV, CipherMode mode, PaddingMode padding) : base(IV, 8, 8, mode, padding)
		{
			ourBlowfish				= new DataSource.KeyState();
			ourBlowfish.Keys		= new uint[16];
			ourBlowfish.Buffer		= new byte[16];
			expandedKeyLength	= 16;

			expandedKeyLength	= Cast5Algorithm.V(key,ourBlowfish.Keys,ourBlowfish.Buffer);

            _useCng = true;
            _initialized = true;
        }

		/// <summary>
		/// Transforms one block.
		/// </summary>
		protected override void ProcessBlock()
		{
			// CFB and OFB call d whatever the direction; other modes call A; both get the same
			// keys, buffer and expandedKeyLength.
			if(_cipherMode == CipherMode.CFB || _cipherMode == CipherMode.OFB)
			{
				Cast5Algorithm.d(_buff,ourBlowfish.Keys,ourBlowfish.Buffer,expandedKeyLength);
			}
			else
			{
				Cast5Algorithm.A(_buff,ourBlowfish.Keys,ourBlowfish.Buffer,expandedKeyLength);
			}
		}
	}
}
