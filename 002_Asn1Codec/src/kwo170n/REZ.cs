/*
 * Describes a block cipher with a 128-bit key, a 64-bit block, CBC mode and no padding. It hands
 * key, IV, mode, padding and a round count to RRk for encryption or to RRn for decryption. The
 * round count lives in settings.A, starts at 64, and can be changed with S before transforms are
 * created.
 */
using System.Security.Cryptography;
namespace kwo170n;

internal class REZ : Eug
	{
		private JsonWriterState.q settings;

public REZ()
		{
			settings = new JsonWriterState.q();
			settings.A = 0;
			LegalKeySizesValue = new KeySizes[1]
			{
				new KeySizes(128, 128, 0)
			};
			LegalBlockSizesValue = new KeySizes[1]
			{
				new KeySizes(64, 64, 0)
			};
			settings.A = 64;
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}

		/// <summary>
		/// Requests KeySizeValue/8 bytes (16 at the default size) from EZd.yR and passes them to
		/// Gx.
		/// </summary>
		public override void GenerateKey()
		{
			Gx(EZd.yR(KeySizeValue / 8));
		}

		/// <summary>
		/// The IV length follows FeedbackSizeValue, which is 8 bytes by default.
		/// </summary>
		public override void GenerateIV()
		{
			Gl(EZd.yR(FeedbackSizeValue / 8));
		}

public void S(int rounds)
		{
			settings.A = rounds;
		}

		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			object result = new RRn(rgbKey, rgbIV, ModeValue, PaddingValue, settings.A);
			return (ICryptoTransform)result;
		}

		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			object result = new RRk(rgbKey, rgbIV, ModeValue, PaddingValue, settings.A);
			return result as ICryptoTransform;
		}
	}
