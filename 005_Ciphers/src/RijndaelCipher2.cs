/*
 * Configures a cipher with a fixed 128-bit block, 256-bit default key, CBC mode and no padding. It
 * passes key, IV, mode and padding to separate decryptor and encryptor transforms. Generated keys
 * and IVs come from CryptoBridge random bytes sized from the current key and feedback sizes.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Management;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows.Forms;
using MelmeTro;
using CryptoBridge = Asn1Codec.CryptoHelper3;

namespace Ciphers
{
	internal class RijndaelCipher2 : CipherBase
	{
		public RijndaelCipher2 ()
		{
			// Step 8 allows every byte length from 16 through 32.
			base.LegalKeySizesValue = new KeySizes[1] {
				new KeySizes (128, 256, 8)
			};
			base.LegalBlockSizesValue = new KeySizes[1] {
				new KeySizes (128, 128, 0)
			};
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor (byte[] key, byte[] iv)
		{
			ICryptoTransform cryptoTransform = new WideStateModeCipher (key, iv, ModeValue, PaddingValue);
			return cryptoTransform;
		}

		public override ICryptoTransform CreateEncryptor (byte[] key, byte[] iv)
		{
			ICryptoTransform cryptoTransform = new WideStateCipher (key, iv, ModeValue, PaddingValue);
			return cryptoTransform;
		}

		public override void GenerateKey ()
		{
			// With the default 256-bit key size this requests 32 random bytes. The IV below uses
			// the 128-bit feedback size, so it requests 16.
			SetKeyBytes (CryptoBridge.GenerateRandomBytes (KeySizeValue / 8));
		}

		public override void GenerateIV ()
		{
			InitVector (CryptoBridge.GenerateRandomBytes (FeedbackSizeValue / 8));
		}

		public override void SetKeyBytes (byte[] key)
		{
			base.SetKeyBytes (key);
		}
	}
}
