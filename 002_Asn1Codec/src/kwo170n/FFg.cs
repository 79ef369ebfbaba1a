/*
 * Holds the secret part of a key packet and moves it between three forms: plain values (d, p, q, u
 * for algorithm ids 1 to 3, or x for ids 16 and 17), .NET parameter structs, and the packet bytes
 * kept in encryptedKeyData. VF parses the header and blob, N decrypts the blob into the value
 * buffers, J(string) copies them into parameters, and zk takes them back from parameters. w
 * re-encrypts the values into the blob, and zY writes the header and blob out. The usage byte in R
 * selects one of three forms: a plain blob, a key derived through the S2K specifier, or a key
 * hashed straight from the passphrase. Version 3 packets use a separate per-value path.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
	/// <summary>
	/// The values live in buffers l, this.x, base.P and jdi (printed as d, p, q, u, in the order N
	/// reads them) and in base.E (printed as x); N and zk fill them, while w, zY and ToString read
	/// them through getters.
	/// </summary>
	internal class FFg : FFR
	{
		/// <summary>
		/// Cipher id passed to FgL.K. It defaults to 3 and is set to 0 when VF reads usage 0. When
		/// the usage byte is not 0, 254 or 255, it equals that byte.
		/// </summary>
		private int symmetricAlgorithm;

		/// <summary>
		/// Secret bytes exactly as they follow the header. For usage 0 this is the plain values
		/// plus a 2-byte checksum; otherwise it is an IV followed by ciphertext. Version 3 places a
		/// clear FRS.i entry before each encrypted value.
		/// </summary>
		private GrowableByteBuffer encryptedKeyData;

		/// <summary>
		/// Holder whose A is the Fgw specifier; it is only written or read when usage is 254 or
		/// 255, and its y method derives the cipher key from the passphrase.
		/// </summary>
		private nMX.acr s2kSpecifier;

		public FFg()
		{
			// Created up front so that VF can read into A and P() has something to return before
			// any parse.
			this.s2kSpecifier = new nMX.acr();
			Fgw value = new Fgw();
			this.s2kSpecifier.A = value;
			this.encryptedKeyData = new GrowableByteBuffer();
			this.l = new GrowableByteBuffer();
			this.jdi = new GrowableByteBuffer();
			base.E = new GrowableByteBuffer();
			((FRS)this).r(5);
			// Defaults: usage 254 (hash checksum in w), cipher id 3, and D 0 until zY or VF sets
			// it.
			this.R = 254;
			this.symmetricAlgorithm = 3;
			base.D = 0;
		}

		/// <summary>
		/// Usage byte R: 0 means unencrypted; 254 or 255 means an S2K-derived key with a 20-byte
		/// hash or a 2-byte checksum respectively. Any other value is the cipher id itself, with
		/// the key hashed from the passphrase.
		/// </summary>
		public int J()
		{
			base.E();
			int result = this.R;
			checked
			{
				return result;
			}
		}

		/// <summary>
		/// Calls vR only when the value actually changes, so repeating the same usage has no
		/// effect.
		/// </summary>
		public void Q(int usage)
		{
			bool flag = this.R != usage;
			if (flag)
			{
				this.R = usage;
				this.vR();
			}
		}

		/// <summary>
		/// Returns the cipher id after base.E(), which every getter here calls first.
		/// </summary>
		public int i()
		{
			base.E();
			int result = this.symmetricAlgorithm;
			checked
			{
				return result;
			}
		}

		/// <summary>
		/// Same change-only rule as Q, applied to the cipher id.
		/// </summary>
		public void T(int algorithm)
		{
			bool flag = this.symmetricAlgorithm != algorithm;
			if (flag)
			{
				this.symmetricAlgorithm = algorithm;
				this.vR();
			}
		}

		/// <summary>
		/// Returns null if A holds something other than an Fgw.
		/// </summary>
		public Fgw P()
		{
			base.E();
			object specifier = this.s2kSpecifier.A;
			return specifier as Fgw;
		}

		/// <summary>
		/// Bytes of d; callers pair this with H() as the length, as w and ToString do.
		/// </summary>
		public byte[] C()
		{
			base.E();
			object value = this.l.w();
			return (byte[])value;
		}

		public int H()
		{
			base.E();
			int result = this.l.O();
			checked
			{
				return result;
			}
		}

		/// <summary>
		/// Loads the first length bytes of data into l and calls vR; f and K do the same for jdi
		/// and base.E.
		/// </summary>
		public void L(byte[] data, int length)
		{
			this.l.g(data, length);
			this.vR();
		}

		public byte[] E()
		{
			base.E();
			object value = this.jdi.w();
			return value as byte[];
		}

		public int g()
		{
			base.E();
			int result = this.jdi.O();
			checked
			{
				return result;
			}
		}

		public void f(byte[] data, int length)
		{
			this.jdi.g(data, length);
			this.vR();
		}

		public byte[] X()
		{
			base.E();
			Array array = base.E.w();
			return array as byte[];
		}

		public int D()
		{
			base.E();
			int result = base.E.O();
			checked
			{
				return result;
			}
		}

		public void K(byte[] data, int length)
		{
			base.E.g(data, length);
			this.vR();
		}

		/// <summary>
		/// Returns D, the value zY sets to the buffer length after the base part, or that VF takes
		/// from vd(), after calling v() and base.E().
		/// </summary>
		public override int zx()
		{
			((FRS)this).v();
			base.E();
			int result = base.D;
			checked
			{
				return result;
			}
		}

		/// <summary>
		/// True when decrypted values are present: d and u both non-empty, or x non-empty. For
		/// example, H()=128 and g()=64 gives true, while H()=128, g()=0 and D()=0 gives false.
		/// </summary>
		public bool a()
		{
			checked
			{
				return (this.H() > 0 && this.g() > 0) || this.D() > 0;
			}
		}

		/// <summary>
		/// Calls N with the passphrase only when a() is false. It then copies the secret values
		/// into the struct that Bd() returns, choosing the fields by u().
		/// </summary>
		public object J(string passphrase)
		{
			object parameters = this.Bd();
			bool flag = !this.a();
			checked
			{
				if (flag)
				{
					this.N(passphrase);
				}
				this.CheckVersion(this.T());
				int algorithm = this.u();
				object result;
				switch (algorithm)
				{
				case 1:
				case 2:
				case 3:
				{
					// RSAParameters is a struct, so the unboxed copy is filled with d, p and q and
					// returned, while the object from Bd() is left unchanged.
					RSAParameters rsaParameters = (RSAParameters)parameters;
					rsaParameters.D = this.C();
					rsaParameters.P = this.K();
					rsaParameters.Q = base.H();
					result = rsaParameters;
					break;
				}
				case 17:
				{
					DSAParameters dsaParameters = (DSAParameters)parameters;
					dsaParameters.X = this.X();
					result = dsaParameters;
					break;
				}
				case 16:
				{
					// Id 16 stores x in the u field of the RkB object.
					RkB elGamalParameters = (RkB)parameters;
					object key = elGamalParameters;
					((RkB)key).u = this.X();
					result = (key as RkB);
					break;
				}
				// An unknown id throws 109 with the id text from FgL.QN.
				default:
				{
					object message = new GrowableByteBuffer();
					((GrowableByteBuffer)message).m("Unsupport public-key algorithms: ");
					((GrowableByteBuffer)message).S(FgL.QN(this.u()));
					throw new CodedException(109, ((GrowableByteBuffer)message).i());
				}
				}
				return result;
			}
		}

		/// <summary>
		/// Reverse of J(string): stores the private values from an RSAParameters, DSAParameters or
		/// RkB, then calls i with 1, 17 or 16, the ids the switches on u() use. Any other type
		/// throws 109, and its message shows the u() value from before the call.
		/// </summary>
		public override void zk(object parameters)
		{
			base.zk(parameters);
			checked
			{
				bool flag = parameters is RSAParameters;
				if (flag)
				{
					RSAParameters rsaParameters = (RSAParameters)parameters;
					this.L(rsaParameters.D, rsaParameters.D.Length);
					this.C(rsaParameters.P, rsaParameters.P.Length);
					this.J(rsaParameters.Q, rsaParameters.Q.Length);
					// The value stored in jdi (printed as u) is not taken from the struct. It is
					// computed from p and q, both read as BigNumber with first argument 1, through
					// Q, then written into a buffer by FgL.H.
					object coefficient = new GrowableByteBuffer();
					((GrowableByteBuffer)coefficient).SR(FgL.H(new Asn1Codec.BigNumber(1, this.K()).Q(new Asn1Codec.BigNumber(1, base.H()))));
					this.f(((GrowableByteBuffer)coefficient).w(), ((GrowableByteBuffer)coefficient).O());
					this.i(1);
				}
				else
				{
					flag = (parameters is DSAParameters);
					if (flag)
					{
						DSAParameters dsaParameters = (DSAParameters)parameters;
						this.K(dsaParameters.X, dsaParameters.X.Length);
						this.i(17);
					}
					else
					{
						flag = (parameters is RkB);
						if (flag)
						{
							RkB elGamalParameters = (RkB)parameters;
							this.K(elGamalParameters.u, elGamalParameters.u.Length);
							this.i(16);
						}
						else
						{
							object message = new GrowableByteBuffer();
							((GrowableByteBuffer)message).m("Unsupport public-key algorithms: ");
							((GrowableByteBuffer)message).S(FgL.QN(this.u()));
							throw new CodedException(109, ((GrowableByteBuffer)message).i());
						}
					}
				}
			}
		}

		/// <summary>
		/// Reverse of N: encrypts the current values into encryptedKeyData. a() must be true,
		/// otherwise it throws 508. It throws 122 when FgL.pa(passphrase) holds and usage is
		/// non-zero.
		/// </summary>
		public void w(string passphrase)
		{
			this.CheckVersion(this.T());
			bool flag = !this.a();
			checked
			{
				if (flag)
				{
					throw new CodedException(508, "Have not decrypted, should not happen!");
				}
				flag = (FgL.pa(passphrase) && this.J() != 0);
				if (flag)
				{
					throw new CodedException(122, FgL.pH(122));
				}
				// Version 3 uses its own layout; version 4, the only other one CheckVersion
				// accepts, encrypts one block.
				flag = (this.T() == 3);
				if (flag)
				{
					this.EncryptVersion3Key(passphrase);
				}
				else
				{
					object data = new GrowableByteBuffer();
					try
					{
						int algorithm = this.u();
						switch (algorithm)
						{
						case 1:
						case 2:
						case 3:
							// Values are framed with FRS.L in the order N reads them back: d, p,
							// q, u for RSA, or x alone.
							FRS.L((GrowableByteBuffer)data, this.C(), this.H());
							FRS.L((GrowableByteBuffer)data, this.K(), base.g());
							FRS.L((GrowableByteBuffer)data, base.H(), this.r());
							FRS.L((GrowableByteBuffer)data, this.E(), this.g());
							break;
						case 16:
						case 17:
							FRS.L(data as GrowableByteBuffer, this.X(), this.D());
							break;
						default:
						{
							object message = new GrowableByteBuffer();
							((GrowableByteBuffer)message).m("Unsupport public-key algorithms: ");
							((GrowableByteBuffer)message).S(FgL.QN(this.u()));
							throw new CodedException(109, ((GrowableByteBuffer)message).i());
						}
						}
						// Usage 254 appends the FgL.B(2) digest, which N takes as the last 20
						// bytes. Any other usage appends the 2-byte FgL.S checksum.
						flag = (this.J() == 254);
						if (flag)
						{
							IDisposable hash = FgL.B(2);
							FgL.r((HashAlgorithm)hash, (data as GrowableByteBuffer).w(), ((GrowableByteBuffer)data).O());
							FgL.v((HashAlgorithm)hash, (GrowableByteBuffer)data);
						}
						else
						{
							FgL.S((data as GrowableByteBuffer).w(), ((GrowableByteBuffer)data).O(), (GrowableByteBuffer)data);
						}
						// Usage 0 stops here, leaving the framed values and checksum in clear.
						flag = (this.J() != 0);
						if (flag)
						{
							IDisposable cipher = FgL.K(this.i());
							object key = new GrowableByteBuffer();
							// Usages 254 and 255 derive the key through the specifier, sized by
							// FgL.pS(cipher id); other usages hash the passphrase bytes with
							// FgL.B(1). N repeats this exactly, so the two must stay in step.
							flag = (this.J() == 254 || this.J() == 255);
							if (flag)
							{
								this.P().y((GrowableByteBuffer)key, passphrase, FgL.pS(this.i()));
							}
							else
							{
								object passphraseBytes = new GrowableByteBuffer();
								FgL.Wi(passphraseBytes as GrowableByteBuffer, passphrase);
								IDisposable hash = FgL.B(1);
								FgL.r(hash as HashAlgorithm, (passphraseBytes as GrowableByteBuffer).w(), (passphraseBytes as GrowableByteBuffer).O());
								FgL.v(hash as HashAlgorithm, key as GrowableByteBuffer);
							}
							// N sets the same CFB mode and no padding; the round trip needs both
							// sides identical.
							FgL.L((SymmetricAlgorithm)cipher, CipherMode.CFB);
							FgL.O((SymmetricAlgorithm)cipher, PaddingMode.None);
							object iv = new GrowableByteBuffer();
							// The IV length is FgL.a(cipher)/8; for example, 128 gives 16 bytes,
							// the count N splits off the front.
							FgL.a((GrowableByteBuffer)iv, FgL.a(cipher as SymmetricAlgorithm) / 8);
							object transform = CreateEncryptorProxy.C<SymmetricAlgorithm>(cipher as SymmetricAlgorithm, (key as GrowableByteBuffer).w(), (iv as GrowableByteBuffer).w(), 'Κ', 1019);
							// data is rebuilt as IV followed by ciphertext.
							object encrypted = new GrowableByteBuffer();
							(encrypted as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock((data as GrowableByteBuffer).w(), 0, ((GrowableByteBuffer)data).O()));
							(data as GrowableByteBuffer).D();
							(data as GrowableByteBuffer).u((iv as GrowableByteBuffer).w(), (iv as GrowableByteBuffer).O());
							(data as GrowableByteBuffer).u((encrypted as GrowableByteBuffer).w(), (encrypted as GrowableByteBuffer).O());
						}
						// Failures inside the try, including 109 for an unknown id, are rethrown
						// as 123 with the original as inner exception.
						this.encryptedKeyData.g((data as GrowableByteBuffer).w(), (data as GrowableByteBuffer).O());
						this.vR();
					}
					catch (Exception ex)
					{
						throw new CodedException(ex, 123, FgL.pH(123));
					}
				}
			}
		}

		/// <summary>
		/// Decrypts encryptedKeyData into the value buffers. It throws 508 when the blob is empty,
		/// and 122 when FgL.pa(passphrase) holds and usage is non-zero.
		/// </summary>
		public void N(string passphrase)
		{
			this.CheckVersion(this.T());
			bool flag = this.encryptedKeyData.O() <= 0;
			checked
			{
				if (flag)
				{
					throw new CodedException(508, "No secret key data, should not happen!");
				}
				flag = (FgL.pa(passphrase) && this.J() != 0);
				if (flag)
				{
					throw new CodedException(122, FgL.pH(122));
				}
				flag = (this.T() == 3);
				if (flag)
				{
					this.DecryptVersion3Key(passphrase);
				}
				else
				{
					object checksum = new GrowableByteBuffer();
					object data = new GrowableByteBuffer();
					try
					{
						// With usage 0, the blob is the values plus a 2-byte checksum; a 130-byte
						// blob gives 128 value bytes and 2 checksum bytes.
						flag = (this.J() == 0);
						if (flag)
						{
							((GrowableByteBuffer)data).g(this.encryptedKeyData.w(), this.encryptedKeyData.O() - 2);
							((GrowableByteBuffer)checksum).g(this.encryptedKeyData.Sm(this.encryptedKeyData.O() - 2), 2);
						}
						else
						{
							IDisposable cipher = FgL.K(this.i());
							object key = new GrowableByteBuffer();
							flag = (this.J() == 254 || this.J() == 255);
							if (flag)
							{
								this.P().y((GrowableByteBuffer)key, passphrase, FgL.pS(this.i()));
							}
							else
							{
								object passphraseBytes = new GrowableByteBuffer();
								FgL.Wi(passphraseBytes as GrowableByteBuffer, passphrase);
								IDisposable hash = FgL.B(1);
								FgL.r(hash as HashAlgorithm, (passphraseBytes as GrowableByteBuffer).w(), (passphraseBytes as GrowableByteBuffer).O());
								FgL.v(hash as HashAlgorithm, key as GrowableByteBuffer);
							}
							FgL.L((SymmetricAlgorithm)cipher, CipherMode.CFB);
							FgL.O((SymmetricAlgorithm)cipher, PaddingMode.None);
							// The first FgL.a(cipher)/8 bytes are the IV and the rest is
							// ciphertext. For example, with a 16-byte IV and a 200-byte blob, 184
							// bytes are decrypted; usage 254 takes the last 20 as checksum and
							// leaves 164, while 255 takes 2.
							IDisposable transform = ColumnDescription.I<SymmetricAlgorithm>((SymmetricAlgorithm)cipher, (key as GrowableByteBuffer).w(), TextByteUtil.S(this.encryptedKeyData.w(), 0, FgL.a((SymmetricAlgorithm)cipher) / 8), 784, 827);
							(data as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock(this.encryptedKeyData.w(), FgL.a((SymmetricAlgorithm)cipher) / 8, this.encryptedKeyData.O() - FgL.a((SymmetricAlgorithm)cipher) / 8));
							(checksum as GrowableByteBuffer).g((data as GrowableByteBuffer).Sm((data as GrowableByteBuffer).O() - ((this.J() == 254) ? 20 : 2)), (this.J() == 254) ? 20 : 2);
							(data as GrowableByteBuffer).SI((data as GrowableByteBuffer).O() - (checksum as GrowableByteBuffer).O());
						}
						// The checksum length picks the check: 2 bytes uses FgL.S, otherwise the
						// FgL.B(2) digest. A wrong passphrase yields garbage plaintext and ends at
						// one of these 122 throws.
						flag = ((checksum as GrowableByteBuffer).O() == 2);
						if (flag)
						{
							object computed = new GrowableByteBuffer();
							FgL.S((data as GrowableByteBuffer).w(), (data as GrowableByteBuffer).O(), (GrowableByteBuffer)computed);
							flag = !(checksum as GrowableByteBuffer).X((computed as GrowableByteBuffer).w(), (computed as GrowableByteBuffer).O());
							if (flag)
							{
								throw new CodedException(122, FgL.pH(122));
							}
						}
						else
						{
							IDisposable hash = FgL.B(2);
							FgL.r(hash as HashAlgorithm, (data as GrowableByteBuffer).w(), (data as GrowableByteBuffer).O());
							object computed = new GrowableByteBuffer();
							FgL.v(hash as HashAlgorithm, (GrowableByteBuffer)computed);
							flag = !(computed as GrowableByteBuffer).X((checksum as GrowableByteBuffer).w(), (checksum as GrowableByteBuffer).O());
							if (flag)
							{
								throw new CodedException(122, FgL.pH(122));
							}
						}
						// Values are parsed in the order w writes them, each target buffer cleared
						// first.
						object reader = new FRS();
						((FRS)reader).P((data as GrowableByteBuffer).w(), (data as GrowableByteBuffer).O());
						int algorithm = this.u();
						switch (algorithm)
						{
						case 1:
						case 2:
						case 3:
							this.l.D();
							this.x.D();
							base.P.D();
							this.jdi.D();
							((FRS)reader).y(this.l);
							((FRS)reader).y(this.x);
							((FRS)reader).y(base.P);
							((FRS)reader).y(this.jdi);
							break;
						case 16:
						case 17:
							base.E.D();
							(reader as FRS).y(base.E);
							break;
						default:
						{
							object message = new GrowableByteBuffer();
							(message as GrowableByteBuffer).m("Unsupport public-key algorithms: ");
							((GrowableByteBuffer)message).S(FgL.QN(this.u()));
							throw new CodedException(109, ((GrowableByteBuffer)message).i());
						}
						}
					}
					catch (Exception ex)
					{
						// Any failure in the try, including 109 for an unknown id, is reported as
						// 122.
						throw new CodedException(ex, 122, FgL.pH(122));
					}
				}
			}
		}

		/// <summary>
		/// Version 3 layout, for RSA id 1 only: an IV, then four values each preceded by clear
		/// framing, then a 2-byte checksum. The framing is in clear, so FRS.Q can split the values
		/// before any decryption.
		/// </summary>
		private void DecryptVersion3Key(string passphrase)
		{
			bool flag = this.u() != 1;
			checked
			{
				if (flag)
				{
					throw new CodedException(109, "Version 3 key packet only support RSA public-key algorithm.");
				}
				try
				{
					// Example: an 8-byte IV and a 300-byte blob give data as bytes 8 to 297 (290
					// bytes) and the last 2 bytes as checksum.
					IDisposable cipher = FgL.K(this.i());
					object iv = new GrowableByteBuffer();
					object data = new GrowableByteBuffer();
					object checksum = new GrowableByteBuffer();
					((GrowableByteBuffer)iv).g(this.encryptedKeyData.w(), FgL.a((SymmetricAlgorithm)cipher) / 8);
					((GrowableByteBuffer)data).g(this.encryptedKeyData.Sm(((GrowableByteBuffer)iv).O()), this.encryptedKeyData.O() - (iv as GrowableByteBuffer).O() - 2);
					((GrowableByteBuffer)checksum).g(this.encryptedKeyData.Sm((iv as GrowableByteBuffer).O() + (data as GrowableByteBuffer).O()), 2);
					object reader = new FRS();
					(reader as FRS).P((data as GrowableByteBuffer).w(), (data as GrowableByteBuffer).O());
					object privateExponent = new GrowableByteBuffer();
					object primeP = new GrowableByteBuffer();
					object primeQ = new GrowableByteBuffer();
					object coefficient = new GrowableByteBuffer();
					object decrypted = new GrowableByteBuffer();
					(reader as FRS).Q((GrowableByteBuffer)privateExponent, false);
					(reader as FRS).Q(primeP as GrowableByteBuffer, false);
					(reader as FRS).Q((GrowableByteBuffer)primeQ, false);
					(reader as FRS).Q(coefficient as GrowableByteBuffer, false);
					object key = new GrowableByteBuffer();
					object passphraseBytes = new GrowableByteBuffer();
					FgL.Wi(passphraseBytes as GrowableByteBuffer, passphrase);
					// In version 3, the key is always the FgL.B(1) hash of the passphrase; no S2K
					// is used.
					IDisposable hash = FgL.B(1);
					FgL.r(hash as HashAlgorithm, (passphraseBytes as GrowableByteBuffer).w(), (passphraseBytes as GrowableByteBuffer).O());
					FgL.v(hash as HashAlgorithm, key as GrowableByteBuffer);
					FgL.L(cipher as SymmetricAlgorithm, CipherMode.CFB);
					FgL.O((SymmetricAlgorithm)cipher, PaddingMode.None);
					FgL.L((SymmetricAlgorithm)cipher, (key as GrowableByteBuffer).w(), (key as GrowableByteBuffer).O());
					FgL.m(cipher as SymmetricAlgorithm, (iv as GrowableByteBuffer).w(), (iv as GrowableByteBuffer).O());
					object transform = null;
					// Each value is decrypted as a separate final block. Before the next value,
					// the IV is set to the last IV-length bytes of the previous ciphertext, read
					// before SN replaces it with plaintext. EncryptVersion3Key chains its IVs the
					// same way.
					transform = RvR.m<SymmetricAlgorithm>((SymmetricAlgorithm)cipher, '>', 'e');
					(decrypted as GrowableByteBuffer).D();
					(decrypted as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock((privateExponent as GrowableByteBuffer).w(), 0, (privateExponent as GrowableByteBuffer).O()));
					FgL.m((SymmetricAlgorithm)cipher, (privateExponent as GrowableByteBuffer).Sm((privateExponent as GrowableByteBuffer).O() - (iv as GrowableByteBuffer).O()), (iv as GrowableByteBuffer).O());
					(privateExponent as GrowableByteBuffer).SN(decrypted as GrowableByteBuffer);
					transform = RvR.m<SymmetricAlgorithm>(cipher as SymmetricAlgorithm, 'ż', 'ħ');
					(decrypted as GrowableByteBuffer).D();
					(decrypted as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock((primeP as GrowableByteBuffer).w(), 0, (primeP as GrowableByteBuffer).O()));
					FgL.m(cipher as SymmetricAlgorithm, (primeP as GrowableByteBuffer).Sm((primeP as GrowableByteBuffer).O() - (iv as GrowableByteBuffer).O()), (iv as GrowableByteBuffer).O());
					(primeP as GrowableByteBuffer).SN(decrypted as GrowableByteBuffer);
					transform = RvR.m<SymmetricAlgorithm>(cipher as SymmetricAlgorithm, 'Ϲ', '\u03A2');
					(decrypted as GrowableByteBuffer).D();
					(decrypted as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock((primeQ as GrowableByteBuffer).w(), 0, (primeQ as GrowableByteBuffer).O()));
					FgL.m((SymmetricAlgorithm)cipher, (primeQ as GrowableByteBuffer).Sm((primeQ as GrowableByteBuffer).O() - (iv as GrowableByteBuffer).O()), (iv as GrowableByteBuffer).O());
					(primeQ as GrowableByteBuffer).SN(decrypted as GrowableByteBuffer);
					transform = RvR.m<SymmetricAlgorithm>((SymmetricAlgorithm)cipher, 'ɦ', 'Ƚ');
					(decrypted as GrowableByteBuffer).D();
					(decrypted as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock((coefficient as GrowableByteBuffer).w(), 0, (coefficient as GrowableByteBuffer).O()));
					(coefficient as GrowableByteBuffer).SN(decrypted as GrowableByteBuffer);
					(data as GrowableByteBuffer).D();
					// The plain values are framed again with FRS.L, so the checksum covers the
					// same bytes EncryptVersion3Key checksummed.
					FRS.L(data as GrowableByteBuffer, (privateExponent as GrowableByteBuffer).w(), (privateExponent as GrowableByteBuffer).O());
					FRS.L(data as GrowableByteBuffer, (primeP as GrowableByteBuffer).w(), (primeP as GrowableByteBuffer).O());
					FRS.L((GrowableByteBuffer)data, (primeQ as GrowableByteBuffer).w(), (primeQ as GrowableByteBuffer).O());
					FRS.L((GrowableByteBuffer)data, (coefficient as GrowableByteBuffer).w(), (coefficient as GrowableByteBuffer).O());
					object computed = new GrowableByteBuffer();
					FgL.S((data as GrowableByteBuffer).w(), (data as GrowableByteBuffer).O(), computed as GrowableByteBuffer);
					flag = !(checksum as GrowableByteBuffer).X((computed as GrowableByteBuffer).w(), (computed as GrowableByteBuffer).O());
					// On a checksum mismatch the values are still kept when the length test on d
					// and IsPrivateExponentValid let them through. In that case p, q and u are
					// cleared and only d survives; otherwise the method throws 122.
					if (flag)
					{
						flag = (!((privateExponent as GrowableByteBuffer).O() % 8 != 0) || !this.IsPrivateExponentValid((privateExponent as GrowableByteBuffer).w()));
						if (flag)
						{
							throw new CodedException(122, FgL.pH(122));
						}
						(primeP as GrowableByteBuffer).D();
						(primeQ as GrowableByteBuffer).D();
						(coefficient as GrowableByteBuffer).D();
					}
					// The buffers are replaced only after the checks pass, so a 122 throw leaves
					// the previous contents in place.
					this.x.SN(primeP as GrowableByteBuffer);
					base.P.SN(primeQ as GrowableByteBuffer);
					this.jdi.SN(coefficient as GrowableByteBuffer);
					this.l.SN(privateExponent as GrowableByteBuffer);
				}
				catch (Exception ex)
				{
					throw new CodedException(ex, 122, FgL.pH(122));
				}
			}
		}

		/// <summary>
		/// Tests d against the exponent from base.C() and the modulus from base.J() by encrypting a
		/// fixed message and decrypting it. The result is true only if the bytes come back
		/// unchanged. A CryptographicException gives false; other exceptions propagate and the
		/// caller turns them into 122.
		/// </summary>
		private bool IsPrivateExponentValid(byte[] privateExponent)
		{
			bool result;
			try
			{
				object rsa = EZd.yo("RSA");
				RSAParameters parameters = default(RSAParameters);
				parameters.D = privateExponent;
				parameters.Exponent = base.C();
				parameters.Modulus = base.J();
				Hi.B<RSA>((RSA)rsa, parameters, 'ʡ', 694);
				object message = new GrowableByteBuffer();
				(message as GrowableByteBuffer).m("Hello Kitty");
				object encrypted;
				object decrypted;
				bool flag;
				// RSACryptoServiceProvider instances take a separate helper pair from other RSA
				// types.
				if (!((RSA)rsa is RSACryptoServiceProvider))
				{
					encrypted = Ruw.G<RSA>((RSA)rsa, (message as GrowableByteBuffer).w(), 996, 'Ψ');
					decrypted = Fak.k<RSA>((RSA)rsa, (byte[])encrypted, 'Ǵ', 386);
				}
				else
				{
					encrypted = nak.t<RSACryptoServiceProvider>((RSACryptoServiceProvider)(RSA)rsa, (message as GrowableByteBuffer).w(), false, 621, 'Ȃ');
					decrypted = nak.t<RSACryptoServiceProvider>((RSACryptoServiceProvider)rsa, (byte[])encrypted, false, 703, 'ˏ');
				}
				flag = (message as GrowableByteBuffer).Sq((byte[])decrypted);
				result = flag;
			}
			catch (CryptographicException)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Version 3 counterpart of w, for RSA id 1 only. It first sets the usage byte to the
		/// cipher id, the form VF and zY use for a cipher without S2K.
		/// </summary>
		private void EncryptVersion3Key(string passphrase)
		{
			bool flag = this.u() != 1;
			checked
			{
				if (flag)
				{
					throw new CodedException(109, "Version 3 key packet only support RSA public-key algorithm.");
				}
				this.Q(this.i());
				try
				{
					object key = new GrowableByteBuffer();
					object passphraseBytes = new GrowableByteBuffer();
					FgL.Wi(passphraseBytes as GrowableByteBuffer, passphrase);
					IDisposable hash = FgL.B(1);
					FgL.r(hash as HashAlgorithm, (passphraseBytes as GrowableByteBuffer).w(), (passphraseBytes as GrowableByteBuffer).O());
					FgL.v(hash as HashAlgorithm, key as GrowableByteBuffer);
					object iv = new GrowableByteBuffer();
					IDisposable cipher = FgL.K(this.i());
					// The IV and key are made as in DecryptVersion3Key. After each value, the IV
					// becomes the last IV-length bytes of its ciphertext; the last value, u, needs
					// no update.
					FgL.a(iv as GrowableByteBuffer, FgL.a((SymmetricAlgorithm)cipher) / 8);
					FgL.L((SymmetricAlgorithm)cipher, CipherMode.CFB);
					FgL.O((SymmetricAlgorithm)cipher, PaddingMode.None);
					FgL.L((SymmetricAlgorithm)cipher, (key as GrowableByteBuffer).w(), (key as GrowableByteBuffer).O());
					FgL.m((SymmetricAlgorithm)cipher, (iv as GrowableByteBuffer).w(), (iv as GrowableByteBuffer).O());
					object transform = null;
					object encryptedExponent = new GrowableByteBuffer();
					transform = QY.Q<SymmetricAlgorithm>((SymmetricAlgorithm)cipher, 856, 777);
					(encryptedExponent as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock(this.C(), 0, this.H()));
					FgL.m((SymmetricAlgorithm)cipher, (encryptedExponent as GrowableByteBuffer).Sm((encryptedExponent as GrowableByteBuffer).O() - (iv as GrowableByteBuffer).O()), (iv as GrowableByteBuffer).O());
					object encryptedP = new GrowableByteBuffer();
					transform = QY.Q<SymmetricAlgorithm>((SymmetricAlgorithm)cipher, 289, 368);
					(encryptedP as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock(this.K(), 0, base.g()));
					FgL.m((SymmetricAlgorithm)cipher, (encryptedP as GrowableByteBuffer).Sm((encryptedP as GrowableByteBuffer).O() - (iv as GrowableByteBuffer).O()), (iv as GrowableByteBuffer).O());
					object encryptedQ = new GrowableByteBuffer();
					transform = QY.Q<SymmetricAlgorithm>((SymmetricAlgorithm)cipher, 92, 13);
					(encryptedQ as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock(base.H(), 0, this.r()));
					FgL.m((SymmetricAlgorithm)cipher, (encryptedQ as GrowableByteBuffer).Sm((encryptedQ as GrowableByteBuffer).O() - (iv as GrowableByteBuffer).O()), (iv as GrowableByteBuffer).O());
					object encryptedCoefficient = new GrowableByteBuffer();
					transform = QY.Q<SymmetricAlgorithm>((SymmetricAlgorithm)cipher, 668, 717);
					(encryptedCoefficient as GrowableByteBuffer).SR(((ICryptoTransform)transform).TransformFinalBlock(this.E(), 0, this.g()));
					// The blob is written as: IV; then, for each of d, p, q and u, an FRS.i entry
					// computed from the plain value followed by that value's ciphertext; then the
					// 2-byte FgL.S checksum over the FRS.L-framed plain values.
					this.encryptedKeyData.D();
					this.encryptedKeyData.u((iv as GrowableByteBuffer).w(), (iv as GrowableByteBuffer).O());
					FRS.i(this.encryptedKeyData, this.C(), this.H());
					this.encryptedKeyData.u((encryptedExponent as GrowableByteBuffer).w(), (encryptedExponent as GrowableByteBuffer).O());
					FRS.i(this.encryptedKeyData, this.K(), base.g());
					this.encryptedKeyData.u((encryptedP as GrowableByteBuffer).w(), (encryptedP as GrowableByteBuffer).O());
					FRS.i(this.encryptedKeyData, base.H(), this.r());
					this.encryptedKeyData.u((encryptedQ as GrowableByteBuffer).w(), (encryptedQ as GrowableByteBuffer).O());
					FRS.i(this.encryptedKeyData, this.E(), this.g());
					this.encryptedKeyData.u((encryptedCoefficient as GrowableByteBuffer).w(), (encryptedCoefficient as GrowableByteBuffer).O());
					object plain = new GrowableByteBuffer();
					FRS.L(plain as GrowableByteBuffer, this.C(), this.H());
					FRS.L(plain as GrowableByteBuffer, this.K(), base.g());
					FRS.L(plain as GrowableByteBuffer, base.H(), this.r());
					FRS.L(plain as GrowableByteBuffer, this.E(), this.g());
					FgL.S((plain as GrowableByteBuffer).w(), (plain as GrowableByteBuffer).O(), this.encryptedKeyData);
					this.vR();
				}
				catch (Exception ex)
				{
					throw new CodedException(ex, 123, FgL.pH(123));
				}
			}
		}

		/// <summary>
		/// Accepts only versions 3 and 4; any other version throws 108 naming it.
		/// </summary>
		private void CheckVersion(int version)
		{
			checked
			{
				bool flag = version != 3 && version != 4;
				if (flag)
				{
					object message = new GrowableByteBuffer();
					((GrowableByteBuffer)message).m("Do not support version ");
					((GrowableByteBuffer)message).T(version);
					((GrowableByteBuffer)message).S(" secret key or secret-subkey packet");
					throw new CodedException(108, ((GrowableByteBuffer)message).i());
				}
			}
		}

		/// <summary>
		/// Writes the header after the base part, with D recording the buffer length at that point.
		/// Usage 0 writes one byte; usages 254 and 255 write the usage, the cipher id and the
		/// specifier; other usages write only the cipher id. For example, usage 254 with cipher 3
		/// writes 254, 3, the specifier, then the blob.
		/// </summary>
		protected internal override void zY(GrowableByteBuffer buffer)
		{
			base.zY(buffer);
			checked
			{
				base.D = buffer.O();
				bool flag = this.R == 0;
				if (flag)
				{
					FRS.O(buffer, this.R, 1);
				}
				else
				{
					flag = (this.R == 254 || this.R == 255);
					if (flag)
					{
						FRS.O(buffer, this.R, 1);
						FRS.O(buffer, this.symmetricAlgorithm, 1);
						FRS.K(buffer, this.s2kSpecifier.A);
					}
					else
					{
						FRS.O(buffer, this.symmetricAlgorithm, 1);
					}
				}
				flag = (this.encryptedKeyData.O() <= 0);
				if (flag)
				{
					// Writing an empty blob throws 113, so w, EncryptVersion3Key or VF must have
					// filled encryptedKeyData first.
					throw new CodedException(113, FgL.pH(113));
				}
				buffer.u(this.encryptedKeyData.w(), this.encryptedKeyData.O());
			}
		}

		/// <summary>
		/// Reverse of zY: it reads the header and keeps the remaining bytes encrypted in
		/// encryptedKeyData; decryption is left to N.
		/// </summary>
		protected internal override void VF()
		{
			base.VF();
			base.D = this.vd();
			this.R = this.B(1);
			bool flag = this.R == 0;
			if (flag)
			{
				this.symmetricAlgorithm = 0;
			}
			else
			{
				flag = (this.R == 254 || this.R == 255);
				if (flag)
				{
					this.symmetricAlgorithm = this.B(1);
					this.C(this.s2kSpecifier.A);
				}
				else
				{
					// A single byte serves as both usage and cipher id; for example, 3 means
					// cipher 3 with a passphrase-hash key.
					this.symmetricAlgorithm = this.R;
				}
			}
			this.encryptedKeyData.D();
			// The blob is read with length -1; zY writes it as the last item.
			this.N(this.encryptedKeyData, -1);
		}

		public override string ToString()
		{
			// The base call appends to the shared buffer a; its return value is not used, and a's
			// final text is returned.
			base.ToString();
			checked
			{
				((FRS)this).a.S("\r\n\tS2K Usage: ");
				((FRS)this).a.T(this.J());
				((FRS)this).a.S("\r\n\tSecret-Key Encryption: ");
				bool flag = this.J() == 0;
				if (flag)
				{
					((FRS)this).a.S("Unencrypted");
				}
				else
				{
					flag = (this.J() == 254 || this.J() == 255);
					if (flag)
					{
						((FRS)this).a.S("\r\n\t\tSymmetric Alg: ");
						((FRS)this).a.S(FgL.Qx(this.i()));
						((FRS)this).a.S("\r\n\t\tS2K: ");
						((FRS)this).a.S(nXk.Y<object>(this.s2kSpecifier.A, 702, '˳'));
					}
					else
					{
						((FRS)this).a.S("\r\n\t\tSymmetric Alg: ");
						((FRS)this).a.S(FgL.Qx(this.i()));
					}
				}
				// Prints decrypted values when they are present; otherwise it prints only the blob
				// length.
				flag = (this.H() > 0 || this.D() > 0);
				if (flag)
				{
					switch (this.u())
					{
						case 1:
						case 2:
						case 3:
							((FRS)this).a.S("\r\n\td: ");
							FgL.dd(this.C(), this.H(), ((FRS)this).a);
							((FRS)this).a.S("\r\n\tp: ");
							FgL.dd(this.K(), base.g(), ((FRS)this).a);
							((FRS)this).a.S("\r\n\tq: ");
							FgL.dd(base.H(), this.r(), ((FRS)this).a);
							((FRS)this).a.S("\r\n\tu: ");
							FgL.dd(this.E(), this.g(), ((FRS)this).a);
							break;
						case 16:
						case 17:
							((FRS)this).a.S("\r\n\tx: ");
							FgL.dd(this.X(), this.D(), ((FRS)this).a);
							break;
						default:
							((FRS)this).a.S("\r\n\tUnsupported public-key algorithm!!!");
							break;
					}
				}
				else
				{
					((FRS)this).a.S("\r\n\t[Encrypted Data] len: ");
					((FRS)this).a.T(this.encryptedKeyData.O());
				}
				return ((FRS)this).a.i();
			}
		}
	}
}
