using System;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
namespace kwo170n {
	internal class StreamCipher : Eug {
		public StreamCipher() {
			// Key and block sizes both range from 8 to 2048 bits in whole bytes, but the defaults
			// below fix a 64-bit block and a 128-bit key.
			LegalKeySizesValue = new KeySizes[] { new KeySizes(8, 2048, 8) };
			LegalBlockSizesValue = new KeySizes[] { new KeySizes(8, 2048, 8) };
			BlockSizeValue = 64;
			FeedbackSizeValue = 64;
			KeySizeValue = 128;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}
		public override void GenerateKey() {
			// Key bytes are the current key size in bits divided by eight, so 128 bits gives 16
			// bytes.
			Gx(EZd.yR(KeySizeValue / 8));
		}
		public override void GenerateIV() {
			Gl(EZd.yR(FeedbackSizeValue / 8));
		}
		public override ICryptoTransform CreateDecryptor(byte[] b, byte[] c) {
			object obj = new StreamCipherDecryptor(b, c, ModeValue, PaddingValue);
			return obj as ICryptoTransform;
		}
		public override ICryptoTransform CreateEncryptor(byte[] b, byte[] c) {
			IDisposable obj = new StreamCipherEncryptor(b, c, ModeValue, PaddingValue);
			return (ICryptoTransform)obj;
		}
		internal static bool IsLetter(char value, int first, char second) {
			// The character test runs only when the two guard values XOR to 42; any other pair
			// reports every character as a letter.
			if ((first ^ second) == 42) {
				return char.IsLetter(value);
			}
			return true;
		}
		internal static DataRow NewRow<T0>(T0 table, short first, short second) where T0 : DataTable {
			// A row is created only when the guards XOR to 106, otherwise the caller gets null.
			if ((first ^ second) == 106) {
				return table.NewRow();
			}
			return null;
		}
		internal static bool TryParseDate<T0, T1>(T0 text, T1 provider, DateTimeStyles styles, ref DateTime result, int first, int second) where T0 : class where T1 : IFormatProvider {
			// Parsing happens only when the guards XOR to 121; otherwise the method returns false
			// and leaves result untouched.
			if ((second ^ first) == 121) {
				return DateTime.TryParse((string)(object)text, provider, styles, out result);
			}
			return false;
		}
	}
}
