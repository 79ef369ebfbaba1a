/*
 * Holds a public-key encrypted session key packet with tag 1. Its fields are a version byte that
 * parsing only accepts as 3, an 8-byte key id in Body2, a public-key algorithm number, one or two
 * encrypted values, a symmetric algorithm byte, and the session key in Scratch. Setters call Start
 * when a value changes, and most getters call Process first. EncryptSessionKey turns the symmetric
 * byte and Scratch into RSA or ElGamal ciphertext, stored as the first and second values.
 * DecryptSessionKey reverses this and checks a trailer. WriteBody and OnFinish write and read the
 * same field order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal sealed class PublicKeyEncryptedSessionKeyPacket : Packet
	{
		private int version;

		private int publicKeyAlgorithm;

		/// <summary>
		/// Second encrypted value. It is only filled and written for algorithm 16, where it holds
		/// the second ElGamal ciphertext part, and GetTag returns it.
		/// </summary>
		private ByteBuffer2 secondValue;

		/// <summary>
		/// Its r byte is the symmetric algorithm number. The constructor starts it at 3, and
		/// DecryptSessionKey overwrites it from the first decrypted byte.
		/// </summary>
		private ConfigReader.SymmetricState symmetricState;

		public PublicKeyEncryptedSessionKeyPacket()
		{
			// Defaults are tag 1, version 3, public-key algorithm 1 and symmetric byte 3.
			symmetricState = new ConfigReader.SymmetricState();
			Body2 = new ByteBuffer2();
			base.Payload2 = new ByteBuffer2();
			secondValue = new ByteBuffer2();
			Scratch = new ByteBuffer2();
			SetTag(1);
			version = 3;
			publicKeyAlgorithm = 1;
			byte b = 3;
			symmetricState.r = b;
		}

		/// <summary>
		/// Returns the version field after Process; nothing is cleared.
		/// </summary>
		public int Reset()
		{
			Process();
			int result = version;
			return result;
		}

		/// <summary>
		/// Returns the Body2 bytes, which OnFinish fills with eight bytes and ToString prints as
		/// the key id.
		/// </summary>
		public byte[] GetNetVersion()
		{
			Process();
			Array array = Body2.j();
			return (byte[])array;
		}

		/// <summary>
		/// When Body2.u returns true for the new bytes, both the store and the Start call are
		/// skipped.
		/// </summary>
		public void SetKeyId(byte[] value, int length)
		{
			bool flag = Body2.u(value, length);
			if (!flag)
			{
				Body2.X(value, length);
				Start();
			}
		}

		public int GetPublicKeyAlgorithm()
		{
			Process();
			int result = publicKeyAlgorithm;
			return result;
		}

		public void SetPublicKeyAlgorithm(int value)
		{
			bool flag = publicKeyAlgorithm == value;
			if (!flag)
			{
				publicKeyAlgorithm = value;
				Start();
			}
		}

		public byte[] GetFirstValue()
		{
			Process();
			object obj = base.Payload2.j();
			return obj as byte[];
		}

		public int GetFirstValueLength()
		{
			Process();
			int result = base.Payload2.S();
			return result;
		}

		/// <summary>
		/// Unlike the key id setter, this setter calls Start without any prior check.
		/// </summary>
		public void SetFirstValue(byte[] value, int length)
		{
			base.Payload2.X(value, length);
			Start();
		}

		public byte[] GetTag()
		{
			Process();
			object obj = secondValue.j();
			return obj as byte[];
		}

		public int GetSecondValueLength()
		{
			Process();
			int result = secondValue.S();
			return result;
		}

		public void SetSecondValue(byte[] value, int length)
		{
			secondValue.X(value, length);
			Start();
		}

		/// <summary>
		/// Returns symmetricState.r without calling Process, unlike the other getters.
		/// </summary>
		public byte MarkIdle()
		{
			byte b = symmetricState.r;
			return b;
		}

		public void SetSymmetricAlgorithm(byte value)
		{
			bool flag = symmetricState.r == value;
			if (!flag)
			{
				PublicKeyEncryptedSessionKeyPacket packet = this;
				byte r = value;
				packet.symmetricState.r = r;
				Start();
			}
		}

		/// <summary>
		/// Reads Scratch without Process. After DecryptSessionKey it holds the recovered middle
		/// bytes, and EncryptSessionKey reads the key to wrap from it.
		/// </summary>
		public byte[] GetEncryptedSessionKey()
		{
			object obj = Scratch.j();
			return (byte[])obj;
		}

		public int IsSubpacketType()
		{
			int result = Scratch.S();
			return result;
		}

		public void SetEncryptedSessionKey(byte[] value, int length)
		{
			bool flag = Scratch.u(value, length);
			if (!flag)
			{
				Scratch.X(value, length);
				Start();
			}
		}

		/// <summary>
		/// Recovers the session key with key parameters that must match the algorithm:
		/// ElGamalParameters for 16, RSAParameters for 1, 2 or 3. A mismatched key or any other
		/// algorithm throws PgpException 508.
		/// </summary>
		public void DecryptSessionKey(object key)
		{
			object sessionData = new ByteBuffer2();
			bool flag = GetPublicKeyAlgorithm() == 16;
			if (flag)
			{
				// ElGamal is refused with code 109 whenever CryptoHelper.W returns true, before
				// the key type is even checked.
				flag = CryptoHelper.W();
				if (flag)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				flag = key is ElGamalParameters;
				if (!flag)
				{
					throw new PgpException(508, "Mismatch key and algorithm, should not happen!");
				}
				ElGamalAlgorithm elGamal = (ElGamalAlgorithm)CryptoBridge.CreateAsymmetricAlgorithm("ElGamal");
				elGamal.ImportParameters((ElGamalParameters)key);
				(sessionData as ByteBuffer2).u(elGamal.Decrypt(new byte[][]
				{
					GetFirstValue(),
					GetTag()
				}));
			}
			else
			{
				flag = GetPublicKeyAlgorithm() == 1 || GetPublicKeyAlgorithm() == 2 || GetPublicKeyAlgorithm() == 3;
				if (flag)
				{
					flag = key is System.Security.Cryptography.RSAParameters;
					if (!flag)
					{
						throw new PgpException(508, "Mismatch key and algorithm, should not happen!");
					}
					RSA rSA = (RSA)CryptoBridge.CreateAsymmetricAlgorithm("RSA");
					BufferedStreamWriter.ImportKey<RSA>(rSA, (System.Security.Cryptography.RSAParameters)key, 392, 'ƾ');
					// RSACryptoServiceProvider instances go through WebSocketConnection.I; any
					// other RSA type goes through FtpSession.DecryptRsaValue.
					flag = !(rSA is System.Security.Cryptography.RSACryptoServiceProvider);
					if (flag)
					{
						(sessionData as ByteBuffer2).u(FtpSession.DecryptRsaValue<System.Security.Cryptography.RSA>(rSA, GetFirstValue(), 110, 16));
					}
					else
					{
						(sessionData as ByteBuffer2).u(WebSocketConnection.I<System.Security.Cryptography.RSACryptoServiceProvider>((System.Security.Cryptography.RSACryptoServiceProvider)rSA, GetFirstValue(), false, '̾', 789));
					}
				}
				else
				{
					throw new PgpException(508, "Unsupported asymmetric algorithm, should not happen!");
				}
			}
			// At least three bytes are needed: one algorithm byte plus the two trailing bytes
			// checked below.
			flag = (sessionData as ByteBuffer2).S() < 3;
			if (flag)
			{
				throw new PgpException(508, "Invalid session key data, should not happen!");
			}
			PublicKeyEncryptedSessionKeyPacket packet = this;
			// The first decrypted byte becomes the symmetric algorithm. It is set directly, so
			// Start is not called.
			byte algorithm = ((ByteBuffer2)sessionData).j()[0];
			packet.symmetricState.r = algorithm;
			// obj takes two bytes from jM at length minus 2, and obj2 takes length minus 3 bytes
			// from jM(1). If S() returns 35, that is jM(33) with 2 bytes and jM(1) with 32 bytes.
			object obj = new ByteBuffer2();
			object obj2 = new ByteBuffer2();
			object obj3 = new ByteBuffer2();
			((ByteBuffer2)obj).X((sessionData as ByteBuffer2).jM((sessionData as ByteBuffer2).S() - 2), 2);
			((ByteBuffer2)obj2).X((sessionData as ByteBuffer2).jM(1), ((ByteBuffer2)sessionData).S() - 3);
			// What CryptoHelper.Dc writes into obj3 for the middle bytes must satisfy obj3.u
			// against the two trailing bytes, or code 130 is thrown.
			CryptoHelper.Dc((obj2 as ByteBuffer2).j(), (obj2 as ByteBuffer2).S(), (ByteBuffer2)obj3);
			flag = ((ByteBuffer2)obj3).u(((ByteBuffer2)obj).j(), ((ByteBuffer2)obj).S());
			if (!flag)
			{
				throw new PgpException(130, "Invalid public key session key.");
			}
			// Only the middle bytes reach Scratch.jX, without the algorithm byte or the trailer.
			Scratch.jX((ByteBuffer2)obj2);
		}

		/// <summary>
		/// Builds sessionData from the symmetric byte, then the Scratch bytes, then whatever
		/// CryptoHelper.Dc writes for those bytes, and encrypts it with the given key. ElGamal
		/// yields two arrays, stored as the first and second values. RSA yields one, and the second
		/// value is set to ProtocolConstants.EmptyBytes with length 0.
		/// </summary>
		public void EncryptSessionKey(object key)
		{
			object sessionData = new ByteBuffer2();
			(sessionData as ByteBuffer2).b(MarkIdle());
			(sessionData as ByteBuffer2).f(Scratch.j(), Scratch.S());
			CryptoHelper.Dc(Scratch.j(), Scratch.S(), (ByteBuffer2)sessionData);
			bool flag = GetPublicKeyAlgorithm() == 16;
			if (flag)
			{
				flag = CryptoHelper.W();
				if (flag)
				{
					throw new PgpException(109, "ElGamal is not a FIPS compliant algorithm.");
				}
				flag = key is ElGamalParameters;
				if (!flag)
				{
					throw new PgpException(508, "Mismatch key and algorithm, should not happen!");
				}
				ElGamalAlgorithm elGamal = (ElGamalAlgorithm)CryptoBridge.CreateAsymmetricAlgorithm("ElGamal");
				elGamal.ImportParameters((ElGamalParameters)key);
				Array array = elGamal.Encrypt((sessionData as ByteBuffer2).j());
				SetFirstValue(((byte[][])array)[0], ((object)array as byte[][])[0].Length);
				SetSecondValue(((object)array as byte[][])[1], ((byte[][])array)[1].Length);
			}
			else
			{
				flag = GetPublicKeyAlgorithm() == 1 || GetPublicKeyAlgorithm() == 2 || GetPublicKeyAlgorithm() == 3;
				if (flag)
				{
					flag = key is System.Security.Cryptography.RSAParameters;
					if (!flag)
					{
						throw new PgpException(508, "Mismatch key and algorithm, should not happen!");
					}
					System.Security.Cryptography.RSA RSA = (RSA)CryptoBridge.CreateAsymmetricAlgorithm("RSA");
					BufferedStreamWriter.ImportKey<System.Security.Cryptography.RSA>(RSA, (System.Security.Cryptography.RSAParameters)key, 389, 'Ƴ');
					object obj = new ByteBuffer2();
					// Provider selection mirrors DecryptSessionKey: RSACryptoServiceProvider goes
					// through WebSocketConnection.I, and other RSA types through
					// FtpSession.DecryptRsaValue.
					bool flag2 = RSA is System.Security.Cryptography.RSACryptoServiceProvider;
					if (flag2)
					{
						(obj as ByteBuffer2).u(WebSocketConnection.I<RSACryptoServiceProvider>((RSACryptoServiceProvider)RSA, (sessionData as ByteBuffer2).j(), false, 'ə', 627));
					}
					else
					{
						(obj as ByteBuffer2).u(FtpSession.DecryptRsaValue<System.Security.Cryptography.RSA>(RSA, (sessionData as ByteBuffer2).j(), 384, 511));
					}
					SetFirstValue((obj as ByteBuffer2).j(), (obj as ByteBuffer2).S());
					SetSecondValue(ProtocolConstants.EmptyBytes, 0);
				}
				else
				{
					throw new PgpException(508, "Unsupported asymmetric algorithm, should not happen!");
				}
			}
		}

		/// <summary>
		/// Writes version (1 byte), the Body2 bytes, algorithm (1 byte), then MPIs. Algorithms 1 to
		/// 3 get the first value, and 16 gets the first and second values. The 113 check on
		/// Payload2 runs after the first three fields are already in output, and any other
		/// algorithm throws 109.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer2 output)
		{
			Packet.WriteNumber(output, version, 1);
			Packet.WriteFixedBytes(output, Body2.j(), Body2.S());
			Packet.WriteNumber(output, publicKeyAlgorithm, 1);
			bool flag = base.Payload2.S() <= 0;
			if (flag)
			{
				throw new PgpException(113, CryptoHelper.qW(113));
			}
			flag = (publicKeyAlgorithm == 1 || publicKeyAlgorithm == 2 || publicKeyAlgorithm == 3);
			if (flag)
			{
				Packet.WriteMpiBytes(output, base.Payload2.j(), base.Payload2.S());
			}
			else
			{
				flag = (publicKeyAlgorithm == 16);
				if (flag)
				{
					Packet.WriteMpiBytes(output, base.Payload2.j(), base.Payload2.S());
					Packet.WriteMpiBytes(output, secondValue.j(), secondValue.S());
				}
				else
				{
					object obj = new ByteBuffer2();
					(obj as ByteBuffer2).i("Unsupport public-key algorithms: ");
					(obj as ByteBuffer2).O(CryptoHelper.qE(publicKeyAlgorithm));
					throw new PgpException(109, (obj as ByteBuffer2).Q());
				}
			}
		}

		/// <summary>
		/// Parses fields in WriteBody's order, and any version other than 3 throws 108. Payload2
		/// and secondValue pass through K before any MPI is read. An algorithm outside 1 to 3 and
		/// 16 leaves them that way without error here.
		/// </summary>
		protected internal override void OnFinish()
		{
			version = ReadNumber(1);
			bool flag = version != 3;
			if (flag)
			{
				throw new PgpException(108, "Unsupport version of Public-Key Encrypted Session Key Packet.");
			}
			Body2.K();
			WriteEightBytes(Body2);
			publicKeyAlgorithm = ReadNumber(1);
			base.Payload2.K();
			secondValue.K();
			flag = (publicKeyAlgorithm == 1 || publicKeyAlgorithm == 2 || publicKeyAlgorithm == 3);
			if (flag)
			{
				WriteMpi(base.Payload2);
			}
			else
			{
				flag = (publicKeyAlgorithm == 16);
				if (flag)
				{
					WriteMpi(base.Payload2);
					WriteMpi(secondValue);
				}
			}
		}

		/// <summary>
		/// Appends labelled fields to Output after base.ToString and returns Output.Q(). The
		/// symmetric byte comes from MarkIdle, so it shows 3 until it is set or decrypted.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Output.O("\r\n\tVersion: ");
			Output.S(Reset());
			Output.O("\r\n\tKeyId: ");
			CryptoHelper.Dk(GetNetVersion(), 8, Output);
			Output.O("\r\n\tPublic-key algorithm: ");
			Output.O(CryptoHelper.qE(GetPublicKeyAlgorithm()));
			Output.O("\r\n\tSymmetric algorithm: ");
			Output.O(CryptoHelper.qA(MarkIdle()));
			bool flag = GetPublicKeyAlgorithm() == 1 || GetPublicKeyAlgorithm() == 2 || GetPublicKeyAlgorithm() == 3;
			if (flag)
			{
				Output.O("\r\n\tField1: ");
				CryptoHelper.Dk(GetFirstValue(), GetFirstValueLength(), Output);
			}
			else
			{
				flag = (GetPublicKeyAlgorithm() == 16);
				if (flag)
				{
					Output.O("\r\n\tField1: ");
					CryptoHelper.Dk(GetFirstValue(), GetFirstValueLength(), Output);
					Output.O("\r\n\tField2: ");
					CryptoHelper.Dk(GetTag(), GetSecondValueLength(), Output);
				}
				else
				{
					Output.O("\r\nUnsupported public-key algorithm!!!");
				}
			}
			IEnumerable<char> text = Output.Q();
			return (string)text;
		}
	}
}
