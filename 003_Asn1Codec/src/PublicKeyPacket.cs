/*
 * Models a public key packet with tag 6, which PublicSubkeyPacket reuses with tag 14. Kind is the
 * version (2, 3 or 4), and Capacity holds expiry days for versions 2 and 3. The algorithm byte
 * selects which key numbers exist: modulus and exponent for 1 to 3, p, g, y for 16, and p, q, g, y
 * for 17. Setters call Start after a change, and getters call Process first.
 * GetPublicKeyParameters and SetPublicKeyParameters convert to and from .NET RSA, DSA and ElGamal
 * parameter objects. ComputeFingerprint caches a fingerprint that WriteKeyId also uses for version
 * 4.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
namespace Asn1Codec
{
	internal class PublicKeyPacket : Packet
	{
		/// <summary>
		/// Public-key algorithm number. WriteBody, OnFinish, ToString and GetPublicKeyParameters
		/// all branch on it to choose which key numbers apply.
		/// </summary>
		protected internal byte algorithm;

		internal ByteBuffer2 reservedBuffer;

		internal ByteBuffer2 trailingBuffer;

		internal int reservedCount;

		/// <summary>
		/// Creation time, written with WriteTime and read back by ReadFourByteLength.
		/// </summary>
		private long creationTime;

		/// <summary>
		/// Cached fingerprint. ComputeFingerprint refills it only when its S() is 0 or less, or
		/// when IsStarted returns true.
		/// </summary>
		private ByteBuffer2 fingerprint = new ByteBuffer2();

		protected internal ByteBuffer2 rsaModulus = new ByteBuffer2();

		protected internal ByteBuffer2 rsaExponent = new ByteBuffer2();

		protected internal ByteBuffer2 primeP = new ByteBuffer2();

		protected internal ByteBuffer2 subgroupQ = new ByteBuffer2();

		protected internal ByteBuffer2 generatorG = new ByteBuffer2();

		protected internal ByteBuffer2 publicY = new ByteBuffer2();

		/// <summary>
		/// Defaults are version 4, algorithm 1, expiry 0 and a creation time taken from
		/// CryptoHelper.P.
		/// </summary>
		public PublicKeyPacket()
		{
			SetTag(6);
			Kind = 4;
			creationTime = CryptoHelper.P();
			algorithm = 1;
			Capacity = 0;
		}

		public int GetCritical()
		{
			Process();
			int result = Kind;
			return result;
		}

		/// <summary>
		/// Versions other than 2, 3 and 4 are rejected before being stored. For 3 or lower it also
		/// calls SetEnabled(false), and nothing runs when the value is unchanged.
		/// </summary>
		public void SetVersion(int value)
		{
			bool flag = Kind == value;
			if (!flag)
			{
				CheckVersion(value);
				Kind = value;
				bool flag2 = Kind > 3;
				if (!flag2)
				{
					SetEnabled(false);
				}
				Start();
			}
		}

		public long GetOsMajor()
		{
			Process();
			long result = creationTime;
			return result;
		}

		public void SetCreationTime(long value)
		{
			bool flag = creationTime == value;
			if (!flag)
			{
				creationTime = value;
				Start();
			}
		}

		public int GetExpireDays()
		{
			Process();
			int result = Capacity;
			return result;
		}

		public void SetExpireDays(int value)
		{
			bool flag = Capacity == value;
			if (!flag)
			{
				Capacity = value;
				Start();
			}
		}

		public byte GetAlgorithm()
		{
			Process();
			byte b = algorithm;
			return b;
		}

		public void SetAlgorithm(byte value)
		{
			bool flag = algorithm == value;
			if (!flag)
			{
				algorithm = value;
				Start();
			}
		}

		/// <summary>
		/// Reports a bit size from the modulus, or from primeP when the modulus S() is 0, skipping
		/// leading zero bytes of j(). For example, S() of 129 with one leading zero gives (129 - 1)
		/// * 8 = 1024. The result is 0 when both buffers have S() of 0 or less.
		/// </summary>
		public int GetTag2()
		{
			Process();
			int result;
			bool flag = rsaModulus.S() <= 0 && primeP.S() <= 0;
			if (flag)
			{
				result = 0;
			}
			else
			{
				object obj = (rsaModulus.S() > 0) ? rsaModulus : primeP;
				int i = 0;
				while ((obj as ByteBuffer2).j()[i] == 0)
				{
					i++;
				}
				result = (((ByteBuffer2)obj).S() - i) * 8;
			}
			return result;
		}

		/// <summary>
		/// Returns the modulus buffer's j() after Process. Reset and GetNetVersion are the exponent
		/// counterparts of this and GetRsaModulusLength.
		/// </summary>
		public byte[] MarkIdle()
		{
			Process();
			object obj = rsaModulus.j();
			return obj as byte[];
		}

		public int GetRsaModulusLength()
		{
			Process();
			int result = rsaModulus.S();
			return result;
		}

		/// <summary>
		/// The key number setters call Start every time, with no comparison to the old value.
		/// </summary>
		public void SetRsaModulus(byte[] value, int length)
		{
			rsaModulus.X(value, length);
			Start();
		}

		public byte[] Reset()
		{
			Process();
			object obj = rsaExponent.j();
			return (byte[])obj;
		}

		public int GetNetVersion()
		{
			Process();
			int result = rsaExponent.S();
			return result;
		}

		public void SetRsaExponent(byte[] value, int length)
		{
			rsaExponent.X(value, length);
			Start();
		}

		public byte[] GetPrimeP()
		{
			Process();
			object obj = primeP.j();
			return obj as byte[];
		}

		public int GetPrimePLength()
		{
			Process();
			int result = primeP.S();
			return result;
		}

		public void SetPrimeP(byte[] value, int length)
		{
			primeP.X(value, length);
			Start();
		}

		public byte[] GetSubgroupQ()
		{
			Process();
			object obj = subgroupQ.j();
			return obj as byte[];
		}

		public int GetSubgroupQLength()
		{
			Process();
			int result = subgroupQ.S();
			return result;
		}

		public void SetSubgroupQ(byte[] value, int length)
		{
			subgroupQ.X(value, length);
			Start();
		}

		public byte[] GetGeneratorG()
		{
			Process();
			Array array = generatorG.j();
			return (object)array as byte[];
		}

		public int GetGeneratorGLength()
		{
			Process();
			int result = generatorG.S();
			return result;
		}

		public void SetGeneratorG(byte[] value, int length)
		{
			generatorG.X(value, length);
			Start();
		}

		public byte[] GetPublicY()
		{
			Process();
			Array array = publicY.j();
			return (object)array as byte[];
		}

		public int GetPublicYLength()
		{
			Process();
			int result = publicY.S();
			return result;
		}

		public void SetPublicY(byte[] value, int length)
		{
			publicY.X(value, length);
			Start();
		}

		/// <summary>
		/// Returns base.GetOsMajor(). ComputeFingerprint uses it both as the two-byte number after
		/// byte 153 and as the count of GetDnTag bytes hashed.
		/// </summary>
		public virtual int GetHeaderLength()
		{
			int result = base.GetOsMajor();
			return result;
		}

		/// <summary>
		/// Builds parameters from public values only. It returns RSAParameters with Modulus and
		/// Exponent for 1 to 3, ElGamalParameters with p, g, y for 16, and DSAParameters with Y, P,
		/// G, Q for 17, boxed as object. An unsupported version throws 108 first; other algorithms
		/// throw 109.
		/// </summary>
		public object GetPublicKeyParameters()
		{
			CheckVersion(GetCritical());
			int num = (int)GetAlgorithm();
			object result;
			switch (num)
			{
			case 1:
			case 2:
			case 3:
			{
				System.Security.Cryptography.RSAParameters rSAParameters = default(System.Security.Cryptography.RSAParameters);
				rSAParameters.Modulus = (byte[])MarkIdle();
				rSAParameters.Exponent = (byte[])Reset();
				result = rSAParameters;
				return result;
			}
			case 16:
			{
				ElGamalParameters parameters = new ElGamalParameters();
				parameters.Modulus = (byte[])GetPrimeP();
				parameters.Generator = (byte[])GetGeneratorG();
				parameters.PublicKey = (byte[])GetPublicY();
				result = parameters;
				return result;
			}
			case 17:
			{
				System.Security.Cryptography.DSAParameters dSAParameters = default(System.Security.Cryptography.DSAParameters);
				dSAParameters.Y = (byte[])GetPublicY();
				dSAParameters.P = (byte[])GetPrimeP();
				dSAParameters.G = (byte[])GetGeneratorG();
				dSAParameters.Q = (byte[])GetSubgroupQ();
				result = dSAParameters;
				return result;
			}
			}
			object obj = new ByteBuffer2();
			(obj as ByteBuffer2).i("Unsupport public-key algorithms: ");
			((ByteBuffer2)obj).O(CryptoHelper.qE(GetAlgorithm()));
			throw new PgpException(109, ((ByteBuffer2)obj).Q());
		}

		/// <summary>
		/// Inverse of GetPublicKeyParameters. RSA input always sets algorithm 1, even if the packet
		/// held 2 or 3. Each field setter triggers Start on its own. Any other input throws 109,
		/// naming the packet's current algorithm rather than the input.
		/// </summary>
		public virtual void SetPublicKeyParameters(object keyParameters)
		{
			bool flag = keyParameters is System.Security.Cryptography.RSAParameters;
			if (flag)
			{
				System.Security.Cryptography.RSAParameters rSAParameters = (System.Security.Cryptography.RSAParameters)keyParameters;
				// Each pass replaces Modulus with an array one byte shorter, filled by
				// HashtableUtil.t starting at index 1 of the old one. A modulus starting 00 00 C1
				// therefore takes two passes.
				while (rSAParameters.Modulus[0] == 0)
				{
					Array array = new byte[rSAParameters.Modulus.Length - 1];
					HashtableUtil.t(rSAParameters.Modulus, 1, array as byte[], 0, (array as byte[]).Length);
					rSAParameters.Modulus = array as byte[];
				}
				SetRsaModulus(rSAParameters.Modulus, rSAParameters.Modulus.Length);
				SetRsaExponent(rSAParameters.Exponent, rSAParameters.Exponent.Length);
				SetAlgorithm(1);
			}
			else
			{
				flag = (keyParameters is System.Security.Cryptography.DSAParameters);
				if (flag)
				{
					System.Security.Cryptography.DSAParameters dSAParameters = (System.Security.Cryptography.DSAParameters)keyParameters;
					SetPublicY(dSAParameters.Y, dSAParameters.Y.Length);
					SetPrimeP(dSAParameters.P, dSAParameters.P.Length);
					SetGeneratorG(dSAParameters.G, dSAParameters.G.Length);
					SetSubgroupQ(dSAParameters.Q, dSAParameters.Q.Length);
					SetAlgorithm(17);
				}
				else
				{
					flag = (keyParameters is ElGamalParameters);
					if (flag)
					{
						ElGamalParameters parameters = (ElGamalParameters)keyParameters;
						SetPrimeP(parameters.Modulus, parameters.Modulus.Length);
						SetGeneratorG(parameters.Generator, parameters.Generator.Length);
						SetPublicY(parameters.PublicKey, parameters.PublicKey.Length);
						SetAlgorithm(16);
					}
					else
					{
						object obj = new ByteBuffer2();
						(obj as ByteBuffer2).i("Unsupport public-key algorithms: ");
						((ByteBuffer2)obj).O(CryptoHelper.qE(GetAlgorithm()));
						throw new PgpException(109, ((ByteBuffer2)obj).Q());
					}
				}
			}
		}

		/// <summary>
		/// Writes 8 bytes of key id. For version 4 they come from the fingerprint: jT is called
		/// with length minus 8 (12 for a 20-byte fingerprint), then 8 bytes of j() are written. For
		/// versions 2 and 3 they come from rsaModulus.jM at length minus 8 (120 for 128 bytes),
		/// which relies on the modulus being set.
		/// </summary>
		public void WriteKeyId(ByteBuffer2 output)
		{
			CheckVersion(GetCritical());
			object obj = new ByteBuffer2();
			bool flag = GetCritical() == 4;
			if (flag)
			{
				ComputeFingerprint((ByteBuffer2)obj);
				((ByteBuffer2)obj).jT(((ByteBuffer2)obj).S() - 8);
				output.f(((ByteBuffer2)obj).j(), 8);
			}
			else
			{
				Process();
				output.f(rsaModulus.jM(rsaModulus.S() - 8), 8);
			}
		}

		/// <summary>
		/// Version 4 hashes byte 153, GetHeaderLength as two bytes, then that many GetDnTag bytes.
		/// Versions 2 and 3 hash the modulus bytes then the exponent bytes. CryptoHelper.V picks
		/// the hash with 2 for version 4 and 1 otherwise. A CryptographicException is wrapped in
		/// PgpException, and the cached result is copied to output via X.
		/// </summary>
		public void ComputeFingerprint(ByteBuffer2 output)
		{
			CheckVersion(GetCritical());
			bool flag = fingerprint.S() <= 0 || IsStarted();
			if (flag)
			{
				object obj = new ByteBuffer2();
				flag = (GetCritical() == 4);
				if (flag)
				{
					(obj as ByteBuffer2).b((byte)153);
					Packet.WriteNumber(obj as ByteBuffer2, GetHeaderLength(), 2);
				}
				ICryptoTransform hash = CryptoHelper.V((GetCritical() == 4) ? 2 : 1);
				try
				{
					flag = (GetCritical() == 4);
					if (flag)
					{
						(obj as ByteBuffer2).f(GetDnTag(), GetHeaderLength());
					}
					else
					{
						flag = (GetCritical() == 2 || GetCritical() == 3);
						if (flag)
						{
							(obj as ByteBuffer2).f(MarkIdle(), GetRsaModulusLength());
							(obj as ByteBuffer2).f(Reset(), GetNetVersion());
						}
					}
					CryptoHelper.Do(hash as HashAlgorithm, ((ByteBuffer2)obj).j(), (obj as ByteBuffer2).S());
					CryptoHelper.N(hash as HashAlgorithm, fingerprint);
				}
				catch (CryptographicException ex)
				{
					throw new PgpException(ex);
				}
			}
			output.X(fingerprint.j(), fingerprint.S());
		}

		/// <summary>
		/// Accepts only versions 2, 3 and 4; anything else throws 108 with the number in the
		/// message.
		/// </summary>
		private void CheckVersion(int value)
		{
			bool flag = value != 2 && value != 3 && value != 4;
			if (flag)
			{
				object message = new ByteBuffer2();
				(message as ByteBuffer2).i("Do not support version ");
				(message as ByteBuffer2).S(value);
				(message as ByteBuffer2).O(" public key or public-subkey packet");
				throw new PgpException(108, (message as ByteBuffer2).Q());
			}
		}

		/// <summary>
		/// Body layout is version, time, a two-byte expiry only for versions 2 and 3, then the
		/// algorithm byte. MPIs follow in order: n, e for 1 to 3; p, g, y for 16; p, q, g, y for
		/// 17. The default branch handles 16 and throws 109 for any other value.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer2 output)
		{
			CheckVersion(Kind);
			Packet.WriteNumber(output, Kind, 1);
			Packet.WriteTime(output, creationTime);
			bool flag = Kind == 2 || Kind == 3;
			if (flag)
			{
				Packet.WriteNumber(output, Capacity, 2);
			}
			Packet.WriteNumber(output, algorithm, 1);
			switch ((int)algorithm)
			{
			case 1:
			case 2:
			case 3:
				Packet.WriteMpiBytes(output, rsaModulus.j(), rsaModulus.S());
				Packet.WriteMpiBytes(output, rsaExponent.j(), rsaExponent.S());
				break;
			default:
				if (algorithm != 16)
				{
					object obj = new ByteBuffer2();
					(obj as ByteBuffer2).O("Unsupport public-key algorithms: ");
					(obj as ByteBuffer2).O(CryptoHelper.qE(algorithm));
					throw new PgpException(109, (obj as ByteBuffer2).Q());
				}
				Packet.WriteMpiBytes(output, primeP.j(), primeP.S());
				Packet.WriteMpiBytes(output, generatorG.j(), generatorG.S());
				Packet.WriteMpiBytes(output, publicY.j(), publicY.S());
				break;
			case 17:
				Packet.WriteMpiBytes(output, primeP.j(), primeP.S());
				Packet.WriteMpiBytes(output, subgroupQ.j(), subgroupQ.S());
				Packet.WriteMpiBytes(output, generatorG.j(), generatorG.S());
				Packet.WriteMpiBytes(output, publicY.j(), publicY.S());
				break;
			}
		}

		/// <summary>
		/// Reads fields in WriteBody's order and checks the version before reading anything else.
		/// For an algorithm outside 1 to 3, 16 and 17, no key numbers are read and no error is
		/// raised here.
		/// </summary>
		protected internal override void OnFinish()
		{
			Kind = ReadNumber(1);
			CheckVersion(Kind);
			creationTime = ReadFourByteLength();
			bool flag = Kind == 2 || Kind == 3;
			if (flag)
			{
				Capacity = ReadNumber(2);
			}
			algorithm = (byte)ReadNumber(1);
			switch ((int)algorithm)
			{
			case 1:
			case 2:
			case 3:
				rsaModulus.K();
				rsaExponent.K();
				WriteMpi(rsaModulus);
				WriteMpi(rsaExponent);
				break;
			case 16:
				primeP.K();
				generatorG.K();
				publicY.K();
				WriteMpi(primeP);
				WriteMpi(generatorG);
				WriteMpi(publicY);
				break;
			case 17:
				primeP.K();
				subgroupQ.K();
				generatorG.K();
				publicY.K();
				WriteMpi(primeP);
				WriteMpi(subgroupQ);
				WriteMpi(generatorG);
				WriteMpi(publicY);
				break;
			}
		}

		/// <summary>
		/// Reuses one buffer: it receives the key id first, then passes through K before
		/// ComputeFingerprint fills it. Expiry days are printed only for versions 2 and 3.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			Output.O("\r\n\tKeyId: ");
			object obj = new ByteBuffer2();
			WriteKeyId((ByteBuffer2)obj);
			CryptoHelper.Dk((obj as ByteBuffer2).j(), ((ByteBuffer2)obj).S(), Output);
			Output.O("\r\n\tFingerPrint: ");
			((ByteBuffer2)obj).K();
			ComputeFingerprint((ByteBuffer2)obj);
			CryptoHelper.Dk(((ByteBuffer2)obj).j(), ((ByteBuffer2)obj).S(), Output);
			Output.O("\r\n\tVersion: ");
			Output.S(GetCritical());
			Output.O("\r\n\tCreated Time: ");
			CryptoHelper.Dw(GetOsMajor(), "dd-MMM-yyyy HH:mm:ss", Output);
			bool flag = GetCritical() == 2 || GetCritical() == 3;
			if (flag)
			{
				Output.O("\r\n\tExpire Days: ");
				Output.S(GetExpireDays());
			}
			Output.O("\r\n\tAlgorithm: ");
			Output.O(CryptoHelper.qE(GetAlgorithm()));
			int num = (int)GetAlgorithm();
			switch (num)
			{
			case 1:
			case 2:
			case 3:
				Output.O("\r\n\tn: ");
				CryptoHelper.Dk(MarkIdle(), GetRsaModulusLength(), Output);
				Output.O("\r\n\te: ");
				CryptoHelper.Dk(Reset(), GetNetVersion(), Output);
				break;
			case 16:
				Output.O("\r\n\tp: ");
				CryptoHelper.Dk(GetPrimeP(), GetPrimePLength(), Output);
				Output.O("\r\n\tg: ");
				CryptoHelper.Dk(GetGeneratorG(), GetGeneratorGLength(), Output);
				Output.O("\r\n\ty: ");
				CryptoHelper.Dk(GetPublicY(), GetPublicYLength(), Output);
				break;
			case 17:
				Output.O("\r\n\tp: ");
				CryptoHelper.Dk(GetPrimeP(), GetPrimePLength(), Output);
				Output.O("\r\n\tq: ");
				CryptoHelper.Dk(GetSubgroupQ(), GetSubgroupQLength(), Output);
				Output.O("\r\n\tg: ");
				CryptoHelper.Dk(GetGeneratorG(), GetGeneratorGLength(), Output);
				Output.O("\r\n\ty: ");
				CryptoHelper.Dk(GetPublicY(), GetPublicYLength(), Output);
				break;
			default:
				Output.O("\r\n\tUnsupported public-key algorithm!!!");
				break;
			}
			IEnumerable<char> text = Output.Q();
			return (string)text;
		}
	}
}
