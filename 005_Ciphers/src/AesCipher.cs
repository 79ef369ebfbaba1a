/*
 * Configures a cipher on top of DesAlgorithm that accepts 128- or 192-bit keys. It gives the key,
 * IV, mode and padding to separate encryptor and decryptor transforms. Setting the key runs
 * DesAlgorithm.ValidateKey on each 8-byte section of the stored key. The static helpers make their
 * wrapped call only when their two guard arguments XOR to a fixed value, and otherwise return a
 * fixed default.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using FormatTemplate = Asn1Codec.FormatParser;

namespace Ciphers
{
	internal class AesCipher : DesAlgorithm
	{
		[StructLayout (LayoutKind.Auto)]
		internal struct PendingOperation
		{
			internal FormatTemplate Handle;

			internal int Offset;

			internal FeedNode Owner;
		}

		public AesCipher ()
		{
			// Minimum 128, maximum 192 and step 64 allow only 16- or 24-byte keys.
			base.LegalKeySizesValue = new KeySizes[1] {
				new KeySizes (128, 192, 64)
			};
			KeySizeValue = 128;
		}

		public override ICryptoTransform CreateDecryptor (byte[] key, byte[] iv)
		{
			ExpandedKeyCipher decryptor = new ExpandedKeyCipher (key, iv, ModeValue, PaddingValue);
			return decryptor;
		}

		public override ICryptoTransform CreateEncryptor (byte[] key, byte[] iv)
		{
			DualKeyCipher encryptor = new DualKeyCipher (key, iv, ModeValue, PaddingValue);
			return encryptor;
		}

		public override void SetKeyBytes (byte[] key)
		{
			base.SetKeyBytes (key);
			DesAlgorithm.ValidateKey (KeyValue, 0);
			DesAlgorithm.ValidateKey (KeyValue, 8);
			// A 16-byte key is checked at offsets 0 and 8 only; a 24-byte key also has its third
			// section at offset 16 checked.
			if (KeyValue.Length == 24) {
				DesAlgorithm.ValidateKey (KeyValue, 16);
			}
		}

		internal static Guid NewGuidValue (short key, char check)
		{
			if (((key ^ check) - 54) != 0) {
				return default(Guid);
			}
			return Guid.NewGuid ();
		}

		internal static bool PollSocket<T0> (T0 socket, int microSeconds, SelectMode mode, short key, short check) where T0 : Socket
		{
			if (((check ^ key) - 116) != 0) {
				return true;
			}
			return socket.Poll (microSeconds, mode);
		}
	}
}
