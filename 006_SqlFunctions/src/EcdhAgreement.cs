/*
 * Performs an elliptic-curve key agreement behind the KeyAgreement interface, keeping a local key
 * and a peer key as KeyBlob values. A caller first fixes the curve through SetCurveId or
 * SetCurveFromTlsId, which creates the peer blob. GenerateRandomPrivate then makes a local key on
 * that curve, and SetPeerPublicBytes or SetPublicPoint fills in the peer point. GetSharedSecret
 * checks that both blobs have the same bri value before passing the local U and the peer blob to
 * EcdsaCngKey.DeriveSecret. Two static tables translate curve ids between two numberings, one of
 * which is what bri holds.
 */
using System.Security.Cryptography;
using BigNumber = Asn1Codec.BigNumber;

namespace SqlFunctions
{
	internal sealed class EcdhAgreement : KeyAgreement
	{
		public override byte[] GetPublicValueBytes()
		{
			// Needs a local key from GenerateRandomPrivate or SetPrivateKey first, since
			// privateKey starts null.
			byte[] array = EcdsaCngKey.EncodePoint(false, this.privateKey.F, this.privateKey.h);
			return array;
		}

		public override byte[] GetPaddedPublicValue()
		{
			// No padding is added here; the result is the same encoding GetPublicValueBytes
			// produces.
			byte[] array = this.GetPublicValueBytes();
			return array;
		}

		public override void SetPublicValue(BigNumber value)
		{
		}

		public override void SetPeerValue(BigNumber value)
		{
		}

		public override void ComputeSharedSecret()
		{
		}

		public override void GenerateRandomPrivate(int num)
		{
			// The num argument is ignored; the curve is taken from the peer blob instead.
			this.GenerateEphemeralKey();
		}

		public override byte[] GetSharedSecret()
		{
			// Both blobs are needed: the local one is checked here, and the peer one must already
			// exist from SetCurveId.
			bool flag = this.privateKey == null;
			if (flag)
			{
				throw new CryptographicException("Private key is missing. Should not happen.");
			}
			// Keys on different curves cannot agree, so a mismatch in bri is rejected before any
			// derivation.
			bool flag2 = this.privateKey.bri != this.peerKey.bri;
			if (flag2)
			{
				throw new CryptographicException("Not on the same curve. Should not happen.");
			}
			byte[] array = EcdsaCngKey.DeriveSecret(this.privateKey.U, this.peerKey, false);
			return array;
		}

		public override byte[] GetSharedSecretCopy()
		{
			// Returns whatever GetSharedSecret derives and adds no copy of its own.
			byte[] array = this.GetSharedSecret();
			return array;
		}

		public void GenerateEphemeralKey()
		{
			// Reads peerKey.bri, so SetCurveId or SetCurveFromTlsId must run before this.
			EcdsaCngKey key = (EcdsaCngKey)CryptoHelper.CreateAsymmetric("ecdh");
			key.SetEphemeral(false);
			key.SetCurveId(this.peerKey.bri);
			this.privateKey = key.Oe(true);
		}

		public void SetPrivateKey(KeyBlob keyBlob)
		{
			this.privateKey = keyBlob;
		}

		public override void SetPeerPublicBytes(byte[] array)
		{
			// Everything after the first byte is split into two equal halves; for example, a
			// 65-byte input gives two 32-byte arrays.
			int num = (array.Length - 1) / 2;
			byte[] array2 = new byte[num];
			byte[] array3 = new byte[num];
			EcdsaCngKey.DecodePoint(array, ref array2, ref array3);
			this.SetPublicPoint(array2, array3);
		}

		public void SetPublicPoint(byte[] array, byte[] array2)
		{
			this.peerKey.F = array;
			this.peerKey.h = array2;
			// KeyBitLength gets the byte length of the first array, or 0 when that array is null.
			this.KeyBitLength = ((array == null) ? 0 : array.Length);
		}

		public void SetCurveId(int num)
		{
			// Creates the peer blob on first use, which is what makes later peerKey access valid.
			bool flag = this.peerKey == null;
			if (flag)
			{
				this.peerKey = new KeyBlob();
			}
			this.peerKey.bri = num;
		}

		public void SetCurveFromTlsId(int num, bool flag)
		{
			// The incoming id is translated through ToTlsCurveId, and only the translated value is
			// kept in bri.
			int num2 = EcdhAgreement.ToTlsCurveId(num);
			this.SetCurveId(num2);
			bool flag2 = flag;
			if (flag2)
			{
				// When flag is set, DeclaredKeySize receives the untranslated id.
				this.DeclaredKeySize = num;
			}
		}

		public int GetModulusBytes()
		{
			// Undoes the translation made in SetCurveFromTlsId: an input of 23 is stored in bri as
			// 0 and comes back here as 23.
			int num = EcdhAgreement.ToInternalCurveId(this.peerKey.bri);
			return num;
		}

		public static int ToInternalCurveId(int ch)
		{
			int num;
			// This is the inverse of ToTlsCurveId for every id it accepts; any other input throws
			// AuthException.
			switch (ch)
			{
			case 0:
				num = 23;
				break;
			case 1:
				num = 24;
				break;
			case 2:
				num = 25;
				break;
			case 7:
				num = 15;
				break;
			case 8:
				num = 16;
				break;
			case 9:
				num = 17;
				break;
			case 10:
				num = 18;
				break;
			case 11:
				num = 19;
				break;
			case 12:
				num = 20;
				break;
			case 13:
				num = 21;
				break;
			case 14:
				num = 22;
				break;
			case 19:
				num = 1;
				break;
			case 20:
				num = 2;
				break;
			case 21:
				num = 3;
				break;
			case 22:
				num = 4;
				break;
			case 23:
				num = 5;
				break;
			case 24:
				num = 6;
				break;
			case 25:
				num = 7;
				break;
			case 26:
				num = 8;
				break;
			case 27:
				num = 9;
				break;
			case 28:
				num = 10;
				break;
			case 29:
				num = 11;
				break;
			case 30:
				num = 12;
				break;
			case 31:
				num = 13;
				break;
			case 32:
				num = 14;
				break;
			case 80:
				num = 65281;
				break;
			default:
				throw new AuthException("Unknown ECC curve id.");
			}
			return num;
		}

		public static int ToTlsCurveId(int ch)
		{
			int num;
			// Ids 26 to 30 and all unlisted ids throw AuthException. Both 65281 and 65282 map to
			// 80, but ToInternalCurveId maps 80 back only to 65281.
			switch (ch)
			{
			case 1:
				num = 19;
				break;
			case 2:
				num = 20;
				break;
			case 3:
				num = 21;
				break;
			case 4:
				num = 22;
				break;
			case 5:
				num = 23;
				break;
			case 6:
				num = 24;
				break;
			case 7:
				num = 25;
				break;
			case 8:
				num = 26;
				break;
			case 9:
				num = 27;
				break;
			case 10:
				num = 28;
				break;
			case 11:
				num = 29;
				break;
			case 12:
				num = 30;
				break;
			case 13:
				num = 31;
				break;
			case 14:
				num = 32;
				break;
			case 15:
				num = 7;
				break;
			case 16:
				num = 8;
				break;
			case 17:
				num = 9;
				break;
			case 18:
				num = 10;
				break;
			case 19:
				num = 11;
				break;
			case 20:
				num = 12;
				break;
			case 21:
				num = 13;
				break;
			case 22:
				num = 14;
				break;
			case 23:
				num = 0;
				break;
			case 24:
				num = 1;
				break;
			case 25:
				num = 2;
				break;
			case 26:
				throw new AuthException("Unknown TLS ECC curve id.");
			case 27:
				throw new AuthException("Unknown TLS ECC curve id.");
			case 28:
				throw new AuthException("Unknown TLS ECC curve id.");
			case 29:
				throw new AuthException("Unknown TLS ECC curve id.");
			case 30:
				throw new AuthException("Unknown TLS ECC curve id.");
			case 65282:
				num = 80;
				break;
			case 65281:
				num = 80;
				break;
			default:
				throw new AuthException("Unknown TLS ECC curve id.");
			}
			return num;
		}

		/// <summary>
		/// Both fields start null: privateKey is set by GenerateEphemeralKey or SetPrivateKey, and
		/// peerKey is created by SetCurveId.
		/// </summary>
		private KeyBlob privateKey = null;

		private KeyBlob peerKey = null;
	}
}
