/*
 * Supplies the Cast5Algorithm step to EncryptModeBase: V fills 16 subkeys and a 16-byte array from
 * the key once, and ProcessBuffer passes both to d along with _buff.
 */
namespace Asn1Codec
{
	using System.Security.Cryptography;

	internal sealed class KeyedBlockTransform : EncryptModeBase
	{
		private ArchiveStates.KeyHolder8 ourBlowfish;
		private uint[] subKeys;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="IV"></param>
		/// <param name="mode"></param>
		/// <param name="padding"></param>
		internal KeyedBlockTransform(byte[] key, byte[] IV, CipherMode mode, PaddingMode padding) : base(IV, 8, 8, mode, padding)
		{
			ourBlowfish			= new ArchiveStates.KeyHolder8();
			subKeys				= new uint[16];
			ourBlowfish.h		= new byte[16];
			ourBlowfish.Y		= 16;

			int Result			= Cast5Algorithm.V(key,subKeys,ourBlowfish.h);
			// The 16 stored above is replaced by V's return value, which d then receives as its
			// last argument on every block.
			ourBlowfish.Y		= Result;
            _useCng = true;
            _initialized = true;
        }

		/// <summary>
		/// Encrypt.
		/// </summary>
		protected override void ProcessBuffer()
		{
			Cast5Algorithm.d(_buff,subKeys,ourBlowfish.h,ourBlowfish.Y);
		}
	}
}
