/*
 * Performs elliptic-curve Diffie-Hellman key agreement behind the DhKeyAgreement interface. The
 * peer side has to be set up first: SetNamedCurve or SetCurveId creates the peer record and fixes
 * its curve, and SetRemoteValue then splits the peer's encoded point into two halves that
 * SetPublicValue stores. The local key pair comes either from GenerateRandomExponent, which builds
 * a new pair on the peer's curve, or from SetKeyPair. GetSecretBytes checks that both keys share a
 * curve and derives the secret through EcMath, and ExportBytes encodes the local public point. Two
 * static switches translate curve ids between two integer numberings.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class EcdhKeyExchange : DhKeyAgreement
	{
		/// <summary>
		/// Holds the peer's curve id in S and its two coordinate arrays in W and i; it stays null
		/// until SetCurveId or SetNamedCurve runs, so every method that reads it needs one of those
		/// called first.
		/// </summary>
		private CertificateInfo2 peerKey;

		/// <summary>
		/// Its S field holds the local key pair; it is null from construction until GetGenerator or
		/// SetKeyPair fills it.
		/// </summary>
		private MessageFormatter.KeyContext keyContext;

		public override byte[] ExportBytes()
		{
			// Encodes the local key's W and i through EcMath.a; the as-cast yields null if the
			// result is not a byte array.
			object obj = EcMath.a(false, this.keyContext.S.W, this.keyContext.S.i);
			return obj as byte[];
		}

		public override byte[] GetPaddedPublicValue()
		{
			object obj = this.ExportBytes();
			return (byte[])obj;
		}

		public override void AssignLocal(BigNumber2 value)
		{
		}

		public override void AssignRemote(BigNumber2 value)
		{
		}

		public override void ComputeSecret()
		{
		}

		public override void GenerateRandomExponent(int bits)
		{
			// The bits argument is ignored, because the key size follows from the curve already
			// stored on peerKey.
			this.GetGenerator();
		}

		public override byte[] GetSecretBytes()
		{
			if (this.keyContext.S == null)
			{
				throw new CryptographicException("Private key is missing. Should not happen.");
			}
			// Compares the curve id of the local pair with the peer's curve id, so a secret is
			// never derived from keys on different curves.
			if (this.keyContext.S.S != this.peerKey.S)
			{
				throw new CryptographicException("Not on the same curve. Should not happen.");
			}
			object obj = EcMath.R(this.keyContext.S.j, this.peerKey, false);
			return obj as byte[];
		}

		public override byte[] GetSecretBytesNormalized()
		{
			Array array = this.GetSecretBytes();
			return array as byte[];
		}

		public void GetGenerator()
		{
			// Builds a new ECDH algorithm object, sets it up with the peer's curve id, and stores
			// the key pair it returns as the local key. This dereferences peerKey, so the curve
			// must be set first.
			AgreementBase agreement = (EcMath)(object)CryptoBridge.CreateAsymmetricAlgorithm("ecdh");
			(agreement as EcMath).k(false);
			(agreement as EcMath).z(this.peerKey.S);
			this.keyContext.S = (CertificateInfo2)((EcMath)agreement).c(true);
		}

		public void SetKeyPair(CertificateInfo2 keyPair)
		{
			this.keyContext.S = keyPair;
		}

		public override void SetRemoteValue(byte[] publicValue)
		{
			// Treats the input as one leading byte plus two equal halves. For example, a 65-byte
			// value gives (65 - 1) / 2 = 32, so two 32-byte arrays are passed by ref to EcMath.N.
			int num = (publicValue.Length - 1) / 2;
			byte[] array = new byte[num];
			byte[] array2 = new byte[num];
			EcMath.N(publicValue, ref array, ref array2);
			this.SetPublicValue(array, array2);
		}

		public void SetPublicValue(byte[] xBytes, byte[] yBytes)
		{
			this.peerKey.W = xBytes;
			this.peerKey.i = yBytes;
			// Records the byte length of the x value, for example 32, and 0 when xBytes is null.
			this.PrimeBits = ((xBytes != null) ? xBytes.Length : 0);
		}

		public void SetCurveId(int curveId)
		{
			// The peer record is created lazily, so calling this more than once keeps any
			// coordinates already stored and only replaces the curve id.
			if (this.peerKey == null)
			{
				this.peerKey = new CertificateInfo2();
			}
			this.peerKey.S = curveId;
		}

		public void SetNamedCurve(int tlsCurveId, bool setKeySize)
		{
			int curveId = EcdhKeyExchange.ToTlsCurveId(tlsCurveId);
			this.SetCurveId(curveId);
			if (setKeySize)
			{
				// KeySize receives the caller's id as given, not the converted one.
				this.KeySize = tlsCurveId;
			}
		}

		public int GetModulus()
		{
			int result = EcdhKeyExchange.ToEcCurveId(this.peerKey.S);
			return result;
		}

		/// <summary>
		/// Maps ids through a nested range search. For example, 19 returns 1 and 80 returns 65281;
		/// any id without a case, such as 3 or 33, throws PgpException.
		/// </summary>
		public static int ToEcCurveId(int curveId)
		{
			int result;
			if (curveId <= 22)
			{
				if (curveId <= 11)
				{
					if (curveId <= 2)
					{
						if (curveId == 0)
						{
							result = 23;
							return result;
						}
						if (curveId == 1)
						{
							result = 24;
							return result;
						}
						if (curveId == 2)
						{
							result = 25;
							return result;
						}
					}
					else
					{
						switch (curveId)
						{
						case 7:
							result = 15;
							return result;
						case 8:
							result = 16;
							return result;
						case 9:
							result = 17;
							return result;
						case 10:
							result = 18;
							return result;
						case 11:
							result = 19;
							return result;
						}
					}
				}
				else if (curveId <= 14)
				{
					switch (curveId)
					{
					case 12:
						result = 20;
						return result;
					case 13:
						result = 21;
						return result;
					case 14:
						result = 22;
						return result;
					}
				}
				else if (curveId <= 20)
				{
					if (curveId == 19)
					{
						result = 1;
						return result;
					}
					if (curveId == 20)
					{
						result = 2;
						return result;
					}
				}
				else
				{
					if (curveId == 21)
					{
						result = 3;
						return result;
					}
					if (curveId == 22)
					{
						result = 4;
						return result;
					}
				}
			}
			else if (curveId <= 29)
			{
				switch (curveId)
				{
				case 23:
					result = 5;
					return result;
				case 24:
					result = 6;
					return result;
				case 25:
					result = 7;
					return result;
				case 26:
					result = 8;
					return result;
				case 27:
					result = 9;
					return result;
				case 28:
					result = 10;
					return result;
				case 29:
					result = 11;
					return result;
				}
			}
			else
			{
				if (curveId == 30)
				{
					result = 12;
					return result;
				}
				if (curveId == 31)
				{
					result = 13;
					return result;
				}
				if (curveId == 32)
				{
					result = 14;
					return result;
				}
				if (curveId == 80)
				{
					result = 65281;
					return result;
				}
			}
			throw new PgpException("Unknown ECC curve id.");
		}

		/// <summary>
		/// Mostly the inverse of ToEcCurveId: 1 returns 19 and 15 returns 7. Both 65281 and 65282
		/// return 80, so 65282 comes back from ToEcCurveId as 65281.
		/// </summary>
		public static int ToTlsCurveId(int tlsCurveId)
		{
			int result;
			switch (tlsCurveId)
			{
			case 1:
				result = 19;
				break;
			case 2:
				result = 20;
				break;
			case 3:
				result = 21;
				break;
			case 4:
				result = 22;
				break;
			case 5:
				result = 23;
				break;
			case 6:
				result = 24;
				break;
			case 7:
				result = 25;
				break;
			case 8:
				result = 26;
				break;
			case 9:
				result = 27;
				break;
			case 10:
				result = 28;
				break;
			case 11:
				result = 29;
				break;
			case 12:
				result = 30;
				break;
			case 13:
				result = 31;
				break;
			case 14:
				result = 32;
				break;
			case 15:
				result = 7;
				break;
			case 16:
				result = 8;
				break;
			case 17:
				result = 9;
				break;
			case 18:
				result = 10;
				break;
			case 19:
				result = 11;
				break;
			case 20:
				result = 12;
				break;
			case 21:
				result = 13;
				break;
			case 22:
				result = 14;
				break;
			case 23:
				result = 0;
				break;
			case 24:
				result = 1;
				break;
			case 25:
				result = 2;
				break;
			default:
				switch (tlsCurveId)
				{
				case 65281:
					result = 80;
					break;
				case 65282:
					result = 80;
					break;
				default:
					throw new PgpException("Unknown TLS ECC curve id.");
				}
				break;
			}
			return result;
		}

		/// <summary>
		/// Starts with an empty key context and no peer, so the curve must be set before
		/// GetGenerator, SetPublicValue or GetSecretBytes can run.
		/// </summary>
		public EcdhKeyExchange()
		{
			this.keyContext = new MessageFormatter.KeyContext();
			CertificateInfo2 keyPair = null;
			this.keyContext.S = (keyPair as CertificateInfo2);
			this.peerKey = null;
		}

		internal sealed class KeyContextHolder
		{
			internal SymmetricParameter Parameters;

			internal ByteBuffer2 Agreement;

			internal KeyContextHolder()
			{
			}
		}
	}
}
